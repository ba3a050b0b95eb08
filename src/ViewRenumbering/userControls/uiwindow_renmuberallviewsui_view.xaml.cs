/*
 * Creates the sheet renumbering window and its view model, passing the window in so the view model
 * can close it. DataContext is assigned before InitializeComponent, so bindings resolve against it
 * from the start.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ViewRenumbering.userControls;

namespace ViewRenumbering.userControls
{
    /// <summary>
    /// Interaction logic for uiwindow_renmuberallviewsui_view.xaml
    /// </summary>
    public partial class uiWindow_renmuberAllViewsUI_view : Window
    {
        #region Constructor
        public uiWindow_renmuberAllViewsUI_view(string title, ViewSheet sheetWithViewsToRenumber)
        {
            this.DataContext = new uiWindow_renmuberAllViewsUI_viewModel(title, sheetWithViewsToRenumber, this);

            InitializeComponent();
        }
        #endregion Constructor
    }
}
