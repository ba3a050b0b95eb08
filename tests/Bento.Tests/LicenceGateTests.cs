/*
 * Runs the point cloud visibility toggle command against an in-memory session with a floor plan
 * active, and checks that the licence check stops it before anything reaches the idle queue.
 * SessionWithPlan builds the session and makes the plan active. Execute calls the command with an
 * empty message and an empty element set. Each test then reads the shared static licence manager,
 * the dialogs the session recorded and the count RunIdle reports, so the manager's user and
 * licence decide the outcome.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveZo.Bento.PointCloudTools.Revit.Commands;
using RalveZo.Bento.Revit;
using RalveZo.Licensing.DotNet;
using RalveZo.Licensing.DotNet.Models;
using Xunit;
using Result = Autodesk.Revit.UI.Result;

namespace Bento.Tests
{
    /// <summary>The licence gate every Bento tool passes through before its work is queued (job 2).</summary>
    public class LicenceGateTests
    {
        private static (TestSession session, ViewPlan plan) SessionWithPlan()
        {
            var session = new TestSession();
            var plan = new ViewPlan(session.Doc, new Level(session.Doc, "Level 1", 0), "Level 1 Plan");
            session.UiDoc.ActiveView = plan;
            return (session, plan);
        }

        private static Result Execute(TestSession session)
        {
            string message = "";
            return new TogglePointCloudVisibility().Execute(new ExternalCommandData { Application = session.UiApp }, ref message, new ElementSet());
        }

        [Fact]
        public void Execute_NotSignedInQueuesNothing()
        {
            var (session, plan) = SessionWithPlan();

            var result = Execute(session);

            // RunIdle returns how many queued items ran, so zero here, with the plan's clouds
            // still shown, means the toggle never got past the gate.
            Assert.Equal(0, session.RunIdle());
            Assert.False(plan.ArePointCloudsHidden);
            Assert.Equal(Result.Failed, result);
            var dialog = session.App.DialogsShown.Single();
            Assert.Equal("Error - Unexpected Login Failuer", dialog.MainInstruction);
            // The dialog's expanded content is expected to name PresentationFramework, the WPF
            // assembly, as part of its failure details.
            Assert.Contains("PresentationFramework", dialog.ExpandedContent);
            Assert.False(BentoExtApp.RevitState.LicenseManager.IsLoggedIn);
        }

        [Theory]
        [InlineData(LicenseStatus.Expired)]
        [InlineData(LicenseStatus.NoSeatsAvailable)]
        [InlineData(LicenseStatus.TooManySessions)]
        public void Execute_SignedInWithoutGrantingLicenceShowsNoLicenseFound(LicenseStatus status)
        {
            var (session, plan) = SessionWithPlan();
            var manager = BentoExtApp.RevitState.LicenseManager;
            // A signed-in user whose status grants nothing gets Cancelled rather than Failed, and
            // sees the no-licence dialog instead.
            manager.CurrentUser = new ChaosUser();
            manager.License = new LicenseInfo { Status = status };

            var result = Execute(session);

            Assert.Equal(Result.Cancelled, result);
            Assert.Equal(0, session.RunIdle());
            Assert.False(plan.ArePointCloudsHidden);
            Assert.Equal("Error - No License Found", session.App.DialogsShown.Single().MainInstruction);
        }
    }
}
