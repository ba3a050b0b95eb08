// Stand-in for the outside ThirdParty.Revit Plane extension ProjectOnto.
using Autodesk.Revit.DB;

namespace ThirdParty.Revit
{
    public static class PlaneExtensions
    {
        /// <summary>
        /// The orthogonal projection of p onto the plane.
        /// </summary>
        public static XYZ ProjectOnto(this Plane plane, XYZ p)
        {
            double distance = plane.Normal.DotProduct(p - plane.Origin);
            return p - distance * plane.Normal;
        }
    }
}
