/*
 * Makes a command available in every state, including when no document is open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveZo.Revit.Application.CommandAvailability
{
	public class ZeroDocStateAvailability : IExternalCommandAvailability
	{
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return true;
		}
	}
}
