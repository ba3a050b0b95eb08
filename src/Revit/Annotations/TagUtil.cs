/*
 * Finds tag family types and maps between tag categories and model categories by rewriting
 * built-in category names and matching them against the document's categories.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalveZo.Revit.Annotations
{
	public static class TagUtil
	{
		public static IList<FamilySymbol> GetAllTagTypesByBuiltInCategory(Document doc, BuiltInCategory bic)
		{
			var collector = new FilteredElementCollector(doc);
			// Returns every FamilySymbol in the given category, such as the tag types of one tag
			// category.
			return collector.OfClass(typeof(FamilySymbol)).OfCategory(bic).Cast<FamilySymbol>().ToList();
		}

		/// <summary>
		/// Guesses the model category name from the tag category name using three spellings.
		/// Returns BuiltInCategory.INVALID when none match.
		/// </summary>
		public static BuiltInCategory GetCategoryFromTagCategory(Document document, BuiltInCategory tagCategory)
		{
			// For OST_DoorTags the candidates are OST_Doors, OST_Door and OST_DoorSystem; Replace
			// changes every occurrence of "Tags".
			var possibleNames = new []
								{
									tagCategory.ToString().Replace("Tags", "s"),
									tagCategory.ToString().Replace("Tags", ""),
									tagCategory.ToString().Replace("Tags", "System")
								};

			// Category ids are cast to BuiltInCategory; a user category has no enum name, so its
			// number never matches.
			var cat = document.Settings.Categories.Cast<Category>().ToList()
							.Select(x => (BuiltInCategory)x.Id.IntegerValue)
							.FirstOrDefault(x => possibleNames.Contains(x.ToString()));

			// FirstOrDefault yields 0 when nothing matches.
			if (cat == 0)
				return BuiltInCategory.INVALID;

			return cat;
		}

		public static BuiltInCategory GetTagCategoryFromCategory(Document document, BuiltInCategory category)
		{
			// Replace("s", ...) changes every "s", so OST_Doors becomes OST_DoorTags; the second
			// candidate appends "Tags" and the third swaps "System" for "Tags".
			var possibleNames = new[]
								{
									category.ToString().Replace("s", "Tags"),
									category.ToString().Insert(category.ToString().Length, "Tags"),
									category.ToString().Replace("System", "Tags")
								};

			// Only tag categories are candidates, so a model category can't map to itself.
			var cat = document.Settings.Categories.Cast<Category>().ToList()
				.Where(t => t.IsTagCategory)
				.Select(x => (BuiltInCategory)x.Id.IntegerValue)
				.FirstOrDefault(x => possibleNames.Contains(x.ToString()));

			if (cat == 0)
				return BuiltInCategory.INVALID;

			return cat;
		}
	}
}
