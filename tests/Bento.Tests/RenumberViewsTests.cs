// Renumbering one view (job 6) and all views of a sheet (job 7) through the methods the commands join.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using RalveZo.Bento.RenumberViews.Revit.Commands;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Common.Comparers;
using RalveZo.Common.Utils;
using RalveZo.Revit.Sheets;
using Xunit;

namespace Bento.Tests
{
    public class RenumberViewsTests
    {
        /// <summary>
        /// Reads the detail number the view has on its sheet.
        /// </summary>
        private static string Num(View v) => v.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).AsString();

        /// <summary>
        /// Places one section per number at x = i, e.g. the first at (0,1) with a box from (0,0.5)
        /// to (0.5,1.5), so the viewports sit side by side from left to right.
        /// </summary>
        private static List<Viewport> Place(ViewSheet sheet, params string[] numbers) =>
            numbers.Select((n, i) =>
            {
                var vp = sheet.PlaceView(new ViewSection(sheet.Document, sheet.SheetNumber + " view " + n), new XYZ(i, 1, 0), n);
                vp.SetBoundingBox(new BoundingBoxXYZ { Min = new XYZ(i, 0.5, 0), Max = new XYZ(i + 0.5, 1.5, 0) });
                return vp;
            }).ToList();

        private static View ViewOf(Viewport vp) => vp.Document.GetElement(vp.ViewId) as View;

        /// <summary>
        /// Keeps only the selected elements that are sheets; anything else becomes null and is
        /// dropped.
        /// </summary>
        private static IEnumerable<ViewSheet> SheetsIn(Document doc, ICollection<ElementId> ids) =>
            ids.Select(id => doc.GetElement(id)).Select(e => e as ViewSheet).Where(e => e != null);

        [Fact]
        public void UpdateDetailNumber_SelectedViewportPushesClashesAlong()
        {
            var s = new TestSession();
            var sheet = new ViewSheet(s.Doc, "A101", "Details");
            var views = Place(sheet, "1", "2", "5").Select(ViewOf).ToList();
            // A view numbered 2 on a second sheet checks that clashes are only looked for on the
            // selected view's sheet.
            var elsewhere = ViewOf(Place(new ViewSheet(s.Doc, "A102", "Other"), "2")[0]);
            s.UiDoc.Selection.SetElementIds(new List<ElementId> { sheet.GetAllViewports().Last() });

            var selection = s.UiDoc.Selection.GetElementIds().ToList();
            Assert.True(StaticRefs.getAndCheckUserSelection(s.Doc, selection, out View selected, out _));
            var t = new Transaction(s.Doc);
            t.Start("Change Detail Number(s)");
            // Follows the command's steps inside one transaction: overwrite the selected view's
            // number, find its sheet, then push the wanted number through.
            selected.get_Parameter(BuiltInParameter.VIEWPORT_DETAIL_NUMBER).Set("asdlfkujh48h");
            var sheetOfView = s.Doc.GetElement(StaticRefs.GetSheet(s.Doc, selected)) as ViewSheet;
            // Target 1 for the view numbered 5: the holder of 1 moves to 2, which pushes the
            // holder of 2 to 3, giving 2, 3, 1 in placement order.
            StaticRefs.updateDetailNumberRecursive(s.Doc, selected, sheetOfView, "1");
            t.Commit();

            Assert.Equal(new[] { "2", "3", "1" }, views.Select(Num));
            Assert.Equal("2", Num(elsewhere));
        }

