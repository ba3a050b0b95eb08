/*
 * Backs a dialog that lists the selected views and the other open views, collects three options
 * and starts the view-opening routine. The constructor stores the name lists, puts a placeholder
 * entry in any empty one and wires two relay commands. The open command reads the selection from
 * Revit again, queues Utilities.OpenViewsTool with the checkbox states and closes the window. The
 * views change only when the queue runs that routine.
 */
using RalveZo.Bento.OpenSelectedViews.Models;
using RalveZo.Bento.Revit;
using RalveZo.Bento.UI;
using RalveZo.Common.UI.Commands;
using RalveZo.Revit.CommandQueue;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace RalveZo.Bento.OpenSelectedViews.UI;

public class OpenSelectedViewsViewModel : BaseViewModel
{
    // objects
    private Window UiWindow { get; }

    // private fields
    private string windowTitle;
    /// <summary>
    /// The constructor replaces both name lists; the dialog shows them, but the open command never
    /// reads them.
    /// </summary>
    private List<string> selectedViewNames = new();
    private List<string> openedUselectedViewNames = new();
    /// <summary>
    /// All three options start checked.
    /// </summary>
    private bool isTileAndGroupViewsChecked = true;
    private bool isCloseUnselectedChecked = true;
    private bool isGroupsOpenedChecked = true;

    // public API
    public string WindowTitle
    {
        get => windowTitle;
        set
        {
            if (string.Equals(windowTitle, value, StringComparison.Ordinal)) return;
            windowTitle = value;
            OnPropertyChanged();
        }
    }
    public List<string> SelectedViewNames
    {
        get => selectedViewNames;
        set
        {
            // Equals compares list references, so assigning a different list with the same names
            // still raises a change.
            if (Equals(SelectedViewNames, value)) return;
            selectedViewNames = value;
            OnPropertyChanged();
        }
    }

    public List<string> OpenedUselectedViewNames
    {
        get => openedUselectedViewNames;
        set
        {
            if (Equals(OpenedUselectedViewNames, value)) return;
            openedUselectedViewNames = value;
            OnPropertyChanged();
        }
    }

    public bool IsTileAndGroupViewsChecked
    {
        get => isTileAndGroupViewsChecked;
        set
        {
            if (isTileAndGroupViewsChecked == value) return;
            isTileAndGroupViewsChecked = value;
            OnPropertyChanged();
        }
    }

    public bool IsCloseUnselectedChecked
    {
        get => isCloseUnselectedChecked;
        set
        {
            if (isCloseUnselectedChecked == value) return;
            isCloseUnselectedChecked = value;
            OnPropertyChanged();
        }
    }

    public bool IsGroupsOpenedChecked
    {
        get => isGroupsOpenedChecked;
        set
        {
            if (isGroupsOpenedChecked == value) return;
            isGroupsOpenedChecked = value;
            OnPropertyChanged();
        }
    }

    public ICommand CloseWindowCommand { get; }
    public ICommand OpenSelectedViewsCommand { get; }

    public OpenSelectedViewsViewModel(List<string> selectedViewNames, List<string> openedUnselectedViewNames, Window window, string windowTitle)
    {
        UiWindow = window;
        WindowTitle = windowTitle;

        SelectedViewNames = selectedViewNames;
        OpenedUselectedViewNames = openedUnselectedViewNames;

        if (selectedViewNames.Count == 0)
        {
            // The parameter and the property hold the same list, so the placeholder also appears
            // in SelectedViewNames.
            selectedViewNames.Add("<No views selected>");
        } 
        
        if (openedUnselectedViewNames.Count == 0)
        {
            openedUnselectedViewNames.Add("<No opened selected views>");
        }

        OpenSelectedViewsCommand = new RelayCommand(OpenSelectedViews);
        CloseWindowCommand = new RelayCommand(CloseWindow);
    }

    private void OpenSelectedViews(object obj)
    {
        // The checkbox states are captured at the moment of the click; later changes have no
        // effect on the queued run.
        var options = new Options(IsCloseUnselectedChecked, IsTileAndGroupViewsChecked, IsGroupsOpenedChecked);

        var uiApp = BentoExtApp.RevitState.CurrentUIDocument.Application;
        var selectedViews = Utilities.GetSelectedViews(uiApp);
        var preOpenedUIViews = Utilities.GetPreOpenedViewsInDoc(uiApp.ActiveUIDocument);

        // OpenViewsTool is an iterator, so calling it does none of its work; the queue drives it
        // step by step.
        RevitExecutionQueue.Enqueue(Utilities.OpenViewsTool(BentoExtApp.RevitState.CurrentDocument, BentoExtApp.RevitState.CurrentUIDocument, selectedViews, preOpenedUIViews, options));

        UiWindow.Close();
    }

    private void CloseWindow(object obj) => UiWindow.Close();
}
