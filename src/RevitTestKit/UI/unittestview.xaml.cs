/*
 * Shows a live results window while tests run. The view model reads the shared Assert.Assertions
 * collection directly and groups its view by each assertion's TestGroupName. A one-second
 * System.Timers timer advances an elapsed-time counter and pushes the progress text onto the UI
 * thread through the static Instance. progressBarValue is public and is set from outside. The
 * background colour and anyFailures are recomputed from the assertions whenever they are read.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using RalveZo.RevitTestKit.Assertions;
using System.Windows.Controls;
using System.Timers;
using System.Runtime.CompilerServices;

namespace RalveZo.RevitTestKit.UI
{
    /// <summary>
    /// Interaction logic for UnitTestView.xaml
    /// </summary>
    public partial class UnitTestView : Window
    {
        /// <summary>
        /// Each new window overwrites this. The timer callback reaches the UI through it, so
        /// updates go to the most recently constructed window.
        /// </summary>
        public static UnitTestView Instance { get; set; }

        public UnitTestView(IntPtr revitWindow, double numberOfTests)
        {
            Instance = this;
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = revitWindow;

            // The constructor starts the timer at once, so counting begins before the XAML is
            // loaded.
            var viewModel = new UnitTestViewModel(numberOfTests);
            this.DataContext = viewModel;
            // The timer is released with the window, so it no longer ticks once the window is closed.
            this.Closed += (s, e) => viewModel.StopTimer();

            InitializeComponent();
        }

        private void okButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    public class UnitTestViewModel : INotifyPropertyChanged
    {
        public string title { get; set; } = "Revit Unit Test";
        public string text { get; set; } = "Unit tests should populate below as they are being executed";
        public ObservableCollection<IAssertion> Assertions { get { return Assert.Assertions; } }
        /// <summary>
        /// Views the same collection that Assertions returns, so assertions added anywhere in the
        /// program appear here, grouped by TestGroupName.
        /// </summary>
        public ListCollectionView AssertionGroupsCView { get; } = new ListCollectionView(Assert.Assertions);
        public double progressBarValue { get; set; }
        public double progressBarMax { get; set; }
        public string ProgressBarText { get; set; } = "Running Tests...";
        /// <summary>
        /// Fires on a thread-pool thread every 1000 ms, which is why the callback marshals through
        /// the dispatcher.
        /// </summary>
        private Timer Timer { get; } = new Timer(1000);
        private TimeSpan TimeElapsed { get; set; }
        /// <summary>
        /// The counter is formatted as hours, minutes and seconds, so 75 ticks show as "00:01:15".
        /// </summary>
        private string TimeElapsedString
        {
            get { return TimeElapsed.ToString(@"hh\:mm\:ss"); }
        }        
        public string buttonColor { get; set; } = "LightGray";
        /// <summary>
        /// Gray when there are no assertions, pink when at least one fails, and green when all
        /// pass. For example, five assertions with four passing give pink.
        /// </summary>
        public Color backgroundColor
        {
            get
            {
                if (Assertions.Count() == 0)
                {
                    return Color.FromRgb(114, 114, 114);
                }
                else if (Assertions.Where(x => x.Pass == true).Count() != Assertions.Count())
                {
                    return Colors.Pink;
                }
                else
                {
                    return Colors.LightGreen;
                }
            }
        }
        public bool anyFailures { get { return Assertions.Any(x => x.Pass == false); } }
        public bool? DialogResult { get; set; }
        public ICommand submitButtonCommand { get; set; }

        internal UnitTestViewModel(double numberOfTests)
        {
            this.progressBarMax = numberOfTests;
            this.AssertionGroupsCView.GroupDescriptions.Add(new PropertyGroupDescription("TestGroupName"));

            this.StartTimer();
        }

        public void updateProgressBarText()
        {
            // With 42 seconds elapsed, 3 done and 10 total, this produces "00:00:42  |  3 / 10".
            this.ProgressBarText = string.Format("{0}  |  {1} / {2}", this.TimeElapsedString, this.progressBarValue, this.progressBarMax);
        }

        private void closeWindow(bool? dialogResult)
        {
        }

        private void StartTimer()
        {
            this.Timer.Elapsed += TimeElapsedEvent;
            this.Timer.Start();
        }

        internal void StopTimer()
        {
            // The handler is detached before the timer is disposed, so no further ticks touch the
            // window.
            this.Timer.Elapsed -= TimeElapsedEvent;
            this.Timer.Dispose();
        }
        private void TimeElapsedEvent(object sender, ElapsedEventArgs e)
        {
            // Time is counted by ticks, one second per tick, rather than read from the clock.
            this.TimeElapsed +=  new TimeSpan(0,0,1);
            // Invoke blocks the timer thread until the UI thread runs the update at Background
            // priority. It needs Instance and its progressBarText element to exist.
            UnitTestView.Instance.progressBarText.Dispatcher.Invoke(
                        new Action(this.updateProgressBarText),
                        System.Windows.Threading.DispatcherPriority.Background);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
