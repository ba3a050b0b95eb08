/*
 * Creates Revit ceilings that follow the outlines of rooms the user picks. The command gathers
 * bound rooms and ceiling types, shows a modal window, then reads the chosen rooms, ceiling type
 * and height from the window's view model. Each room is built in its own transaction inside one
 * transaction group, so a failing room is skipped while the rest are kept. At the end it reports
 * how many ceilings were made and selects them.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RalveZo.Bento.CeilingGenerator.UI.ViewModels;
using RalveZo.Bento.Revit;

using RalveZo.RevitTools.CeilingGen.UI.Views;
using System.Windows;
using RalveZo.Revit.UI;
using RalveZo.Revit;
using Element = Autodesk.Revit.DB.Element;
using System;

namespace RalveZo.Bento.CeilingGenerator.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class CreateCeilingsFromRooms : BentoRevitCommand
    {
        public override string IconPath
        {
            get
            {
                return "RalveZo.Bento.Resources.CeilingGenIcon.png";
            }
        }

        public override void ExecuteWithAuth()
        {
            try
            {
                Document doc = BentoExtApp.RevitState.CurrentDocument;
                Autodesk.Revit.UI.UIDocument uiDoc = BentoExtApp.RevitState.CurrentUIDocument;

                //collect all bound rooms
                var rooms = new FilteredElementCollector(doc)
                    .OfClass(typeof(SpatialElement))
                    .ToElementIds()
                    .Select(rid => doc.GetElement(rid) as Room)
                    .Where(r => r != null)
                    .Where(r => r.IsBound());

                //collect Ceiling Types
                var ceilingTypes = new FilteredElementCollector(doc)
                    .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings))
                    .OfClass(typeof(CeilingType))
                    .Cast<CeilingType>()
                    .ToList();

                //show UI
                MainWindowView window = new(rooms.ToList(), ceilingTypes);
                // ShowDialog blocks until the window closes, so the view model read next already
                // holds the user's final choices.
                window.ShowDialog();

                var vm = window.DataContext as MainWindowViewModel;

                //get selected rooms from Listbox
                if (vm.SelectedRooms == null || vm.SelectedRooms.Count <= 0)
                {
                    UIUtil.ShowRevitDialogMessage(StaticRefs.WindowTitle + " - No Rooms Selected", "No Rooms Selected, no ceilings will be created");
                    return;
                }

                //reconcile null ceiling type
                if (vm.SelectedCeilingType == null)
                {
                    var warningMessage = StaticRefs.WindowTitle + " -  No Ceiling Type Selected";
                    // If the document has no ceiling types, FirstOrDefault returns null and
                    // reading Name throws, which the outer catch turns into the error dialog.
                    var dialogMessage = "No Ceiling Type Selected. Would you like to use the default Ceiling Type of \"" + ceilingTypes.FirstOrDefault().Name + "\"?";
                    if (UIUtil.ShowRevitDialogMessageYesNo(warningMessage, dialogMessage) != Autodesk.Revit.UI.TaskDialogResult.Yes)
                    {
                        return;
                    }
                    vm.SelectedCeilingType = ceilingTypes.FirstOrDefault();
                }

                var newCeilings = new List<Ceiling>();

                // The group collects the per-room transactions, and Assimilate merges all
                // committed ones into a single undo step named after the group.
                using (TransactionGroup trans = new(doc))
                {
                    trans.Start("Create Ceilings from Rooms");

                    foreach (var room in vm.SelectedRooms)
                    {
                        //create new ceiling
                        var ceiling = CreateCeilingFromRoom(doc, room, vm.SelectedCeilingType.Id, vm.CeilingHeight);
                        // A null result means that room's ceiling failed and was rolled back, so
                        // it is left out of both the count and the new selection.
                        if (ceiling != null) newCeilings.Add(ceiling);
                    }

                    trans.Assimilate();
                }

                //alert user
                UIUtil.ShowRevitDialogMessage(StaticRefs.WindowTitle, $"Created {newCeilings.Count} new ceilings. Yay!");

                // reset selection to newly created ceilings
                uiDoc.Selection.SetElementIds(newCeilings.Select(c => c.Id).ToList());

            }
            catch (Exception e)
            {
                // Any exception from collecting, the dialog or the transaction group lands here,
                // and only its message is shown to the user.
                UIUtil.ShowRevitDialogMessage(StaticRefs.WindowTitle + " - Error", "Failed to create ceilings", e.Message);
            }
        }

        /// <summary>
        /// heightAboveLevel goes straight to the parameter's Set, so it is in Revit's internal
        /// length unit of feet; the default 9.0 places the ceiling nine feet above the room's
        /// level.
        /// </summary>
        public static Ceiling CreateCeilingFromRoom(Document doc, Room room, ElementId ceilingTypeId, double heightAboveLevel = 9.0)
        {
            //begin transaction
            using var subTransaction = new Transaction(doc);
            // A separate transaction per room lets one bad boundary undo only its own ceiling,
            // without losing rooms already committed in the group.
            subTransaction.Start("Create Ceiling for Room");

            Ceiling ceiling;
            try
            {
                //create ceiling
                //get level id
                var levelId = room.get_Parameter(BuiltInParameter.ROOM_LEVEL_ID).AsElementId();

                //get room boundary
                IList<CurveLoop> roomBoundaries = RoomUtil.GetRoomBoundaries(room).ToList();

                // create ceiling and get new ID
                ceiling = Ceiling.Create(doc, roomBoundaries, ceilingTypeId, levelId);

                // set height above level
                ceiling.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM).Set(heightAboveLevel);
            }
            catch (Exception)
            {
                // Rolling back removes any ceiling that Create made before the height could be
                // set, and the null return tells the caller to skip this room.
                if (subTransaction.HasStarted()) subTransaction.RollBack();
                return null;
            }
            //commit
            subTransaction.Commit();
            return ceiling;
        }
    }
}
