/*
 * Looks up text note types in a document by exact name, or takes the first one found.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace RalveZo.Revit.Annotations
{
	public static class TextUtil
	{
		public static ElementId GetTextNoteTypeByName(Document doc, string name)
		{
			var collector = new FilteredElementCollector(doc);
			var ids = collector.OfClass(typeof(TextNoteType)).ToElementIds();

			foreach (var id in ids)
			{
				var txtType = doc.GetElement(id) as TextNoteType;
				if (txtType == null) continue;
				// The name comparison is case-sensitive; null is returned when no type matches.
				if (txtType.Name == name)
				{
					return id;
				}
			}
			return null;
		}

		public static ElementId GetDefaultTextNoteType(Document doc)
		{
			var collector = new FilteredElementCollector(doc);
			// First throws InvalidOperationException when the document has no text note type.
			return collector.OfClass(typeof(TextNoteType)).ToElementIds().First();
		}
	}
}
