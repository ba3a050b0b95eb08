/*
 * Reads the project base point's position from its E/W, N/S and Elev parameters as one XYZ.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalveZo.Revit
{
    public static class SiteUtil
    {
        public static XYZ GetProjectBasePointXYZ(Document doc)
        {
            var baseCat = new ElementCategoryFilter(BuiltInCategory.OST_ProjectBasePoint);
            FilteredElementCollector basePointCollector = new FilteredElementCollector(doc);
            IList<Element> basePoints = basePointCollector.WherePasses(baseCat).ToElements();
            XYZ result = null;

            if (basePoints != null)
            {
                // Should be one point.
                foreach (Element element in basePoints)
                {
                    // Parameters are looked up by display name, and AsDouble returns Revit
                    // internal units, feet. When several base points are found the last one wins;
                    // with none, result stays null.
                    double xx = element.ParametersMap["E/W"].AsDouble();
                    double yy = element.ParametersMap["N/S"].AsDouble();
                    double zz = element.ParametersMap["Elev"].AsDouble();
                    result = new XYZ(xx, yy, zz);
                }
            }

            return result;
        }
    }
}
