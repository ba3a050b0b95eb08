/*
 * Starts an element collector over the whole document, with no filter applied yet.
 */
using Autodesk.Revit.DB;

namespace RalveZo.Revit.Extensions
{
    public static class DocumentExtensions
    {
        public static FilteredElementCollector NewCollector(this Document doc)
        {
            return new FilteredElementCollector(doc);
        }
    }
}
