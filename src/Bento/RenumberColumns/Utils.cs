/*
 * Renames a grid. When another grid already has the requested name, that grid first moves to the
 * incremented name, and this repeats as far as needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalveZo.Common.Utils;

namespace RalveZo.Bento.RenumberColumns
{
    public static class Utils
    {
        public static void UpdateColumnGridNumbersRecursivly(Document doc, Grid columnGridToRenumber, string newColumnGridNumber)
        {
            // Get grid that has name of newColumnGridNumber
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            IEnumerable<Grid> gridsWithNewColumnName = collector.OfClass(typeof(Grid)).ToElements().Cast<Grid>().Where(cg => cg.LookupParameter("Name").AsString() == newColumnGridNumber);

            if (gridsWithNewColumnName.Any())
            {
                string newColumnGridName = StringUtil.IncrementAlphanumString(newColumnGridNumber);
                // Single throws if two or more grids share the requested name. Example: with grids
                // 3 and 4, and if IncrementAlphanumString turns 3 into 4 and 4 into 5, renaming a
                // grid to 3 renames grid 4 to 5, then the old 3 to 4, and only then the target to
                // 3.
                UpdateColumnGridNumbersRecursivly(doc, gridsWithNewColumnName.Single(), newColumnGridName);
            }

            // This runs only after the recursion returns, so by then no other grid holds the name.
            columnGridToRenumber.LookupParameter("Name").Set(newColumnGridNumber);
        }
    }
}
