/*
 * Keeps a set of naming options in memory, writes every change to SharedParameters and announces
 * it through INotifyPropertyChanged. Each property setter ignores a value equal to the current
 * one. Otherwise it stores the field, writes the value under its own key and then raises
 * PropertyChanged with the property name. The constructor loads all fifteen values from
 * SharedParameters with defaults, going through those same setters. ParamSingleton wraps the model
 * so callers share one lazily created instance.
 */
using Eto.Forms;
using Soltavex.Acapulco.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rhino.Input.Custom;
using Eto;
using System.Drawing.Text;
using Rhino;

namespace Soltavex.Acapulco.EtoForms
{
  /// <summary>
  /// The constructor is public and the class is not sealed, so plain instances can be created
  /// alongside the ParamSingleton one; all of them read and write the same SharedParameters keys.
  /// </summary>
  public class ViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Backing fields start as null, false or 0 until the constructor assigns them through the
    /// setters.
    /// </summary>
    private string tempPrefix;
    private string tempSuffix;
    private bool tempLock;
    private bool tempHide;
    private bool tempDot;
    private bool tempGroup;
    private bool tempOverwrite;
    private bool tempAppend;
    private bool tempIgnore;
    private int tempNumStart;
    private int tempNumDigits;
    private string tempAphStart;
    private int tempAphChar;
    private bool temppAphNum;
    private int tempType;
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// When called from a property with no argument, the name comes from CallerMemberName; the
    /// setters here pass nameof explicitly, which yields the same string.
    /// </summary>
    public void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public string Prefix
    {
      get { return tempPrefix; }
      set
      {
        // Setting the current value again neither writes to SharedParameters nor raises
        // PropertyChanged; string comparison here is ordinal, so "a" and "A" count as different.
        if (tempPrefix != value)
        {
          tempPrefix = value;

          SharedParameters.SetString(SharedParameters.keyPrefix, tempPrefix);
          // Notification follows the write, so by the time handlers run, the new value has already
          // been handed to SharedParameters.
          OnPropertyChanged(nameof(Prefix));
        }
      }
    }
    public string Suffix
    {
      get { return tempSuffix; }
      set
      {
        if (tempSuffix != value)
        {
          tempSuffix = value;

          SharedParameters.SetString(SharedParameters.keySuffix, tempSuffix);
          OnPropertyChanged(nameof(Suffix));
        }
      }
    }
    public bool Lock
    {
      get { return tempLock; }
      set
      {
        if (tempLock != value)
        {
          tempLock = value;
          SharedParameters.SetBool(SharedParameters.keyLock, tempLock);
          OnPropertyChanged(nameof(Lock));
        }
      }
    }
    public bool Hide
    {
      get { return tempHide; }
      set
      {
        if (tempHide != value)
        {
          tempHide = value;
          SharedParameters.SetBool(SharedParameters.keyHide, tempHide);
          OnPropertyChanged(nameof(Hide));
        }
      }
    }
    public bool Dot
    {
      get { return tempDot; }
      set
      {
        if (tempDot != value)
        {
          tempDot = value;
          SharedParameters.SetBool(SharedParameters.keyDot, tempDot);
          OnPropertyChanged(nameof(Dot));
        }
      }
    }
    public bool Group
    {
      get { return tempGroup; }
      set
      {
        if (tempGroup != value)
        {
          tempGroup = value;
          SharedParameters.SetBool(SharedParameters.keyGroup, tempGroup);
          OnPropertyChanged(nameof(Group));
        }
      }
    }
    public bool Overwrite
    {
      get { return tempOverwrite; }
      set
      {
        if (tempOverwrite != value)
        {
          tempOverwrite = value;
          SharedParameters.SetBool(SharedParameters.keyOverwrite, tempOverwrite);
          OnPropertyChanged(nameof(Overwrite));
        }
      }
    }
    public bool Append
    {
      get { return tempAppend; }
      set
      {
        if (tempAppend != value)
        {
          tempAppend = value;
          SharedParameters.SetBool(SharedParameters.keyAppend, tempAppend);
          OnPropertyChanged(nameof(Append));
        }
      }
    }
    public bool Ignore
    {
      get { return tempIgnore; }
      set
      {
        if (tempIgnore != value)
        {
          tempIgnore = value;
          SharedParameters.SetBool(SharedParameters.keyIgnore, tempIgnore);
          OnPropertyChanged(nameof(Ignore));
        }
      }
    }
    /// <summary>
    /// Any int is accepted here, including negatives; nothing in this class limits the range.
    /// </summary>
    public int NumStart
    {
      get { return tempNumStart; }
      set
      {
        if (tempNumStart != value)
        {
          tempNumStart = value;
          SharedParameters.SetInt(SharedParameters.keyNumStart, tempNumStart);
          OnPropertyChanged(nameof(NumStart));
        }
      }
    }
    public int NumDigits
    {
      get { return tempNumDigits; }
      set
      {
        if (tempNumDigits != value)
        {
          tempNumDigits = value;
          SharedParameters.SetInt(SharedParameters.keyNumDigits, tempNumDigits);
          OnPropertyChanged(nameof(NumDigits));
        }
      }
    }
    /// <summary>
    /// A null value differs from any non-null current value, so it is stored and passed to
    /// SetString like any other.
    /// </summary>
    public string AphStart
    {
      get { return tempAphStart; }
      set
      {
        if (tempAphStart != value)
        {
          tempAphStart = value;
          SharedParameters.SetString(SharedParameters.keyAphStart, tempAphStart);
          OnPropertyChanged(nameof(AphStart));
        }
      }
    }
    public int AphChar
    {
      get { return tempAphChar; }
      set
      {
        if (tempAphChar != value)
        {
          tempAphChar = value;
          SharedParameters.SetInt(SharedParameters.keyAphChar, tempAphChar);
          OnPropertyChanged(nameof(AphChar));
        }
      }
    }
    public bool AphNum
    {
      get { return temppAphNum; }
      set
      {
        if (temppAphNum != value)
        {
          temppAphNum = value;
          SharedParameters.SetBool(SharedParameters.keyAphNum, temppAphNum);
          OnPropertyChanged(nameof(AphNum));
        }
      }
    }
    public int Type
    {
      get { return tempType; }
      set
      {
        if (tempType != value)
        {
          tempType = value;
          SharedParameters.SetInt(SharedParameters.keyType, tempType);
          OnPropertyChanged(nameof(Type));
        }
      }
    }
    /// <summary>
    /// Each load goes through the setter. A stored or default value that differs from the field's
    /// initial null, false or 0 is written straight back under the same key, while one equal to it
    /// causes no write. For example, if Lock loads as true the setter calls SetBool(keyLock, true),
    /// but if it loads as false nothing is written. PropertyChanged is also raised here, before any
    /// outside handler could have subscribed.
    /// </summary>
    public ViewModel()
    {
      Prefix = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
      Suffix = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
      Lock = SharedParameters.GetBool(SharedParameters.keyLock, SharedParameters.defLockObj);
      Hide = SharedParameters.GetBool(SharedParameters.keyHide, SharedParameters.defHideObj);
      Dot = SharedParameters.GetBool(SharedParameters.keyDot, SharedParameters.defCreateDot);
      Group = SharedParameters.GetBool(SharedParameters.keyGroup, SharedParameters.defGroup);
      Overwrite = SharedParameters.GetBool(SharedParameters.keyOverwrite, SharedParameters.defOverwrite);
      Append = SharedParameters.GetBool(SharedParameters.keyAppend, SharedParameters.defAppend);
      Ignore = SharedParameters.GetBool(SharedParameters.keyIgnore, SharedParameters.defIgnore);
      NumStart = SharedParameters.GetInt(SharedParameters.keyNumStart, SharedParameters.defNumStart);
      NumDigits = SharedParameters.GetInt(SharedParameters.keyNumDigits, SharedParameters.defNumDigits);
      AphStart = SharedParameters.GetString(SharedParameters.keyAphStart, SharedParameters.defAphStartString);
      AphChar = SharedParameters.GetInt(SharedParameters.keyAphChar, SharedParameters.defAphCharCount);
      AphNum = SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers);
      Type = SharedParameters.GetInt(SharedParameters.keyType, SharedParameters.defType);
    }
  }
  /// <summary>
  /// Sealed with a private constructor, so instances of this type come only from GetInstance.
  /// </summary>
  public sealed class ParamSingleton : ViewModel
  {
    private static ParamSingleton _instance;

    private ParamSingleton()
    {
    }

    /// <summary>
    /// The first call creates and caches the instance, running the ViewModel constructor and its
    /// loads; every later call returns that same object without reloading.
    /// </summary>
    public static ParamSingleton GetInstance()
    {
      if (_instance == null)
      {
        _instance = new ParamSingleton();
      }
      return _instance;
    }
  }
}
