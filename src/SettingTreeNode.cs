/*
 * Shows one registry-backed setting as a tree node whose caption and icon are rebuilt from its
 * value. The constructor reads the stored value, or uses the default when there is no key name or
 * nothing is stored, and passes it through the Value setter. Every later change goes through that
 * same setter, so the text and image match the current value and its ValueType. SaveValue writes
 * the value back to the same key and value name, while RestoreValue resets it only in memory.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using FTouchSL.Properties;

namespace FTouchSL
{
  #region Public types
  public class SettingTreeNode : TreeNode
  {
    #region Private members

    string description;
    object value;
    object defaultValue;
    /// <summary>
    /// chooses both the caption format in the Value setter and the registry value kind in
    /// SaveValue.
    /// </summary>
    ValueType type;
    /// <summary>
    /// full registry key path as taken by Registry.GetValue and SetValue; null means the node never
    /// reads or writes the registry.
    /// </summary>
    string keyName;
    string valueName;
    /// <summary>
    /// image used for set, enabled or excluded states; falseImageIndex is used only for false
    /// Booleans, ActionType.None and programs that are not excluded.
    /// </summary>
    int trueImageIndex;
    int falseImageIndex;
    string trueValue;
    string falseValue;

    #endregion

    #region Constructor

    public SettingTreeNode(string description, ValueType type, object defaultValue,
			   string keyName, string valueName, int trueImageIndex,
			   int falseImageIndex)
    {
      this.description = description;
      this.type = type;
      this.defaultValue = defaultValue;
      this.keyName = keyName;
      this.valueName = valueName;
      this.trueImageIndex = trueImageIndex;
      this.falseImageIndex = falseImageIndex;
      this.trueValue = Resources.Yes;
      this.falseValue = Resources.No;

      object value = null;
      if ( keyName != null ) {
	// Registry.GetValue returns defaultValue when the value name is missing, but null when the key
	// itself does not exist, which the ?? below covers.
	value = Registry.GetValue(keyName, valueName, defaultValue);
      }

      // assigning through the property rather than the field builds the initial Text and image.
      this.Value = (value ?? defaultValue);
    }

    #endregion

    #region Public properties

    public object Value {
      get {
	return value;
      }
      set {
	this.value = value;

	switch ( type ) {
	case ValueType.String:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  this.Text = String.Format("{0}: {1}", description, value);
	  break;
	case ValueType.Boolean:
	  // Convert.ToBoolean treats any non-zero DWORD as true; the caption stays the bare
	  // description and only the icon shows the state.
	  this.ImageIndex = this.SelectedImageIndex =
	    (Convert.ToBoolean(value) ? trueImageIndex : falseImageIndex);
	  this.Text = description;
	  break;
	case ValueType.Delay:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  this.Text = String.Format("{0}: {1} ms", description, value);
	  break;
	case ValueType.Sound: {
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  // a null value converts to an empty string, so a missing sound also reads as Disabled.
	  string strValue = Convert.ToString(value);
	  this.Text =
	    String.Format("{0}: {1}", description,
			  (strValue == String.Empty
			   ? Resources.Disabled
			   : strValue));
	  break;
	}
	case ValueType.Vibration: {
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  // zero means off; any other number is shown as a duration, e.g. 50 gives "50 ms".
	  int intValue = Convert.ToInt32(value);
	  this.Text =
	    String.Format("{0}: {1}", description,
			  (intValue == 0
			   ? Resources.Disabled
			   : intValue + " ms"));
	  break;
	}
	case ValueType.Range:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  this.Text = String.Format("{0}: {1}", description, value);
	  break;
	case ValueType.Size:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  this.Text = String.Format("{0}: {1} pixels", description, value);
	  break;
	case ValueType.Color:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  // six upper-case hex digits with leading zeros, e.g. 255 becomes 0000FF.
	  this.Text = String.Format("{0}: {1:X6}", description,
				    Convert.ToInt32(value));
	  break;
	case ValueType.KeyCode:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  this.Text = String.Format("{0}: {1}", description, value);
	  break;
	case ValueType.KeyModifiers: {
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  // bit flags 1 Shift, 2 Ctrl, 4 Alt; e.g. 5 gives "description: Shift Alt " with a trailing
	  // space, and 0 gives the None caption.
	  int intValue = Convert.ToInt32(value);
	  this.Text = description + ": ";
	  if ( intValue == 0 ) {
	    this.Text += Resources.None;
	  }
	  if ( (intValue & 1) == 1 ) {
	    this.Text += "Shift ";
	  }
	  if ( (intValue & 2) == 2 ) {
	    this.Text += "Ctrl ";
	  }
	  if ( (intValue & 4) == 4 ) {
	    this.Text += "Alt ";
	  }
	  break;
	}
	case ValueType.Action: {
	  // the boxed value is unboxed, not converted, so its runtime type must match ActionType.
	  ActionType action = (ActionType) value;
	  switch ( action ) {
	  case ActionType.None:
	    this.ImageIndex = this.SelectedImageIndex = falseImageIndex;
	    this.Text = description + ": " + Resources.NoAction;
	    break;
	  case ActionType.LaunchApplication:
	    this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	    this.Text = description + ": " +
	      Resources.LaunchApplication;
	    break;
	  case ActionType.SendKey:
	    this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	    this.Text = description + ": " + Resources.SendKey;
	    break;
	  case ActionType.ExecutePlugin:
	    this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	    this.Text = description + ": " +
	      Resources.ExecutePlugin;
	    break;
	  }
	  break;
	}
	case ValueType.Application: {
	  // true means excluded, shown with the true image and an Excluded suffix.
	  if ( Convert.ToBoolean(value) ) {
	    this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	    this.Text = description + " (" + Resources.Excluded + ")";
	  } else {
	    this.ImageIndex = this.SelectedImageIndex = falseImageIndex;
	    this.Text = description;
	  }
	  break;
	}
	default:
	  this.ImageIndex = this.SelectedImageIndex = trueImageIndex;
	  this.Text = description;
	  break;
	}
      }
    }

    public object DefaultValue {
      get {
	return defaultValue;
      }
      set {
	this.defaultValue = value;
      }
    }

    public string KeyName {
      get {
	return keyName;
      }
      set {
	this.keyName = value;
      }
    }

    public string ValueName {
      get {
	return valueName;
      }
      set {
	this.valueName = value;
      }
    }

    public ValueType Type {
      get {
	return type;
      }
    }

    public string Description {
      get {
	return description;
      }
      set {
	this.description = value;
      }
    }

    public int TrueImageIndex {
      get {
	return trueImageIndex;
      }
      set {
	this.trueImageIndex = value;
      }
    }

    public int FalseImageIndex {
      get {
	return falseImageIndex;
      }
      set {
	this.falseImageIndex = value;
      }
    }

    public string TrueValue {
      get {
	return trueValue;
      }
      set {
	this.trueValue = value;
      }
    }

    public string FalseValue {
      get {
	return falseValue;
      }
      set {
	this.falseValue = value;
      }
    }

    #endregion

    #region Public methods

    public void SaveValue()
    {
      // String and Sound are stored as REG_SZ; every other type, Boolean and Action included, is
      // written as a DWORD.
      var valueKind = RegistryValueKind.DWord;
      if ( type == ValueType.String || type == ValueType.Sound ) {
	valueKind = RegistryValueKind.String;
      }
      // with a null key name saving does nothing, just as the constructor skips the read.
      if ( keyName != null ) {
	Registry.SetValue(keyName, valueName, value, valueKind);
	// Mono writes a changed key out only seconds later; closing a handle to it writes it now,
	// so FTouchSL.exe reads the saved value when it is told of the change.
	using ( Registry.LocalMachine.OpenSubKey(keyName.Substring(keyName.IndexOf('\\') + 1)) ) {
	}
      }
    }

    public void RestoreValue()
    {
      // changes only the in-memory value and caption; the registry keeps the old value until
      // SaveValue runs.
      this.Value = defaultValue;
    }

    #endregion
  }
  #endregion
}
