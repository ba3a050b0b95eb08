/*
 * WPF window that sets Revit's main window handle as its owner through WindowInteropHelper, then
 * builds its view model from the two name lists, itself and the title.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace RalveZo.Bento.OpenSelectedViews.UI
{
    /// <summary>
    /// Interaction logic for OpenSelectedViewsView.xaml
    /// </summary>
    public partial class OpenSelectedViewsView : Window
    {
        public OpenSelectedViewsView(IntPtr windowHandle, List<string> selectedViewNames, List<string> preOpenedUnselectedViewNames, string windowTitle)
        {
            // The helper is used only to set the native owner, which keeps this window tied to
            // Revit's main window.
            var wih = new WindowInteropHelper(this) { Owner = windowHandle };
            InitializeComponent();
            this.DataContext = new OpenSelectedViewsViewModel(selectedViewNames, preOpenedUnselectedViewNames, this, windowTitle);
        }
    }
}
