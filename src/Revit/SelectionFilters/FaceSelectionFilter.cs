/*
 * Lets the user pick surfaces only: every element passes, and a reference passes only when its
 * type is surface, so edges, points and whole-element picks are refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RalveZo.Revit.SelectionFilters
{
    public class FaceSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (reference.ElementReferenceType.Equals(ElementReferenceType.REFERENCE_TYPE_SURFACE))
            {
                return true;
            }

            return false;
        }
    }
}
