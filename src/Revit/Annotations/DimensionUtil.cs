/*
 * Helpers for dimensions: creating a dimension string, listing dimension types and estimating the
 * box a dimension segment's text covers.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using RalveZo.Revit.Geometry.Extensions;

namespace RalveZo.Revit.Annotations
{
	public static class DimensionUtil
	{
		public static void CreateDimensionString(View view, Line dimLine, ReferenceArray references)
		{
			var doc = view.Document;

			// A transaction is opened and committed only when the caller has none open.
			var startsOwnTransaction = !doc.IsModifiable;
			using (var t = new Transaction(doc, "Adding Dimensions"))
			{
				if (startsOwnTransaction)
					t.Start();
				doc.Create.NewDimension(view, dimLine, references);
				if (startsOwnTransaction)
					t.Commit();
			}
		}

		public static IList<DimensionType> GetAllDimensionTypes(Document doc)
		{
			var collector = new FilteredElementCollector(doc);
			return collector.OfClass(typeof(DimensionType)).WhereElementIsElementType().ToElements().Cast<DimensionType>().ToList();
		}

		/// <summary>
		/// Min steps back from the text point by lenPerVec along dimDir; Max steps forward the same
		/// and 2·lenDimVec along the perpendicular. With text at the origin, dimDir X,
		/// perpendicular Y, lenPerVec 1 and lenDimVec 0.5, the box is (-1,0,0) to (1,1,0).
		/// </summary>
		public static BoundingBoxXYZ GetDimensionSegmentBox(View v, DimensionSegment dimSeg, XYZ dimDir)
		{
			XYZ txtPt = dimSeg.TextPosition;
			XYZ leadPt = dimSeg.LeaderEndPosition;

			// get perpendicular vector to dim direction
			var perVec = dimDir.CrossProduct(-v.ViewDirection);
			var lenPerVec = txtPt.DistanceToAlongVector(leadPt, perVec);
			var lenDimVec = txtPt.DistanceToAlongVector(leadPt, dimDir);
			var minPt = txtPt - dimDir*lenPerVec;
			var maxPt = txtPt + dimDir*lenPerVec + perVec*2*lenDimVec;
			return new BoundingBoxXYZ { Min = minPt, Max = maxPt };
		}
	}
}
