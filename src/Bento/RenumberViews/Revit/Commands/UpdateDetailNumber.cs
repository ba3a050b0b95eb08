/*
 * Changes the detail number of one view placed on a sheet. The view comes from the current
 * selection or, if nothing is selected, from a viewport pick. StaticRefs.getAndCheckUserSelection
 * then checks it and reports problems through showUserSelectionError. After the user enters a
 * number in uiWindow_newDetailNumber_view, one transaction gives the view a temporary detail
 * number and then StaticRefs.updateDetailNumberRecursive applies the new one on its sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using RalveZo.Revit.SelectionFilters;
using RalveZo.Revit.UI;
using RalveZo.Bento.Revit;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Bento.RenumberViews.Revit;

namespace RalveZo.Bento.RenumberViews.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]

    public class UpdateDetailNumber : BentoRevitCommand
    {
        /// <summary>
        /// Returns a path for the command icon -located in this project.
        /// </summary>
        public override string IconPath => "RalveZo.Bento.Resources.RenumberSingleViewIcon_48x48.png";

        public override void ExecuteWithAuth()
        {
            try
            {
                UIDocument uiDoc = BentoExtApp.RevitState.UiApp.ActiveUIDocument;
                Document doc = uiDoc.Document;

                //get the selection
                List<ElementId> selection = uiDoc.Selection.GetElementIds().ToList();
                // If you didn't pre-select a view, show pick options
                if (!selection.Any())
                {
                    Reference selectedViewReference;
                    // Cancelling the pick throws, so any exception here ends the command with no
                    // changes.
                    try
                    {
                        selectedViewReference = uiDoc.Selection.PickObject(ObjectType.Element, new ViewportSelectionFilter(), "Select View to Renumber");
                    }
                    catch
                    {
                        return;
                    }
                    // The picked element's id takes the place of the empty selection, so both
                    // paths go through the same check below.
                    selection = new List<ElementId>() { doc.GetElement(selectedViewReference).Id };
                }

                // Do standard checks for appropriate use of tool.
                renumberDetailViewUserSelectionError selectionError;
                View selectedView;

                // When the check fails, selectionError says why and the matching dialog is shown.
                // A passing check can still leave selectedView null, which also ends the command.
                if (!StaticRefs.getAndCheckUserSelection(doc, selection, out selectedView, out selectionError))
                {
                    StaticRefs.showUserSelectionError(doc, selectionError, selection);
                    return;
                }
                else
                {
                    if (selectedView == null)
                        return;
                }

                // Point of no return. Ask the user for the new detail number.
                ViewRenumbering.userControls.uiWindow_newDetailNumber_view userInputWindow = new ViewRenumbering.userControls.uiWindow_newDetailNumber_view(StaticRefs.windowTitle + " Enter New Detail Number", selectedView);

                userInputWindow.ShowDialog();
                // The typed number is read from the window's view model after the window closes.
                // If DataContext is not uiWindow_newDetailNumber_viewModel, the next line throws a
                // NullReferenceException, which the outer catch reports.
                ViewRenumbering.userControls.uiWindow_newDetailNumber_viewModel userInputWindowVM = userInputWindow.DataContext as ViewRenumbering.userControls.uiWindow_newDetailNumber_viewModel;

                // Null, empty or unchanged input is treated as a cancel.
                if (userInputWindowVM.NewDetailNumber == null || userInputWindowVM.NewDetailNumber == "" || userInputWindowVM.NewDetailNumber == userInputWindowVM.oldDetailNumber)
                {
                    return;
                }

                string newDetailNumber = userInputWindowVM.NewDetailNumber;

                using Transaction t = new Transaction(doc);
                t.Start("Change Detail Number(s)");

                //placeholder
                selectedView.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).Set("asdlfkujh48h");

                // GetSheet gives the id of the sheet that holds the view, and the cast yields null
                // if that element is not a ViewSheet.
                ViewSheet sheet = doc.GetElement(StaticRefs.GetSheet(doc, selectedView)) as ViewSheet;

                // The temporary number set above is in the same transaction, so it is committed
                // only together with the renumbering.
                StaticRefs.updateDetailNumberRecursive(doc, selectedView, sheet, newDetailNumber);

                t.Commit();
            }
            catch (Exception e)
            {
                string msg = "Failed to update detail numbers.";
                // Exceptions from anywhere above, including inside the transaction, end up here.
                // The using block disposes the uncommitted transaction, which rolls back its
                // changes.
                UIUtil.ShowRevitDialogMessage(StaticRefs.windowTitle + " Error", msg, e.Message);
            }
        }

        /// <summary>
        /// Returns false when the view's type appears in StaticRefs.invalidViewTypes, and true
        /// otherwise, including when that list is empty.
        /// </summary>
        private static bool isViewTypeValidForRenumbering(View view)
        {
            foreach (ViewType vt in StaticRefs.invalidViewTypes)
            {
                if (vt == view.ViewType)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
