/*
 * Limits picking to viewports: only Viewport elements pass, and every sub-element reference is
 * refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RalveZo.Revit.SelectionFilters
{
    public class ViewportSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Viewport;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
