using Autodesk.Revit.DB;
using ThirdParty.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalveZo.Revit.Geometry.Extensions;

namespace RalveZo.Revit.Geometry
{
    public static class CurveUtil
    {
        /// <summary>
        /// Scale factor applied to coordinates before writing vector path text.
        /// </summary>
        public const int resolution = 5;

        /// <summary>
        /// Finds and returns intersection points between two curves
        /// </summary>
        /// <param name="c">Curve to intersect</param>
        /// <param name="v">Curve to intersect with</param>
        /// <returns></returns>
        public static IList<XYZ> FindIntersectionsWithCurves(Curve c, Curve v)
        {
            IList<XYZ> intersectionPts = new List<XYZ>();
            IntersectionResultArray iResultArr;

            // Only an Overlap result yields points; other results return an empty list.
            if (c.Intersect(v, out iResultArr) == SetComparisonResult.Overlap)
            {
                foreach (IntersectionResult iRes in iResultArr)
                {
                    intersectionPts.Add(iRes.XYZPoint);
                }
            }
            return intersectionPts;
        }
        public static List<XYZ> FindIntersectionsWithCurveLoop(Curve l, CurveLoop edgeCurves)
        {
            var intersectionPts = new List<XYZ>();
            foreach (Curve curve in edgeCurves)
            {
                intersectionPts.AddRange(FindIntersectionsWithCurves(curve, l));
            }
            return intersectionPts;
        }
        public static List<XYZ> FindIntersectionsWithCurves(Curve l, List<Curve> edgeCurves)
        {
            var intersectionPts = new List<XYZ>();
            foreach (Curve curve in edgeCurves)
            {
                intersectionPts.AddRange(FindIntersectionsWithCurves(curve, l));
            }
            return intersectionPts;
        }

        /// <summary>
        /// Takes a curve and returns a number of equally spaced points along that curve
        /// </summary>
        /// <param name="c"></param>
        /// <param name="numberPts"></param>
        /// <returns></returns>
        public static IList<XYZ> PointsAlongCurve(Curve c, int numberPts)
        {
            // Uses normalized parameters, so 0 and 1 are the curve ends.
            XYZ p = c.Evaluate(0, true);
            XYZ q = c.Evaluate(1, true);
            IList<XYZ> pts = new List<XYZ>();

            pts.Add(p);
            // numberPts of 1 divides by zero; with 5, increment is 0.25, giving 0, 0.25, 0.5,
            // 0.75, 1. The loop stops half a step short of 1, so rounding adds no extra point.
            double increment = 1.0 / (numberPts - 1);
            double parameterInDecimal = increment;
            while (parameterInDecimal < 1 - increment / 2)
            {
                XYZ pt = c.Evaluate(parameterInDecimal, true);
                pts.Add(pt);
                parameterInDecimal += increment;
            }
            pts.Add(q);
            return pts;
        }
        public static Element FindSketchPlaneHost(Document doc, ModelCurve mc)
        {
            Curve c = mc.GeometryCurve;
            XYZ n = mc.SketchPlane.GetPlane().Normal;

            // Builds a box around the curve, offset by the sketch-plane normal and its cross
            // product with the curve direction, to collect candidate hosts.
            XYZ faceDir = XYZMath.FindDirection(c.GetEndPoint(0), c.Evaluate(0.5, true));
            XYZ offsetDist = n.CrossProduct(faceDir);
            XYZ pt1 = c.GetEndPoint(0) + n - offsetDist;
            XYZ pt2 = c.GetEndPoint(1) - n + offsetDist;

            BoundingBoxUtil.ConstructBoundingBoxFromTwoPoints(pt1, pt2, out XYZ min, out XYZ max);
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(new Outline(min, max), 0.25);
            var collector = new FilteredElementCollector(doc);
            IList<Element> intersectingElements = collector.WherePasses(filter).ToElements();

            Element ele = null;
            foreach (Element intElement in intersectingElements)
            {
                // The curve's own sketch plane intersects too and is skipped.
                if (intElement is SketchPlane)
                    continue;
                if (FaceUtil.GetFaceFamilyInstance(intElement, c.GetEndPoint(0)) != null)
                {
                    ele = intElement;
                    break;
                }
            }
            return ele;
        }
        /// <summary>
        /// Returns null when every tessellated point is collinear with the chord and there are more
        /// than two points.
        /// </summary>
        public static XYZ GetCurveNormal(Curve curve)
        {
            IList<XYZ> tessellated = curve.Tessellate();

            int ptCount = tessellated.Count;
            XYZ pt0 = tessellated[0];
            XYZ dir0 = tessellated[ptCount - 1] - pt0;
            XYZ n = null;  // normal

            // For a straight line any perpendicular works; BasisY is used when the line is near
            // vertical to avoid a zero cross product.
            if (2 == ptCount)
            {
                // dir0 is our first tangent
                n = dir0.CrossProduct((Math.Abs(dir0.X) + Math.Abs(dir0.Y) > JtUtil.TolPointOnPlane)
                  ? XYZ.BasisZ
                  : XYZ.BasisY).Normalize();
            }
            else
            {
                // Start at index 1 and assume we
                // find a sharply bending point 
                // within at most two steps.

                int i = 0;
                while (++i < ptCount - 1)
                {
                    XYZ dir1 = tessellated[i] - pt0;
                    n = dir0.CrossProduct(dir1);
                    if (!n.IsZeroLength())
                    {
                        n = n.Normalize();
                        break;
                    }
                }
            }
            return n;
        }

