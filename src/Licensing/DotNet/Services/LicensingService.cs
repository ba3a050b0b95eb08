/*
 * Static client for the licensing backend. It exchanges an OAuth authorization code for a token,
 * fetches the user's profile, and starts a session that returns the session together with an
 * entitlement. Each call builds its endpoint from LicensingApiBaseUrl for the given
 * LicensingUrlType and uses its own HttpClient. Each wraps the outcome in a Result whose error
 * text starts with a call-specific prefix, so network and parse failures come back as failed
 * results rather than exceptions. The profile and session calls take the access token and send it
 * as a bearer header.
 */
using RalveZo.Licensing.DotNet.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RalveZo.Licensing.DotNet.Services
{
    public static class LicensingService
    {
        /// <summary>
        /// Every request in this class starts from this base. The login and logout sets below are
        /// not used here and are exposed for callers.
        /// </summary>
        public static LicensingUrl LicensingApiBaseUrl { get; } = new LicensingUrl(
            productionUrl: "https://licensingservice.example",
            liveTestUrl: "https://test.licensingservice.example",
            localHostUrl: "http://localhost:8085");

        /// <summary>
        /// For login and logout, the local-host and live-test entries hold the same URL.
        /// </summary>
        public static LicensingUrl ChaosLoginBaseUrl { get; } = new LicensingUrl(
            productionUrl: "https://api.chaos.com/services/oauth2/oauth/authorize",
            liveTestUrl: "https://dev.api.chaos.com/services/oauth2/oauth/authorize",
            localHostUrl: "https://dev.api.chaos.com/services/oauth2/oauth/authorize");

        public static LicensingUrl ChaosLogoutBaseUrl { get; } = new LicensingUrl(
            productionUrl: "https://accounts.chaos.com/logout",
            liveTestUrl: "https://dev.accounts.chaos.com/logout",
            localHostUrl: "https://dev.accounts.chaos.com/logout");

        private const string ChaosAuthLoginUrlDev = "https://dev.api.chaos.com/services/oauth2/oauth/authorize";
        private const string ChaosAuthLoginUrlProd = "https://api.chaos.com/services/oauth2/oauth/authorize";
        private const string ChaosAuthLogoutUrlDev = "https://dev.accounts.chaos.com/logout";
        private const string ChaosAuthLogoutUrlProd = "https://accounts.chaos.com/logout";

        /// <summary>
        /// Exchanges an authorization code for a ChaosAuthToken. Only a 200 response is
        /// deserialized; any other status gives a generic failure that leaves out the response
        /// body.
        /// </summary>
        public static async Task<Result<ChaosAuthToken>> GetTokenFromCode(string code, LicensingUrlType urlType)
        {
            var errorPrefix = "Error when trying to retrieve Chaos SSO auth token: ";
            try
            {
                string url = LicensingApiBaseUrl.GetUrl(urlType) + "/api/v2/auth/token";
                // In an OAuth authorization-code exchange, redirect_uri must match the one used
                // when the code was requested, or the server rejects the exchange.
                var requestObj = new
                {
                    code = code,
                    redirect_uri = "http://localhost:8080"
                };

                var requestBody = JsonConvert.SerializeObject(requestObj);

                using (var httpClient = new HttpClient())
                {
                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = new StringContent(requestBody, Encoding.UTF8, "application/json")
                    };

                    var response = await httpClient.SendAsync(request);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // If a 200 body isn't valid token JSON, DeserializeObject throws and the
                        // catch reports it. A body of JSON null yields a success whose Value is
                        // null.
                        return Result<ChaosAuthToken>.CreateSuccessfulResult(
                            JsonConvert.DeserializeObject<ChaosAuthToken>(responseContent));
                    }
                    else
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        return Result<ChaosAuthToken>.CreateFailedResult(errorPrefix +
                            $"Unable to retrieve token");
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection failures, timeouts and parse errors become failed results whose text
                // is the prefix followed by the exception message.
                return Result<ChaosAuthToken>.CreateFailedResult(errorPrefix + ex.Message);
            }
        }

        /// <summary>
        /// Fetches the profile with a bearer-authorized GET and follows the same rules as
        /// GetTokenFromCode: only 200 is deserialized, other statuses give a generic failure, and
        /// exceptions become failed results.
        /// </summary>
        public static async Task<Result<ChaosUserInfo>> GetUserInfo(string authToken, LicensingUrlType urlType)
        {
            var errorPrefix = "Error when trying to retrieve Chaos user info: ";
            try
            {
                string url = LicensingApiBaseUrl.GetUrl(urlType) + "/api/v2/auth/user_info";

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);
                    var response = await httpClient.GetAsync(url);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        return Result<ChaosUserInfo>.CreateSuccessfulResult(
                            JsonConvert.DeserializeObject<ChaosUserInfo>(responseContent));
                    }
                    else
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();

                        return Result<ChaosUserInfo>.CreateFailedResult(errorPrefix +
                            $"Unable to retrieve user info");
                    }
                }
            }
            catch (Exception ex)
            {
                return Result<ChaosUserInfo>.CreateFailedResult(errorPrefix + ex.Message);
            }
        }

        /// <summary>
        /// Starts a session for productId. Item2 is typed as object: it is a ChaosEntitlement when
        /// the entitlement JSON contains subscription_id, otherwise a LicenseInfo, so callers must
        /// type-check it. Either item may be null.
        /// </summary>
        public static async Task<Result<Tuple<Session, object>>>
            GetSessionAndEntitlement(int productId, string authToken, LicensingUrlType urlType)
        {
            var errorPrefix = "Error when trying to retrieve Chaos session and entitlement: ";
            try
            {
                string url = LicensingApiBaseUrl.GetUrl(urlType) + "/api/v2/sessions/start";
                var productRequest = new { product_id = productId };
                var requestBody = JsonConvert.SerializeObject(productRequest);

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Clear();
                    httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + authToken);
                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = new StringContent(requestBody, Encoding.UTF8, "application/json")
                    };
                    var response = await httpClient.SendAsync(request);
                    // The body is read before any status check so it can serve as the error text
                    // below.
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // 204 means there is no entitlement. It is checked before parsing because
                    // there is no body, and it returns success with a null session and a
                    // LicenseInfo whose Status is Expired.
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        return Result<Tuple<Session, object>>.CreateSuccessfulResult(
                            new Tuple<Session, object>(null,
                                new LicenseInfo() { Status = LicenseStatus.Expired }));
                    }

                    JObject responseObject = null;
                    try
                    {
                        // Parsing happens before the status check so error responses can also
                        // supply a message. A body that isn't a JSON object, including a JSON
                        // array, ends up in the catch.
                        responseObject = JObject.Parse(responseContent);
                    }
                    catch
                    {
                        // A non-JSON body, such as a plain-text or HTML error page, is returned
                        // verbatim as the error. Only a null or empty body gets the generic
                        // invalid-format message.
                        if (responseContent != null && responseContent != "")
                        {
                            return Result<Tuple<Session, object>>.CreateFailedResult(responseContent);
                        }
                        return Result<Tuple<Session, object>>.CreateFailedResult(
                            $"{errorPrefix}Invalid response format.");
                    }

                    // For any non-200 status, including other 2xx codes, the error text is picked
                    // in order: a string "message", then the first element of a "messages" array
                    // if it is a string, then a string "error", then a generic message. For
                    // example, a body {"messages":["No seats"]} yields "No seats".
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        if (responseObject.TryGetValue("message", out var messageToken) &&
                            messageToken.Type == JTokenType.String)
                        {
                            return Result<Tuple<Session, object>>.CreateFailedResult(messageToken.ToString());
                        }
                        if (responseObject.TryGetValue("messages", out var messagesToken) &&
                            messagesToken is JArray messagesArray &&
                            messagesArray.Count > 0 && messagesArray[0].Type == JTokenType.String)
                        {
                            return Result<Tuple<Session, object>>.CreateFailedResult(messagesArray[0].ToString());
                        }
                        if (responseObject.TryGetValue("error", out var errorToken) &&
                            errorToken.Type == JTokenType.String)
                        {
                            return Result<Tuple<Session, object>>.CreateFailedResult(errorToken.ToString());
                        }

                        return Result<Tuple<Session, object>>.CreateFailedResult(errorPrefix +
                            "Unable to retrieve user's session.");
                    }

                    var entitlementToken = responseObject["entitlement"];
                    // Any subscription_id property counts, even one set to JSON null, because the
                    // indexer then returns a non-null JValue. If the entitlement is JSON null or
                    // not an object, this indexer throws, and the outer catch turns that into a
                    // failed result.
                    var isSubscriptionLicense = entitlementToken?["subscription_id"] != null;

                    var session = responseObject["session"] != null ?
                        JsonConvert.DeserializeObject<Session>(responseObject["session"].ToString()) : null;

                    // Marking every error handled lets a field that fails to convert be skipped
                    // with its default instead of failing the whole call. Only the entitlement
                    // uses these settings; the session is deserialized above without them.
                    var settings = new JsonSerializerSettings
                    {
                        Error = (sender, args) =>
                        {
                            args.ErrorContext.Handled = true;
                        }
                    };

                    object entitlement = null;
                    if (entitlementToken != null)
                    {
                        var entitlementString = entitlementToken.ToString();
                        if (isSubscriptionLicense)
                        {
                            // Return ChaosEntitlement for subscription-based licenses
                            entitlement = JsonConvert.DeserializeObject<ChaosEntitlement>(entitlementString, settings);
                        }
                        else
                        {
                            // Return LicenseInfo for traditional license types
                            entitlement = JsonConvert.DeserializeObject<LicenseInfo>(entitlementString, settings);
                        }
                    }

                    // A 200 response without a "session" or "entitlement" key leaves that item
                    // null.
                    return Result<Tuple<Session, object>>.CreateSuccessfulResult(
                        new Tuple<Session, object>(session, entitlement));
                }
            }
            catch (Exception ex)
            {
                // Covers network errors, strict session deserialization errors and entitlement
                // indexer errors, each reported as the prefix plus the exception message.
                return Result<Tuple<Session, object>>.CreateFailedResult($"{errorPrefix}{ex.Message}");
            }
        }
    }
}
