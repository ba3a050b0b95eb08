/*
 * Finds the views picked in Revit and arranges them in open windows. GetSelectedViews reads the
 * selection and passes it to FilterViews, and GetPreOpenedViewsInDoc lists the windows already
 * open. OpenViewsTool then runs as queued steps. It activates the selected views, closes or
 * gathers the other open windows according to Options, groups the views by view type, can tile the
 * windows, and finally activates each group in turn.
 */
using RalveZo.Bento.OpenSelectedViews.Models;
using RalveZo.Revit.CommandQueue;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RalveZo.Bento.OpenSelectedViews;

public class Utilities
{
    public static List<Autodesk.Revit.DB.View> GetSelectedViews(Autodesk.Revit.UI.UIApplication uiApp)
    {
        var selectedIds = uiApp.ActiveUIDocument.Selection.GetElementIds().ToList<Autodesk.Revit.DB.ElementId>();

        return FilterViews(uiApp.ActiveUIDocument.Document, selectedIds);
    }

    public static List<Autodesk.Revit.UI.UIView> GetPreOpenedViewsInDoc(Autodesk.Revit.UI.UIDocument uiDoc)
    {
        return uiDoc.GetOpenUIViews().ToList();
    }

    public static List<Autodesk.Revit.DB.View> FilterViews(Autodesk.Revit.DB.Document doc, List<Autodesk.Revit.DB.ElementId> selectedIds)
    {
        var filteredCategories = new List<Autodesk.Revit.DB.Category>
        {
            doc.Settings.Categories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Views),
            doc.Settings.Categories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Schedules),
            doc.Settings.Categories.get_Item(Autodesk.Revit.DB.BuiltInCategory.OST_Sheets)
        };

        List<Autodesk.Revit.DB.View> filteredView = [];

        // Ids of elements that are not views, such as a selected wall, fail the type test and are
        // dropped; a floor plan, which is in the Views category, is kept.
        foreach (var id in selectedIds)
        {
            Autodesk.Revit.DB.Element el = doc.GetElement(id);

            // Only Views of the Views, Schedules or Sheets categories are kept.
            if (el is Autodesk.Revit.DB.View view && filteredCategories.Any(mycat => el.Category.Id == mycat.Id))
            {
                filteredView.Add(view);
            }
        }

        return filteredView;
    }

    public static string WindowTitle { get; } = $"{BentoStaticRefs.WindowTitlePrefix} - Open Selected Views";

    public static IEnumerable<ThreadRouter> OpenViewsTool(Autodesk.Revit.DB.Document doc, Autodesk.Revit.UI.UIDocument uiDoc, List<Autodesk.Revit.DB.View> selectedViews, List<Autodesk.Revit.UI.UIView> preOpenedUIViews, Options options)
    {
        // This first yield returns to the caller before any work, so the first change in Revit
        // happens only when the sequence is advanced a second time.
        yield return ThreadRouter.MainRelease;

        var selectedNames = selectedViews.Select(view => view.Name).ToList();
        var selectedIds = selectedViews.Select(view => view.Id).ToList();
        var selectedDetails = string.Join(Environment.NewLine, selectedNames);

        var preOpenedViews = preOpenedUIViews.Select(uiview => doc.GetElement(uiview.ViewId) as Autodesk.Revit.DB.View).ToList();
        var preOpenedIds = preOpenedUIViews.Select(uiview => doc.GetElement(uiview.ViewId).Id).ToList();

        uiDoc.ActiveView = selectedViews[0];
        var viewListToGroup = new List<Autodesk.Revit.DB.View>();
        var uiViewListToClose = new List<Autodesk.Revit.UI.UIView>();

        foreach (var uiview in preOpenedUIViews)
        {
            var currentViewId = uiview.ViewId;
            var currentDBView = doc.GetElement(currentViewId) as Autodesk.Revit.DB.View;

            // When that option is on, a pre-opened window that is not selected is closed and
            // skipped, even if closing fails. Otherwise it goes into the two parallel lists just
            // like a selected window.
            if (!selectedIds.Contains(currentViewId))
            {
                if (options.CloseUnselectedViews)
                {
                    try
                    {
                        uiview.Close();
                        Debug.WriteLine("CLOSED UNSELECTED VIEW: " + currentDBView.Name);
                        continue;
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("TRY TO CLOSE PRE-OPENED VIEWS EXCEPTIONS: " + e);
                        continue;
                    }
                }

                viewListToGroup.Add(currentDBView);
                uiViewListToClose.Add(uiview);
            }
            else
            {
                viewListToGroup.Add(currentDBView);
                uiViewListToClose.Add(uiview);
            }
        }

        // With both options on, each gathered window is closed. Any unselected view among them is
        // appended to selectedViews, which is the caller's own list, so that view is reopened and
        // grouped with the selection below.
        if (options.TileAndGroupViews && options.GroupPreOpenedViews)
        {
            for (var i = 0; i < viewListToGroup.Count; i++)
            {
                var view = viewListToGroup[i];
                var uiview = uiViewListToClose[i];
                var viewId = view.Id;

                try
                {
                    uiview.Close();
                }
                catch (Exception e)
                {
                    Debug.WriteLine($"Bento - Open Selected Views Exception: {e}");
                }

                if (!selectedIds.Contains(viewId))
                {
                    selectedViews.Add(view);
                }
            }
        }

        // Group the same view types into stacks

        var grouped = selectedViews.GroupBy(v => v.ViewType);

        // GroupBy keeps the order in which views first appear. For example, two plans and a
        // section give a plan group, whose first plan heads the stack, and a section group of one.
        List<Autodesk.Revit.DB.View> firstOfGroup = new();
        List<IEnumerable<Autodesk.Revit.DB.View>> restOfGroup = new();
        foreach (var group in grouped)
        {
            firstOfGroup.Add(group.First());
            var rest = group.Skip(1);
            restOfGroup.Add(rest);
        }
        foreach (var first in firstOfGroup) // select
        {
            uiDoc.ActiveView = first;
        }
        // PostCommand only queues Tile Windows, and Revit runs it after the current API call
        // returns; the yield right after it lets the routine pause before it stacks the remaining
        // views.
        if (options.TileAndGroupViews)
        {
            TileViews(uiDoc.Application);
            yield return ThreadRouter.MainRelease;
        }

        //now that the views are tiled and opened, group some of them into a stack based on user option
        for (var i = 0; i < firstOfGroup.Count; i++)
        {
            var firstView = firstOfGroup[i];
            var restViews = restOfGroup[i];

            // The group's first view is activated again, so the other views of that type are
            // opened right after it, one type at a time.
            uiDoc.ActiveView = firstView;
            foreach (var moreView in restViews)
            {
                uiDoc.ActiveView = moreView;
            }
        }

        yield return ThreadRouter.MainRelease;
    }

    /// <summary>
    /// Any failure to look up or post the command is swallowed, so the views still open without
    /// tiling.
    /// </summary>
    private static void TileViews(Autodesk.Revit.UI.UIApplication uiapp)
    {
        try
        {
            Autodesk.Revit.UI.RevitCommandId cmdId = Autodesk.Revit.UI.RevitCommandId.LookupPostableCommandId(Autodesk.Revit.UI.PostableCommand.TileWindows);

            if (uiapp.CanPostCommand(cmdId))
            {
                uiapp.PostCommand(cmdId);
            }
        }
        catch 
        {
        }
    }
}
