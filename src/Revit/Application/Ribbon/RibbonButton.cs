using System;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using RalveZo.Revit.Application.CommandAvailability;

namespace RalveZo.Revit.Application.Ribbon
{
	/// <summary>
	/// A push button; RibbonHelper casts it to the PushButtonData that Revit adds.
	/// </summary>
	public abstract class RibbonButton : RibbonItem
	{
		protected abstract PushButtonData CreatePushButtonData();

		public static explicit operator PushButtonData(RibbonButton button)
		{
			return button.CreatePushButtonData();
		}
	}

	/// <summary>
	/// The push button that runs command class T.
	/// </summary>
	public class RibbonButton<T> : RibbonButton where T : EvolveRevitCommand, new()
	{
		protected override PushButtonData CreatePushButtonData()
		{
			var data = new PushButtonData(typeof(T).FullName, Text, typeof(T).Assembly.Location, typeof(T).FullName)
			{
				ToolTip = Tooltip,
				AvailabilityClassName = typeof(ZeroDocStateAvailability).FullName
			};

			// Where WPF cannot load (Mono), neither can WPF imaging nor a command class holding a WPF
			// type; the button then has no image.
			try
			{
				var iconPath = new T().IconPath;
				if (iconPath != null)
					SetLargeImage(data, iconPath);
			}
			catch (Exception)
			{
			}

			return data;
		}

		/// <summary>
		/// The only place the WPF imaging types are named.
		/// </summary>
		private static void SetLargeImage(PushButtonData data, string iconPath)
		{
			using (var stream = typeof(T).Assembly.GetManifestResourceStream(iconPath))
			{
				data.LargeImage = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
			}
		}
	}
}
