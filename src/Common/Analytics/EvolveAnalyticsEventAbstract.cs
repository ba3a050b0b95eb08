/*
 * Base class for analytics events. A subclass supplies the app, user, domain and project values,
 * and the constructor stamps the creation time. SerializeEvent turns every member marked
 * [JsonProperty] into JSON, then edits that text so that booleans become quoted strings and '#'
 * characters are removed.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace RalveZo.Common.Analytics
{
    public abstract class EvolveAnalyticsEventAbstract
    {
        [JsonProperty]
        protected abstract string AppName { get; }
        [JsonProperty]
        protected abstract string AppVersion { get; }
        [JsonProperty]
        protected abstract string User { get; }
        [JsonProperty]
        protected abstract string Domain { get; }
        [JsonProperty]
        protected abstract string ProjectFileName { get; }

        [JsonProperty]
        protected DateTime DateTime { get; }
        [JsonProperty]
        protected string ECategory { get; set; }
        [JsonProperty]
        protected string EDescription { get; set; }
        [JsonProperty]
        protected bool IsButtonPress { get; set; }
        [JsonProperty]
        protected string ElementsProcessedType { get; set; }
        [JsonProperty]
        protected int ElementsProcessedCount { get; set; }
        [JsonProperty]
        public static int ElementsProcessedCountStatic { get; set; }

        protected EvolveAnalyticsEventAbstract()
        {
            // The current UTC time is converted to the machine's local zone, so the event stores
            // local time.
            DateTime = DateTime.UtcNow.ToLocalTime();
        }

        /// <summary>
        /// The replacements run over the whole JSON text, so matching text inside string values
        /// changes too; {"IsButtonPress":true} becomes {"IsButtonPress":"true"}.
        /// </summary>
        protected string SerializeEvent()
        {
            var serializedEvent = JsonConvert.SerializeObject(this);
            serializedEvent = FindAndReplaceStrings(serializedEvent, "true", "\"true\"");
            serializedEvent = FindAndReplaceStrings(serializedEvent, "false", "\"false\"");
            serializedEvent = FindAndReplaceStrings(serializedEvent, "#", "");
            return serializedEvent;
        }


        /// <summary>
        /// Splitting on the search text and joining with the new text replaces every occurrence;
        /// "a#b#c" split on "#" and joined with "" gives "abc".
        /// </summary>
        private string FindAndReplaceStrings(string inputString, string strToReplace, string srtNew)
        {
            var stringParts = inputString.Split(new[] { strToReplace }, StringSplitOptions.None).ToList();
            return string.Join(srtNew, stringParts);
        }
    }
}
