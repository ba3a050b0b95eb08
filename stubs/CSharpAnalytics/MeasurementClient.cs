// Stand-in for the CSharpAnalytics measurement client: tracked events are kept in memory, never uploaded.
using System.Collections.Generic;

namespace CSharpAnalytics
{
    public class MeasurementClient
    {
        public MeasurementClient(MeasurementConfiguration configuration, string clientId)
        {
            Configuration = configuration;
            ClientId = clientId;
        }

        public MeasurementConfiguration Configuration { get; }
        public string ClientId { get; }
        public List<(string Action, string Category, string Label, int Value, bool NonInteraction)> TrackedEvents { get; } =
            new List<(string Action, string Category, string Label, int Value, bool NonInteraction)>();

        public void TrackEvent(string action, string category, string label, int value, bool nonInteraction)
        {
            TrackedEvents.Add((action, category, label, value, nonInteraction));
        }
    }
}
