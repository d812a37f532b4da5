/*
 * Holds a list of metadata entries taken from one ApeDocObject and writes every change back to
 * that object's MetaData table and to the user text of its block. The constructor copies the
 * entries once. The add and remove commands change both the list and the table, while the Update
 * methods are called by the view after a grid cell has changed an entry, and they persist the
 * change when the table accepts it. SelectedEntry drives the notifications for CanRemoveEntry and
 * SelectedEntryDataType, which the view binds to. A null object leaves parent null and the list
 * empty.
 */
using ApeCommon.Data;
using ApeCommon.MetaData;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Soltavex.Ape.UIStatic.ViewModels
{
    public class ApeMetaDataPanelViewModel : StaticViewModelBase
    {
        private ApeDocObject parent;
        private MetaDataTableEntry selectedEntry;

        public ApeDocObject Parent => parent; //$ Read-only getter for private field only.

        /// <summary>
        /// Starts as an empty collection, so it is non-null even when the constructor returns
        /// early.
        /// </summary>
        public ObservableCollection<MetaDataTableEntry> InstanceMetaData { get; set; } = new ObservableCollection<MetaDataTableEntry>();

        public ApeMetaDataPanelViewModel(ApeDocObject apeObject)
        {
            if (apeObject == null) { return; }
            
            parent = apeObject;
            InstanceMetaData = new ObservableCollection<MetaDataTableEntry>(MetaDataTableEntry.ExtractEntries(apeObject.MetaData));
        }

        public MetaDataTableEntry SelectedEntry
        {
            get { return selectedEntry; }
            set 
            { 
                // Compares references, so assigning the same entry raises no notifications.
                if (value == selectedEntry) { return; }
                selectedEntry = value;
                RaisePropertyChanged(nameof(SelectedEntry));
                // These properties are computed from selectedEntry, so they are announced together
                // with it.
                RaisePropertyChanged(nameof(CanRemoveEntry));
                RaisePropertyChanged(nameof(SelectedEntryDataType));
            }
        }


        private void RemoveSelectedEntry()
        {
            if (!CanRemoveEntry) { return; }
            // The index and key are read before removal, because both are lost once the entry is
            // gone.
            int lastSelectedEntryIndex = InstanceMetaData.IndexOf(selectedEntry);
            string keyToRemove = selectedEntry.Key;
            InstanceMetaData.Remove(selectedEntry);
            if (InstanceMetaData.Count > 0)
            {
                // Removing the last of three entries (index 2) leaves a count of 2, so the
                // selection moves to index 1; otherwise the entry that moved into the slot is
                // selected.
                if (lastSelectedEntryIndex == InstanceMetaData.Count)
                    lastSelectedEntryIndex--;
                SelectedEntry = InstanceMetaData[lastSelectedEntryIndex];
            }
            
            // Notification and mirroring to user text happen only when the table actually held the
            // key.
            if (parent.MetaData.Remove(keyToRemove))
            {
                RaisePropertyChanged(nameof(InstanceMetaData));
                parent.MetaData.MirrorToUserText(parent.GetBlock());
            }
        }

        private string GetFreeKeyName()
        {
            // Keys are ordered by their numeric suffix so larger numbers sort higher, e.g.
            // "NewKey 10" ranks above "NewKey 9".
            var ogKeyName = InstanceMetaData.Select(e => e.Key).Where(k => k.Contains(NEW_KEY_NAME)).OrderByDescending(k => int.TryParse(k.Split(' ').LastOrDefault(), out int n) ? n : 0).FirstOrDefault();
            // With no key containing NEW_KEY_NAME, the base "NewKey 0" makes the first key "NewKey
            // 1".
            if (ogKeyName == null)
                ogKeyName = NEW_KEY_NAME + " 0";
            int.TryParse(ogKeyName.Split(' ').LastOrDefault(), out int ogKeyNameInt);
            // The first word plus the highest number plus one, e.g. "NewKey 4" gives "NewKey 5"; a
            // suffix that is not a number counts as 0.
            return $"{ogKeyName.Split(' ')[0]} {ogKeyNameInt + 1}";
        }
        private void AddNewEntry()
        {

            // The new entry is a string with an empty value under the next free key.
            ApeCustomMetaData<string> edittedData = new ApeCustomMetaData<string>(true, GetFreeKeyName(), "");
            InstanceMetaData.Add(MetaDataTableEntry.FromMetaData(edittedData));
            parent.MetaData.Add(edittedData);
            RaisePropertyChanged(nameof(InstanceMetaData));
            parent.MetaData.MirrorToUserText(parent.GetBlock());
        }

        const string NEW_KEY_NAME = "NewKey";

        /// <summary>
        /// Each read creates a new RelayCommand around the private method.
        /// </summary>
        public RelayCommand RemoveEntryCommand => new RelayCommand(new Action(RemoveSelectedEntry));
        public RelayCommand AddEntryCommand => new RelayCommand(new Action(AddNewEntry));

        public bool CanRemoveEntry => selectedEntry != null && selectedEntry.IsEditable;

        private void PersistMetaDataChanges()
        {
            // Looks up the block by its id in the plug-in's document and does nothing if it is not
            // an InstanceObject.
            if (!(SoltavexApePlugIn.Doc.Objects.FindId(parent.BlockId) is Rhino.DocObjects.InstanceObject instanceToUpdate))
                return;
            parent.MetaData.AddInformationTo(instanceToUpdate);
            parent.MetaData.MirrorToUserText(instanceToUpdate);
        }

        public bool UpdateEntryKey(MetaDataTableEntry entry, string oldKey)
        {
            // A null old key makes no change and returns false.
            if (oldKey == null) { return false; }

            if (!parent.MetaData.TryUpdateKey(oldKey, entry.Key))
            {
                // The table refused the rename, so the entry goes back to its old key.
                entry.Key = oldKey;
                return false;
            }

            PersistMetaDataChanges();

            return true;
        }


        public bool UpdateEntryValue(MetaDataTableEntry entry, object value)
        {
            // Under Rhino 7 or later, the entry's Value text is brought in line with the new value
            // before the table edit.
            if (_isRunningInR7)
            {
                if (entry.Value != value.ToString())
                    entry.Value = value.ToString();
            }
            if (parent.MetaData.TryEdit(entry.Key, value))
            {
                PersistMetaDataChanges();
                return true;
            }
            return false;
        }

        public bool UpdateEntryDataType(MetaDataTableEntry entry, MetaDataType dataType)
        {
            // Converts the enum member to the matching Type for comparison and storage.
            var neweType = dataType.ToType();
            if (entry.DataType == neweType)
                return false;
            entry.DataType = neweType;
            if (parent.MetaData.TryUpdateType(entry.Key, dataType))
            {
                entry.DataType = neweType;
                // After the type conversion, the stored value is read back as a string so the grid
                // shows the converted value.
                parent.MetaData.TryGetValue(entry.Key, out string value);
                entry.Value = value;
                PersistMetaDataChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public string SelectedEntryDataType => selectedEntry?.DataType.ToString();


        #region Custom Save & Load
        /// <summary>
        /// Does the same block lookup as PersistMetaDataChanges but hands the instance back to the
        /// caller.
        /// </summary>
        private bool TryGetParentObject(out Rhino.DocObjects.InstanceObject instance)
        {
            instance = null;
            if (!(SoltavexApePlugIn.Doc.Objects.FindId(parent.BlockId) is Rhino.DocObjects.InstanceObject instanceToUpdate))
                return false;
            instance = instanceToUpdate;
            return true;
        }

        /// <summary>
        /// Evaluated once, from the major version of the running Rhino.
        /// </summary>
        private static bool _isRunningInR7 = (Rhino.RhinoApp.Version.Major >= 7);

        private void SaveAsUserText()
        {
            if (!TryGetParentObject(out Rhino.DocObjects.InstanceObject parentObject)) { return; }

            // Mirrors to user text only, without the AddInformationTo step that
            // PersistMetaDataChanges performs.
            parent.MetaData.MirrorToUserText(parentObject);
        }

        #endregion

        public RelayCommand SaveAsUserTextCommand => new RelayCommand(() => { SaveAsUserText(); });

    }

}
