/*
 * Exercises the licensing client's HTTP calls against localhost in two ways: through
 * RefusingLicensingServer, which records each request line and refuses it, or through a one-shot
 * HttpListener on the same URL that returns a chosen status and body. The tests pin down how error
 * text is drawn from answers and how a session start answer becomes a session plus a licence or
 * entitlement object. They also check how licence statuses read and write as JSON, and how the
 * state manager starts, ends and clears its heartbeat and refresh services.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LicensingServer;
using Newtonsoft.Json;
using RalveZo.Licensing.DotNet;
using RalveZo.Licensing.DotNet.Models;
using RalveZo.Licensing.DotNet.Services;
using Xunit;

namespace Bento.Tests
{
    /// <summary>The licensing client against localhost (jobs 3 and 4): the refusing stand-in or fixed answers.</summary>
    public class LicensingTests
    {
        /// <summary>
        /// Every call here targets the local URLs, the address RefusingLicensingServer.Url listens
        /// on.
        /// </summary>
        private const LicensingUrlType Local = LicensingUrlType.LocalHostUrls;

        /// <summary>Starts session start against a listener on the stand-in's address that gives one fixed answer.</summary>
        private static async Task<(Result<Tuple<Session, object>> result, string request)> SessionStartAnswered(int status, string body)
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(RefusingLicensingServer.Url);
                listener.Start();
                // The call starts before the listener is awaited, so its request is already on its
                // way; awaiting the call first would leave nothing to answer it.
                var call = LicensingService.GetSessionAndEntitlement(ProductIds.Bento, "token-1", Local);
                var context = await listener.GetContextAsync();
                // Joins method, path and Authorization header into one string, e.g. "POST
                // /api/v2/sessions/start Bearer token-1".
                var request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Request.Headers["Authorization"];
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response completes the answer, so the pending call can finish and be
                // awaited below.
                context.Response.Close();
                return (await call, request);
            }
        }

        private static void WaitFor(RefusingLicensingServer server, string request)
        {
            // Polls up to 100 times at 50 ms, about five seconds, because heartbeat and refresh
            // requests arrive without the test awaiting them; the assert then fails if the request
            // never came.
            for (int i = 0; i < 100 && !server.Requests.Contains(request); i++)
                Thread.Sleep(50);
            Assert.Contains(request, server.Requests);
        }

        [Fact]
        public async Task LicensingService_RefusedSignInFails()
        {
            using (var server = new RefusingLicensingServer())
            {
                server.Start();

                var token = await LicensingService.GetTokenFromCode("code-1", Local);
                var info = await LicensingService.GetUserInfo("token-1", Local);
                var session = await LicensingService.GetSessionAndEntitlement(ProductIds.Bento, "token-1", Local);

                Assert.Equal("Error when trying to retrieve Chaos SSO auth token: Unable to retrieve token", token.Error);
                Assert.Null(token.Value);
                Assert.Equal("Error when trying to retrieve Chaos user info: Unable to retrieve user info", info.Error);
                Assert.False(session.Success);
                Assert.Equal(RefusingLicensingServer.RefusalMessage, session.Error);
                // The server keeps requests in arrival order: token, then user info, then session
                // start.
                Assert.Equal(new[] { "POST /api/v2/auth/token", "GET /api/v2/auth/user_info", "POST /api/v2/sessions/start" }, server.Requests);
            }

            // Once the server is disposed nothing listens, so the error keeps the same prefix but
            // carries connection failure text instead of the refusal.
            var unreachable = await LicensingService.GetTokenFromCode("code-1", Local);
            Assert.False(unreachable.Success);
            Assert.StartsWith("Error when trying to retrieve Chaos SSO auth token: ", unreachable.Error);
            Assert.NotEqual("Error when trying to retrieve Chaos SSO auth token: Unable to retrieve token", unreachable.Error);
        }

        /// <summary>
        /// The rows fix the order in which error text is chosen: a string message, else the first
        /// of messages, else a string error, else a fixed session text. A body that isn't JSON
        /// comes back as is, and an empty 200 body counts as an invalid format.
        /// </summary>
        [Theory]
        [InlineData(401, "{\"message\":\"m\",\"messages\":[\"ms\"],\"error\":\"e\"}", "m")]
        [InlineData(403, "{\"message\":7,\"messages\":[\"ms\"],\"error\":\"e\"}", "ms")]
        [InlineData(409, "{\"messages\":[],\"error\":\"e\"}", "e")]
        [InlineData(500, "{\"error\":{\"code\":1}}", "Error when trying to retrieve Chaos session and entitlement: Unable to retrieve user's session.")]
        [InlineData(502, "Bad gateway", "Bad gateway")]
        [InlineData(200, "", "Error when trying to retrieve Chaos session and entitlement: Invalid response format.")]
        public async Task GetSessionAndEntitlement_ErrorAnswers(int status, string body, string error)
        {
            var (result, request) = await SessionStartAnswered(status, body);

            Assert.False(result.Success);
            Assert.Equal(error, result.Error);
            Assert.Equal("POST /api/v2/sessions/start Bearer token-1", request);
        }

        [Fact]
        public async Task GetSessionAndEntitlement_AnswersGivingNoGrant()
        {
            // A 204 with no body still counts as success, with no session and a licence info whose
            // status is Expired.
            var (noContent, _) = await SessionStartAnswered(204, "");
            Assert.True(noContent.Success);
            Assert.Null(noContent.Value.Item1);
            Assert.Equal(LicenseStatus.Expired, Assert.IsType<LicenseInfo>(noContent.Value.Item2).Status);

            // Extra entitlement fields such as no_floating_seats_available don't stop the status
            // being read into a licence info.
            var (seats, _) = await SessionStartAnswered(200, "{\"session\":{\"session_id\":\"s-1\"},\"entitlement\":{\"no_floating_seats_available\":\"abc\",\"status\":\"no_seats_available\"}}");
            Assert.Equal("s-1", seats.Value.Item1.session_id);
            Assert.Equal(LicenseStatus.NoSeatsAvailable, Assert.IsType<LicenseInfo>(seats.Value.Item2).Status);

            // With subscription fields and no session, the second item is the entitlement type
            // instead, carrying quantity 2.
            var (subscription, _) = await SessionStartAnswered(200, "{\"entitlement\":{\"subscription_id\":null,\"usage\":\"x\",\"quantity\":2}}");
            Assert.Null(subscription.Value.Item1);
            Assert.Equal(2, Assert.IsType<ChaosEntitlement>(subscription.Value.Item2).quantity);
        }

        /// <summary>
        /// Reading ignores case and maps an unknown string or a number to Expired; writing gives
        /// lower snake case in every row.
        /// </summary>
        [Theory]
        [InlineData("\"no_seats_available\"", LicenseStatus.NoSeatsAvailable, "no_seats_available")]
        [InlineData("\"TOO_MANY_SESSIONS\"", LicenseStatus.TooManySessions, "too_many_sessions")]
        [InlineData("\"suspended\"", LicenseStatus.Expired, "expired")]
        [InlineData("1", LicenseStatus.Expired, "expired")]
        public void LicenseStatusJsonConverter_ReadsAndWritesStatus(string json, LicenseStatus status, string written)
        {
            var info = JsonConvert.DeserializeObject<LicenseInfo>("{\"status\":" + json + "}");

            Assert.Equal(status, info.Status);
            Assert.Contains("\"status\":\"" + written + "\"", JsonConvert.SerializeObject(info));
        }

        [Fact]
        public async Task LicenseStateManager_EndsServicesAndClearsUser()
        {
            using (var server = new RefusingLicensingServer())
            {
                server.Start();
                // A token with zero lifetime; the test then waits for a refresh request to reach
                // the server.
                var token = new ChaosAuthToken { access_token = "token-1", expires_in = 0 };
                var manager = new LicenseStateManager(ProductIds.Bento, IntPtr.Zero, Local)
                {
                    CurrentUser = new ChaosUser { token = token, session = new Session { session_id = "s-1" } },
                    License = new LicenseInfo { Status = LicenseStatus.Expired }
                };

                manager.StartHeartbeatAndRefreshServices();
                WaitFor(server, "POST /api/v2/sessions/heartbeat");
                WaitFor(server, "POST /api/v2/auth/refresh");
                // Ending the services sends a session end request and sets both service properties
                // to null.
                manager.EndHeartbeatAndRefreshServices();
                WaitFor(server, "POST /api/v2/sessions/end");
                await AnalyticsService.PostSessionAnalyticsData("token-1", Local, SessionAnalyticsEventType.SessionStart);

                Assert.Equal("POST /api/v2/analytics/sessions", server.Requests.Last());
                Assert.Null(manager.HeartbeatService);
                Assert.Null(manager.RefreshService);
                // The refused refresh leaves the original token object in place.
                Assert.Same(token, manager.CurrentUser.token);
                // Only this call removes the user and the licence; ending the services alone keeps
                // them.
                manager.ClearCurrentUserAndLicenseData();
                Assert.Null(manager.CurrentUser);
                Assert.Null(manager.License);
                Assert.False(manager.IsLoggedIn);
            }
        }
    }
}
