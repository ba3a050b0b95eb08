/*
 * Gates a Revit command behind a login and license check before running the subclass's own work.
 * Execute first logs in through the shared license manager if no session exists, starting its
 * heartbeat and refresh services after a successful login, then accepts only an Active or Trialing
 * license status. A cancelled login, a failed login or an unapproved status returns Cancelled; the
 * last two also show a Revit dialog. Once approved, the subclass's ExecuteWithAuth is handed to
 * the execution queue for the main thread rather than called directly, and Succeeded is reported
 * as soon as Enqueue returns.
 */
using Autodesk.Revit.UI;
using RalveZo.Revit.UI;
using System;
using System.Windows.Forms;


namespace RalveZo.Bento.Revit
{
    public abstract class BentoRevitCommand : RalveZo.Revit.Application.EvolveRevitCommand
    {
        // abstract method that will run after auth
        public abstract void ExecuteWithAuth();

        /// <summary>
        /// Two separate try blocks keep login and license exceptions apart from errors raised while
        /// queuing the action, so each gets its own dialog title; both kinds return Failed rather
        /// than Cancelled.
        /// </summary>
        public override Autodesk.Revit.UI.Result Execute(UIApplication uiapp)
        {
            try
            {
                // do a quick trial to see if we're logged int
                if (!BentoExtApp.RevitState.LicenseManager.IsLoggedIn)
                {
                    var loginResult = BentoExtApp.RevitState.LicenseManager.LogInWithCustomerPortal();

                    // if null was returned, the user canceled
                    // assume the user resolved any errors
                    if (loginResult == null)
                    {
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                    // check the login result for success
                    else if (!loginResult.Success)
                    {
                        string loginErrStr = "We were unable to login to your RalveZo account and/or find a valid RalveZo license for this product. Please visit the RalveZo Customer Portal (https://licensing.vendor.example/#/) or contact RalveZo (https://forum.vendor.example/) for assistance.";
                        // The server's error detail is appended after a blank line only when it is
                        // non-null and non-empty; otherwise the user sees just the generic
                        // message.
                        if(loginResult.Error != null && loginResult.Error.Length > 0)
                        {
                            loginErrStr += System.Environment.NewLine + System.Environment.NewLine + loginResult.Error;
                        }
                        UIUtil.ShowRevitDialogMessage(
                            BentoStaticRefs.WindowTitlePrefix,
                            "Error - Unable to Login to get license",
                            loginErrStr
                        );

                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                    // start the heartbeat
                    BentoExtApp.RevitState.LicenseManager.StartHeartbeatAndRefreshServices();
                }

                // check status of the license
                var status = BentoExtApp.RevitState.LicenseManager.License.Status;

                // if there's no approved license, go no further
                var approvedStatus = new System.Collections.Generic.List<RalveZo.Licensing.DotNet.LicenseStatus> { RalveZo.Licensing.DotNet.LicenseStatus.Active, RalveZo.Licensing.DotNet.LicenseStatus.Trialing };
                // This check runs even when a session already existed, so a logged-in user whose
                // license is no longer Active or Trialing is still stopped here.
                if (!approvedStatus.Contains(status))
                {
                    UIUtil.ShowRevitDialogMessage(
                        BentoStaticRefs.WindowTitlePrefix,
                        "Error - No License Found",
                        "We were unable to find a valid RalveZo license for this product. Please visit the RalveZo Customer Portal (https://licensing.vendor.example/#/) or contact RalveZo (https://forum.vendor.example/) for assistance."
                    );

                    return Autodesk.Revit.UI.Result.Cancelled;
                }

            }
            catch (Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(
                    BentoStaticRefs.WindowTitlePrefix,
                    "Error - Unexpected Login Failuer",
                    ex.Message
                );
                return Autodesk.Revit.UI.Result.Failed;
            }

            try
            {
                // Reached only when the license block above returned nothing, meaning the status
                // was approved.
                ExecuteInRevitThread();

                // if all is good ...
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception ex)
            {
                UIUtil.ShowRevitDialogMessage(
                    BentoStaticRefs.WindowTitlePrefix,
                    "Error - Unable to complete action.",
                    ex.Message
                );
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        private void ExecuteInRevitThread()
        {
            // The abstract method is queued as a delegate with the Main router; any exception
            // thrown while enqueuing is caught by the caller's second try block.
            RalveZo.Revit.CommandQueue.RevitExecutionQueue.Enqueue(
                ExecuteWithAuth,
                RalveZo.Revit.CommandQueue.ThreadRouter.Main
            );
        }
    }
}