        public static ICollection<ElementId> ArrayCurve(Document doc, ModelCurve c, int count, double dist, XYZ dir)
        {
            ICollection<ElementId> copiedCurves = new List<ElementId>();
            // Starts at 1, so count includes the original: count 3 makes two copies at dist and
            // 2*dist.
            for (int i = 1; i < count; i++)
            {
                XYZ newDir = dir.Normalize() * dist * i;
                foreach (ElementId ele in ElementTransformUtils.CopyElement(doc, c.Id, newDir))
                {
                    copiedCurves.Add(ele);
                }
            }
            return copiedCurves;
        }
        /// <summary>
        /// Needs a non-empty list; a curve matching neither end of the last ordered curve is
        /// requeued, so curves that can never connect make this loop forever.
        /// </summary>
        public static CurveLoop OrderCurvesIntoContinuousCurveLoop(IList<Curve> crvs)
        {
            var unorderedCs = new Queue<Curve>(crvs);
            var orderedCs = new List<Curve>();
            orderedCs.Add(unorderedCs.Dequeue());
            while (unorderedCs.Any())
            {
                Curve c = unorderedCs.Dequeue();
                XYZ pt = orderedCs.Last().GetEndPoint(1);
                if (c.GetEndPoint(0).IsAlmostEqualTo(pt))
                {
                    orderedCs.Add(c);
                    continue;
                }
                if (c.GetEndPoint(1).IsAlmostEqualTo(pt))
                {
                    // Reversed so its start meets the previous end.
                    orderedCs.Add(c.CreateReversed());
                    continue;
                }
                unorderedCs.Enqueue(c);
            }
            return CurveLoop.Create(orderedCs);
        }
        public static CurveLoop CreateRectangleCurveLoopByCornerPoints(XYZ minCorner, XYZ maxCorner)
        {
            var cs = new List<Curve>();
            // Walks min corner up, across, down, back; only the X and Y of maxCorner are used, the
            // loop lies at minCorner's Z.
            cs.Add(LineUtil.CreateLineFromStartDirectionAndLenght(minCorner, XYZ.BasisY, (maxCorner.Y - minCorner.Y)));
            cs.Add(LineUtil.CreateLineFromStartDirectionAndLenght(cs[0].GetEndPoint(1), XYZ.BasisX, (maxCorner.X - minCorner.X)));
            cs.Add(LineUtil.CreateLineFromStartDirectionAndLenght(cs[1].GetEndPoint(1), XYZ.BasisY.Negate(), (maxCorner.Y - minCorner.Y)));
            cs.Add(LineUtil.CreateLineFromStartDirectionAndLenght(cs[2].GetEndPoint(1), XYZ.BasisX.Negate(), (maxCorner.X - minCorner.X)));
            return OrderCurvesIntoContinuousCurveLoop(cs);
        }

