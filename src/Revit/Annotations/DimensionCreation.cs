/*
 * Dimensions a wall's height in a section view, from its bottom face to its top face, on a
 * vertical line set beside the wall. It opens its own transaction only when the document is not
 * already modifiable, so it can also run inside a caller's open transaction.
 */
using Autodesk.Revit.DB;
using RalveZo.Revit.Elements;
using System.Linq;
using DBRevit = Autodesk.Revit.DB;
using ThirdParty.Revit;
using RalveZo.Revit.Geometry;
using Autodesk.Revit.Attributes;

namespace RalveZo.Revit.Annotations
{
	public static class DimensionCreation
	{
		/// <summary>
		/// Places the dimension on the view's right side.
		/// </summary>
		public static Dimension DimensionWallHeight(DBRevit.Wall w, ViewSection v, DimensionType dimType, double dimOffset)
		{
			return DimensionWallHeight(w, v, dimType, dimOffset, false);
		}

		public static Dimension DimensionWallHeight(DBRevit.Wall w, ViewSection v, DimensionType dimType, double dimOffset, bool dimLeft)
		{
			// ComputeReferences is needed so the wall faces carry references NewDimension can use.
			var opt = new Options
							{
								ComputeReferences = true,
								IncludeNonVisibleObjects = false,
								View = v
							};

			var wSolid = WallUtil.GetWallSolid(w, opt);
			// Without a wall solid no dimension is made and null is returned.
			if (wSolid != null)
			{
				Face topFace;
				Face bottomFace;
				WallUtil.GetTopAndBottomFacesOfWall(w, out topFace, out bottomFace);

				// get faces to dimension
				Reference topFaceRef = topFace.Reference;
				Reference bottFaceRef = bottomFace.Reference;

				var faceRefDim = new ReferenceArray();
				faceRefDim.Append(bottFaceRef);
				faceRefDim.Append(topFaceRef);

				// get the view right direction
				var vRightDir = v.RightDirection;
				if (dimLeft)
					vRightDir = XYZMath.FindLeftDirection(v.ViewDirection);


				var bottomFaceCenter = FaceUtil.GetFaceCenter(bottomFace);

				// The line passes through the bottom face centre moved sideways by half the wall
				// length plus dimOffset; a wall of length 10 with offset 2 puts it 7 units from
				// the centre, running along the view's up direction.
				Line line = Line.CreateUnbound(
														bottomFace.Evaluate(bottomFaceCenter) +
														vRightDir * WallUtil.Length(w) / 2 +
														vRightDir * dimOffset,
														v.UpDirection);

				Document doc = w.Document;

				Dimension dim = null;
				using (Transaction t = new Transaction(doc))
				{
					// When a caller already holds an open transaction, none is started and nothing
					// is committed here.
					if (doc.IsModifiable == false)
					{
						t.Start("Dimension Wall Height");
					}

					dim = doc.Create.NewDimension(v, line, faceRefDim, dimType);
					if (t.HasStarted())
						t.Commit();
				}
				return dim;
			}
			return null;
			
		}

	}
}
