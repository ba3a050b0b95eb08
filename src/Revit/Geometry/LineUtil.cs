using Autodesk.Revit.DB;
using System;

namespace RalveZo.Revit.Geometry
{
    public static class LineUtil
    {
        public static Line CreateLineFromStartDirectionAndLenght(XYZ start, XYZ direction, double length)
        {
            return Line.CreateBound(start, start + direction.Normalize() * length);
        }

        /// <summary>
        /// True when the lines share an end point and continue each other in a straight line; joined
        /// then runs from the far end of one to the far end of the other, in a's direction.
        /// </summary>
        public static bool CompareLinesAndJoin(Line a, Line b, out Line joined)
        {
            joined = null;
            XYZ a0 = a.GetEndPoint(0), a1 = a.GetEndPoint(1), b0 = b.GetEndPoint(0), b1 = b.GetEndPoint(1);
            XYZ start, end;
            if (a1.IsAlmostEqualTo(b0)) { start = a0; end = b1; }
            else if (b1.IsAlmostEqualTo(a0)) { start = b0; end = a1; }
            else if (a0.IsAlmostEqualTo(b0)) { start = b1; end = a1; }
            else if (a1.IsAlmostEqualTo(b1)) { start = a0; end = b0; }
            else return false;

            // Sharing a point, they are collinear and do not overlap only when the far ends are as
            // far apart as the two lengths together.
            if (Math.Abs(start.DistanceTo(end) - (a.Length + b.Length)) > 1.0e-6) return false;
            joined = Line.CreateBound(start, end);
            return true;
        }
    }
}
