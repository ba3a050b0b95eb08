/*
 * A WPF window whose view model receives the given rooms and ceiling types; it is owned by Revit's
 * main window and closes when the view model raises Close.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalveZo.Bento.CeilingGenerator.UI.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using static RalveZo.Bento.Revit.BentoExtApp;

namespace RalveZo.RevitTools.CeilingGen.UI.Views
{
    /// <summary>
    /// Interaction logic for MainWindowView.xaml
    /// </summary>
    public partial class MainWindowView : Window
    {
        public MainWindowView(List<Room> rooms, List<CeilingType> ceilingTypes)
        {
            DataContext = new MainWindowViewModel(rooms, ceilingTypes);

            // RevitState.CurrentUIDocument must be set before construction; owning the window by
            // Revit's handle keeps it above Revit.
            WindowInteropHelper helper = new WindowInteropHelper(this)
            {
                Owner = RevitState.CurrentUIDocument.Application.MainWindowHandle
            };

            InitializeComponent();

            //Subscribe to the Loaded event.
            Loaded += MainWndow_Loaded;
        }
        private void MainWndow_Loaded(object sender, RoutedEventArgs e)
        {
            // A view model that does not implement ICloseWindows cannot close the window this way.
            if (DataContext is ICloseWindows context)
            {
                context.Close += () => Close();
            }
        }
    }
}
