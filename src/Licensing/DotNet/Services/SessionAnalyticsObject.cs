/*
 * Holds session analytics fields on a shared static Instance. InitializeSessionAnalyticsObject
 * stamps the UTC start time and fills version, OS, country code and license fields from the
 * license state manager's current user. It then awaits a session-start post through
 * AnalyticsService, so it finishes only after the country-code lookup and that post. Missing user,
 * session or entitlement data falls back to "unknown", and fields it doesn't set keep their
 * initial values.
 */
using System;
using System.Threading.Tasks;
using RalveZo.Licensing.DotNet.Models;

namespace RalveZo.Licensing.DotNet.Services
{
    public class SessionAnalyticsObject
    {
        public static readonly SessionAnalyticsObject Instance = new SessionAnalyticsObject();

        public bool Expired { get; set; }

        public string StartTime { get; set; }
        public string EndTime { get; set; }

        public SessionAnalyticsObject() { }
        public async Task InitializeSessionAnalyticsObject(LicenseStateManager licenseStateManager
            , string productVersion, string dotNetParentAppVersion)
        {
            // The round-trip "o" format gives an ISO 8601 string in UTC ending in Z.
            StartTime = DateTime.UtcNow.ToString("o");
            ProductVersion = productVersion;
            OS = AnalyticsService.GetOS();
            CountryCode = await AnalyticsService.GetCountryCodeAsync();
            HostPlatformVersion = dotNetParentAppVersion;

            // Each ?. link yields null if its object is missing, and ?? then substitutes
            // "unknown".
            SessionID = licenseStateManager?.CurrentUser?.session?.session_id ?? "unknown";
            // This line and the session-start post below require a non-null licenseStateManager,
            // and the post also needs CurrentUser with a token. The surrounding lines tolerate
            // nulls.
            ProductID = licenseStateManager.ProductId.ToString();
            // app_id is an int, so the chain is null only when a link is missing; a present app_id
            // of 0 gives "0", not "unknown".
            GrantedProductID = licenseStateManager?.CurrentUser?.entitlement?.resource?.app_id.ToString() ?? "unknown";
            ProductCode = licenseStateManager?.CurrentUser?.entitlement?.metadata?.product_code ?? "unknown";

            // Send session start event to backend
            await AnalyticsService.PostSessionAnalyticsData(licenseStateManager.CurrentUser.token.access_token
                            , LicensingUrlType.LocalHostUrls, SessionAnalyticsEventType.SessionStart);
        }


        public string SessionType { get; } = "Interactive";
        public string CountryCode { get; set; } = "";
        public string ProductVersion { get; set; } = "";
        public string ProductCode { get; set; } = "";
        public string MachineFingerprint { get; set; } = "";
        public string OS { get; set; } = "";
        public string HostPlatform { get; set; } = "Revit";
        public string HostPlatformVersion { get; set; } = "";
        public string SessionID { get; set; } = "";
        public string LicenseMode { get; } = "fixed";
        public string LicenseType { get; } = "local";
        public string ProductID { get; set; } = "";
        public string GrantedProductID { get; set; } = "";
        public double GpuGflops { get; set; } = -1;
    }
}
