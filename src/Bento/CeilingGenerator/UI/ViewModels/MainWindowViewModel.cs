/*
 * Holds the state of a room-picking window for ceiling creation. The constructor wraps each Revit
 * room with its name, number and level name, preselects the first ceiling type, and puts a
 * CollectionViewSource over the wrappers with one search filter attached. Changing SearchText
 * refreshes that view so the filter runs again with the new text. The pick command maps the UI's
 * selected wrappers back to Room elements in SelectedRooms and then calls Close. Close must be
 * assigned before that command runs, or the call throws.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalveZo.Bento.Revit;
using RalveZo.Bento.UI;
using RalveZo.Common.UI.Commands;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace RalveZo.Bento.CeilingGenerator.UI.ViewModels
{
    public class MainWindowViewModel : BaseViewModel, ICloseWindows
    {
        public string WindowName { get => "Bento - Ceiling Generator"; }
        public ICommand GetSelectedRoomsAndCloseCommand { get; }
        public ICommand LaunchEvolveWebsiteCommand { get; }

        private List<RoomWrapper> rooms;
        public List<RoomWrapper> Rooms
        {
            get { return rooms; }
            set
            {
                // Equals on lists compares references, so assigning a new list with the same rooms
                // still raises PropertyChanged.
                if (Equals(Rooms, value)) return;
                rooms = value;
                OnPropertyChanged(nameof(Rooms));
            }
        }

        private List<CeilingType> ceilingTypes;
        public List<CeilingType> CeilingTypes
        {
            get { return ceilingTypes; }
            set
            {
                if (Equals(CeilingTypes, value)) return;
                ceilingTypes = value;
                OnPropertyChanged(nameof(CeilingTypes));
            }
        }

        private CeilingType selectedCeilingType;
        public CeilingType SelectedCeilingType
        {
            get { return selectedCeilingType; }
            set
            {
                if (Equals(selectedCeilingType, value)) return;
                selectedCeilingType = value;
                OnPropertyChanged(nameof(SelectedCeilingType));
            }
        }

        private CollectionViewSource filteredRooms;
        public CollectionViewSource FilteredRooms
        {
            get { return filteredRooms; }
            set
            {
                if (Equals(filteredRooms, value)) return;
                filteredRooms = value;
                OnPropertyChanged(nameof(FilteredRooms));
            }
        }

        private List<Room> selectedRooms;
        public List<Room> SelectedRooms
        {
            get { return selectedRooms; }
            set
            {
                if (Equals(SelectedRooms, value)) return;
                selectedRooms = value;
                OnPropertyChanged(nameof(SelectedRooms));
            }
        }

        /// <summary>
        /// Defining a public string search text variable for filtering the Rooms list.
        /// </summary>
        private string searchText;
        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (string.Equals(searchText, value)) return;
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
                // The one filter reads SearchText, so refreshing the view applies the new text.
                FilteredRooms.View.Refresh();
            }
        }

        private System.Action close;
        public System.Action Close
        {
            get { return close; }
            set
            {
                if (Equals(close, value)) return;
                close = value;
                OnPropertyChanged(nameof(Close));
            }
        }

        /// <summary>
        /// Starts at 8 until the UI changes it; no unit is applied here.
        /// </summary>
        private double ceilingHeight = 8;
        public double CeilingHeight
        {
            get { return ceilingHeight; }
            set
            {
                if (ceilingHeight == value) return;
                ceilingHeight = value;
                OnPropertyChanged(nameof(CeilingHeight));
            }
        }

        /// <summary>
        /// An empty ceilingTypes list leaves SelectedCeilingType null, since FirstOrDefault returns
        /// the default for an empty sequence.
        /// </summary>
        public MainWindowViewModel(List<Room> rooms, List<CeilingType> ceilingTypes)
        {
            Rooms = rooms.Select(r => new RoomWrapper(r)).ToList();
            CeilingTypes = ceilingTypes;
            SelectedCeilingType = ceilingTypes.FirstOrDefault();
            FilteredRooms = new CollectionViewSource();
            // Source is set before the filter is attached, so the filter works on the wrapper list
            // built just above.
            FilteredRooms.Source = Rooms;
            UpdateFilteredRoomList(FilteredRooms);
            // The command parameter is cast to an IList of RoomWrapper items, such as a list
            // control's SelectedItems.
            GetSelectedRoomsAndCloseCommand = new RelayCommand(selectedRooms => GetSelectedRoomsAndClose(selectedRooms));
            LaunchEvolveWebsiteCommand = new RelayCommand(parameter => LaunchEvolveWebsite());
        }

        /// <summary>
        /// The handler is attached to the FilteredRooms property rather than to the argument, and
        /// attaching it again would run the filter twice per item.
        /// </summary>
        private void UpdateFilteredRoomList(CollectionViewSource filteredRoomList)
        {
            // Attached once; the handler reads the current SearchText each time the view refreshes.
            FilteredRooms.Filter += (s, e) =>
            {
                RoomWrapper roomWrapper = e.Item as RoomWrapper;
                string filterText = SearchText;
                // A null or empty search accepts every room; otherwise the match is a
                // case-insensitive substring test on RoomName, e.g. "off" accepts "Open Office"
                // and rejects "Lobby".
                e.Accepted = (filterText == null || filterText == "") || roomWrapper.RoomName.ToLower().Contains(filterText.ToLower());
            };
        }

        public void OnMainWindowClosed()
        {
        }

        /// <summary>
        /// Values are copied when the wrapper is built, so later edits to the room are not
        /// reflected in the list.
        /// </summary>
        public class RoomWrapper
        {
            public string RoomName { get; set; }
            public string RoomNumber { get; set; }
            public string RoomLevel { get; set; }
            public Room RoomElement { get; set; }
            public RoomWrapper(Room room)
            {
                RoomElement = room;
                RoomName = room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString();
                RoomNumber = room.get_Parameter(BuiltInParameter.ROOM_NUMBER).AsString();
                ElementId levelId = room.get_Parameter(BuiltInParameter.ROOM_LEVEL_ID).AsElementId();
                // The level id is resolved against the add-in's current document, not the room's
                // own Document property.
                Level level = BentoExtApp.RevitState.CurrentDocument.GetElement(levelId) as Level;
                RoomLevel = level.Name;
            }
        }

        private void GetSelectedRoomsAndClose(object parameter)
        {
            // Every item must be a RoomWrapper or Cast throws InvalidCastException; an empty
            // selection yields an empty SelectedRooms and the window still closes.
            var selectedRoomWrapperList = ((System.Collections.IList)parameter).Cast<RoomWrapper>().ToList();
            SelectedRooms = selectedRoomWrapperList.Select(roomWrapper => roomWrapper.RoomElement).ToList();
            // SelectedRooms is assigned first, so anything that reads it after Close sees the
            // final selection.
            Close();
        }

        private void LaunchEvolveWebsite()
        {
            // Passing a web address to Process.Start relies on shell execution to open it in the
            // default browser.
            Process.Start("https://www.vendor.example/");
        }
    }
}
