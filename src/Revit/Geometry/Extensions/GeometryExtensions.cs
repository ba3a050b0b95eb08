using Autodesk.Revit.DB;
using System;

namespace RalveZo.Revit.Geometry.Extensions
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// True when the angle between the vectors is within tolerance (radians) of 0 or of pi, so
        /// opposite directions count as parallel.
        /// </summary>
        public static bool IsParallel(this XYZ v, XYZ other, double tolerance)
        {
            double angle = v.AngleTo(other);
            return angle <= tolerance || Math.PI - angle <= tolerance;
        }

        /// <summary>
        /// How far apart the two points are when measured along the vector.
        /// </summary>
        public static double DistanceToAlongVector(this XYZ from, XYZ to, XYZ vector)
        {
            return Math.Abs((to - from).DotProduct(vector.Normalize()));
        }

        public static double GetWidth(this BoundingBoxXYZ bb)
        {
            return bb.Max.X - bb.Min.X;
        }

        public static double GetHeight(this BoundingBoxXYZ bb)
        {
            return bb.Max.Y - bb.Min.Y;
        }

        public static double GetZHeight(this BoundingBoxXYZ bb)
        {
            return bb.Max.Z - bb.Min.Z;
        }

        /// <summary>
        /// Grows bb in place so it also holds other.
        /// </summary>
        public static void ExpandToContain(this BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            bb.Min = new XYZ(Math.Min(bb.Min.X, other.Min.X), Math.Min(bb.Min.Y, other.Min.Y), Math.Min(bb.Min.Z, other.Min.Z));
            bb.Max = new XYZ(Math.Max(bb.Max.X, other.Max.X), Math.Max(bb.Max.Y, other.Max.Y), Math.Max(bb.Max.Z, other.Max.Z));
        }

        /// <summary>
        /// The unit vector from the curve's start to its end.
        /// </summary>
        public static XYZ Direction(this Curve c)
        {
            return (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
        }
    }
}
