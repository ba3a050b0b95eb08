/*
 * Shows a Windows open-file dialog with a caller-given title and filter and returns the chosen
 * path; the JSON and text variants only supply ready-made filter strings to the general method.
 */
using Microsoft.Win32;

namespace RalveZo.Common.UI
{
    public static class FileUtil
    {
        public static string ImportJsonButton_Click(string dialogTitle)
        {
            return ImportButton_Click(dialogTitle, "JSON (*.json)|*.json|All files (*.*)|*.*");
        }

        public static string ImportTxtButton_Click(string dialogTitle)
        {
            return ImportButton_Click(dialogTitle, "txt files (*.txt)|*.txt|All files (*.*)|*.*");
        }

        public static string ImportButton_Click(string dialogTitle, string fileTypeFilter)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Title = dialogTitle,
                Filter = fileTypeFilter
            };
            // The dialog's return value is ignored, so after a cancel the unchanged FileName is
            // returned and callers must check it themselves.
            openFileDialog.ShowDialog();

            return openFileDialog.FileName;
        }
    }
}
