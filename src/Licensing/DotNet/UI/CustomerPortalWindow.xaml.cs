/*
 * Modal window that shows the portal's login or logout page in WebView2 and turns the outcome into
 * an AuthAction result for LicenseStateManager. For login, it watches navigations for a redirect
 * that carries an authorization code and cancels that redirect. It then exchanges the code for a
 * token, loads user info, and starts a session and reads the entitlement, writing CurrentUser and
 * License onto the shared manager as it goes. For logout, a completed navigation whose URL
 * contains "logout" records success. Each Close call in this class comes after an assignment to
 * AuthActionResult, and closing ends ShowDialog in the manager.
 */
using System;
using System.Windows;
using RalveZo.Licensing.DotNet.Models;
using RalveZo.Licensing.DotNet.Services;
using Microsoft.Web.WebView2.Core;

namespace RalveZo.Licensing.DotNet.UI
{
    public partial class CustomerPortalWindow : Window
    {
        private LicenseStateManager LicenseManager { get; set; }
        private AuthAction AuthAction { get; set; }

        public Result<AuthAction> AuthActionResult { get; internal set; }
        string BaseLoginUrl => LicensingService.ChaosLoginBaseUrl.GetUrl(LicenseManager.UrlType);
        string BaseLogoutUrl => LicensingService.ChaosLogoutBaseUrl.GetUrl(LicenseManager.UrlType);
        /// <summary>
        /// This is an authorization-code request whose redirect target is a localhost address. The
        /// redirect is never loaded; OnNavigationStarting catches it by its code parameter.
        /// </summary>
        private Uri LoginUri => new Uri($"{BaseLoginUrl}?response_type=code&client_id=YOUR_CLIENT_ID&scope=openid+profile+email+entitlement-service&redirect_uri=http%3A%2F%2Flocalhost%3A8080");
        private Uri LogoutUri => new Uri(BaseLogoutUrl);

        public CustomerPortalWindow(LicenseStateManager licenseManager, AuthAction authAction)
        {
            LicenseManager = licenseManager;
            AuthAction = authAction;
            InitializeComponent();
            // The async setup is started without being awaited, so the constructor returns before
            // WebView2 is ready and the first navigation happens later.
            InitializeWebView2Async();
        }

        private async void InitializeWebView2Async()
        {
            string cacheFolderPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"RalveZo\cache"
            );
            // CreateDirectory does nothing if the folder already exists. WebView2 keeps its user
            // data there, so browser data lasts from one window to the next.
            System.IO.Directory.CreateDirectory(cacheFolderPath);

            var environment = await CoreWebView2Environment.CreateAsync(userDataFolder: cacheFolderPath);
            await webView.EnsureCoreWebView2Async(environment);
            webView.Source = AuthAction == AuthAction.Login ? LoginUri : LogoutUri;
            webView.NavigationStarting += OnNavigationStarting;

            webView.NavigationCompleted += OnNavigationCompleted;
        }

        private async void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            string uri = e.Uri.ToString();
            // Navigations whose query has no "code=" are ordinary portal pages and are let
            // through.
            if (!Uri.TryCreate(uri, UriKind.Absolute, out Uri uriResult) || !uriResult.Query.Contains("code="))
            {
                return;
            }

            e.Cancel = true; // Cancel further navigation

            // The pattern captures the value after ?code= or &code= up to the next '&'. For
            // ...?code=abc&state=x it yields abc, which is unescaped before the token exchange.
            var codeMatch = System.Text.RegularExpressions.Regex.Match(uri, @"[?&]code=([^&]+)");
            if (!codeMatch.Success)
            {
                AuthActionResult = Result<AuthAction>.CreateFailedResult("Authorization code not found in redirect URL");
                Dispatcher.Invoke(Close);
                return;
            }

            var getTokenResult = await LicensingService.GetTokenFromCode(Uri.UnescapeDataString(codeMatch.Groups[1].Value), LicenseManager.UrlType);
            if (!getTokenResult.Success)
            {
                AuthActionResult = Result<AuthAction>.CreateFailedResult(getTokenResult.Error);
                Dispatcher.Invoke(Close);
                return;
            }

            ChaosAuthToken token = getTokenResult.Value;

            var getUserResult = await LicensingService.GetUserInfo(token.access_token, LicenseManager.UrlType);
            if (!getUserResult.Success)
            {
                AuthActionResult = Result<AuthAction>.CreateFailedResult(getUserResult.Error);
                Dispatcher.Invoke(Close);
                return;
            }

