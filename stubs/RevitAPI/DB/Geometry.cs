// Stand-in for the Revit API (Autodesk.Revit.DB): vectors, transforms, lines, arcs, curve loops, planes, boxes and the geometry-kernel types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit's vectors, transforms, lines, arcs and curve loops with real math, while
    /// faces, solids, references, ray casts and revolves only hold stored data or throw
    /// NotSupportedException. Curves keep a raw parameter range, which Line and Arc evaluate
    /// through At, ParameterOf and Transformed, and which Project, Intersect and the curve-loop
    /// offset build on. ElementTransformUtils moves only an element's location and, for a curve
    /// element, its curve.
    /// </summary>
    public class XYZ
    {
        internal const double Tolerance = 1e-9;

        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public static XYZ operator +(XYZ left, XYZ right) => new XYZ(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        public static XYZ operator -(XYZ left, XYZ right) => new XYZ(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        public static XYZ operator -(XYZ source) => new XYZ(-source.X, -source.Y, -source.Z);
        public static XYZ operator *(double value, XYZ right) => right.Multiply(value);
        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);
        public static XYZ operator /(XYZ left, double value) => left.Divide(value);

        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => -this;
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;
        public XYZ CrossProduct(XYZ source) => new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        public double DistanceTo(XYZ source) => (this - source).GetLength();
        public bool IsZeroLength() => GetLength() < Tolerance;
        public XYZ Normalize() { var l = GetLength(); return l < Tolerance ? Zero : Divide(l); }
        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);
        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public double AngleTo(XYZ source)
        {
            var d = Normalize().DotProduct(source.Normalize());
            return Math.Acos(Math.Max(-1, Math.Min(1, d)));
        }

        /// <summary>Angle from this vector to <paramref name="right"/> counter-clockwise about <paramref name="normal"/>, in [0, 2π).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = this - n * DotProduct(n);
            var b = right - n * right.DotProduct(n);
            var angle = Math.Atan2(a.CrossProduct(b).DotProduct(n), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public override string ToString() => "(" + X.ToString("0.000000000") + ", " + Y.ToString("0.000000000") + ", " + Z.ToString("0.000000000") + ")";
    }

    public class UV
    {
        public UV() : this(0, 0) { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public override string ToString() => "(" + U.ToString("0.000000000") + ", " + V.ToString("0.000000000") + ")";
    }

    public class Transform
    {
        public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
        private Transform() { }

        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;

        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var k = axis.Normalize();
            XYZ Rot(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var t = new Transform { BasisX = Rot(XYZ.BasisX), BasisY = Rot(XYZ.BasisY), BasisZ = Rot(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);
        public XYZ OfVector(XYZ vec) => BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;
        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
        }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            if (normal.IsZeroLength()) throw new ArgumentException("The normal must not be zero.", nameof(normal));
            return new Plane(normal, origin);
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
    }

    public class Frame
    {
        public Frame() : this(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ) { }
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ) { Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ; }
        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public bool Enabled { get; set; } = true;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV() : this(0, 0, 0, 0) { }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool Intersects(Outline other, double tolerance) =>
            MinimumPoint.X <= other.MaximumPoint.X + tolerance && other.MinimumPoint.X <= MaximumPoint.X + tolerance &&
            MinimumPoint.Y <= other.MaximumPoint.Y + tolerance && other.MinimumPoint.Y <= MaximumPoint.Y + tolerance &&
            MinimumPoint.Z <= other.MaximumPoint.Z + tolerance && other.MinimumPoint.Z <= MaximumPoint.Z + tolerance;
    }

    public enum SetComparisonResult { Disjoint, Overlap, Subset, Superset, Equal, BothEmpty, LeftEmpty, RightEmpty }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double parameter, double distance = 0) { XYZPoint = point; Parameter = parameter; Distance = distance; }
        public XYZ XYZPoint { get; }
        public double Parameter { get; }
        public double Distance { get; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> items;
        internal IntersectionResultArray(IEnumerable<IntersectionResult> items) { this.items = items.ToList(); }

        [IndexerName("ItemAt")]
        public IntersectionResult this[int index] => items[index];
        public IntersectionResult get_Item(int index) => items[index];
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class GeometryObject { }

    /// <summary>A curve. Lines and arcs compute their geometry; nothing here needs a kernel except where noted.</summary>
    public abstract class Curve : GeometryObject
    {
        internal double start, end;
        internal bool bound = true;

        public bool IsBound => bound;
        public double Length => bound ? Math.Abs(end - start) * ParameterScale : double.PositiveInfinity;
        internal virtual double ParameterScale => 1;

        /// <summary>Point at a raw parameter.</summary>
        internal abstract XYZ At(double parameter);
        internal abstract XYZ DerivativeAt(double parameter, int order);
        internal abstract Curve Transformed(Transform transform);
        internal abstract double ParameterOf(XYZ point);

        public double GetEndParameter(int index)
        {
            if (!bound) throw new InvalidOperationException("The curve is unbound.");
            return index == 0 ? start : index == 1 ? end : throw new ArgumentOutOfRangeException(nameof(index));
        }

        public XYZ GetEndPoint(int index) => At(GetEndParameter(index));
        public XYZ Evaluate(double parameter, bool normalized) => At(normalized ? start + parameter * (end - start) : parameter);

        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double raw = normalized ? start + parameter * (end - start) : parameter;
            double s = normalized ? end - start : 1;
            return new Transform(Transform.Identity) { Origin = At(raw), BasisX = DerivativeAt(raw, 1) * s, BasisY = DerivativeAt(raw, 2) * (s * s), BasisZ = DerivativeAt(raw, 3) * (s * s * s) };
        }

        public Curve Clone() => (Curve)MemberwiseClone();
        public void MakeUnbound() { bound = false; }

        public Curve CreateTransformed(Transform transform) => Transformed(transform);

        public IntersectionResult Project(XYZ point)
        {
            double p = ParameterOf(point);
            if (bound) p = Math.Max(Math.Min(start, end), Math.Min(Math.Max(start, end), p));
            var q = At(p);
            return new IntersectionResult(q, p, q.DistanceTo(point));
        }

        public abstract IList<XYZ> Tessellate();
        public abstract Curve CreateReversed();

        /// <summary>Computed for two lines; other pairs would need Revit's geometry kernel.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            // Any pair other than two lines throws here, whereas Revit's Curve.Intersect also
            // handles arcs and other curve types.
            if (!(this is Line a) || !(curve is Line b)) throw new NotSupportedException("Curve.Intersect: only line-line intersections are computed without Revit's geometry kernel.");
            return Line.IntersectLines(a, b, out resultArray);
        }

        internal bool Contains(double parameter) => !bound || (parameter >= Math.Min(start, end) - 1e-9 && parameter <= Math.Max(start, end) + 1e-9);
    }

    /// <summary>A straight line; its raw parameter is the distance from its origin along its unit direction.</summary>
    public class Line : Curve
    {
        private XYZ origin, direction;

        private Line(XYZ origin, XYZ direction, double start, double end, bool bound)
        {
            this.origin = origin; this.direction = direction; this.start = start; this.end = end; this.bound = bound;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var d = endpoint2 - endpoint1;
            // This stub only refuses points closer than 1e-6, whereas Revit refuses any line
            // shorter than its application short-curve tolerance, which is far larger.
            if (d.GetLength() < 1e-6) throw new ArgumentException("The points are too close to make a line.");
            return new Line(endpoint1, d.Normalize(), 0, d.GetLength(), true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength()) throw new ArgumentException("The direction must not be zero.", nameof(direction));
            return new Line(origin, direction.Normalize(), 0, 0, false);
        }

        public XYZ Origin => origin;
        public XYZ Direction => direction;

        internal override XYZ At(double parameter) => origin + direction * parameter;
        internal override XYZ DerivativeAt(double parameter, int order) => order == 1 ? direction : XYZ.Zero;
        internal override double ParameterOf(XYZ point) => (point - origin).DotProduct(direction);
        internal override Curve Transformed(Transform t) => new Line(t.OfPoint(origin), t.OfVector(direction).Normalize(), start, end, bound);

        public override IList<XYZ> Tessellate() => bound ? new List<XYZ> { GetEndPoint(0), GetEndPoint(1) } : throw new InvalidOperationException("An unbound line cannot be tessellated.");
        public override Curve CreateReversed() => bound ? CreateBound(GetEndPoint(1), GetEndPoint(0)) : CreateUnbound(origin, -direction);

        internal static SetComparisonResult IntersectLines(Line a, Line b, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray(new IntersectionResult[0]);
            var cross = a.direction.CrossProduct(b.direction);
            var w = b.origin - a.origin;
            if (cross.GetLength() < 1e-9)
            {
                // Parallel: disjoint unless on the same line, then compared by extent.
                if (w.CrossProduct(a.direction).GetLength() > 1e-9) return SetComparisonResult.Disjoint;
                if (!a.bound && !b.bound) return SetComparisonResult.Equal;
                double b0 = b.bound ? a.ParameterOf(b.GetEndPoint(0)) : double.NegativeInfinity, b1 = b.bound ? a.ParameterOf(b.GetEndPoint(1)) : double.PositiveInfinity;
                double bl = Math.Min(b0, b1), bh = Math.Max(b0, b1);
                double al = a.bound ? Math.Min(a.start, a.end) : double.NegativeInfinity, ah = a.bound ? Math.Max(a.start, a.end) : double.PositiveInfinity;
                if (bl > ah + 1e-9 || al > bh + 1e-9) return SetComparisonResult.Disjoint;
                if (Math.Abs(bh - ah) < 1e-9 && Math.Abs(bl - al) < 1e-9) return SetComparisonResult.Equal;
                if (bl >= al - 1e-9 && bh <= ah + 1e-9) return SetComparisonResult.Superset;
                if (al >= bl - 1e-9 && ah <= bh + 1e-9) return SetComparisonResult.Subset;
                var touch = Math.Abs(bl - ah) < 1e-9 ? ah : Math.Abs(bh - al) < 1e-9 ? al : double.NaN;
                if (!double.IsNaN(touch)) results = new IntersectionResultArray(new[] { new IntersectionResult(a.At(touch), touch) });
                return SetComparisonResult.Overlap;
            }
            // Closest points of the two lines; they meet when those coincide within both extents.
            double dd = cross.DotProduct(cross);
            double ta = w.CrossProduct(b.direction).DotProduct(cross) / dd;
            double tb = w.CrossProduct(a.direction).DotProduct(cross) / dd;
            var pa = a.At(ta);
            if (pa.DistanceTo(b.At(tb)) > 1e-9 || !a.Contains(ta) || !b.Contains(tb)) return SetComparisonResult.Disjoint;
            results = new IntersectionResultArray(new[] { new IntersectionResult(pa, ta) });
            return SetComparisonResult.Overlap;
        }
    }

    /// <summary>A circular arc; its raw parameter is the angle in radians from its X axis.</summary>
    public class Arc : Curve
    {
        private XYZ center, xAxis, yAxis;
        private double radius;

        private Arc() { }

        /// <summary>The arc through three points, from end0 to end1 passing through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            var a = end0; var b = pointOnArc; var c = end1;
            var ab = b - a; var ac = c - a;
            var n = ab.CrossProduct(ac);
            if (n.GetLength() < 1e-12) throw new ArgumentException("The points are collinear.");
            var center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n.DotProduct(n));
            var arc = new Arc { center = center, radius = center.DistanceTo(a) };
            var normal = n.Normalize();
            arc.xAxis = (a - center).Normalize();
            arc.yAxis = normal.CrossProduct(arc.xAxis);
            arc.start = 0;
            arc.end = arc.AngleOf(c);
            if (arc.end < 1e-12) arc.end = 2 * Math.PI;
            return arc;
        }

        internal override double ParameterScale => radius;

        private double AngleOf(XYZ p)
        {
            var v = p - center;
            var ang = Math.Atan2(v.DotProduct(yAxis), v.DotProduct(xAxis));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }

        internal override XYZ At(double t) => center + xAxis * (radius * Math.Cos(t)) + yAxis * (radius * Math.Sin(t));

        internal override XYZ DerivativeAt(double t, int order)
        {
            double c = Math.Cos(t + order * Math.PI / 2), s = Math.Sin(t + order * Math.PI / 2);
            return xAxis * (radius * c) + yAxis * (radius * s);
        }

        internal override double ParameterOf(XYZ point)
        {
            var a = AngleOf(point);
            return a < start ? a + 2 * Math.PI : a;
        }

        internal override Curve Transformed(Transform t) =>
            new Arc { center = t.OfPoint(center), radius = radius, xAxis = t.OfVector(xAxis).Normalize(), yAxis = t.OfVector(yAxis).Normalize(), start = start, end = end, bound = bound };

        public override IList<XYZ> Tessellate()
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(end - start) / (Math.PI / 36)));
            return Enumerable.Range(0, n + 1).Select(i => At(start + (end - start) * i / n)).ToList();
        }

        public override Curve CreateReversed() => Create(GetEndPoint(1), GetEndPoint(0), Evaluate(0.5, true));
    }

    /// <summary>Curves joined end to end; Append and Create refuse a curve that does not start where the last one ends.</summary>
    public class CurveLoop : IEnumerable<Curve>
    {
        private const double JoinTolerance = 1e-6;
        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop() { }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (var c in curves) loop.Append(c);
            return loop;
        }

        public void Append(Curve curve)
        {
            if (!curve.IsBound) throw new ArgumentException("The curve must be bound.", nameof(curve));
            if (curves.Count > 0 && !curves.Last().GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), JoinTolerance))
                throw new ArgumentException("The curve does not start where the loop ends.", nameof(curve));
            curves.Add(curve);
        }

        public int NumberOfCurves() => curves.Count;
        public bool IsOpen() => curves.Count == 0 || !curves.Last().GetEndPoint(1).IsAlmostEqualTo(curves[0].GetEndPoint(0), JoinTolerance);

        public bool HasPlane() => PlaneNormal() != null;

        /// <summary>Normal of the plane holding every tessellated point, or null.</summary>
        private XYZ PlaneNormal()
        {
            var pts = curves.SelectMany(c => c.Tessellate()).ToList();
            if (pts.Count < 3) return null;
            XYZ n = null;
            for (int i = 1; i < pts.Count && n == null; i++)
                for (int j = i + 1; j < pts.Count && n == null; j++)
                {
                    var c = (pts[i] - pts[0]).CrossProduct(pts[j] - pts[0]);
                    if (c.GetLength() > 1e-9) n = c.Normalize();
                }
            if (n == null) return null;
            return pts.All(p => Math.Abs((p - pts[0]).DotProduct(n)) < 1e-6) ? n : null;
        }

        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) => Create(loop.curves.Select(c => c.CreateTransformed(transform)).ToList());

        /// <summary>
        /// Offsets a loop of lines in the plane normal to <paramref name="normal"/>: each line moves by
        /// <paramref name="offset"/> along direction × normal and neighbours are re-joined. Arcs would need Revit's geometry kernel.
        /// </summary>
        public static CurveLoop CreateViaOffset(CurveLoop original, double offset, XYZ normal)
        {
            if (original.curves.Any(c => !(c is Line))) throw new NotSupportedException("CurveLoop.CreateViaOffset: only loops of lines are offset without Revit's geometry kernel.");
            var lines = original.curves.Cast<Line>().ToList();
            var moved = lines.Select(l => Line.CreateUnbound(l.Origin + l.Direction.CrossProduct(normal).Normalize() * offset + l.Direction * l.GetEndParameter(0), l.Direction)).ToList();
            bool closed = !original.IsOpen();
            int n = lines.Count;
            var pts = new List<XYZ>();
            for (int i = 0; i < n; i++)
            {
                if (i == 0 && !closed) { pts.Add(moved[0].Project(lines[0].GetEndPoint(0)).XYZPoint); continue; }
                var prev = moved[(i - 1 + n) % n];
                if (Line.IntersectLines(prev, moved[i], out var r) == SetComparisonResult.Overlap) pts.Add(r.get_Item(0).XYZPoint);
                else pts.Add(moved[i].Project(lines[i].GetEndPoint(0)).XYZPoint);
            }
            var result = new CurveLoop();
            for (int i = 0; i < n; i++)
            {
                if (i == n - 1 && !closed) { result.Append(Line.CreateBound(pts[i], moved[i].Project(lines[i].GetEndPoint(1)).XYZPoint)); break; }
                result.Append(Line.CreateBound(pts[i], pts[(i + 1) % n]));
            }
            return result;
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // ----- geometry-kernel types: they hold what the host stores and compute nothing themselves -----

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Undefined;
        public View View { get; set; }
    }

    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    /// <summary>Geometry of an element as the host stored it.</summary>
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;
        public GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement symbolGeometry;
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform = null) { this.symbolGeometry = symbolGeometry; Transform = transform ?? Transform.Identity; }
        public Transform Transform { get; }
        public GeometryElement GetSymbolGeometry() => symbolGeometry;

        /// <summary>The symbol geometry placed by the instance transform; moving solids needs Revit's kernel, so only an identity placement is given.</summary>
        public GeometryElement GetInstanceGeometry() => Transform.IsIdentity ? symbolGeometry : throw new NotSupportedException("GeometryInstance.GetInstanceGeometry: transforming solids needs Revit's geometry kernel.");
    }

    public class Solid : GeometryObject
    {
        public Solid(IEnumerable<Face> faces) { Faces = new FaceArray(faces); }
        public FaceArray Faces { get; }
    }

    /// <summary>A face; evaluating it needs Revit's geometry kernel unless a host subclass computes it.</summary>
    public abstract class Face : GeometryObject
    {
        /// <summary>
        /// Settable so the host can fill it in, whereas Face.Reference is read-only in Revit.
        /// </summary>
        public Reference Reference { get; set; }
        public virtual XYZ Evaluate(UV uv) => throw new NotSupportedException("Face.Evaluate needs Revit's geometry kernel.");
        public virtual XYZ ComputeNormal(UV point) => throw new NotSupportedException("Face.ComputeNormal needs Revit's geometry kernel.");
        public virtual BoundingBoxUV GetBoundingBox() => throw new NotSupportedException("Face.GetBoundingBox needs Revit's geometry kernel.");
        public virtual IntersectionResult Project(XYZ point) => throw new NotSupportedException("Face.Project needs Revit's geometry kernel.");
    }

    /// <summary>
    /// Has no members in this stub, whereas a Revit Edge can be evaluated, tessellated and asked
    /// for its curve.
    /// </summary>
    public class Edge : GeometryObject { }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> faces;
        internal FaceArray(IEnumerable<Face> faces) { this.faces = faces.ToList(); }
        public Face this[int index] => faces[index];
        public int Size => faces.Count;
        public IEnumerator GetEnumerator() => faces.GetEnumerator();
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle) =>
            throw new NotSupportedException("GeometryCreationUtilities.CreateRevolvedGeometry needs Revit's geometry kernel.");
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE, REFERENCE_TYPE_FOREIGN, REFERENCE_TYPE_INSTANCE, REFERENCE_TYPE_CUT_EDGE, REFERENCE_TYPE_MESH }

    public class Reference
    {
        public Reference(Element element) : this(element, ElementReferenceType.REFERENCE_TYPE_NONE, null) { }

        /// <summary>Host/test: a reference into an element, e.g. a picked face with the point picked on it.</summary>
        public Reference(Element element, ElementReferenceType referenceType, XYZ globalPoint)
        {
            ElementId = element.Id; ElementReferenceType = referenceType; GlobalPoint = globalPoint;
        }

        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; set; } = ElementId.InvalidElementId;
        public ElementReferenceType ElementReferenceType { get; }
        public XYZ GlobalPoint { get; }

        /// <summary>
        /// Both stable-representation calls throw here, whereas Revit turns a reference into a
        /// string and parses it back.
        /// </summary>
        public string ConvertToStableRepresentation(Document document) => throw new NotSupportedException("Reference.ConvertToStableRepresentation needs Revit's geometry kernel.");
        public static Reference ParseFromStableRepresentation(Document document, string representation) => throw new NotSupportedException("Reference.ParseFromStableRepresentation needs Revit's geometry kernel.");
    }

    public class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> items = new List<Reference>();
        public void Append(Reference reference) => items.Add(reference);
        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public enum FindReferenceTarget { Element, Face, Edge, Curve, All }

    public class ReferenceWithContext
    {
        private readonly Reference reference;
        internal ReferenceWithContext(Reference reference) { this.reference = reference; }
        public Reference GetReference() => reference;
    }

    /// <summary>Ray casting; it needs Revit's geometry kernel.</summary>
    public class ReferenceIntersector
    {
        /// <summary>
        /// The filter, target type and view are ignored and nothing is kept, whereas Revit's
        /// intersector uses them to choose which references a ray can hit.
        /// </summary>
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d) { }
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => throw new NotSupportedException("ReferenceIntersector.FindNearest needs Revit's geometry kernel.");
    }

    public static class ElementTransformUtils
    {
        /// <summary>Copies an element and moves the copy's location point or curve by the translation.</summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            document.EnsureModifiable();
            var source = document.GetElement(elementToCopy) ?? throw new ArgumentException("Element " + elementToCopy + " is not in the document.");
            var copy = source.CopyAs(source.Name);
            var t = Transform.CreateTranslation(translation);
            copy.Location = Moved(copy.Location, t, 0);
            if (copy is CurveElement ce) ce.curve = ce.curve.CreateTransformed(t);
            return new List<ElementId> { copy.Id };
        }

        /// <summary>Rotates the element's location point or curve about the axis.</summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            var e = document.GetElement(elementToRotate) ?? throw new ArgumentException("Element " + elementToRotate + " is not in the document.");
            var t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            if (e.Location == null && !(e is CurveElement)) throw new NotSupportedException("ElementTransformUtils.RotateElement: element " + e.Id + " has no location point or curve.");
            if (e.Location != null) document.Modify(() => e.Location, v => e.Location = (Location)v, Moved(e.Location, t, angle));
            if (e is CurveElement ce) document.Modify(() => ce.curve, v => ce.curve = (Curve)v, ce.curve.CreateTransformed(t));
        }

        private static Location Moved(Location l, Transform t, double angle) =>
            l is LocationPoint lp ? new LocationPoint(t.OfPoint(lp.Point), lp.Rotation + angle) :
            l is LocationCurve lc ? new LocationCurve(lc.Curve.CreateTransformed(t)) : l;
    }
}
