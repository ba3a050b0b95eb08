using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalveZo.Revit.Geometry
{
    public static class FaceUtil
    {
        /// <summary>
        /// The centre of the face's UV bounding box.
        /// </summary>
        public static UV GetFaceCenter(Face f)
        {
            BoundingBoxUV bb = f.GetBoundingBox();
            return new UV((bb.Min.U + bb.Max.U) / 2, (bb.Min.V + bb.Max.V) / 2);
        }

        /// <summary>
        /// A face of the family instance that passes through the point, or null; other elements
        /// give null.
        /// </summary>
        public static Face GetFaceFamilyInstance(Element e, XYZ point)
        {
            if (!(e is FamilyInstance fi)) return null;
            foreach (Solid solid in GetSolids(fi.get_Geometry(new Options { ComputeReferences = true })))
            {
                foreach (Face f in solid.Faces)
                {
                    IntersectionResult projection = f.Project(point);
                    if (projection != null && projection.Distance < 1.0e-6) return f;
                }
            }
            return null;
        }

        private static IEnumerable<Solid> GetSolids(GeometryElement geometry)
        {
            foreach (GeometryObject obj in geometry)
            {
                if (obj is Solid solid) yield return solid;
                else if (obj is GeometryInstance instance)
                    foreach (Solid nested in GetSolids(instance.GetInstanceGeometry())) yield return nested;
            }
        }
    }
}
