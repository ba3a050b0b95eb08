using Autodesk.Revit.DB;
using System.Linq;

namespace RalveZo.Revit.Parameters
{
    public static class ParameterUtil
    {
        /// <summary>
        /// The parameter with that id on the first element of the category that has it, or null,
        /// also when doc is null.
        /// </summary>
        public static Parameter GetParameterByCategoryAndId(Document doc, int categoryId, int parameterId)
        {
            if (doc == null) return null;
            return new FilteredElementCollector(doc).OfCategory((BuiltInCategory)categoryId)
                .SelectMany(e => e.Parameters.Cast<Parameter>())
                .FirstOrDefault(p => p.Id.IntegerValue == parameterId);
        }
    }
}
