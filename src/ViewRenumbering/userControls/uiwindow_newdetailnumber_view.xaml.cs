/*
 * Creates the single-view detail number window and its view model. The view model receives the
 * window so it can close it. DataContext is set before InitializeComponent, so XAML bindings find
 * the view model as they are created.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ViewRenumbering.userControls;

namespace ViewRenumbering.userControls
{
    /// <summary>
    /// Interaction logic for uiwindow_newdetailnumber_view.xaml
    /// </summary>
    public partial class uiWindow_newDetailNumber_view : Window
    {
        #region Constructor
        public uiWindow_newDetailNumber_view(string title, View viewToChangeDetailNumberOf)
        {
            this.DataContext = new uiWindow_newDetailNumber_viewModel(title, viewToChangeDetailNumberOf, this);

            InitializeComponent();
        }
        #endregion Constructor
    }
}
