/*
 * Backs a window that shows one view's name and current detail number and takes a new number. The
 * constructor reads both values from the view's built-in parameters, seeds NewDetailNumber with
 * the old value, and binds buttonCommand to closing the window passed in. NewDetailNumber refuses
 * text that the alphanumeric check rejects: it shows a Revit dialog and keeps the previous value.
 */
using Autodesk.Revit.DB;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Common.UI.Commands;
using RalveZo.Common.Utils;
using RalveZo.Revit.UI;
using PropertyChanged;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace ViewRenumbering.userControls
{
    public class uiWindow_newDetailNumber_viewModel : INotifyPropertyChanged
    {
        #region Constructor
        public uiWindow_newDetailNumber_viewModel(string title, Autodesk.Revit.DB.View viewToChangeDetailNumberOf, Window uiWindow)
        {
            Title = title;

            viewName = viewToChangeDetailNumberOf.get_Parameter(BuiltInParameter.VIEW_NAME).AsString();

            UiWindow = uiWindow;

            oldDetailNumber= viewToChangeDetailNumberOf.get_Parameter(BuiltInParameter.VIEW_DETAIL_NUMBER).AsString();
            // Assigning through the property runs the old number through the same check. If the
            // check rejects it, a dialog appears during construction and newDetailNumber stays
            // null.
            NewDetailNumber = oldDetailNumber;

            // The command ignores its parameter and only closes the window.
            buttonCommand = new RelayCommand((x) => closeWindow());
        }
        #endregion Constructor

        #region Public Properties
        public string Title { get; internal set; }
        public string viewName { get; internal set; }
        public string oldDetailNumber { get; internal set; }

        public string NewDetailNumber
        {
            get { return newDetailNumber; }
            set
            {
                // Ordinal equality skips re-checking when the same text is written back, and it
                // makes a null-to-null assignment a no-op.
                if (string.Equals(newDetailNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                bool doesHaveAlphanumChar = StringUtil.DoesStringHaveAnyAlphanumChars(value);

                if (doesHaveAlphanumChar)
                {
                    newDetailNumber = value;
                }
                else
                {
                    string titleString = StaticRefs.windowTitle + " Invalid Input";
                    string mainString = "The Detail Number: " + value + " is invalid." + StaticRefs.doubleLineBreak() + "The new Detail Number must containg at least one letter or number";
                    UIUtil.ShowRevitDialogMessage(titleString, mainString);
                }
            }
        }

        public ICommand buttonCommand { get; internal set; }
        #endregion Public Properties

        #region Private Properties
        private Window UiWindow { get; }
        #endregion Private Properties

        #region Private Fields
        private string newDetailNumber;
        #endregion Private Fields

        #region Private Methods
        private void closeWindow()
        {
            UiWindow.Close();
        }
        #endregion Private Methods

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
