/*
 * Represents a library part as a tree-grid item carrying a display name, a thumbnail and the
 * directory that holds the part's files. Each property setter assigns only when the new value
 * differs and then raises PropertyChanged with that property's name, so bound views refresh only
 * on real changes.
 */
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;
using System.IO;

namespace Soltavex.Ape.UI
{
   /// <summary>
   /// An entry in the library - a subdirectory containing the files a part consists of. 
   /// </summary>
   public class LibraryEntry : TreeGridItem, INotifyPropertyChanged
   {

      private string entryName;
      private Image entryThumbnail;
      private DirectoryInfo directoryInfo;

      /// <summary>
      /// Lets callers raise the event for any property name, without the equality check the setters
      /// apply.
      /// </summary>
      public void RaisePropertyChanged(string propertyName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public LibraryEntry()
      {
      }

      /// <summary>
      /// Assigning through the setters raises events here, but no handler can be attached yet
      /// during construction, so nothing fires.
      /// </summary>
      public LibraryEntry(string name, Image img, DirectoryInfo directory)
      {
         Name = name;
         Thumbnail = img;
         Directory = directory;
      }

      public string Name
      {
         get { return entryName; }
         set
         {
            if (entryName != value)
            {
               entryName = value;
               PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
         }

      }

      public Image Thumbnail
      {
         get { return entryThumbnail; }
         set
         {
            if (entryThumbnail != value)
            {
               entryThumbnail = value;
               PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Thumbnail)));
            }
         }
      }

      public DirectoryInfo Directory
      {
         get { return directoryInfo; }
         set
         {
            // DirectoryInfo has no equality operator, so this compares references. A new
            // DirectoryInfo for the same path still counts as a change and raises the event.
            if (directoryInfo != value)
            {
               directoryInfo = value;
               PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Directory)));
            }
         }
      }
   }
}
