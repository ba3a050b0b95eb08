// Stand-in for CSharpAnalytics' WinFormAutoMeasurement: Start makes a client that keeps events in memory and sends nothing.
using System;

namespace CSharpAnalytics
{
    public class WinFormAutoMeasurement
    {
        public WinFormAutoMeasurement(string appName)
        {
        }

        /// <summary>
        /// Null until Start is called.
        /// </summary>
        public MeasurementClient Client { get; private set; }

        public void Start(MeasurementConfiguration config, string clientId, TimeSpan uploadInterval)
        {
            Client = new MeasurementClient(config, clientId);
        }
    }
}
