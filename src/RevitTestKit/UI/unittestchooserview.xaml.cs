/*
 * Shows a WPF dialog in which the user ticks test method names to run. The view model wraps each
 * name in an option, which keeps the raw name and a "class - method" label parsed by
 * BaseAssertion.ParseTestMethodName. Select-all and select-none commands flip every option's flag.
 * Submit and cancel only store true or false in the view model's DialogResult. The caller then
 * reads userSelection, or userObjSelection when original objects were paired with the names.
 */
using System.Windows;
using System.Collections.Generic;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using RalveZo.Common.UI.Commands;
using System.Windows.Input;
using RalveZo.RevitTestKit.Assertions;


namespace RalveZo.RevitTestKit.UI
{
    /// <summary>
    /// Interaction logic for UnitTestChooserView.xaml
    /// </summary>
    public partial class UnitTestChooserView : Window
    {
        /// <summary>
        /// The DataContext is set before InitializeComponent, so the XAML bindings find the view
        /// model as soon as they load.
        /// </summary>
        public UnitTestChooserView(IEnumerable<string> listOfItems, string title = "title", string prompt = "prompt:", string buttonText = "OK")
        {
            // Neither view constructor passes originalObjs, so options built here carry no origObj
            // and userObjSelection returns an empty list.
            this.DataContext = new UnitTestChooserViewModel(listOfItems, title, prompt, buttonText);
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the other constructor first, then makes the Revit main window the Win32 owner,
        /// so the dialog stays with that window.
        /// </summary>
        public UnitTestChooserView(IntPtr revitWindowHandle, IEnumerable<string> listOfItems, string title = "title", string prompt = "prompt:", string buttonText = "OK") : this(listOfItems, title, prompt, buttonText)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = revitWindowHandle;
        }
    }

    public class UnitTestChooserViewModel : INotifyPropertyChanged
    {
        public String title { get; set; }
        public DateTime StartTime { get; set; }
        public string prompt { get; set; }
        public string submitButtonText { get; set; }
        /// <summary>
        /// Rebuilt on every read from the current isSelected flags, in option order.
        /// </summary>
        public List<string> userSelection { get { return this.getUserSelection(); } }
        /// <summary>
        /// Rebuilt on every read; only options that are selected and hold an original object are
        /// included.
        /// </summary>
        public List<Object> userObjSelection { get { return this.getUserObjSelection(); } }
        public ObservableCollection<option> options { get; } = new ObservableCollection<option>();
        /// <summary>
        /// Stays null until the submit command sets it to true or the cancel command sets it to
        /// false.
        /// </summary>
        public bool? DialogResult { get; set; }
        public ICommand submitButtonCommand { get; set; }
        public ICommand selectAllButtonCommand { get; set; }
        public ICommand deselectAllButtonCommand { get; set; }
        public ICommand cancelButtonCommand { get; set; }

        /// <summary>
        /// Objects pair with names by position, and only when both counts match. For example, three
        /// names with three objects give option i the object originalObjs[i]. Three names with two
        /// objects leave every origObj null, with no error.
        /// </summary>
        public UnitTestChooserViewModel(IEnumerable<string> _options, string title, string prompt, string submitButtonText, List<Object> originalObjs = null)
        {
            this.options.Clear();
            int i = 0;
            foreach (var item in _options)
            {
                var newOp = new option(item);
                if (originalObjs is not null)
                {
                    if (_options.Count() == originalObjs.Count)
                    {
                        newOp.origObj = originalObjs[i];
                    }
                }
                this.options.Add(newOp);
                i++;
            }            

            this.title = title;
            this.prompt = prompt;
            this.submitButtonText = submitButtonText;           

            // All four commands ignore their parameter.
            this.submitButtonCommand = new RelayCommand((object x) => { this.closeWindow(true); });
            this.selectAllButtonCommand = new RelayCommand((object x) => { this.selectAll(); });
            this.deselectAllButtonCommand = new RelayCommand((object x) => { this.selectNone(); });
            this.cancelButtonCommand = new RelayCommand((object x) => { this.closeWindow(false); });

            this.StartTime = DateTime.Now;
        }

        private List<string> getUserSelection()
        {
            List<string> userSelection = new List<String>();
            foreach (option opt in this.options)
            {
                if (opt.isSelected) { userSelection.Add(opt.value); }
            }
            return userSelection;
        }
        private List<object> getUserObjSelection()
        {
            List<Object> userObjSelection = new List<Object>();
            foreach (option opt in this.options)
            {
                // A selected option without an original object is skipped, so this list can be
                // shorter than userSelection.
                if (opt.isSelected && opt.origObj is not null) { userObjSelection.Add(opt.origObj); }
            }
            return userObjSelection;
        }
        private void selectAll()
        {
            foreach (option op in this.options)
            {
                op.isSelected = true;
            }
        }
        private void selectNone()
        {
            foreach (option op in this.options)
            {
                op.isSelected = false;
            }
        }
        private void closeWindow(bool? dialogResult)
        {
            this.DialogResult = dialogResult;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One checkbox row in the dialog. Its isSelected change notifications keep the checkboxes
        /// in step when the select-all or select-none commands run.
        /// </summary>
        public class option : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(string info)
            {
                if (PropertyChanged != null) {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }
            public bool isSelected
            {
                get { return this._isSelected; }
                set
                {
                    // Returning early on an unchanged value means select-all over already-ticked
                    // items raises no notifications.
                    if (value == this._isSelected)
                    {
                        return;
                    }
                    this._isSelected = value;
                    NotifyPropertyChanged("isSelected");
                }
            }
            public string value { get; internal set; }
            public string formattedValue { get; internal set; }
            public object origObj { get; internal set; }
            private bool _isSelected;
            /// <summary>
            /// The raw name stays in value, which is also what ToString returns. Only
            /// formattedValue uses the parse result: if the parse yields class A and method B, the
            /// label is "A - B".
            /// </summary>
            public option(string value)
            {
                this.value = value;
                string testClassName;
                string testMethodName;

                BaseAssertion.ParseTestMethodName(value, out testClassName, out testMethodName);
                this.formattedValue = testClassName + " - " + testMethodName;
            }
            public override string ToString()
            {
                return this.value;
            }
        }
    }
}
