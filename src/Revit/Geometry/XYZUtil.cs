using Autodesk.Revit.DB;
using System.Globalization;

namespace RalveZo.Revit.Geometry
{
    public static class XYZUtil
    {
        /// <summary>
        /// The "x,y" text of the point for WPF path markup, with '.' as decimal point; Z is dropped.
        /// </summary>
        public static string GetWpfPathPoint(XYZ p)
        {
            return p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture);
        }
    }
}
