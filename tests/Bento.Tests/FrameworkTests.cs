// Point-cloud toggle, Open Selected Views, the command queue's rules and the About dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.About.Revit.Commands;
using RalveZo.Bento.OpenSelectedViews.Revit.Commands;
using RalveZo.Bento.PointCloudTools.Revit.Commands;
using RalveZo.Bento.Revit;
using RalveZo.Revit.CommandQueue;
using Xunit;

namespace Bento.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Wraps setup edits, such as assigning a view template, in one committed transaction, so
        /// the document is no longer modifiable when the command runs.
        /// </summary>
        private static void InTransaction(Document doc, Action action)
        {
            using (var t = new Transaction(doc, "Setup"))
            {
                t.Start();
                action();
                t.Commit();
            }
        }

        /// <summary>
        /// A plain floor plan gets its point clouds hidden. A floor plan with a template also gets
        /// them hidden, but through temporary view properties, so the template stays as it is. A
        /// schedule is left unchanged.
        /// </summary>
        [Theory]
        [InlineData(ViewType.FloorPlan, false, true, false)]
        [InlineData(ViewType.FloorPlan, true, true, true)]
        [InlineData(ViewType.Schedule, true, false, false)]
        public void TogglePointCloudVisibility_FlipsActiveView(ViewType viewType, bool withTemplate, bool hiddenAfter, bool temporaryMode)
        {
            var s = new TestSession();
            var view = new View(s.Doc, viewType, "View");
            var template = new View(s.Doc, viewType, "Template", isTemplate: true);
            if (withTemplate)
                InTransaction(s.Doc, () => view.ViewTemplateId = template.Id);
            // The command acts on the active view, so that view is set before it runs.
            s.UiDoc.ActiveView = view;

            new TogglePointCloudVisibility().ExecuteWithAuth();

            Assert.Equal(hiddenAfter, view.ArePointCloudsHidden);
            Assert.Equal(temporaryMode, view.TemporaryViewModes.IsModeActive(TemporaryViewMode.TemporaryViewProperties));
            // Whatever the case, the template's own point-cloud state must never change.
            Assert.False(template.ArePointCloudsHidden);
            Assert.False(s.Doc.IsModifiable);
            // The toggle must finish without leaving a transaction open and without showing any
            // dialog.
            Assert.Empty(s.App.DialogsShown);
        }

        [Fact]
        public void OpenSeletedViews_OpensSelectedClosesOthersAndTiles()
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var plan = new ViewPlan(s.Doc, level, "Plan");
            var section = new ViewSection(s.Doc, "Section");
            var other = new ViewPlan(s.Doc, level, "Other");
            // The active view is not selected, so it is the one that should be closed. Plan and
            // section are the views to open.
            s.UiDoc.ActiveView = other;
            s.UiDoc.Selection.SetElementIds(new List<ElementId> { plan.Id, section.Id });

            new OpenSeletedViews().ExecuteWithAuth();
            // Nothing switches when the command returns, and nothing after one idle pass either.
            // The work is queued and only completes once RunIdle drains the queue.
            Assert.Equal(other.Id, s.Doc.ActiveView.Id);
            s.App.RunIdleStep();
            Assert.Equal(other.Id, s.Doc.ActiveView.Id);
            s.RunIdle();

            // The open views end up in selection order, the last one opened is active, and exactly
            // one TileWindows command is posted.
            Assert.Equal(new[] { plan.Id, section.Id }, s.UiDoc.GetOpenUIViews().Select(v => v.ViewId));
            Assert.Equal(section.Id, s.Doc.ActiveView.Id);
            Assert.Equal(PostableCommand.TileWindows, Assert.Single(s.App.PostedCommands).PostableCommand);
            Assert.Empty(s.App.DialogsShown);
        }

        [Fact]
        public void OpenSeletedViews_NothingSelectedShowsNote()
        {
            var s = new TestSession();
            var other = new ViewPlan(s.Doc, new Level(s.Doc, "Level 1", 0), "Other");
            s.UiDoc.ActiveView = other;

            new OpenSeletedViews().ExecuteWithAuth();

            // With nothing selected, no idle work is expected. One note dialog is shown, the open
            // views stay as they were, and no command is posted.
            Assert.Equal(0, s.RunIdle());
            Assert.Equal("Please select at least one view and try again.", Assert.Single(s.App.DialogsShown).MainInstruction);
            Assert.Equal(new[] { other.Id }, s.UiDoc.GetOpenUIViews().Select(v => v.ViewId));
            Assert.Empty(s.App.PostedCommands);
        }

        [Fact]
        public void RevitExecutionQueue_MainReleaseResumesOnNextPass()
        {
            var s = new TestSession();
            var log = new List<string>();
            // The routine yields ThreadRouter values. Main lets it go on within the same idle
            // pass, so "a" and "b" log together. MainRelease gives up the pass, and "c" runs on
            // the next pass, ahead of "d", which was queued after the routine.
            IEnumerable<ThreadRouter> Routine()
            {
                log.Add("a");
                yield return ThreadRouter.Main;
                log.Add("b");
                yield return ThreadRouter.MainRelease;
                log.Add("c");
            }
            RevitExecutionQueue.Enqueue(Routine());
            RevitExecutionQueue.Enqueue(() => log.Add("d"), ThreadRouter.Main);

            // Each RunIdleStep here returns 1 while the queue has work and 0 once it is empty.
            Assert.Equal(1, s.App.RunIdleStep());
            Assert.Equal(new[] { "a", "b" }, log);
            Assert.Equal(1, s.App.RunIdleStep());
            Assert.Equal(new[] { "a", "b", "c", "d" }, log);
            Assert.Equal(0, s.App.RunIdleStep());
        }

        [Fact]
        public void RevitExecutionQueue_ExceptionIsShownAndNextItemRuns()
        {
            var s = new TestSession();
            var ran = false;
            // A throwing item must not stop the queue. Its message starts one dialog's
            // MainContent, and the item after it still runs.
            RevitExecutionQueue.Enqueue(() => throw new InvalidOperationException("Broken item"), ThreadRouter.Main);
            RevitExecutionQueue.Enqueue(() => ran = true, ThreadRouter.Main);

            s.RunIdle();

            Assert.True(ran);
            Assert.StartsWith("Broken item", Assert.Single(s.App.DialogsShown).MainContent);
        }

        [Fact]
        public void About_ShowsVersionAndUpdateState()
        {
            var s = new TestSession();
            BentoExtApp.InitializeEvolveApplication(s.UiApp, false);
            // RunIdle runs after initialization and before AppData is read, so any idle work the
            // initialization queued has completed by then.
            s.RunIdle();
            var data = BentoExtApp.AppData;

            new About().Execute(s.UiApp);

            // The text is checked against AppData and not against fixed strings, so the test holds
            // for whatever version and update state were loaded.
            var text = s.App.DialogsShown.First().MainInstruction;
            Assert.Contains("Version: " + data.Version, text);
            Assert.Contains("Latest version: " + data.LatestVersion, text);
            Assert.Contains(data.IsUpdateAvailable ? "An update is available." : "No update is available.", text);
        }
    }
}
