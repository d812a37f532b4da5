/*
 * Represents one grid row for a metadata item, built either from a single IApeMetaData or from
 * every pair in a table. Only Key raises change notification; its setter also records the key it
 * replaces in LastKey.
 */
using ApeCommon.MetaData;
using Eto.Forms;
using Soltavex.Ape.UIStatic.Widgets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.UIStatic.ViewModels
{
    public class MetaDataTableEntry : GridItem, System.ComponentModel.INotifyPropertyChanged
    {
        public string Key
        {
            get { return key; }
            // LastKey trails by one rename: keys set as "A", "B", "C" leave LastKey as "B";
            // setting the same key again changes nothing.
            set { if (key == value) { return; }; if (key != LastKey) { LastKey = key; } key = value; RaisePropertyChanged(nameof(Key)); }
        }

        private string key;

        public string LastKey { get; private set; }

        /// <summary>
        /// DataType, Value and the flags raise no notification when they change.
        /// </summary>
        public Type DataType { get; set; }
        public string Value { get; set; }
        public bool IsEditable { get; set; }
        public bool IsEditing { get; set; }

        public static MetaDataTableEntry FromMetaData(IApeMetaData metaData)
        {
            return new MetaDataTableEntry()
            {
                Key = metaData.Key,
                DataType = metaData.Type,
                Value = metaData.ReadValue(),
                IsEditable = metaData.IsEditable,
                IsEditing = false
            };
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public static IEnumerable<MetaDataTableEntry> ExtractEntries(ApeMetaDataTable table)
        {
            // The Select is deferred, so each enumeration creates new entry objects; the view
            // model copies them once into its collection.
            return table.Select(kv => new MetaDataTableEntry() { Key = kv.Key, DataType = kv.Value.Type, Value = kv.Value.ReadValue(), IsEditable = kv.Value.IsEditable, IsEditing = false});
        }
    }
}
