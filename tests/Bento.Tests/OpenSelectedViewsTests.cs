// Open selected views with options (job 10): the routine as queued by the options window, and the selection filter.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.OpenSelectedViews;
using Options = RalveZo.Bento.OpenSelectedViews.Models.Options;
using RalveZo.Revit.CommandQueue;
using Xunit;

namespace Bento.Tests
{
    public class OpenSelectedViewsTests
    {
        /// <summary>
        /// Ids of the views that currently have an open window in the UI document.
        /// </summary>
        private static List<ElementId> OpenIds(TestSession s) => s.UiDoc.GetOpenUIViews().Select(v => v.ViewId).ToList();

        private static void RunTool(TestSession s, Options options)
        {
            var uiApp = s.UiApp;
            // The selected views and the already open views are read when the job is queued,
            // before any window changes; RunIdle then runs the queued job.
            RevitExecutionQueue.Enqueue(Utilities.OpenViewsTool(s.Doc, uiApp.ActiveUIDocument, Utilities.GetSelectedViews(uiApp),
                Utilities.GetPreOpenedViewsInDoc(uiApp.ActiveUIDocument), options));
            s.RunIdle();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OpenViewsTool_CloseUnselectedOption(bool close)
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var other1 = new ViewPlan(s.Doc, level, "Other Plan");
            var other2 = new ViewSection(s.Doc, "Other Section");
            var plan = new ViewPlan(s.Doc, level, "Level 1 Plan");
            var section = new ViewSection(s.Doc, "Section 1");
            // Making each view active opens a window for it, so both count as already open before
            // the tool runs.
            s.UiDoc.ActiveView = other1;
            s.UiDoc.ActiveView = other2;
            s.UiDoc.Selection.SetElementIds(new List<ElementId> { plan.Id, section.Id });

            RunTool(s, new Options(close, false, false));

            var open = OpenIds(s);
            Assert.Contains(plan.Id, open);
            Assert.Contains(section.Id, open);
            // With the close option on, the two views opened beforehand are closed; with it off,
            // they stay open beside the selection.
            Assert.Equal(!close, open.Contains(other1.Id));
            Assert.Equal(!close, open.Contains(other2.Id));
        }

        /// <summary>
        /// Tiling posts the TileWindows command once; with tiling off, none is posted.
        /// </summary>
        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void OpenViewsTool_TileOption(bool tile, int tileCommands)
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var plan = new ViewPlan(s.Doc, level, "Level 1 Plan");
            var section = new ViewSection(s.Doc, "Section 1");
            s.UiDoc.Selection.SetElementIds(new List<ElementId> { plan.Id, section.Id });

            RunTool(s, new Options(true, tile, false));

            Assert.Equal(tileCommands, s.App.PostedCommands.Count(c => c.PostableCommand == PostableCommand.TileWindows));
            // Sorting by integer id makes the comparison independent of window order; only the two
            // selected views remain, since close is on.
            Assert.Equal(new[] { plan.Id, section.Id }.OrderBy(id => id.IntegerValue), OpenIds(s).OrderBy(id => id.IntegerValue));
        }

        /// <summary>
        /// A wall and a level are in the selection too; only the plan, the schedule and the sheet
        /// come back, in selection order.
        /// </summary>
        [Fact]
        public void GetSelectedViews_KeepsOnlyViewsSchedulesAndSheets()
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var plan = new ViewPlan(s.Doc, level, "Level 1 Plan");
            var schedule = new View(s.Doc, ViewType.Schedule, "Doors");
            var sheet = new ViewSheet(s.Doc, "A101", "Plans");
            var wall = new Wall(s.Doc, new WallType(s.Doc, "Generic 8\""), level, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), 10);
            s.UiDoc.Selection.SetElementIds(new List<ElementId> { wall.Id, plan.Id, level.Id, schedule.Id, sheet.Id });

            Assert.Equal(new View[] { plan, schedule, sheet }, Utilities.GetSelectedViews(s.UiApp));
        }
    }
}
