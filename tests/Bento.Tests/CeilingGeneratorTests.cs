// Ceiling generator (job 12): the per-room creation the command runs for each chosen room.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalveZo.Bento.CeilingGenerator.Revit.Commands;
using Xunit;

namespace Bento.Tests
{
    public class CeilingGeneratorTests
    {
        /// <summary>
        /// Builds a closed square in the XY plane, counter-clockwise from the origin, from four
        /// bound lines. Corner i joins corner (i + 1) % 4, so the last side closes back to the
        /// origin. Square(20) has a perimeter of 4 × 20 = 80.
        /// </summary>
        private static CurveLoop Square(double size)
        {
            var p = new[] { XYZ.Zero, new XYZ(size, 0, 0), new XYZ(size, size, 0), new XYZ(0, size, 0) };
            return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
        }

        [Fact]
        public void CreateCeilingFromRoom_MakesCeilingOnRoomLevel()
        {
            var s = new TestSession();
            // Level 1 is made first but the room sits on Level 2, so the ceiling's level has to
            // come from the room and not from the first level in the document.
            new Level(s.Doc, "Level 1", 0);
            var level2 = new Level(s.Doc, "Level 2", 12);
            var type = new CeilingType(s.Doc, "2x2 ACT");
            var room = new Room(s.Doc, level2, "Office", "201", 10);
            room.SetBoundary(Square(20));

            // 8.5 is the height above the level. The asserts expect it in
            // CEILING_HEIGHTABOVELEVEL_PARAM as given, not added to Level 2's elevation of 12.
            var ceiling = CreateCeilingsFromRooms.CreateCeilingFromRoom(s.Doc, room, type.Id, 8.5);

            Assert.Equal(type.Id, ceiling.GetTypeId());
            Assert.Equal(level2.Id, ceiling.LevelId);
            Assert.Equal(8.5, ceiling.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM).AsDouble());
            // The single profile loop follows the room boundary: four sides of 20 give 80,
            // compared to six decimal places.
            Assert.Equal(80.0, ceiling.Profile.Single().Sum(c => c.Length), 6);
            // The returned ceiling must be the element the document holds under its id.
            Assert.Same(ceiling, s.Doc.GetElement(ceiling.Id));
        }

        [Fact]
        public void CreateCeilingFromRoom_FailingRoomGivesNullAndNoChange()
        {
            var s = new TestSession();
            var level = new Level(s.Doc, "Level 1", 0);
            var type = new CeilingType(s.Doc, "2x2 ACT");
            // Made without SetBoundary, so this room has no boundary to give a ceiling profile.
            var unbound = new Room(s.Doc, level, "Storage", "102");
            // The element count is taken before the call, so the asserts can require that the
            // failed attempt adds nothing to the document.
            int before = new FilteredElementCollector(s.Doc).ToElements().Count;

            // The height argument is left out here, so the method's default value applies.
            Assert.Null(CreateCeilingsFromRooms.CreateCeilingFromRoom(s.Doc, unbound, type.Id));

            Assert.Equal(before, new FilteredElementCollector(s.Doc).ToElements().Count);
            // No transaction may be left open after the failed attempt.
            Assert.False(s.Doc.IsModifiable);
        }
    }
}