            ChaosUserInfo userInfo = getUserResult.Value;

            // The user is stored before the session call, so a session failure still leaves the
            // token and user info on the manager.
            LicenseManager.CurrentUser = new ChaosUser
            {
                info = userInfo,
                token = token,
                entitlement = null,
                session = null
            };


            

            var getSessionAndEntitlementResult = await LicensingService.GetSessionAndEntitlement(LicenseManager.ProductId, token.access_token, LicenseManager.UrlType);
            if (!getSessionAndEntitlementResult.Success)
            {
                // Only these exact error texts are mapped to a license status; any other failure
                // leaves License as it was. In both cases the result is a successful Login, so
                // callers must check License, for example through IsStatusAllowedForLogin.
                if(getSessionAndEntitlementResult.Error == "No floating seats currently available.")
                {
                    LicenseManager.License = new LicenseInfo { Status = LicenseStatus.NoSeatsAvailable, NoFloatingSeatsAvailable = true };
                    
                }
                else if (getSessionAndEntitlementResult.Error == "User not allowed to start more sessions. Please close one or more existing sessions and try again.")
                {
                    LicenseManager.License = new LicenseInfo { Status = LicenseStatus.TooManySessions };
                }

                AuthActionResult = Result<AuthAction>.CreateSuccessfulResult(AuthAction.Login);
                Dispatcher.Invoke(Close);
                return;
            }

            // Session was started successfully
            LicenseManager.CurrentUser.session = getSessionAndEntitlementResult.Value.Item1;
            // The second item is either a ChaosEntitlement or a ready-made LicenseInfo. Anything
            // else closes the window with a successful Login and leaves License unchanged.
            object licenseFromUser = getSessionAndEntitlementResult.Value.Item2;
            if (licenseFromUser is ChaosEntitlement entitlement)
            {
                LicenseManager.CurrentUser.entitlement = entitlement;
                // The status comes from the ninth character of the product code: 'T' gives
                // Trialing and any other character gives Active. A null code, or one of eight
                // characters or fewer, stays Expired.
                LicenseStatus status = LicenseStatus.Expired;
                var productCode = entitlement.metadata.product_code;
                if (productCode?.Length > 8)
                {
                    if (productCode[8] == 'T')
                        status = LicenseStatus.Trialing;
                    else
                    {
                        status = LicenseStatus.Active;
                    }
                }
                LicenseManager.License = new LicenseInfo { Status = status, NoFloatingSeatsAvailable = false };
            }
            else if (licenseFromUser is LicenseInfo licenseInfo)
            {
                LicenseManager.License = licenseInfo;
            }
            else
            {
                AuthActionResult = Result<AuthAction>.CreateSuccessfulResult(AuthAction.Login);
                Dispatcher.Invoke(Close);
                return;
            }

            Dispatcher.Invoke(() =>
            {
                // If a logout completion has already recorded Logout on this window, a login that
                // finishes afterwards is reported as LogoutThenLogin, so the manager keeps the new
                // user.
                if (AuthActionResult != null && AuthActionResult.Value == AuthAction.Logout)
                {
                    //update AuthActionResult to show both logout was successful, and login succeeded
                    AuthActionResult = Result<AuthAction>.CreateSuccessfulResult(AuthAction.LogoutThenLogin);
                }
                else
                {
                    AuthActionResult = Result<AuthAction>.CreateSuccessfulResult(AuthAction);
                }
                Close();
            });
        }

        private void OnNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Any completed page whose address contains "logout" anywhere counts as a successful
            // logout.
            if (webView.Source.ToString().Contains("logout"))
            {
                AuthActionResult = Result<AuthAction>.CreateSuccessfulResult(AuthAction.Logout);
                Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }
            // The first completed navigation replaces the loading text with the browser view;
            // later completions find both already set.
            if (LoadingText.Visibility != Visibility.Collapsed)
            {
                LoadingText.Visibility = Visibility.Collapsed; // Hide the loading text
            }
            if (webView.Visibility != Visibility.Visible)
            {
                webView.Visibility = Visibility.Visible; // Show the WebView2 control
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            // Detaching the handler stops the code exchange from running on navigations raised
            // after the window closes.
            webView.NavigationStarting -= OnNavigationStarting;
            base.OnClosed(e);
        }
    }
}
