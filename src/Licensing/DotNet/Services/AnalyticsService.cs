/*
 * Gathers session details and reports a session event to the licensing API. GetOS gives the OS
 * version text and GetCountryCodeAsync gives the machine's region code. PostSessionAnalyticsData
 * turns the shared SessionAnalyticsObject.Instance into JSON, adds the event type, and posts it
 * with a bearer token to the address chosen by urlType.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RalveZo.Licensing.DotNet.Services
{
    public static class AnalyticsService
    {
        public static string GetOS()
        {
            return Environment.OSVersion.ToString();
        }

        /// <summary>
        /// The machine's region setting, e.g. "US"; nothing is looked up over the network.
        /// </summary>
        public static Task<string> GetCountryCodeAsync()
        {
            // The code follows the user's regional settings, not the machine's physical location.
            return Task.FromResult(RegionInfo.CurrentRegion.TwoLetterISORegionName);
        }

        /// <summary>
        /// Posts SessionAnalyticsObject.Instance with the event type added; failures are only
        /// written to the console.
        /// </summary>
        public static async Task PostSessionAnalyticsData(string accessToken, LicensingUrlType urlType, SessionAnalyticsEventType eventType)
        {
            try
            {
                // The analytics path is appended to whichever base address urlType selects.
                var url = LicensingService.LicensingApiBaseUrl.GetUrl(urlType) + "/api/v2/analytics/sessions";
                using (var httpClient = new HttpClient())
                {
                    var analyticsRequest = JObject.FromObject(SessionAnalyticsObject.Instance);
                    // The property is set after serialization, so it replaces any EventType
                    // already in the object, and the enum's name is sent as text, e.g.
                    // "SessionStart".
                    analyticsRequest["EventType"] = eventType.ToString();
                    var content = new StringContent(analyticsRequest.ToString(), Encoding.UTF8, "application/json");
                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = content
                    };

                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);

                    // A non-success status does not throw; it leads only to the console line
                    // below.
                    var response = await httpClient.SendAsync(request);
                    if (response.IsSuccessStatusCode)
                    {
                        return;
                    }

                    Console.WriteLine("Failed to post session analytics");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error posting session analytics: {ex.Message}");
            }
        }
    }
}