        /// <summary>
        /// Joins adjacent lines in a list of curves as long as the list is complete and only has lines that close a curve
        /// </summary>
        /// <param name="allCurves"></param>
        /// <returns></returns>
        public static CurveLoop JoinAdjacentLinesInCurves(this IList<Curve> allCurves)
        {
            IList<Curve> finalCurves = new List<Curve>();

            foreach (Curve curve in allCurves)
            {
                if (!finalCurves.Any())
                {
                    finalCurves.Add(curve);
                    continue;
                }
                Line prevLine = finalCurves.ElementAt(finalCurves.Count - 1) as Line;
                Line currLine = curve as Line;

                // Merges a line into the previous one when they join; the last condition skips a
                // result identical to the current line.
                if (currLine != null && (prevLine != null) &&
                    LineUtil.CompareLinesAndJoin(currLine, prevLine, out Line joinedLine) && joinedLine != currLine)
                {
                    finalCurves[finalCurves.Count - 1] = joinedLine;
                }
                else
                    finalCurves.Add(curve);
            }
            // The loop wraps, so the first and last lines may also join; the merged line replaces
            // the first and the last is dropped.
            Line firstLine = finalCurves.First() as Line;
            Line lastLine = finalCurves.Last() as Line;
            if (firstLine != null && lastLine != null)
            {
                if (LineUtil.CompareLinesAndJoin(firstLine, lastLine, out Line joinedLine))
                {
                    finalCurves.RemoveAt(finalCurves.Count - 1);
                    finalCurves[0] = joinedLine;
                }
            }
            return OrderCurvesIntoContinuousCurveLoop(finalCurves);
        }
        public static IList<Curve> JoinCollinearCurvesFromUnorderedList(IList<Curve> curves, double parallelTolerance)
        {
            IList<Curve> finalCurves = new List<Curve>();
            foreach (Curve currCurve in curves)
            {
                Curve testCurve = currCurve;
                // Start and end tangents of the candidate, compared with tangents of kept curves
                // at the projected end points.
                XYZ firstS = testCurve.ComputeDerivatives(0d, true).BasisX;
                XYZ firstE = testCurve.ComputeDerivatives(1d, true).BasisX;

                IList<Curve> sameCurves = new List<Curve>();
                // Iterates a copy because matching curves are removed from finalCurves inside the
                // loop.
                foreach (Curve c in finalCurves.ToList())
                {
                    double s = c.Project(testCurve.GetEndPoint(0)).Parameter;
                    XYZ crvDerivS = c.ComputeDerivatives(s, true).BasisX;

                    double e = c.Project(testCurve.GetEndPoint(1)).Parameter;
                    XYZ crvDerivE = c.ComputeDerivatives(e, true).BasisX;

                    // An end of the candidate must also lie on the kept curve, so parallel but
                    // offset curves are not joined.
                    if ((crvDerivS.IsParallel(firstS, parallelTolerance) && c.Evaluate(s, false).IsAlmostEqualTo(testCurve.GetEndPoint(0))) ||
                        (crvDerivE.IsParallel(firstE, parallelTolerance) && c.Evaluate(e, false).IsAlmostEqualTo(testCurve.GetEndPoint(1))))
                    {
                        sameCurves.Add(c);
                        finalCurves.Remove(c);
                    }
                }
                if (sameCurves.Count > 0)
                {
                    sameCurves.Add(testCurve);
                    // Spans the group's end points as projected onto the candidate curve made
                    // unbound, and always produces a Line.
                    Curve axis = testCurve.Clone();
                    axis.MakeUnbound();
                    var ends = sameCurves.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).Select(p => axis.Project(p).Parameter).ToList();
                    double min = ends.Min();
                    double max = ends.Max();
                    testCurve = Line.CreateBound(axis.Evaluate(min, false), axis.Evaluate(max, false));
                }
                finalCurves.Add(testCurve);
            }
            return finalCurves;
        }

        public static string GetWpfPathFromCurveLoops(IEnumerable<CurveLoop> loops)
        {
            //https://msdn.microsoft.com/en-us/library/ms752293.aspx

            // M for move followed by a coordinated path
            //https://msdn.microsoft.com/en-us/library/ms752294.aspx
            // Pt Path Command Z Description
            // M   M | m Z Syntax is "M ##,##". Moves to the specified point.
            // L   L | l Z Syntax is "L ##,##". Draws a line from the current point to the specified point.
            // H   H | h Z Syntax is "H ##". Draws a horizontal line from the current point to the specified X coordinate.
            // V   V | v Z Syntax is "V ##". Draws a vertical line from the current point to the specified Y coordinate.
            // A   A | a Z Syntax is "A ##,##,##,#,#,##,## ". Elliptical arc to a specified point.
            // C   C | c Z Syntax is "C ##,##,##,##,##,##". Cubic Bezier curve from the current point to the specified point.
            // Q   Q | q Z Syntax is "Q ##,##,##,##". Quadratic Bezier curve from the current point to the specified point.
            // S   S | s Z Syntax is "S ##,##,##,##". Draws a smooth cubic curve from the current point to the point specified.
            // T   T | t Z Syntax is "T ##,##". Draws a smooth quadratic curve from the current point to the point specified.
            // Z   z     Z Syntax is "z ".  Close the figure.

            StringBuilder sb = new StringBuilder();
            List<CurveLoop> lcl = new List<CurveLoop>(loops);

            foreach (CurveLoop cl in lcl)
            {
                XYZ prevpt = null;
                foreach (Curve c in cl)
                {
                    // Each curve writes an L to its end; only a loop's first curve writes the M,
                    // so loops must be continuous. Only X and Y reach the path text.
                    XYZ pt1 = c.GetEndPoint(0) * resolution;
                    XYZ pt2 = c.GetEndPoint(1) * resolution;
                    if (prevpt == null)
                    {
                        prevpt = pt1;
                        sb.Append("M" + XYZUtil.GetWpfPathPoint(pt1));
                    }
                    sb.Append("L" + XYZUtil.GetWpfPathPoint(pt2));
                }
                sb.Append("z ");
            }
            return sb.ToString();
        }
    }
}
