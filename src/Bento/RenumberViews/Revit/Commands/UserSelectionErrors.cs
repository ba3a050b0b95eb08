using System;
using System.ComponentModel;
using System.Reflection;

namespace RalveZo.Bento.RenumberViews.Revit.Commands
{
    /// <summary>
    /// Why the selection for renumbering a single view was rejected; none means it was accepted.
    /// </summary>
    public enum renumberDetailViewUserSelectionError
    {
        none,
        nothingSelected,
        multipleElementsSelected,
        incorrectElementTypeSelected,
        selectedViewNotPlacedOnSheet,
        selectedViewTypeNotSupported
    }

    /// <summary>
    /// Why the sheet for renumbering all of its views was rejected; none means it was accepted.
    /// Each Description is the sentence shown to the user.
    /// </summary>
    public enum renumberDetailViewsUserSelectionError
    {
        [Description("The selection is valid.")]
        none,
        [Description("The active view is not a sheet, and nothing is selected.")]
        activeViewIsNotASheet,
        [Description("None of the selected elements is a sheet.")]
        noSheetsSelected,
        [Description("More than one sheet is selected.")]
        multipleSheetsSelected,
        [Description("The selection could not be read as a single sheet.")]
        unknownError,
        [Description("The sheet contains no views.")]
        sheetContainsNoViews,
        [Description("The sheet contains no views that can be re-numbered.")]
        sheetContainsNoValidViews
    }

    public static class UserSelectionErrorExtensions
    {
        /// <summary>
        /// The member's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute description = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return description?.Description ?? value.ToString();
        }
    }
}
