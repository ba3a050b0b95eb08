using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using RalveZo.Revit.Analytics;

namespace RalveZo.Revit.Application
{
	/// <summary>
	/// Base of the add-in's external application. Startup runs once Revit has initialized, with
	/// the session's UIApplication, after the analytics are created.
	/// </summary>
	public abstract class EvolveExternalApplication : IExternalApplication
	{
		protected abstract string GoogleAnalyticsAppId { get; }

		public EvolveRevitAnalytics Analytics { get; private set; }

		public abstract Result Startup(UIApplication uiApp);

		public abstract Result Shutdown();

		public Result OnStartup(UIControlledApplication application)
		{
			application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;
			return Result.Succeeded;
		}

		public Result OnShutdown(UIControlledApplication application)
		{
			return Shutdown();
		}

		private void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
		{
			var uiApp = new UIApplication(sender as Autodesk.Revit.ApplicationServices.Application);
			Analytics = new EvolveRevitAnalytics(uiApp, GoogleAnalyticsAppId, uiApp.ActiveAddInId.GetAddInName(), GetType().Assembly.GetName().Version.ToString());
			Startup(uiApp);
		}
	}
}
