using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveZo.Revit.Application
{
	/// <summary>
	/// Base of every ribbon command; Revit's call is handed to Execute(UIApplication).
	/// </summary>
	public abstract class EvolveRevitCommand : IExternalCommand
	{
		/// <summary>
		/// Manifest-resource name of the ribbon icon; null means the button has no image.
		/// </summary>
		public virtual string IconPath { get; }

		public abstract Result Execute(UIApplication uiapp);

		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			return Execute(commandData.Application);
		}
	}
}
