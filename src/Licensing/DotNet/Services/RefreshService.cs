/*
 * Renews the shared user's access token on a repeating timer whose interval comes from the token's
 * expires_in. Each tick posts the session id and refresh token, and a 200 response replaces the
 * token on the ChaosUser object. Anything else holding the same object sees the new token,
 * including HeartbeatService, which reads it per request. Start requires currentUser and its token
 * to be set, because it reads expires_in immediately.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalveZo.Licensing.DotNet.Models;
using Newtonsoft.Json;

namespace RalveZo.Licensing.DotNet.Services
{
    public class RefreshService
    {
        private readonly string baseUri;
        private Timer timer;
        private ChaosUser currentUser;

        public RefreshService(string baseUri, ChaosUser user)
        {
            this.baseUri = baseUri;
            this.currentUser = user;
        }

        public void Start()
        {
            // Fires one minute before expiry: expires_in 3600 gives 59 minutes, while 30 gives a
            // negative value that is clamped to zero. The interval is fixed from the first token
            // and is not recalculated after a refresh.
            var refreshTime = TimeSpan.FromSeconds(currentUser.token.expires_in) - TimeSpan.FromMinutes(1);
            if (refreshTime < TimeSpan.Zero)
            {
                // With both due time and period at zero, the timer fires once immediately and then
                // never repeats.
                refreshTime = TimeSpan.Zero;
            }

            timer = new Timer(async _ =>
            {
                // The bool result is ignored, so after a failed refresh the old token stays in
                // place until the next tick.
                await RefreshTokenAsync();
            }, null, refreshTime, refreshTime);
        }

        public void Stop()
        {
            timer?.Dispose();
        }

        private async Task<bool> RefreshTokenAsync()
        {
            var client = new HttpClient();
            // The current access token is the bearer credential, and the body carries the refresh
            // token and session id.
            var authToken = currentUser?.token.access_token;
            var refreshTokenRequest = new { session_id = currentUser?.session.session_id, refresh_token = currentUser?.token.refresh_token };
            var requestBody = JsonConvert.SerializeObject(refreshTokenRequest);
            var content = new StringContent(requestBody, Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage(HttpMethod.Post, baseUri + $"/api/v2/auth/refresh")
            {
                Content = content
            };

            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Add("Authorization", $"Bearer " + authToken);

            try
            {
                var response = await client.SendAsync(request);
                var isOkStatus = response.StatusCode == System.Net.HttpStatusCode.OK;
                var responseBody = await response.Content.ReadAsStringAsync();
                if (!isOkStatus)
                {
                    // The response body has already been read but is not used; on a non-200 status
                    // the existing token stays.
                    return false;
                }

                var newToken = JsonConvert.DeserializeObject<ChaosAuthToken>(responseBody);
                if (currentUser == null)
                {
                    return false;
                }

                // The whole token object is replaced, so refresh_token and expires_in also take
                // the server's new values.
                currentUser.token = newToken;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
