// Shared Revit library: the view, crop and sheet helpers (title block borders, hosting sheet, view types).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using RalveZo.Revit.Sheets;
using RalveZo.Revit.Views;
using Xunit;

namespace Bento.Tests
{
    public class ViewsAndSheetsTests
    {
        /// <summary>
        /// Builds a line in the z = 0 plane, used here as sheet coordinates.
        /// </summary>
        private static Line L(double x0, double y0, double x1, double y1) => Line.CreateBound(new XYZ(x0, y0, 0), new XYZ(x1, y1, 0));

        /// <summary>A 3 x 2 sheet whose title block family holds the given detail lines.</summary>
        private static ViewSheet SheetWithTitleBlock(TestSession s, out Document famDoc, params Line[] lines)
        {
            // The title block's border lines live in a separate family document, on a sheet of the
            // same 3 × 2 size as the project sheet.
            famDoc = new Document(s.App, "Title Block", "", isFamilyDocument: true);
            var famSheet = new ViewSheet(famDoc, "TB", "Title Block") { Outline = new BoundingBoxUV(0, 0, 3, 2) };
            foreach (var line in lines)
                new DetailLine(famDoc, famSheet, line);
            var fam = new Family(s.Doc, "Title Block", BuiltInCategory.OST_TitleBlocks) { FamilyDocument = famDoc };
            var sheet = new ViewSheet(s.Doc, "A101", "Plans") { Outline = new BoundingBoxUV(0, 0, 3, 2) };
            // Placing the instance with the sheet as its owner view is what ties the project sheet
            // to the family's lines.
            new FamilyInstance(s.Doc, new FamilySymbol(s.Doc, fam, "A1"), ownerView: sheet);
            return sheet;
        }

        /// <summary>
        /// Rounding to nine places keeps floating-point noise from breaking the exact comparison.
        /// </summary>
        private static IEnumerable<double> Corners(BoundingBoxUV b) => new[] { b.Min.U, b.Min.V, b.Max.U, b.Max.V }.Select(v => System.Math.Round(v, 9));

        [Fact]
        public void GetTitleblockDrawingArea_SkipsBorderLinesTheCentreRayMisses()
        {
            var s = new TestSession();
            // Short lines of a title strip at x 0.1 (below the centre) and y 0.05 (left of it) are not borders.
            var sheet = SheetWithTitleBlock(s, out _, L(0, 0, 0, 2), L(0.1, 0, 0.1, 0.5), L(0.2, 0, 0.2, 2), L(2.9, 0, 2.9, 2), L(3, 0, 3, 2),
                L(0, 0, 3, 0), L(0, 0.05, 1, 0.05), L(0, 0.1, 3, 0.1), L(0, 1.9, 3, 1.9), L(0, 2, 3, 2));

            // The centre is (1.5, 1). The expected corners show that on each side the border
            // nearest the centre wins: 0.2 over 0 on the left, 2.9 over 3 on the right, 0.1 over 0
            // at the bottom and 1.9 over 2 at the top.
            Assert.Equal(new[] { 0.2, 0.1, 2.9, 1.9 }, Corners(SheetUtil.GetTitleblockDrawingArea(sheet)));
        }

        [Fact]
        public void GetTitleblockDrawingArea_NoBorderRightOfCentreKeepsWholeSheet()
        {
            var s = new TestSession();
            var sheet = SheetWithTitleBlock(s, out _, L(0, 0, 0, 2), L(0.2, 0, 0.2, 2), L(0, 0, 3, 0), L(0, 0.1, 3, 0.1), L(0, 1.9, 3, 1.9));

            // Borders exist on the left, bottom and top, yet the whole outline (0, 0, 3, 2) comes
            // back. A side with no border discards the others too, not just its own side.
            Assert.Equal(new[] { 0.0, 0, 3, 2 }, Corners(SheetUtil.GetTitleblockDrawingArea(sheet)));
        }

        [Fact]
        public void GetTitleBlockBorderWidths_ClosesTheFamilyDocument()
        {
            var s = new TestSession();
            var sheet = SheetWithTitleBlock(s, out var famDoc, L(0.2, 0, 0.2, 2), L(2.9, 0, 2.9, 2), L(0, 0.1, 3, 0.1), L(0, 1.9, 3, 1.9));

            // The widths are not needed. Only the side effect on the open documents is tested.
            SheetUtil.GetTitleBlockBorderWidths(sheet, out _, out _, out _, out _);

            // Reading the widths must not leave the title block's family document open in the
            // application.
            Assert.DoesNotContain(famDoc, s.App.Documents.Cast<Document>());
        }

        [Fact]
        public void GetSheetFromView_FindsTheSheetThatPlacesTheView()
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var plan = new ViewPlan(s.Doc, level, "Level 1 Plan");
            var unplaced = new ViewPlan(s.Doc, level, "Level 1 Working");
            // A sheet holding no views comes first, so simply returning the first sheet would
            // fail.
            new ViewSheet(s.Doc, "A100", "Cover");
            var sheet = new ViewSheet(s.Doc, "A101", "Plans");
            sheet.PlaceView(plan, new XYZ(1, 1, 0));

            // The result is the hosting sheet's id. A view placed on no sheet gives null.
            Assert.Equal(sheet.Id, ViewUtil.GetSheetFromView(plan));
            Assert.Null(ViewUtil.GetSheetFromView(unplaced));
        }

        [Fact]
        public void GetViewTypeIdByType_DetailGivesTheDetailViewType()
        {
            var s = new TestSession();
            // A floor plan type is created first, so returning the first view type found would
            // fail.
            new ViewFamilyType(s.Doc, "Floor Plan", ViewFamily.FloorPlan);
            var detail = new ViewFamilyType(s.Doc, "Detail", ViewFamily.Detail);

            Assert.Equal(detail.Id, ViewUtil.GetViewTypeIdByType(s.Doc, ViewType.Detail));
        }

        [Fact]
        public void AdjustElevationCropBoundaryToTopOfWall_LinkedWallUsesItsOwnLevel()
        {
            var s = new TestSession("Host");
            var elevation = new ViewSection(s.Doc, "North", ViewType.Elevation);
            var linkDoc = new Document(s.App, "Structure", Path.Combine(Path.GetTempPath(), "Structure.rvt"));
            // The wall sits in a second document whose only level is at elevation 10. The host
            // document has no level at all.
            var wall = new Wall(linkDoc, new WallType(linkDoc, "Generic 8\""), new Level(linkDoc, "Level 2", 10), L(0, 0, 10, 0), 8, 1);
            var corners = new[] { new XYZ(0, 0, 2), new XYZ(10, 0, 2), new XYZ(10, 0, 6), new XYZ(0, 0, 6) };

            // The crop shape is changed inside a started transaction that is committed before the
            // shape is read back.
            using (var t = new Transaction(s.Doc, "Crop"))
            {
                t.Start();
                // Joining corner i to corner (i + 1) mod 4 closes the rectangle, with the last
                // edge returning to the first corner.
                elevation.GetCropRegionShapeManager().SetCropShape(CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList()));
                ViewCropUtil.AdjustElevationCropBoundaryToTopOfWall(elevation, wall);
                t.Commit();
            }

            // Single() requires exactly one crop loop. The start point of each of the four edges
            // gives each corner's z once.
            var z = elevation.GetCropRegionShapeManager().GetCropShape().Single().Select(c => c.GetEndPoint(0).Z).ToList();
            // The crop moves from z 2–6 to z 11–19, which is above the linked wall's own level at
            // 10.
            Assert.Equal((11.0, 19.0), (z.Min(), z.Max()));
        }
    }
}
