using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace RalveZo.Licensing.DotNet.Models
{
    /// <summary>
    /// Reads the API's status text (e.g. "active", "trialing", "no_seats_available") into
    /// LicenseStatus, ignoring case and underscores; any other text or a non-string gives Expired.
    /// </summary>
    public class LicenseStatusJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(LicenseStatus);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var text = (reader.Value as string ?? "").Replace("_", "");
            foreach (LicenseStatus status in Enum.GetValues(typeof(LicenseStatus)))
            {
                if (string.Equals(status.ToString(), text, StringComparison.OrdinalIgnoreCase))
                {
                    return status;
                }
            }
            return LicenseStatus.Expired;
        }

        /// <summary>
        /// Writes the snake-case text, e.g. NoSeatsAvailable as "no_seats_available".
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(Regex.Replace(value.ToString(), "(?<!^)([A-Z])", "_$1").ToLowerInvariant());
        }
    }
}
