using Autodesk.Revit.DB;
using RalveZo.Revit.Geometry;

namespace RalveZo.Revit.Elements
{
    public static class WallUtil
    {
        /// <summary>
        /// The wall's first solid with faces, or null.
        /// </summary>
        public static Solid GetWallSolid(Wall w, Options opt)
        {
            foreach (GeometryObject obj in w.get_Geometry(opt))
            {
                if (obj is Solid solid && solid.Faces.Size > 0) return solid;
            }
            return null;
        }

        /// <summary>
        /// The faces of the wall's solid whose normals point most up and most down. The geometry is
        /// read with references, so both faces can be dimensioned.
        /// </summary>
        public static void GetTopAndBottomFacesOfWall(Wall w, out Face top, out Face bottom)
        {
            top = null;
            bottom = null;
            double topZ = double.MinValue, bottomZ = double.MaxValue;
            Solid solid = GetWallSolid(w, new Options { ComputeReferences = true });
            if (solid == null) return;
            foreach (Face f in solid.Faces)
            {
                double z = f.ComputeNormal(FaceUtil.GetFaceCenter(f)).Z;
                if (z > topZ) { topZ = z; top = f; }
                if (z < bottomZ) { bottomZ = z; bottom = f; }
            }
        }

        /// <summary>
        /// The length of the wall's location line, in feet.
        /// </summary>
        public static double Length(Wall w)
        {
            return ((LocationCurve)w.Location).Curve.Length;
        }
    }
}
