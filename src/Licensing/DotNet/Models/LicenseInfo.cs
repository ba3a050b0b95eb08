/*
 * License state for entitlements without a subscription_id. JsonProperty maps the snake_case keys,
 * and Status is read through a custom converter.
 */
using Newtonsoft.Json;

namespace RalveZo.Licensing.DotNet.Models
{
    public class LicenseInfo
    {
        [JsonProperty("no_floating_seats_available")]
        public bool NoFloatingSeatsAvailable { get; set; }
        
        [JsonConverter(typeof(LicenseStatusJsonConverter))]
        [JsonProperty("status")]
        public LicenseStatus Status { get; set; }
        
        [JsonProperty("trial_end")]
        public string TrialEnd { get; set; }

        [JsonConstructor]
        public LicenseInfo()
        {
        }
    }
}
