/*
 * Holds the signed-in user and license for one product, and runs login and logout through a modal
 * portal window owned by a host window handle. The window writes CurrentUser and License back into
 * this object and reports an AuthAction result, which the log-in and log-out methods return. After
 * login, StartHeartbeatAndRefreshServices creates background services bound to the current user.
 * Logout relinquishes the heartbeat license before it shows the logout page. It then clears the
 * user and license unless the window reports a combined logout and login.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalveZo.Licensing.DotNet.Models;
using RalveZo.Licensing.DotNet.Services;
using RalveZo.Licensing.DotNet.UI;
using System.Windows.Interop;
namespace RalveZo.Licensing.DotNet
{
    public class LicenseStateManager
    {
        /// <summary>
        /// IsStatusAllowedForLogin returns true only for these statuses.
        /// </summary>
        private static List<LicenseStatus> _allowedLicensesForLogin = [LicenseStatus.Active, LicenseStatus.Trialing];
        public HeartbeatService HeartbeatService;
        public RefreshService RefreshService;
        public ChaosUser? CurrentUser { get; set; }
        public LicenseInfo? License { get; set; }
        public int ProductId { get; }
        public LicensingUrlType UrlType { get; }
        public IntPtr OwnerWindowHandle { get; }

        public bool IsLoggedIn => CurrentUser != null && License != null;

        public LicenseStateManager(int productId, IntPtr ownerWindowHandle, LicensingUrlType urlType = LicensingUrlType.ProductionUrls)
        {
            ProductId = productId;
            OwnerWindowHandle = ownerWindowHandle;
            UrlType = urlType;
        }


        public bool IsStatusAllowedForLogin => License is not null && _allowedLicensesForLogin.Contains(License.Status);

        public Result<AuthAction> LogInWithCustomerPortal()
        {
            try
            {
                var authWindow = new CustomerPortalWindow(this, AuthAction.Login);
                var windowInteropHelper = new WindowInteropHelper(authWindow);
                // Setting a native owner ties the WPF dialog to the host window, which need not be
                // a WPF window. ShowDialog then blocks until the portal window closes.
                windowInteropHelper.Owner = OwnerWindowHandle;
                authWindow.ShowDialog();
                return authWindow.AuthActionResult;
            }
            catch (Exception ex)
            {
                return Result<AuthAction>.CreateFailedResult("Failed to log in with customer portal: " + ex.Message);
            }
        }

        public Result<AuthAction> LogOutWithCustomerPortal()
        {
            try
            {
                
                // Use Task.Run to execute the async method
                var task = Task.Run(async () => await AnalyticsService.PostSessionAnalyticsData(CurrentUser.token.access_token, 
                UrlType, 
                SessionAnalyticsEventType.SessionStart));

                // Wait for the task to complete
                Task.WaitAny([task]);
                // This runs after the analytics post finishes. WaitAny only waits and does not
                // rethrow a faulted task, so a failed post does not stop logout.
                HeartbeatService?.RelinquishLicense();
                Result<AuthAction>? result = null;
                var authWindow = new CustomerPortalWindow(this, AuthAction.Logout);
                var windowInteropHelper = new WindowInteropHelper(authWindow);
                windowInteropHelper.Owner = OwnerWindowHandle;
                authWindow.ShowDialog();
                result = authWindow.AuthActionResult; //result can be null if user closes window without performing an AuthAction
                if (result == null)
                {
                    result = Result<AuthAction>.CreateFailedResult("Logout failed.");
                }
                // A LogoutThenLogin result means the window has already stored a new user and
                // license, so they are kept.
                if (result.Value != AuthAction.LogoutThenLogin)
                {
                    ClearCurrentUserAndLicenseData();
                }
                return result;
            }
            catch (Exception ex)
            {
                return Result<AuthAction>.CreateFailedResult(ex.Message);
            }
        }

        public void StartHeartbeatAndRefreshServices()
        {
            if (CurrentUser is null)
            {
                return;
            }
            // Running services are stopped before they are replaced, so repeated calls do not
            // leave two heartbeat or refresh services on this manager.
            HeartbeatService?.Stop();
            HeartbeatService = new HeartbeatService(LicensingService.LicensingApiBaseUrl.GetUrl(UrlType), CurrentUser);
            HeartbeatService.Start();
            RefreshService?.Stop();
            RefreshService = new RefreshService(LicensingService.LicensingApiBaseUrl.GetUrl(UrlType), CurrentUser);
            RefreshService.Start();
        }

        public void EndHeartbeatAndRefreshServices()
        {
            // The heartbeat service is ended by relinquishing the license rather than by Stop.
            // Both fields are set to null so that a later start builds fresh services.
            HeartbeatService?.RelinquishLicense();
            HeartbeatService = null;
            RefreshService?.Stop();
            RefreshService = null;
        }

        public void ClearCurrentUserAndLicenseData()
        {
            CurrentUser = null;
            License = null;
        }
    }

    public static class ProductIds
    {
        public static int Veras = 536681901;
        public static int Glyph = 536681899;
        public static int Helix = 536681915;
        public static int Morphis = 536681643;
        public static int Bento = 536681900;
    }
}
