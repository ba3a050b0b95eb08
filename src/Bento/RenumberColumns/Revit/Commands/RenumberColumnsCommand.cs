/*
 * Renames one Revit grid chosen by the user. The command picks a grid through
 * ColumnGridSelectionFilter, shows RenumberColumnGridWindow to get the new name, then calls
 * Utils.UpdateColumnGridNumbersRecursivly inside one transaction, so grids moved out of the way by
 * the new name are renamed along with it. Cancelling the pick, or leaving the name blank or
 * unchanged, ends the command with no changes, and other exceptions are shown in a Revit dialog.
 */
using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using RalveZo.Bento.Revit;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Common.Utils;
using RalveZo.Revit.SelectionFilters;
using UI = RalveZo.Bento.RenumberColumns.UI;

namespace RalveZo.Bento.RenumberColumns.Revit.Commands
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class RenumberColumnsCommand : BentoRevitCommand
    {
        public override string IconPath => "RalveZo.Bento.Resources.RenumberColumnGrid_32px.png";

        public override void ExecuteWithAuth()
        {
            try
            {
                var uiDoc = RalveZo.Bento.Revit.BentoExtApp.RevitState.UiApp.ActiveUIDocument;
                Document doc = uiDoc.Document;

                //select a single Grid
                Reference gridReference;

                try
                {
                    // PickObject throws when the user cancels the pick, so the catch below treats
                    // any exception here as a cancel and exits quietly.
                    gridReference = uiDoc.Selection.PickObject(ObjectType.Element, new ColumnGridSelectionFilter(), "Select a column grid to renumber");
                }
                catch (Exception)
                {
                    return;
                }

                Grid columnGrid = doc.GetElement(gridReference) as Grid;
                // The current name is read through the "Name" parameter and passed to the window
                // so the user sees what is being replaced.
                string currentColumnGridName = columnGrid.LookupParameter("Name").AsString();

                //ask user for new grid number
                UI.RenumberColumnGridWindow renumberColumnWindow = new UI.RenumberColumnGridWindow("Bento - Renumber Column Grid", currentColumnGridName);
                renumberColumnWindow.ShowDialog();

                string newColumnGridName = renumberColumnWindow.NewColumnGridName;
                // The window leaves NewColumnGridName as an empty string unless OK is clicked, so
                // closing it any other way also ends up here and changes nothing.
                if (newColumnGridName == currentColumnGridName || string.IsNullOrWhiteSpace(newColumnGridName))
                    return;

                //renumber the column grid, renumbering recursivly if necessary.
                using Transaction t = new Transaction(doc);
                t.Start("Renumber Column Grids");
                Utils.UpdateColumnGridNumbersRecursivly(doc, columnGrid, newColumnGridName);
                t.Commit();
            }
            catch (Exception e)
            {
                string msg = "Failed to update column numbers.";
                string title = RenumberViews.Utilities.StaticRefs.windowTitle + " Error";
                RalveZo.Revit.UI.UIUtil.ShowRevitDialogMessage(title, msg, e.Message);
            }
        }
    }

    /// <summary>
    /// Allows only grid elements in the pick, and AllowReference returning false rules out picking
    /// sub-references such as faces or edges.
    /// </summary>
    class ColumnGridSelectionFilter : Autodesk.Revit.UI.Selection.ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Grid;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
