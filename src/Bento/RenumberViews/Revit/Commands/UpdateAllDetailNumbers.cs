/*
 * Renumbers the detail numbers of the views placed on one sheet, using a starting number the user
 * enters. The command first settles which sheet to use, taking a single selected sheet or else the
 * active sheet, and checks that the sheet holds renumberable views. It then shows a dialog for the
 * starting number and the ordering option. The order comes either from the current detail numbers
 * or from the user clicking viewports in turn. While clicking, each picked viewport is marked with
 * coloured outlines inside a transaction group that is rolled back at the end. The ordered views
 * are then renumbered in one of two ways, depending on whether every view was ordered.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalveZo.Bento.Revit;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Common.Comparers;
using RalveZo.Common.Utils;
using RalveZo.Revit.Elements;
using RalveZo.Revit.SelectionFilters;
using RalveZo.Revit.Sheets;
using RalveZo.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using static RalveZo.Revit.UI.UIUtil;

namespace RalveZo.Bento.RenumberViews.Revit.Commands {
    [Transaction(TransactionMode.Manual)]
    public class UpdateAllDetailNumbers : BentoRevitCommand
    {
        public override string IconPath => "RalveZo.Bento.Resources.RenumberMultipleViews_48x48.png";


        /// <summary>
        /// Any exception from the steps below is caught once at the end and shown as a dialog, so a
        /// failure ends the command without further steps running.
        /// </summary>
        public override void ExecuteWithAuth()
        {
            try
            {
                UIDocument uidoc = BentoExtApp.RevitState.UiApp.ActiveUIDocument;
                Document doc = uidoc.Document;
                View activeView = doc.ActiveView;
                ICollection<ElementId> userSelection = uidoc.Selection.GetElementIds();
                // Non-sheet elements in the selection become null through the `as` cast and are
                // filtered out. The query is re-run each time it is counted.
                IEnumerable<ViewSheet> selectedSheets = userSelection.Select(id => doc.GetElement(id))
                                                                        .Select(e => e as ViewSheet).Where(e => e != null);
                renumberDetailViewsUserSelectionError selectionError;
                if (!isActiveViewOrUserSelectionValid(activeView, userSelection, selectedSheets, out selectionError))
                {
                    showUserSelectionError(selectionError);
                    return;
                }
                ViewSheet sheetToRenumber;
                // A single selected sheet wins over the active view. If several sheets are
                // selected while a sheet is open, the open sheet is used, because validation
                // already accepted the active sheet.
                if (selectedSheets.Count() == 1)
                {
                    sheetToRenumber = selectedSheets.Single();
                }else
                {
                    sheetToRenumber = activeView as ViewSheet;
                }
                // Views whose type is in the invalid list are dropped here, so both the count
                // check and the ordering below only see renumberable views.
                List<View> viewsOnSheetToRenumber = SheetUtil.GetAllViewsOnSheet(sheetToRenumber)
                    .Where(v => !StaticRefs.invalidViewTypes.Contains(v.ViewType)).ToList();
                renumberDetailViewsUserSelectionError sheetError;
                if (!isSheetValidForRenumbering(sheetToRenumber, out sheetError))
                {
                    showSheetError(sheetError);
                    return;
                }
                var windowTitle = StaticRefs.windowTitle + "Enter Starting Detail Number";
                var view = new ViewRenumbering.userControls.uiWindow_renmuberAllViewsUI_view(windowTitle, sheetToRenumber);
                view.ShowDialog();
                var viewModel = view.DataContext as ViewRenumbering.userControls.uiWindow_renmuberAllViewsUI_viewModel;
                // A null or empty starting number, for example when the dialog is closed without
                // entry, ends the command before any transaction starts.
                if (viewModel.NewStartingDetailNumber == null || viewModel.NewStartingDetailNumber == "")
                {
                    return;
                }
                string newStartingDetailNumber = viewModel.NewStartingDetailNumber;
                List<View> viewsToRenumberInOrder;
                // The option is matched by its exact display text, so any other value, including a
                // changed label, falls through to interactive picking.
                if (viewModel.SelectedOption == "Use Current Order")
                {
                    // AlphanumComparator orders numeric runs by value rather than by character,
                    // for example "2" before "10", which gives the order the current numbers
                    // already imply.
                    viewsToRenumberInOrder = viewsOnSheetToRenumber.OrderBy(v => v.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString(), new AlphanumComparator()).ToList();
                }else
                {
                    // If picking is cancelled early, this list can hold fewer views than are on
                    // the sheet; the picked views are then renumbered one by one below.
                    viewsToRenumberInOrder = getUserSelectedViewRenumberingOrder(uidoc, viewsOnSheetToRenumber, sheetToRenumber);
                }
                // Equal counts mean every renumberable view was ordered, so the whole set goes to
                // the incremental update. Otherwise only the picked views are renumbered inside
                // one transaction.
                if (viewsToRenumberInOrder.Count == viewsOnSheetToRenumber.Count)
                {
                    StaticRefs.updateAllDetailNumbersIncrimentally(doc, viewsToRenumberInOrder, newStartingDetailNumber);
                }else
                {
                    string newDetailNumber = newStartingDetailNumber;
                    using (Transaction t = new Transaction(doc))
                    {
                        t.Start("Update Detail Numbers");
                        foreach (View viewToRenumber in viewsToRenumberInOrder)
                        {
                            StaticRefs.updateDetailNumberRecursive(doc, viewToRenumber, sheetToRenumber, newDetailNumber);
                            // The number is advanced after each view, so the first picked view
                            // receives exactly the starting number the user entered.
                            newDetailNumber = StringUtil.IncrementAlphanumString(newDetailNumber);
                        }
                        t.Commit();
                    }
                }                
            }
            catch (Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(StaticRefs.windowTitle + " Error", "Failed to update detail numbers.", ex.Message);
            }
        }

        /// <summary>
        /// Accepts when the active view is a sheet or exactly one sheet is selected. Otherwise it
        /// picks the most specific reason: nothing selected, no sheets among the selection, or more
        /// than one sheet.
        /// </summary>
        public static bool isActiveViewOrUserSelectionValid(View activeView, ICollection<ElementId> userSelection, IEnumerable<ViewSheet> selectedSheets, out renumberDetailViewsUserSelectionError error)
        {
            if (activeView.ViewType == ViewType.DrawingSheet || selectedSheets.Count() == 1)
            {
                    error = renumberDetailViewsUserSelectionError.none;
                    return true;
            }else
            {
                if (!userSelection.Any())
                {
                    error = renumberDetailViewsUserSelectionError.activeViewIsNotASheet;
                }else
                {
                    if (!selectedSheets.Any())
                    {
                        error = renumberDetailViewsUserSelectionError.noSheetsSelected;
                    }else
                    {
                        if (selectedSheets.Count() > 1)
                        {
                            error = renumberDetailViewsUserSelectionError.multipleSheetsSelected;
                        }else
                        {
                            error = renumberDetailViewsUserSelectionError.unknownError;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Succeeds if at least one view on the sheet has a type outside the invalid list. On
        /// failure, it tells an empty sheet apart from a sheet holding only non-renumberable views,
        /// so the message can differ.
        /// </summary>
        public static bool isSheetValidForRenumbering(ViewSheet sheet, out renumberDetailViewsUserSelectionError error)
        {
            List<View> viewsOnSheet = SheetUtil.GetAllViewsOnSheet(sheet);
            IEnumerable<View> renumberableViewsOnSheet = viewsOnSheet.ToList().Where(v => !StaticRefs.invalidViewTypes.Contains(v.ViewType));
            if (renumberableViewsOnSheet.Any())
            {
                error = renumberDetailViewsUserSelectionError.none;
                return true;
            }
            if (!viewsOnSheet.Any())
            {
                error = renumberDetailViewsUserSelectionError.sheetContainsNoViews;
            }else
            {
                error = renumberDetailViewsUserSelectionError.sheetContainsNoValidViews;
            }
            return false;
        }

        /// <summary>
        /// Lets the user click viewports one at a time and returns their views in click order. Each
        /// pick draws a coloured rectangle of detail curves around the viewport as feedback, and
        /// clicking a marked viewport again removes it. Every model change made here is rolled back
        /// before returning.
        /// </summary>
        private List<View> getUserSelectedViewRenumberingOrder(UIDocument uidoc, List<View> viewsToRenumber, ViewSheet sheetWithViewsToRenumber)
        {
            Document doc = uidoc.Document;

            ISelectionFilter viewportFilter = new ViewportSelectionFilter();
            List<ElementId> tempFilledRegionHostViewports = new List<ElementId>();

            using (TransactionGroup tg = new TransactionGroup(doc))
            {
                tg.Start("Temporary Filled Region Creation");
                FilteredElementCollector fec = new FilteredElementCollector(doc);
                ElementId solidFillPatternId = StaticRefs.getSolidFillPatternId(doc);
                // The first filled region type found is used only as a template to duplicate. Its
                // pattern ids are cleared on the copy.
                ElementId filledRegionTypeId = fec.OfClass(typeof(FilledRegionType)).ToElementIds().FirstOrDefault();
                ElementType elementType = doc.GetElement(filledRegionTypeId) as ElementType;

                Transaction t = new Transaction(doc);
                t.Start("Create Filled Region temp type");
                FilledRegionType tempFilledRegionType = elementType.Duplicate("temporary filled region type for view renumbering") as FilledRegionType;
                tempFilledRegionType.BackgroundPatternId = ElementId.InvalidElementId;
                tempFilledRegionType.ForegroundPatternId = ElementId.InvalidElementId;
                t.Commit();

                // One colour per renumberable view, indexed by pick position, so the n-th picked
                // viewport uses colour n-1.
                List<Color> fillColors = StaticRefs.generateRainbowColors(viewsToRenumber.Count);
                List<List<ElementId>> tempBoundaryCurves = new List<List<ElementId>>();
                // The loop ends once as many viewports are picked as there are renumberable views,
                // or when PickObject throws, for example on Escape, which the catch turns into a
                // break.
                while (tempFilledRegionHostViewports.Count < viewsToRenumber.Count)
                {
                    Reference selectedViewPort;
                    try
                    {
                        selectedViewPort = uidoc.Selection.PickObject(ObjectType.Element, viewportFilter, "Select Views in the order you would like to renumber them.");
                    }
                    catch (Exception)
                    {
                        break;
                    }
                    var selectedViewPortElement = doc.GetElement(selectedViewPort.ElementId) as Viewport;
                    var vpView = doc.GetElement(selectedViewPortElement.ViewId) as View;
                    if (StaticRefs.invalidViewTypes.Contains(vpView.ViewType))
                    {
                        UIUtil.ShowRevitDialogMessage("INVALID VIEW", "selected view is not renumberable");
                        continue;
                    }

                    // Picking a viewport again toggles it off. Its curves are deleted, and every
                    // later pick shifts down one slot and is recoloured to match its new index.
                    // For example, with three picks, removing index 1 moves the old third pick to
                    // index 1 and recolours it with fillColors[1].
                    if (tempFilledRegionHostViewports.Contains(selectedViewPortElement.Id))
                    {
                        //deleting temp Filled region
                        int existingFilledRegionIndex = tempFilledRegionHostViewports.IndexOf(selectedViewPortElement.Id);
                        tempFilledRegionHostViewports.RemoveAt(existingFilledRegionIndex);
                        Transaction deleteTransaction = new Transaction(doc);
                        deleteTransaction.Start("Delete temporary filled region");
                        doc.Delete(tempBoundaryCurves[existingFilledRegionIndex]);
                        tempBoundaryCurves.RemoveAt(existingFilledRegionIndex);
                        for (int i = existingFilledRegionIndex; i < tempBoundaryCurves.Count; i++)
                        {
                            foreach (ElementId curveId in tempBoundaryCurves[i])
                            {
                                StaticRefs.overrideGraphics(sheetWithViewsToRenumber, curveId, fillColors[i], 8);
                            }
                        }
                        deleteTransaction.Commit();
                    }
                    else
                    {
                        //Creating new temp filled region
                        tempFilledRegionHostViewports.Add(selectedViewPortElement.Id);

                        Transaction makeFilledRegion = new Transaction(doc);
                        makeFilledRegion.Start("Create Temporary Filled Region");
                        // The box is taken in the active view's coordinates. Corners are flattened
                        // to z = 0, and the loop p1 (min,min), p2 (min,max), p4 (max,max), p3
                        // (max,min) closes back to p1 as a rectangle.
                        BoundingBoxXYZ vpBBox = selectedViewPortElement.get_BoundingBox(uidoc.ActiveView);
                        XYZ p1 = new XYZ(vpBBox.Min.X, vpBBox.Min.Y, 0);
                        XYZ p2 = new XYZ(vpBBox.Min.X, vpBBox.Max.Y, 0);
                        XYZ p3 = new XYZ(vpBBox.Max.X, vpBBox.Min.Y, 0);
                        XYZ p4 = new XYZ(vpBBox.Max.X, vpBBox.Max.Y, 0);
                        List<Curve> curves = new List<Curve>()
                        {
                            Line.CreateBound(p1, p2),
                            Line.CreateBound(p2, p4),
                            Line.CreateBound(p4, p3),
                            Line.CreateBound(p3, p1)
                        };

                        CurveLoop boundary = CurveLoop.Create(curves);

                        List<ElementId> boundaryCurveIds = new List<ElementId>();
                        foreach (Curve c in curves)
                        {
                            DetailCurve detailCurve = doc.Create.NewDetailCurve(uidoc.ActiveView, c);
                            // The Id was already added to the host list above, so Count - 1 is
                            // this pick's index and matches its slot in tempBoundaryCurves.
                            Color fillColor = fillColors[tempFilledRegionHostViewports.Count - 1];
                            boundaryCurveIds.Add(detailCurve.Id);


                            // Graphics are overridden on the sheet for each curve with the pick's
                            // colour and the value 8, giving each pick its own visible colour.
                            StaticRefs.overrideGraphics(sheetWithViewsToRenumber, detailCurve.Id, fillColor, 8);
                        }
                        tempBoundaryCurves.Add(boundaryCurveIds);
                        makeFilledRegion.Commit();
                    }
                }
                // Rolling back the group undoes the duplicated type, every temporary curve and the
                // overrides. The viewports themselves were not created here, so their ids remain
                // valid for the lookup below.
                tg.RollBack();
            }


            // Maps each picked viewport id back to the view it displays, keeping click order.
            return tempFilledRegionHostViewports.Select(vid => doc.GetElement(vid)).Select(e => e as Viewport).ToList().Select(vp => doc.GetElement(vp.ViewId) as View).ToList();
        }

        private void showUserSelectionError(renumberDetailViewsUserSelectionError selectionError)
        {
            string title = StaticRefs.windowTitle + "Invalid Sheet Selection";
            // The enum's description supplies the specific reason, followed by a blank line and
            // the general instruction.
            string msg = selectionError.GetDescription() + StaticRefs.doubleLineBreak() + "To re-number views, please first select or open a sheet.";
            UIUtil.ShowRevitDialogMessage(title, msg);
        }
        private void showSheetError(renumberDetailViewsUserSelectionError sheetError)
        {
            string title = StaticRefs.windowTitle + "Invalid Sheet Selection";
            string msg = sheetError.GetDescription() + StaticRefs.doubleLineBreak() + "Please select a sheet that contains at least one re-numberable view.";
            UIUtil.ShowRevitDialogMessage(title, msg);
        }
    }
}
