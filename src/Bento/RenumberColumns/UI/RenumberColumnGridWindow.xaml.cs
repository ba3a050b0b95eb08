/*
 * Modal dialog that shows the current grid name and collects the replacement. NewColumnGridName
 * only changes when OK is clicked, and otherwise it stays an empty string, which the calling
 * command treats as a cancel.
 */
using Autodesk.Revit.DB;
using System.Windows;

namespace RalveZo.Bento.RenumberColumns.UI
{
    /// <summary>
    /// Interaction logic for RenumberColumnGridWindow.xaml
    /// </summary>
    public partial class RenumberColumnGridWindow : Window
    {
        public string NewColumnGridName { get; set; } = "";

        public RenumberColumnGridWindow(string title, string currentColumnGridName)
        {
            InitializeComponent();
            this.Title = title;
            this.CurrentColumnGridNameTextRun.Text = currentColumnGridName;
        }

        public void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            NewColumnGridName = this.NewColumnGridNameTextBox.Text;
            this.Close();
        }
    }
}
