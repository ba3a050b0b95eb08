/*
 * Collects view templates from a document: either every template, or those whose view name starts
 * with a fixed prefix. The prefix is matched by a parameter filter inside the collector, before
 * the IsTemplate check in LINQ.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalveZo.Revit.Views
{
    public static class ViewTemplateUtil
    {
        public static IList<View> GetAllViewTemplates(Document doc)
        {
            var children = new FilteredElementCollector(doc);

            return children.OfClass(typeof(View)).Cast<View>()
                        .Where(v => v.IsTemplate).ToList();
        }

        public static IList<View> GetPlanTemplates(Document doc)
        {
            return GetTemplateOfType(doc, "Floor Plan");
        }

        public static IList<View> GetSectionTemplates(Document doc)
        {
            return GetTemplateOfType(doc, "Section");
        }

        public static IList<View> GetElevationTemplates(Document doc)
        {
            return GetTemplateOfType(doc, "Elevation");
        }

        private static IList<View> GetTemplateOfType(Document doc, string typeName)
        {
            var children = new FilteredElementCollector(doc);

            return children.OfClass(typeof(View)).WherePasses(MakeTypeFilter(typeName, true)).Cast<View>()
                        .Where(v => v.IsTemplate).ToList();

        }

        /// <summary>
        /// Matches views whose VIEW_NAME begins with the prefix, so "Section" matches templates
        /// named "Section" or "Section - Detail", as well as any non-template views with such
        /// names, which the IsTemplate check then drops.
        /// </summary>
        private static ElementParameterFilter MakeTypeFilter(string beginsWith, bool caseSensitive)
        {
            return new ElementParameterFilter(
                           new FilterStringRule(
                             new ParameterValueProvider(
                             new ElementId(BuiltInParameter.VIEW_NAME)),
                             new FilterStringBeginsWith(),
                             beginsWith));
        }
    }
}
