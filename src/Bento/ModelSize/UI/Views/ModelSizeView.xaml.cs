using RalveZo.Bento.ModelSize.UI.ViewModels;
using System;
using System.Windows;
using System.Windows.Interop;

namespace RalveZo.Bento.ModelSize.UI.Views;

/// <summary>Interaction logic for ModelSizeView.xaml</summary>
public partial class ModelSizeView : Window
{
    public ModelSizeView(IntPtr windowHandle, string modelName, double modelSize)
    {
        DataContext = new ModelSizeViewModel(modelName, modelSize);
        // Setting the owner to the host window's handle keeps this dialog above that window and
        // ties its minimise and close to it.
        WindowInteropHelper windowInteropHelper = new(this) { Owner = windowHandle };
        InitializeComponent();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // Hide the window rather than closed it
        // So that it can be reused multiple times
        Visibility = Visibility.Hidden;
        // Cancelling the close keeps the window object alive after it is hidden; disposing of it
        // is left to whoever holds the reference.
        e.Cancel = true;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e) => Close();
}
