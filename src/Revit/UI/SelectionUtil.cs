using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

using RalveZo.Common.Extensions;

namespace RalveZo.Revit.UI
{
    public static class SelectionUtil
    {
        /// <summary>
        /// Function that checks to see if a string of text is a GUID and if so whether or not it is a valid element
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="uniqueID"></param>
        /// <returns></returns>
        public static bool IsSelectedElementValid(Document doc, string uniqueID)
        {
            // Only text in GUID form is checked; any other text is reported valid without looking
            // it up.
            if (uniqueID.IsGuidFormat())
            {
                if (doc.GetElement(uniqueID) == null)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
