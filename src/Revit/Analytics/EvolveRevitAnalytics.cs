/*
 * Gathers user, domain and Revit version details once at construction, then starts a measurement
 * client that later events are sent through. The constructor must fill these properties before
 * starting the client, because the client's configuration and user id are built from them. Each
 * TriggerAnalyticsEvent call builds a nested event that copies the properties, serializes itself
 * to JSON and sends it. Elements processed between events add up in a static counter on the base
 * event class, which every sent event resets to zero.
 */
using System;
using Autodesk.Revit.UI;
using CSharpAnalytics;
using Newtonsoft.Json;
using System.Security.Principal;
using RalveZo.Common.Analytics;
using System.Net.NetworkInformation;
using RalveZo.Revit.Application.Ribbon;

namespace RalveZo.Revit.Analytics
{
	[JsonObject]
	public class EvolveRevitAnalytics
	{
		/// <summary>
		/// Stays null if LoadAnalytics throws before assigning it; the event's send call then
		/// throws inside its own try block and nothing is recorded.
		/// </summary>
		protected internal WinFormAutoMeasurement WfAutoMeasure { get; set; }
		public string AppName { get; }
		public string AppVersion { get; }
		public string CurrentUser { get; internal set; }
		public string Domain { get; internal set; }
		public string RevitVersion { get; internal set; }
		public string RevitVersionYear { get; internal set; }

		/// <summary>
		/// uiApp may be null: the Revit version properties then stay null and the user is the OS
		/// account name alone.
		/// </summary>
		public EvolveRevitAnalytics(UIApplication uiApp, string googleAnalyticsAppId, string appName, string appVersion)
		{
			AppName = appName;
			AppVersion = appVersion;

			// Must run before LoadAnalytics, which reads RevitVersion and CurrentUser.
			LoadAnalyticProperties(uiApp);
			LoadAnalytics(googleAnalyticsAppId);
		}

		public void TriggerAnalyticsEvent(string category, string description, bool isButton, string elemProcessedType = null, int elemProcessedCount = 0)
		{
			// The event sends itself from its constructor, so the created object is not kept.
			new EvolveRevitAnalyticsEvent(this, category, description, isButton, elemProcessedType, elemProcessedCount);
		}

		public static void IncreaseStaticMemberCounter(int amountToAdd = 1)
		{
			// Shared by all instances; the next event resets it to zero after sending, whether or
			// not the send succeeded.
			EvolveAnalyticsEventAbstract.ElementsProcessedCountStatic += amountToAdd;
		}

		private string GetDomainName()
		{
			var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;

			// An empty domain name is reported as "NONE".
			return domainName == "" ? "NONE" : domainName;
		}

		private void LoadAnalyticProperties(UIApplication uiApp)
		{
			if (uiApp != null)
			{
				RevitVersion = uiApp.Application.VersionBuild;
				RevitVersionYear = uiApp.Application.VersionNumber;
			}
			CurrentUser = GetAnalyticsUser(uiApp);
			Domain = GetDomainName();
		}

		private string GetAnalyticsUser(UIApplication uiApp)
		{
			var currentUser = WindowsIdentity.GetCurrent().Name;
			if (uiApp != null)
				currentUser = $"OS: {currentUser} | RVT: {uiApp.Application.Username}";

			return currentUser;
		}

		private void LoadAnalytics(string googleAnalyticsAppId)
		{
			try
			{
				WfAutoMeasure = new WinFormAutoMeasurement(AppName ?? "");
				// The tracked application name joins AppName and the Revit build with " | "; a
				// null build leaves the name ending in " | ".
				var config = new MeasurementConfiguration(googleAnalyticsAppId, AppName + " | " + RevitVersion, AppVersion);
				var interval = new TimeSpan(0, 0, 5);
				// The client IP is sent without anonymization.
				config.AnonymizeIp = false;
				WfAutoMeasure.Start(config, CurrentUser, interval);
				
			}
			catch (Exception e)
			{
				var msg = e.Message;
			}
		}

		[JsonObject]
		private class EvolveRevitAnalyticsEvent : EvolveAnalyticsEventAbstract
		{
			[JsonProperty]
			protected override string ProjectFileName => "";

			[JsonProperty]
			protected override string AppName { get; }
			[JsonProperty]
			protected override string AppVersion { get; }
			[JsonProperty]
			protected string ProgramVersion { get; }
			[JsonProperty]
			protected string ProgramVersionYear { get; }
			[JsonProperty]
			protected override string User { get; }
			[JsonProperty]
			protected override string Domain { get; }

			internal EvolveRevitAnalyticsEvent(EvolveRevitAnalytics a, string category, string description, bool isButton, string elemProcessedType = null, int elemProcessedCount = 0)
			{
				AppName = a.AppName;
				AppVersion = a.AppVersion;
				ProgramVersion = a.RevitVersion;
				ProgramVersionYear = a.RevitVersionYear;
				User = a.CurrentUser;
				Domain = a.Domain;
				ECategory = category;
				EDescription = description;
				IsButtonPress = isButton;
				ElementsProcessedType = elemProcessedType;
				ElementsProcessedCount = elemProcessedCount;

				try
				{
					// Sends the serialized event JSON together with the category and the user,
					// with a value of 1.
					a.WfAutoMeasure.Client.TrackEvent(SerializeEvent(), ECategory, User, 1, false);
				}
				catch (Exception e)
				{
					var msg = e.Message;
				}

				// Runs after the send attempt, even a failed one.
				ElementsProcessedCountStatic = 0;
			}
		}
	}
}
