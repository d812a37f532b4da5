/*
 * Keeps one process-wide set of named library folder locations. The private constructor seeds
 * Folders with a "Default" entry, GetInstance creates the instance on first use, and SetNull
 * discards it so the next call rebuilds it with only the default entry.
 */
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape
{
   public class LibraryFolders : INotifyPropertyChanged
   {
      protected ListItem _value;
      private static LibraryFolders _instance;
      public event PropertyChangedEventHandler PropertyChanged;

      public void OnPropertyChanged([CallerMemberName] string propertyName = "")
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      public ListItem SelectedItem
      {
         get => _value;

         set
         {

            if (value != _value)
               _value = value;
         }
      }

      /// <summary>
      /// This is read from the static default when each instance is created and cannot be
      /// reassigned.
      /// </summary>
      public string DefaultDirectoryString { get; } = defaultString;

      private static string defaultString { get; set; } = "C:\\Users\\example_user\\Desktop\\APE";
      /// <summary>
      /// Static initializers run in textual order, so defaultString is already set here. If the two
      /// declarations were swapped, new Uri would receive null and throw.
      /// </summary>
      private static Uri defaultDirectory { get; set; } = new Uri(defaultString);

      public Dictionary<string, Uri> Folders = new Dictionary<string, Uri>();

      public ListItemCollection ListItemsDrop { get; set; } = new ListItemCollection{
                new ListItem { Text = "Test", }
            };

      private LibraryFolders()
      {
         // The indexer overwrites any existing "Default" value instead of throwing the way Add
         // would on a duplicate key.
         Folders[ "Default" ] = defaultDirectory;
      }

      public static LibraryFolders GetInstance()
      {
         if( _instance == null )
         {
            _instance = new LibraryFolders();
         }
         return _instance;
      }

      public static void SetNull()
      {
         _instance = null;
      }
   }
}
