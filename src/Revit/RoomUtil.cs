/*
 * Reads room geometry from Revit. Rooms are collected and kept only when IsBound finds a perimeter
 * value. Boundaries come from GetBoundarySegments measured at wall finish faces. They are returned
 * either as every loop ordered into CurveLoops, or as the first loop joined and offset into one
 * CurveLoop. Both boundary methods return null when the room gives no segments.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using RalveZo.Revit.Extensions;
using RalveZo.Revit.Geometry;

using System.Collections.Generic;
using System.Linq;

namespace RalveZo.Revit
{
    /// <summary>
    /// static utility class to deal with rooms
    /// </summary>
    public static class RoomUtil
    {
        /// <summary>
        /// Get all rooms that have been placed and have a bounding area
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static IEnumerable<Room> GetAllPlacedBoundRooms(Document doc)
        {
            // collect all rooms
            FilteredElementCollector rmCollector = doc.NewCollector().WherePasses(new RoomFilter());
            // test only placed rooms
            return rmCollector.ToElements().Cast<Room>().Where(IsBound);
        }

        public static IEnumerable<CurveLoop> GetRoomBoundaries(Room rm)
        {
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions
            {
                SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish,
                StoreFreeBoundaryFaces = false
            };
            // Each inner list is one loop; its segment curves are put in order by CurveUtil before
            // becoming a CurveLoop, giving one CurveLoop per returned loop.
            var boundsSegs = rm.GetBoundarySegments(opt);
            if (boundsSegs != null && boundsSegs.Count > 0)
            {
                IList<CurveLoop> loops = new List<CurveLoop>();
                foreach (IList<BoundarySegment> bl in boundsSegs)
                {
                    IList<Curve> l = new List<Curve>();
                    foreach (BoundarySegment seg in bl)
                    {
                        l.Add(seg.GetCurve());
                    }
                    loops.Add(CurveUtil.OrderCurvesIntoContinuousCurveLoop(l));
                }
                return loops;
            }
            return null;
        }

        public static CurveLoop GetRoomOuterBoundary(Room r, double roomCropRegionOffset = 0)
        {
            SpatialElementBoundaryOptions opt = new SpatialElementBoundaryOptions
            {
                SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish,
                StoreFreeBoundaryFaces = true
            };
            var boundsSegs = r.GetBoundarySegments(opt);
            if (boundsSegs != null && boundsSegs.Count > 0)
            {
                // Only the first loop returned is used; any further loops are ignored here.
                List<BoundarySegment> seg = boundsSegs.ElementAt(0).ToList();
                List<Curve> prelimCurves = new List<Curve>();
                foreach (BoundarySegment boundarySegment in seg)
                {
                    prelimCurves.Add(boundarySegment.GetCurve());
                }

                // The offset is made in the plane whose normal is +Z; the default 0 returns the
                // joined loop on the finish line itself.
                return CurveLoop.CreateViaOffset(prelimCurves.JoinAdjacentLinesInCurves(), roomCropRegionOffset, XYZ.BasisZ);
            }

            return null;
        }

        public static bool IsBound(this Room rm)
        {
            // A room counts as bound when its perimeter parameter holds a value;
            // GetAllPlacedBoundRooms uses this as its filter.
            return rm.get_Parameter(BuiltInParameter.ROOM_PERIMETER).HasValue;
        }
    }
}
