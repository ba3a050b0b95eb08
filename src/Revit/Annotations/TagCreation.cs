using Autodesk.Revit.DB;
using RalveZo.Revit.Exceptions;
using System;

namespace RalveZo.Revit.Annotations
{
	public static class TagCreation
	{
		/// <summary>
		/// With a null fmInsta no tag is made, the empty transaction commits and null is returned.
		/// </summary>
		public static Element TagCreate(View view, Element tagType, Element fmInsta, bool leader, TagOrientation orientation, LeaderEndCondition condition, XYZ tgPoint, XYZ leaderEndPoint)
		{
			IndependentTag newTag = null;
			using (var t = new Transaction(view.Document))
			{
				try
				{
					t.Start("Create a new tag");
					if (fmInsta != null)
					{
						var reference = new Reference(fmInsta);
						newTag = IndependentTag.Create(view.Document, tagType.Id, view.Id, reference, leader, orientation, tgPoint);

						if (leader)
						{
							//move the head to the location of the insertPoint
							newTag.TagHeadPosition = tgPoint;
							// The end condition is set only when the tag accepts it; otherwise the tag keeps
							// its default. Only a free leader end is moved, an attached one stays on the element.
							if (newTag.CanLeaderEndConditionBeAssigned(condition))
							{
								newTag.LeaderEndCondition = condition;
								if (condition == LeaderEndCondition.Free)
								{
									newTag.SetLeaderEnd(reference, leaderEndPoint);
								}
							}
						}

					}
					t.Commit();
					return newTag;
				}
				catch (Exception e)
				{
					if (t.HasStarted())
					{
						t.RollBack();
					}
					throw new RalveZoRevitException($"Could not create Tag of type {tagType.Category}.", e);
				}
			}
		}

		public static Element RoomTagCreate(View view, Element tagType, Element fmInsta, XYZ tgPoint)
		{
			Element roomTag = null;

			using (var t = new Transaction(view.Document))
			{
				try
				{
					t.Start("Creating a new room tag");
					if (fmInsta != null)
					{
						// The room tag is placed using only X and Y of tgPoint; Z is dropped.
						roomTag = view.Document.Create.NewRoomTag(new LinkElementId(fmInsta.Id), new UV(tgPoint.X, tgPoint.Y), view.Id);
						// With no tagType the room tag keeps the default type.
						if (tagType != null)
						{
							roomTag.ChangeTypeId(tagType.Id);
						}
					}
					t.Commit();
					return roomTag;
				}
				catch (Exception e)
				{
					if (t.HasStarted())
					{
						t.RollBack();
					}
					throw new RalveZoRevitException("Could not create RoomTag", e);
				}
			}
		}
	}
}
