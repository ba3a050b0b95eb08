/*
 * Keeps a licensing session alive with a timer that posts the user's session id to a heartbeat
 * endpoint every five minutes. HeartbeatFailed is raised whenever a beat does not get a 200
 * response. RelinquishLicense stops the timer and then posts to a session-end endpoint. Both
 * requests read session_id and access_token from the shared ChaosUser at send time, so a token
 * replaced on that object is used by the next request. RelinquishLicense sends nothing unless
 * Start has been called.
 */
using RalveZo.Licensing.DotNet.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RalveZo.Licensing.DotNet.Services
{
    public class HeartbeatService
    {
        private readonly string baseUri;
        private Timer timer;
        private ChaosUser currentUser;
        /// <summary>
        /// Raised on a thread-pool thread from the timer callback each time SendHeartbeat returns
        /// false, including after an exception, which also stops the timer.
        /// </summary>
        public event Action HeartbeatFailed;

        public HeartbeatService(string baseUri, ChaosUser user)
        {
            this.baseUri = baseUri;
            this.currentUser = user;
        }

        public void Start()
        {
            // A zero due time sends the first heartbeat immediately, and later beats follow every
            // five minutes.
            timer = new Timer(async _ =>
            {
                if (!(await SendHeartbeat()))
                {
                    HeartbeatFailed?.Invoke();
                }
            }, null, TimeSpan.Zero, TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Disposing the timer stops later ticks but leaves the field non-null, so
        /// RelinquishLicense still goes ahead after Stop.
        /// </summary>
        public void Stop()
        {
            timer?.Dispose();
        }

        private async Task<bool> SendHeartbeat()
        {
            var client = new HttpClient();

            var heartbeatRequest = new { session_id = currentUser?.session.session_id };
            var requestBody = JsonConvert.SerializeObject(heartbeatRequest);
            var content = new StringContent(requestBody, Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Post, baseUri + $"/api/v2/sessions/heartbeat")
            {
                Content = content
            };

            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Add("Authorization", $"Bearer " + currentUser?.token.access_token);

            try
            {
                var response = await client.SendAsync(request);
                // Only 200 counts as success, so any other status, even another 2xx, makes the
                // callback raise HeartbeatFailed.
                var isOkStatus = response.StatusCode == System.Net.HttpStatusCode.OK;
                if (!isOkStatus)
                {
                    await response.Content.ReadAsStringAsync();
                }
                return isOkStatus;
            }
            catch (Exception ex)
            {
                // Exceptions such as connection failures are written to the console and stop the
                // timer, so no more beats are sent, and false is still returned so HeartbeatFailed
                // fires.
                Console.WriteLine($"Error sending heartbeat: {ex.Message}");
                Stop();
                return false;
            }
            finally
            {
                client.Dispose();
            }
        }

        public async Task RelinquishLicense()
        {
            try
            {
                // The timer stays null until Start runs, so without Start this returns before any
                // request.
                if (timer == null)
                {
                    return;
                }

                // Heartbeats are stopped before the end request goes out.
                Stop();

                var url = baseUri + "/api/v2/sessions/end";
                using (var httpClient = new HttpClient())
                {
                    var endSessionRequest = new { session_id = currentUser?.session.session_id };
                    var requestBody = JsonConvert.SerializeObject(endSessionRequest);
                    var content = new StringContent(requestBody, Encoding.UTF8, "application/json");
                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = content
                    };

                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer " + currentUser?.token.access_token);

                    var response = await httpClient.SendAsync(request);
                    // Unlike the heartbeat, any 2xx status counts as success here. Either outcome
                    // is only written to the console, and the catch below means this method never
                    // throws.
                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine("User logged out successfully from backend");
                        return;
                    }

                    Console.WriteLine("Failed to log out user from backend");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error logging out user from backend: {ex.Message}");
            }
        }
    }
}
