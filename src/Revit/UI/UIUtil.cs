/*
 * Shows Revit task dialogs and converts between cursor screen pixels and model coordinates. Every
 * dialog method first checks the shared HaltInternalDialogs flag and, when it is set, shows
 * nothing and returns its fallback. The coordinate methods start from GetActiveUiView, then take
 * the window rectangle in pixels and the zoom corners in model space and map between them by
 * linear ratios. DispatcherInvoke runs an action on the ribbon's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Windows;

using ThirdParty.Revit;
using RalveZo.Common.Extensions;
using RalveZo.Revit.Extensions;

namespace RalveZo.Revit.UI
{
    public static class UIUtil
    {
        /// <summary>
        /// While true, no dialog is shown: Yes/No returns its defaultChoice, the choice dialog
        /// returns null and the parameter error still returns false.
        /// </summary>
        public static bool HaltInternalDialogs { get; set; }

        #region TaskDialog 
        public static void ShowRevitDialogMessage(string title, string message)
        {
            if (!HaltInternalDialogs)
            {
                // TitleAutoPrefix off stops Revit from prefixing the title with the add-in name.
                TaskDialog mainDialog = new TaskDialog(title)
                {
                    MainInstruction = message,
                    TitleAutoPrefix = false
                };
                mainDialog.Show();
            }
        }

        public static void ShowRevitDialogMessage(string title, string message, string details)
        {
            if (!HaltInternalDialogs)
            {
                TaskDialog d = new TaskDialog(title)
                {
                    MainInstruction = message,
                    TitleAutoPrefix = false,
                    ExpandedContent = details
                };
                d.Show();
            }
        }

        public static TaskDialogResult ShowRevitDialogMessageYesNo(string title, string message, string details = null, TaskDialogResult defaultChoice = TaskDialogResult.Yes)
        {
            if (!HaltInternalDialogs)
            {
                // The constructor title is replaced at once by Title; with cancellation off the
                // user must answer Yes or No.
                TaskDialog mainDialog = new TaskDialog("Yes / No Popup")
                {
                    Title = title,
                    MainInstruction = message,
                    AllowCancellation = false
                };

                // An empty details string is treated like null and adds no expandable section.
                if (details != null && details != "")
                {
                    mainDialog.ExpandedContent = details;
                }

                mainDialog.CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No;
                mainDialog.DefaultButton = defaultChoice;
                return mainDialog.Show();
            }
            return defaultChoice;
        }

        public static string ShowRevitDialogMessageWithChoices(string title, string message, List<string> choices, string seeDetailsText = null)
        {
            if (!HaltInternalDialogs)
            {
                // create the dialog and populate with data
                TaskDialog mainDialog = new TaskDialog("Popup with Choices")
                {
                    Title = title,
                    MainInstruction = message
                };
                if (seeDetailsText != null)
                {
                    mainDialog.ExpandedContent = seeDetailsText;
                }

                // At most four choices become command links, numbered CommandLink1 plus the index;
                // choices past the fourth are never shown.
                for (int i = 0; i < choices.Count && i < 4; i++)
                {
                    mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1 + i, choices[i]);
                }

                // display the dialog & compare the result to our choices 
                TaskDialogResult result = mainDialog.Show();
                // Maps the result back by the same offset, so CommandLink2 returns choices[1]; any
                // other result, such as closing the dialog, falls through to null.
                for (int i = 0; i < 4; i++)
                {
                    if (result == TaskDialogResult.CommandLink1 + i)
                    {
                        return choices[i];
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Help methods to display added errors from BuildingCoder.ForgeTypeParameterSamples.
        /// Example on how to use
        ///    if ( !SetParameterValueOrWarn( width_param, 123.0 ) ) return Failed;
        /// </summary>
        /// <param name="newParam">The new parameter object why the set operation failed</param>
        /// <param name="inputValue">The value the set operation was given</param>
        /// <returns></returns>
        public static bool ShowRevitParameterError(Parameter newParam, object inputValue)
        {
            string pname = newParam.Definition.Name;
            Type inputValueType = inputValue.GetType();

            string msg = string.Format("Parameter {0} needs input of {1}. Input value was {2} of type {3}.", pname, newParam.StorageType, inputValue, inputValueType);
            // Goes through ShowRevitDialogMessage, so the flag silences this too; the constant
            // false lets a caller return the result directly. Example: a String parameter given
            // 12.5 reports input 12.5 of type System.Double.
            ShowRevitDialogMessage("Parameter Not Set", "The input value to the parameter was not valid.", msg);

            return false;
        }

        public static void ShowRevitDialogExceptionError(Exception e)
        {
            if (!HaltInternalDialogs)
            {
                // The stack trace goes in the main content, not an expandable section, so it shows
                // at once.
                TaskDialog d = new TaskDialog("Error!")
                {
                    TitleAutoPrefix = false,
                    MainContent = e.Message + Environment.NewLine + "Stack trace:" + Environment.NewLine + e.StackTrace
                };

                d.Show();
            }
        }
        #endregion

        #region Misc
        public static void DispatcherInvoke(Action action)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (ComponentManager.Ribbon.Dispatcher?.CheckAccess() ?? false)
            {
                // ReSharper disable once ArrangeMethodOrOperatorBody
                action?.Invoke();
            }
            else
            {
                // Off the ribbon's UI thread the action is marshalled there with Invoke, which
                // blocks until it finishes; on that thread it runs directly. With no dispatcher,
                // CheckAccess yields null, read as false, and the null-conditional Invoke runs
                // nothing.
                ComponentManager.Ribbon.Dispatcher?.Invoke(action);
            }
        }

        public static XYZ GetMousePoint(UIApplication HostApplication)
        {
            UIView activeUiView = GetActiveUiView(HostApplication.ActiveUIDocument);

            IList<XYZ> corners = activeUiView.GetZoomCorners();
            Rectangle rect = activeUiView.GetWindowRectangle();
            System.Drawing.Point cursorPos = System.Windows.Forms.Cursor.Position;
            // Pixel y grows downward, so y is measured from Bottom toward Top. Example: Left 100,
            // Right 500, cursor X 300 gives xratio 0.5; Bottom 400, Top 0, cursor Y 100 gives
            // yratio 0.75.
            double xratio = (double)(cursorPos.X - rect.Left) / (rect.Right - rect.Left);
            double yratio = (double)(cursorPos.Y - rect.Bottom) / (rect.Top - rect.Bottom);
            XYZ zoomLowLeftCorner = corners[0];
            XYZ diag = corners[1] - zoomLowLeftCorner;
            // Ratios are applied straight to the diagonal's model X and Y, and Z is the lower-left
            // corner's. Example: corners (0,0,0) and (20,10,0) with ratios 0.5 and 0.75 give
            // (10,7.5,0).
            return zoomLowLeftCorner + (xratio * diag.X * XYZ.BasisX) + (yratio * diag.Y * XYZ.BasisY);
        }

        public static UIView GetActiveUiView(UIDocument uidoc)
        {
            Autodesk.Revit.DB.View view = uidoc.Document.ActiveView;

            IList<UIView> uiviews = uidoc.GetOpenUIViews();
            UIView uiview = null;

            foreach (UIView uv in uiviews)
            {
                // Matched by view id; when no open UIView shows the active view, null is returned.
                if (uv.ViewId.Equals(view.Id))
                {
                    uiview = uv;
                    break;
                }
            }

            return uiview;
        }

        // adapted from https://adndevblog.typepad.com/aec/2018/04/find-the-world-coordinates-of-current-mouse-position-in-revit-2019-and-2018.html

        public static XYZ CursorLocationAsXYZ(UIDocument activeUIDocument)
        {
            UIView uiView = GetActiveUiView(activeUIDocument);

            Rectangle rect = uiView.GetWindowRectangle();

            Autodesk.Revit.DB.View av = activeUIDocument.Document.ActiveView;
            XYZ viewDirection = av.ViewDirection;
            System.Drawing.Point cp = System.Windows.Forms.Cursor.Position;

            // Same downward-pixel ratios as GetMousePoint: 0 at the left and bottom edges, 1 at
            // the right and top.
            double xRatio = (double)(cp.X - rect.Left) / (rect.Right - rect.Left);
            double yRatio = (double)(cp.Y - rect.Bottom) / (rect.Top - rect.Bottom);

            IList<XYZ> corners = uiView.GetZoomCorners();

            XYZ lowerLeftCorner = corners[0];
            XYZ upperRightCorner = corners[1];

            Plane plane = Plane.CreateByNormalAndOrigin(viewDirection, lowerLeftCorner);

            XYZ rightDirection = av.RightDirection;

            // The cross product lies along the view's vertical; its sign does not matter below, as
            // the lines are unbound.
            XYZ upDirection = rightDirection.CrossProduct(viewDirection);

            // The right-direction line through lower-left meets the vertical line through
            // upper-right at the lower-right corner, so line1 spans the view's width; the second
            // pair meets at upper-left, so line2 spans its height.
            Line curve1 = Line.CreateUnbound(lowerLeftCorner, rightDirection);
            Line curve2 = Line.CreateUnbound(upperRightCorner, upDirection);

            curve1.Intersect(curve2, out IntersectionResultArray curveArray1);
            XYZ line1 = curveArray1.get_Item(0).XYZPoint - lowerLeftCorner;

            Line curve3 = Line.CreateUnbound(lowerLeftCorner, upDirection);
            Line curve4 = Line.CreateUnbound(upperRightCorner, rightDirection);

            curve3.Intersect(curve4, out IntersectionResultArray curveArray2);
            XYZ line2 = curveArray2.get_Item(0).XYZPoint - lowerLeftCorner;

            // Example: plan corners (0,0,0) and (10,5,0) give line1 (10,0,0) and line2 (0,5,0); a
            // cursor at the window centre maps to (5,2.5,0).
            return lowerLeftCorner + (xRatio * line1) + (yRatio * line2);
        }

        /// <summary>
        /// A call with one argument binds to the overload above, as C# prefers a candidate needing
        /// no default value; this one runs only when zValue is passed, and it keeps X and Y but
        /// replaces Z.
        /// </summary>
        public static XYZ CursorLocationAsXYZ(UIDocument activeUIDocument, double zValue = 0)
        {
            UIView uiView = GetActiveUiView(activeUIDocument);

            Rectangle rect = uiView.GetWindowRectangle();

            Autodesk.Revit.DB.View av = activeUIDocument.Document.ActiveView;
            XYZ viewDirection = av.ViewDirection;
            System.Drawing.Point cp = System.Windows.Forms.Cursor.Position;

            double xRatio = (double)(cp.X - rect.Left) / (rect.Right - rect.Left);
            double yRatio = (double)(cp.Y - rect.Bottom) / (rect.Top - rect.Bottom);

            IList<XYZ> corners = uiView.GetZoomCorners();

            XYZ lowerLeftCorner = corners[0];
            XYZ upperRightCorner = corners[1];

            Plane plane = Plane.CreateByNormalAndOrigin(viewDirection, lowerLeftCorner);

            XYZ rightDirection = av.RightDirection;

            XYZ upDirection = rightDirection.CrossProduct(viewDirection);

            Line curve1 = Line.CreateUnbound(lowerLeftCorner, rightDirection);
            Line curve2 = Line.CreateUnbound(upperRightCorner, upDirection);

            curve1.Intersect(curve2, out var curveArray1);
            XYZ line1 = curveArray1.get_Item(0).XYZPoint - lowerLeftCorner;

            Line curve3 = Line.CreateUnbound(lowerLeftCorner, upDirection);
            Line curve4 = Line.CreateUnbound(upperRightCorner, rightDirection);
            curve3.Intersect(curve4, out var curveArray2);
            XYZ line2 = curveArray2.get_Item(0).XYZPoint - lowerLeftCorner;

            XYZ raw = lowerLeftCorner + (xRatio * line1) + (yRatio * line2);
            return new XYZ(raw.X, raw.Y, zValue);
        }

        public static void XYZAsScreenCoordinate(UIDocument uidoc, XYZ x, out int screenPtX, out int screenPtY)
        {
            var uiView = GetActiveUiView(uidoc);

            Rectangle windowRect = uiView.GetWindowRectangle();
            IList<XYZ> zoomCorners = uiView.GetZoomCorners();

            XYZ lowerLeftCorner = zoomCorners[0];
            XYZ upperRightCorner = zoomCorners[1];

            Autodesk.Revit.DB.View av = uidoc.ActiveView;

            Plane plane = Plane.CreateByNormalAndOrigin(av.ViewDirection, lowerLeftCorner);

            // The view's width and height come from the corner diagonal: its length times cos and
            // sin of its angle to the right direction. Example: corners (0,0) and (10,5) give
            // length about 11.18 and angle about 0.464 rad, so width 10 and height 5.
            double dirAngle = XYZMath.FindDirection(lowerLeftCorner, upperRightCorner).AngleTo(av.RightDirection);
            double displayLength = XYZMath.FindDistance(lowerLeftCorner, upperRightCorner);
            double displayLengthX = Math.Cos(dirAngle) * displayLength;
            double displayLengthY = Math.Sin(dirAngle) * displayLength;

            // Projecting onto the view plane through lower-left drops depth along the view
            // direction.
            XYZ projectedX = plane.ProjectOnto(x);

            double dirAngleX = XYZMath.FindDirection(lowerLeftCorner, projectedX).AngleTo(av.RightDirection);
            double projectedLength = XYZMath.FindDistance(lowerLeftCorner, projectedX);
            double projectedLengthX = Math.Cos(dirAngleX) * projectedLength;
            double projectedLengthY = Math.Sin(dirAngleX) * projectedLength;

            // The same split of the projected point gives its share of width and height; a point
            // at (5,2.5) yields 0.5 and 0.5.
            double xRatio = projectedLengthX / displayLengthX;
            double yRatio = projectedLengthY / displayLengthY;

            screenPtX = windowRect.Left + (int)Math.Round(((windowRect.Right - windowRect.Left) * xRatio));
            // Pixel y grows downward, so height is subtracted from Bottom. Example: Left 100,
            // Right 500, Top 50, Bottom 350 with ratios 0.5 give screen point (300, 200).
            screenPtY = windowRect.Bottom - (int)Math.Round(((windowRect.Bottom - windowRect.Top) * yRatio));
        }
        #endregion
    }
}
