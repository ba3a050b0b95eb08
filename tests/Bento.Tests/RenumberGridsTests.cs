// Renumbering a column grid (job 8) through the renaming the command runs in its transaction.
using System.Linq;
using Autodesk.Revit.DB;
using RalveZo.Bento.RenumberColumns;
using Xunit;

namespace Bento.Tests
{
    public class RenumberGridsTests
    {
        [Fact]
        public void UpdateColumnGridNumbersRecursivly_PushesHoldersAlong()
        {
            var s = new TestSession();
            var grids = new[] { "1", "2", "4", "7" }.Select((n, i) => new Grid(s.Doc, n, Line.CreateBound(new XYZ(i * 10, 0, 0), new XYZ(i * 10, 50, 0)))).ToList();

            // The renaming runs inside a started transaction, as the command runs it.
            var t = new Transaction(s.Doc);
            t.Start("Renumber Column Grids");
            // Renames grid 7 to 1: the holder of 1 moves to 2, whose holder moves to 3; 3 is free,
            // so the chain stops and 4 is untouched.
            Utils.UpdateColumnGridNumbersRecursivly(s.Doc, grids[3], "1");
            t.Commit();

            Assert.Equal(new[] { "2", "3", "4", "1" }, grids.Select(g => g.LookupParameter("Name").AsString()));
        }
    }
}
