/*
 * Builds or adjusts Revit bounding boxes: from two arbitrary corners, as the union of elements'
 * boxes in a view, or by pushing one corner along a face normal. It also finds a box's center. The
 * methods are independent and share no state.
 */
using Autodesk.Revit.DB;
using RalveZo.Revit.Geometry.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdParty.Revit;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace RalveZo.Revit.Geometry
{
    public static class BoundingBoxUtil
    {
        public static BoundingBoxXYZ ConstructBoundingBoxFromTwoPoints(XYZ pt1, XYZ pt2, out XYZ finalMin, out XYZ finalMax)
        {
            // Each axis is sorted separately, so any two opposite corners work. For example,
            // (5,0,2) and (1,3,-1) give min (1,0,-1) and max (5,3,2).
            double minX = pt1.X < pt2.X ? pt1.X : pt2.X;
            double minY = pt1.Y < pt2.Y ? pt1.Y : pt2.Y;
            double minZ = pt1.Z < pt2.Z ? pt1.Z : pt2.Z;

            XYZ min = new XYZ(minX, minY, minZ);
            finalMin = min;

            double maxX = pt1.X > pt2.X ? pt1.X : pt2.X;
            double maxY = pt1.Y > pt2.Y ? pt1.Y : pt2.Y;
            double maxZ = pt1.Z > pt2.Z ? pt1.Z : pt2.Z;

            XYZ max = new XYZ(maxX, maxY, maxZ);
            finalMax = max;

            BoundingBoxXYZ newBB = new BoundingBoxXYZ();
            newBB.Max = finalMax;
            // The out values are the same points the box uses as Min and Max.
            newBB.Min = finalMin;

            return newBB;
        }
        public static XYZ GetBoundingBoxCenter(BoundingBoxXYZ bb)
        {
            double halfWidth = bb.GetWidth() / 2;
            double halfheight = bb.GetHeight() / 2;
            double halfzHeight = bb.GetZHeight() / 2;

            XYZ bbmax = bb.Max;
            // The center is Max minus half of GetWidth, GetHeight and GetZHeight. If these return
            // 4, 2 and 2 and Max is (4,6,2), the result is (2,5,1).
            double ctMaxX = bbmax.X - halfWidth;
            double ctMaxY = bbmax.Y - halfheight;
            double ctMaxZ = bbmax.Z - halfzHeight;

            return new XYZ(ctMaxX, ctMaxY, ctMaxZ);
        }
        /// <summary>
        /// returns the adjusted original bounding box to include the adjancancy of the original wall to new joined wall(s)
        /// use this to find a more accurate adjacent face as the original face will only find one face 
        /// </summary>
        /// <param name="originalBoundingBox"></param>
        /// <param name="joinedFace"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ AdjustBoundingBoxPerJoinedWalls(BoundingBoxXYZ originalBoundingBox, Face joinedFace, double distanceAway)
        {
            UV centerFace = FaceUtil.GetFaceCenter(joinedFace);
            XYZ normalfaceWall = joinedFace.ComputeNormal(centerFace);
            XYZ maxBB = originalBoundingBox.Max;
            XYZ minBB = originalBoundingBox.Min;

            // The normal and the point are both taken at the face's center UV.
            XYZ pt = joinedFace.Evaluate(centerFace);

            double ptMaxDisance = pt.DistanceTo(maxBB);
            double ptMinDistance = pt.DistanceTo(minBB);

            XYZ maxBBAdjust = maxBB;
            XYZ minBBAdjust = minBB;

            // Only the corner nearer the face center moves, with ties going to Max. It moves
            // distanceAway along the unit normal: Max (10,0,3) with normal (1,0,0) and distance 2
            // becomes (12,0,3).
            if (ptMaxDisance <= ptMinDistance)
            {
                maxBBAdjust = maxBB + distanceAway * normalfaceWall.Normalize();
            }
            else
            {
                minBBAdjust = minBB + distanceAway * normalfaceWall.Normalize();
            }
            BoundingBoxXYZ newBB = new BoundingBoxXYZ();
            newBB.Enabled = true;
            newBB.Max = maxBBAdjust;
            newBB.Min = minBBAdjust;

            return newBB;
        }
        public static BoundingBoxXYZ MakeBoundingBoxFromElements(View v, IList<Element> elements)
        {
            Element first = elements.FirstOrDefault();
            IEnumerable<Element> rest = elements.Skip(1);
            // The first element's view box is expanded in place by every remaining element's box,
            // and that same object is returned.
            BoundingBoxXYZ fullView = first.get_BoundingBox(v);

            foreach (Element ele in rest)
            {
                fullView.ExpandToContain(ele.get_BoundingBox(v));
            }

            return fullView;
        }
    }
}
