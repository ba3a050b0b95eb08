using Autodesk.Revit.DB;

namespace RalveZo.Revit
{
    public static class XYZMath
    {
        /// <summary>
        /// The unit vector pointing from one point to the other.
        /// </summary>
        public static XYZ FindDirection(XYZ from, XYZ to)
        {
            return (to - from).Normalize();
        }

        public static double FindDistance(XYZ a, XYZ b)
        {
            return a.DistanceTo(b);
        }

        /// <summary>
        /// The left direction of a view with an upright (Z) up direction, looking along
        /// viewDirection (which points toward the viewer, as View.ViewDirection does).
        /// </summary>
        public static XYZ FindLeftDirection(XYZ viewDirection)
        {
            return viewDirection.CrossProduct(XYZ.BasisZ).Normalize();
        }
    }
}