        [Theory]
        [InlineData("nothing", renumberDetailViewUserSelectionError.nothingSelected)]
        [InlineData("two views", renumberDetailViewUserSelectionError.multipleElementsSelected)]
        [InlineData("wall", renumberDetailViewUserSelectionError.incorrectElementTypeSelected)]
        [InlineData("view off sheet", renumberDetailViewUserSelectionError.selectedViewNotPlacedOnSheet)]
        [InlineData("legend on sheet", renumberDetailViewUserSelectionError.selectedViewTypeNotSupported)]
        [InlineData("viewport", renumberDetailViewUserSelectionError.none)]
        public void GetAndCheckUserSelection_Cases(string pick, renumberDetailViewUserSelectionError expected)
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var sheet = new ViewSheet(s.Doc, "A101", "Details");
            var vp = Place(sheet, "1")[0];
            var legend = new View(s.Doc, ViewType.Legend, "Legend 1");
            sheet.PlaceView(legend, new XYZ(5, 1, 0));
            // Each case selects one kind of input: nothing, two views, a non-view element, a view
            // on no sheet, a legend placed on a sheet, or a viewport.
            ElementId[] ids = pick switch
            {
                "nothing" => new ElementId[0],
                "two views" => new[] { vp.ViewId, legend.Id },
                "wall" => new[] { new Wall(s.Doc, new WallType(s.Doc, "Generic"), level, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), 10).Id },
                "view off sheet" => new[] { new ViewSection(s.Doc, "Loose").Id },
                "legend on sheet" => new[] { legend.Id },
                _ => new[] { vp.Id },
            };

            bool ok = StaticRefs.getAndCheckUserSelection(s.Doc, ids, out View view, out var error);

            Assert.Equal(expected, error);
            Assert.Equal(expected == renumberDetailViewUserSelectionError.none, ok);
            // A selected viewport resolves to the view it shows.
            if (ok) Assert.Equal(vp.ViewId, view.Id);
        }

        [Theory]
        [InlineData("sheet active", renumberDetailViewsUserSelectionError.none)]
        [InlineData("nothing selected", renumberDetailViewsUserSelectionError.activeViewIsNotASheet)]
        [InlineData("plan selected", renumberDetailViewsUserSelectionError.noSheetsSelected)]
        [InlineData("two sheets selected", renumberDetailViewsUserSelectionError.multipleSheetsSelected)]
        [InlineData("sheet and plan selected", renumberDetailViewsUserSelectionError.none)]
        public void IsActiveViewOrUserSelectionValid_Cases(string situation, renumberDetailViewsUserSelectionError expected)
        {
            var s = new TestSession();
            var plan = new ViewPlan(s.Doc, new Level(s.Doc, "Level 1", 0), "Plan");
            var sheet = new ViewSheet(s.Doc, "A101", "Details");
            var sheet2 = new ViewSheet(s.Doc, "A102", "More");
            // With no sheet selected, the active view decides; otherwise the selected sheets
            // decide, and a plan selected beside one sheet is ignored.
            s.UiDoc.ActiveView = situation == "sheet active" ? sheet : plan;
            var selected = situation == "plan selected" ? new[] { plan.Id } : situation == "two sheets selected" ? new[] { sheet.Id, sheet2.Id }
                : situation == "sheet and plan selected" ? new[] { sheet.Id, plan.Id } : new ElementId[0];
            s.UiDoc.Selection.SetElementIds(selected);
            var userSelection = s.UiDoc.Selection.GetElementIds();

            bool ok = UpdateAllDetailNumbers.isActiveViewOrUserSelectionValid(s.Doc.ActiveView, userSelection, SheetsIn(s.Doc, userSelection), out var error);

            Assert.Equal(expected, error);
            Assert.Equal(expected == renumberDetailViewsUserSelectionError.none, ok);
        }

        [Theory]
        [InlineData(false, false, renumberDetailViewsUserSelectionError.sheetContainsNoViews)]
        [InlineData(true, false, renumberDetailViewsUserSelectionError.sheetContainsNoValidViews)]
        [InlineData(true, true, renumberDetailViewsUserSelectionError.none)]
        public void IsSheetValidForRenumbering_Cases(bool legend, bool section, renumberDetailViewsUserSelectionError expected)
        {
            var s = new TestSession();
            var sheet = new ViewSheet(s.Doc, "A101", "Details");
            // An empty sheet, a sheet with only a legend, and a sheet with a legend and a section
            // give the three outcomes.
            if (legend) sheet.PlaceView(new View(s.Doc, ViewType.Legend, "Legend 1"), new XYZ(5, 1, 0));
            if (section) Place(sheet, "2");

            bool ok = UpdateAllDetailNumbers.isSheetValidForRenumbering(sheet, out var error);

            Assert.Equal(expected, error);
            Assert.Equal(expected == renumberDetailViewsUserSelectionError.none, ok);
        }

        [Fact]
        public void UpdateAllDetailNumbers_CurrentOrderSortsAlphanumerically()
        {
            var s = new TestSession();
            var sheet = new ViewSheet(s.Doc, "A101", "Details");
            // Numbers 10, 2 and 1 sort alphanumerically as 1, 2, 10 and are renumbered from 1, so
            // the views in placement order end as 3, 2, 1.
            var views = Place(sheet, "10", "2", "1").Select(ViewOf).ToList();
            var legend = new View(s.Doc, ViewType.Legend, "Legend 1");
            sheet.PlaceView(legend, new XYZ(5, 1, 0), "9");
            s.UiDoc.ActiveView = sheet;

            var userSelection = s.UiDoc.Selection.GetElementIds();
            Assert.True(UpdateAllDetailNumbers.isActiveViewOrUserSelectionValid(s.Doc.ActiveView, userSelection, SheetsIn(s.Doc, userSelection), out _));
            var sheetToRenumber = s.Doc.ActiveView as ViewSheet;
            // Views whose type is in invalidViewTypes are filtered out first, which is why the
            // legend keeps 9.
            var onSheet = SheetUtil.GetAllViewsOnSheet(sheetToRenumber).Where(v => !StaticRefs.invalidViewTypes.Contains(v.ViewType)).ToList();
            Assert.True(UpdateAllDetailNumbers.isSheetValidForRenumbering(sheetToRenumber, out _));
            var inOrder = onSheet.OrderBy(v => Num(v), new AlphanumComparator()).ToList();
            StaticRefs.updateAllDetailNumbersIncrimentally(s.Doc, inOrder, "1");

            Assert.Equal(new[] { "3", "2", "1" }, views.Select(Num));
            Assert.Equal("9", Num(legend));
        }

        [Fact]
        public void UpdateAllDetailNumbersIncrimentally_ReassignsNumbersTheViewsHold()
        {
            var s = new TestSession();
            var views = Place(new ViewSheet(s.Doc, "A101", "Details"), "7", "5", "6").Select(ViewOf).ToList();

            // Starting at 5 over views numbered 7, 5, 6: the first view takes 5 while the second
            // still holds it, yet the result is 5, 6, 7 in list order.
            StaticRefs.updateAllDetailNumbersIncrimentally(s.Doc, views, "5");

            Assert.Equal(new[] { "5", "6", "7" }, views.Select(Num));
        }

        [Fact]
        public void UpdateAllDetailNumbers_PartialPickRenumbersPickedViewsInPickOrder()
        {
            var s = new TestSession();
            // A solid fill pattern and a filled region type are put in the document before
            // picking; the later checks expect that single filled region type and no detail curves
            // to remain.
            new FillPatternElement(s.Doc, "<Solid fill>", FillPatternTarget.Drafting, true);
            new FilledRegionType(s.Doc, "Solid Black");
            var sheet = new ViewSheet(s.Doc, "A101", "Details");
            var vps = Place(sheet, "1", "2", "3");
            var legendVp = sheet.PlaceView(new View(s.Doc, ViewType.Legend, "Legend 1"), new XYZ(5, 1, 0), "9");
            var views = vps.Select(ViewOf).ToList();
            s.UiDoc.ActiveView = sheet;
            // Picks are queued in this order: the second viewport, the legend, the third, the
            // second again, then the first.
            foreach (var pick in new Element[] { vps[1], legendVp, vps[2], vps[1], vps[0] }) s.UiDoc.Selection.QueuePick(pick);

            var onSheet = SheetUtil.GetAllViewsOnSheet(sheet).Where(v => !StaticRefs.invalidViewTypes.Contains(v.ViewType)).ToList();
            // The pick-order method is non-public, so it is invoked through reflection on a new
            // command instance.
            var pickOrder = typeof(UpdateAllDetailNumbers).GetMethod("getUserSelectedViewRenumberingOrder", BindingFlags.NonPublic | BindingFlags.Instance);
            var inOrder = (List<View>)pickOrder.Invoke(new UpdateAllDetailNumbers(), new object[] { s.UiDoc, onSheet, sheet });
            // The legend pick shows an INVALID VIEW dialog, and the returned order holds the third
            // view and then the first; the second view, picked twice, is not in it.
            Assert.Equal(new[] { views[2].Id, views[0].Id }, inOrder.Select(v => v.Id));
            Assert.Contains(s.App.DialogsShown, d => d.Title == "INVALID VIEW");
            Assert.Empty(new FilteredElementCollector(s.Doc).OfClass(typeof(DetailCurve)).ToElements());
            Assert.Single(new FilteredElementCollector(s.Doc).OfClass(typeof(FilledRegionType)).ToElements());

            // Fewer views were picked than the sheet holds; the loop then renumbers each picked
            // view with the recursive push, incrementing the number string between views.
            Assert.NotEqual(onSheet.Count, inOrder.Count);
            string number = "2";
            using (var t = new Transaction(s.Doc))
            {
                t.Start("Update Detail Numbers");
                foreach (var view in inOrder)
                {
                    StaticRefs.updateDetailNumberRecursive(s.Doc, view, sheet, number);
                    number = StringUtil.IncrementAlphanumString(number);
                }
                t.Commit();
            }

            // Trace: the third view takes 2, pushing the second view from 2 to 3; the first view
            // then takes 3, pushing the second on to 4.
            Assert.Equal(new[] { "3", "4", "2" }, views.Select(Num));
        }

        [Fact]
        public void AreAllSame_ComparesNullsToo()
        {
            // Nulls count as values: a null beside a string differs in either order, and two nulls
            // are the same.
            Assert.False(new[] { null, "x" }.AreAllSame());
            Assert.False(new[] { "x", null }.AreAllSame());
            Assert.True(new string[] { null, null }.AreAllSame());
        }
    }
}
