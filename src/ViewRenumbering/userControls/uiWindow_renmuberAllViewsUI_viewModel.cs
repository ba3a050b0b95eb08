/*
 * Backs a window for renumbering the views on one sheet. It shows the sheet's title, takes a
 * starting detail number that defaults to "1", and offers two fixed ordering labels. The starting
 * number follows the same rule as the single-view window: text the alphanumeric check rejects
 * triggers a Revit dialog, and the previous value is kept. buttonCommand closes the window handed
 * to the constructor.
 */
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Common.UI.Commands;
using RalveZo.Common.Utils;
using RalveZo.Revit.UI;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;

namespace ViewRenumbering.userControls
{
    public class uiWindow_renmuberAllViewsUI_viewModel : INotifyPropertyChanged
    {
        #region Constructor
        public uiWindow_renmuberAllViewsUI_viewModel(string title, ViewSheet sheetWithViewsToRenumber, Window uiWindow)
        {
            this.title = title;
            this.sheetName = sheetWithViewsToRenumber.Title;

            UiWindow = uiWindow;

            // The default goes through the setter, so it passes the same alphanumeric check as
            // user input rather than being written straight to the field.
            NewStartingDetailNumber = "1";

            buttonCommand = new RelayCommand((x) => closeWindow());
        }
        #endregion Constructor

        #region Public Properties
        public string title { get; internal set; }
        public string sheetName { get; internal set; }

        public string NewStartingDetailNumber
        {
            get { return newDetailNumber; }
            set
            {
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

        public List<string> Options
        {
            get { return options; }
            internal set
            {
                // object.Equals on lists compares references, so reassigning the same list
                // instance is skipped even if its contents changed.
                if (object.Equals(Options, value))
                {
                    return;
                }
                options = value;
            }
        }

        /// <summary>
        /// Starts as null. Nothing here limits it to entries of Options, so any string is stored.
        /// </summary>
        public string SelectedOption
        {
            get { return selectedOption; }
            set
            {
                if (string.Equals(selectedOption, value, StringComparison.Ordinal))
                {
                    return;
                }
                selectedOption = value;
            }
        }
        #endregion Public Properties

        #region Private Properties
        private Window UiWindow { get; }
        #endregion Private Properties

        #region Private Fields
        private string newDetailNumber;
        private string selectedOption;
        /// <summary>
        /// The getter returns this same instance, so changes made through Options alter this list.
        /// </summary>
        private List<string> options = new List<string> { "Use Current Order", "Select New Order" };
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
