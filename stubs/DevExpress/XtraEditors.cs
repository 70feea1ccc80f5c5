// Stand-in for the DevExpress XtraEditors controls: each is built on the matching Windows Forms control and
// holds only the members the client's forms call. Settings an editor keeps under "Properties" live in the
// Repository classes below, as in DevExpress.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  /// <summary>
  /// An empty Form subclass: it draws no DevExpress skin or title bar, unlike the DevExpress
  /// XtraForm.
  /// </summary>
  public class XtraForm : Form
  {
  }

  public class SimpleButton : Button
  {
  }

  public class LabelControl : Label
  {
    public LabelControl() { AutoSize = true; }
  }

  public class GroupControl : GroupBox, ISupportInitialize
  {
    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }
  }

  public class PanelControl : Panel, ISupportInitialize
  {
    BorderStyles borderStyle;

    /// <summary>DevExpress border kinds, drawn with the nearest Windows Forms border.</summary>
    public new BorderStyles BorderStyle
    {
      get { return borderStyle; }
      set
      {
        borderStyle = value;
        base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
          : value == BorderStyles.Simple ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.Fixed3D;
      }
    }

    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }
  }

  public class XtraScrollableControl : ScrollableControl
  {
    public XtraScrollableControl() { AutoScroll = true; }
  }

  public class ComboBoxEdit : ComboBox
  {
    public ComboBoxEdit()
    {
      // The text can't be typed into in this stub, unlike DevExpress, whose ComboBoxEdit takes
      // typed text by default.
      DropDownStyle = ComboBoxStyle.DropDownList;
      Properties = new RepositoryItemComboBox(this);
    }

    public RepositoryItemComboBox Properties { get; private set; }
  }

  public class SpinEdit : NumericUpDown
  {
    public SpinEdit()
    {
      Properties = new RepositoryItemSpinEdit(this);
      Properties.ApplyLimits();
    }

    public RepositoryItemSpinEdit Properties { get; private set; }

    /// <summary>A value outside MinValue..MaxValue is brought to the nearest limit instead of throwing.</summary>
    public new decimal Value
    {
      get { return base.Value; }
      set { base.Value = Math.Min(Math.Max(value, Minimum), Maximum); }
    }
  }

  public class CheckEdit : CheckBox
  {
    public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }

    public RepositoryItemCheckEdit Properties { get; private set; }
  }

  /// <summary>A bordered box of radio buttons, one per item; EditValue is the value of the checked item.</summary>
  public class RadioGroup : Panel
  {
    int selectedIndex = -1;
    bool filling;

    public RadioGroup()
    {
      base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      Properties = new RepositoryItemRadioGroup(this);
    }

    public RepositoryItemRadioGroup Properties { get; private set; }

    public event EventHandler SelectedIndexChanged;

    /// <summary>Value of the checked item; setting a value no item holds (or null) clears the check.</summary>
    public object EditValue
    {
      get { return selectedIndex < 0 ? null : Properties.Items[selectedIndex].Value; }
      set
      {
        int index = -1;
        for (int i = 0; i < Properties.Items.Count; i++)
          if (Equals(Properties.Items[i].Value, value)) { index = i; break; }
        Check(index);
      }
    }

    void Check(int index)
    {
      filling = true;
      for (int i = 0; i < Controls.Count; i++)
        ((RadioButton)Controls[i]).Checked = i == index;
      filling = false;
      if (index == selectedIndex)
        return;
      selectedIndex = index;
      if (SelectedIndexChanged != null)
        SelectedIndexChanged(this, EventArgs.Empty);
    }

    internal void ItemsChanged()
    {
      SuspendLayout();
      Controls.Clear();
      foreach (RadioGroupItem item in Properties.Items)
      {
        RadioButton button = new RadioButton();
        button.Text = item.Description;
        button.CheckedChanged += delegate (object sender, EventArgs e)
        {
          RadioButton b = (RadioButton)sender;
          if (!filling && b.Checked)
            Check(Controls.IndexOf(b));
        };
        Controls.Add(button);
      }
      selectedIndex = -1;
      ResumeLayout(true);
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
      base.OnLayout(levent);
      int n = Controls.Count;
      for (int i = 0; i < n; i++)
      {
        int top = ClientSize.Height * i / n;
        Controls[i].SetBounds(4, top, Math.Max(ClientSize.Width - 8, 0), ClientSize.Height * (i + 1) / n - top);
      }
    }
  }

  public class ListBoxControl : ListBox, ISupportInitialize
  {
    void ISupportInitialize.BeginInit() { BeginUpdate(); }
    void ISupportInitialize.EndInit() { EndUpdate(); }
  }
}

namespace DevExpress.XtraEditors.Controls
{
  /// <summary>
  /// Only three of the DevExpress border kinds; DevExpress also has Flat, HotFlat, UltraFlat,
  /// Style3D and Office2003.
  /// </summary>
  public enum BorderStyles { Default, NoBorder, Simple }

  /// <summary>
  /// Two kinds only; DevExpress has many more, such as Ellipsis, Close and OK.
  /// </summary>
  public enum ButtonPredefines { Glyph, Combo }

  public class EditorButton
  {
    public EditorButton() : this(ButtonPredefines.Glyph) { }
    public EditorButton(ButtonPredefines kind) { Kind = kind; }

    public ButtonPredefines Kind { get; private set; }
  }

  public class EditorButtonCollection : Collection<EditorButton>
  {
    public void AddRange(EditorButton[] buttons)
    {
      foreach (EditorButton b in buttons)
        Add(b);
    }
  }

  public class RadioGroupItem
  {
    public RadioGroupItem(object value, string description)
    {
      Value = value;
      Description = description;
    }

    public object Value { get; private set; }
    public string Description { get; private set; }
  }

  /// <summary>Items of a RadioGroup; every change rebuilds the group's buttons.</summary>
  public class RadioGroupItemCollection : Collection<RadioGroupItem>
  {
    readonly RadioGroup owner;

    internal RadioGroupItemCollection(RadioGroup owner) { this.owner = owner; }

    public void AddRange(RadioGroupItem[] items)
    {
      foreach (RadioGroupItem item in items)
        Items.Add(item);
      owner.ItemsChanged();
    }

    protected override void InsertItem(int index, RadioGroupItem item) { base.InsertItem(index, item); owner.ItemsChanged(); }
    protected override void SetItem(int index, RadioGroupItem item) { base.SetItem(index, item); owner.ItemsChanged(); }
    protected override void RemoveItem(int index) { base.RemoveItem(index); owner.ItemsChanged(); }
    protected override void ClearItems() { base.ClearItems(); owner.ItemsChanged(); }
  }
}

namespace DevExpress.XtraEditors.Mask
{
  public class MaskProperties
  {
    public string EditMask { get; set; }
  }
}

namespace DevExpress.XtraEditors.Repository
{
  /// <summary>Editor settings; the designers wrap their changes in BeginInit/EndInit.</summary>
  public class RepositoryItem : ISupportInitialize
  {
    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }
  }

  public class RepositoryItemButtonEdit : RepositoryItem
  {
    /// <summary>
    /// Buttons are only kept here and none is drawn, whereas DevExpress shows each one on the
    /// editor.
    /// </summary>
    readonly EditorButtonCollection buttons = new EditorButtonCollection();

    public EditorButtonCollection Buttons { get { return buttons; } }
  }

  public class RepositoryItemComboBox : RepositoryItemButtonEdit
  {
    readonly ComboBoxEdit owner;

    internal RepositoryItemComboBox(ComboBoxEdit owner) { this.owner = owner; }

    public ComboBox.ObjectCollection Items { get { return owner.Items; } }
  }

  /// <summary>Limits of a SpinEdit; as in DevExpress, MinValue and MaxValue both 0 mean no limits.</summary>
  public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
  {
    readonly SpinEdit owner;
    /// <summary>
    /// EditMask is only stored: the SpinEdit neither formats nor restricts its text by it, unlike
    /// DevExpress.
    /// </summary>
    readonly Mask.MaskProperties mask = new Mask.MaskProperties();
    decimal minValue, maxValue;

    internal RepositoryItemSpinEdit(SpinEdit owner) { this.owner = owner; }

    public Mask.MaskProperties Mask { get { return mask; } }
    public decimal MinValue { get { return minValue; } set { minValue = value; ApplyLimits(); } }
    public decimal MaxValue { get { return maxValue; } set { maxValue = value; ApplyLimits(); } }
    public decimal Increment { get { return owner.Increment; } set { owner.Increment = value; } }

    internal void ApplyLimits()
    {
      bool none = minValue == 0 && maxValue == 0;
      owner.Minimum = none ? decimal.MinValue : minValue;
      owner.Maximum = none ? decimal.MaxValue : Math.Max(minValue, maxValue);
    }
  }

  public class RepositoryItemCheckEdit : RepositoryItem
  {
    readonly CheckEdit owner;

    internal RepositoryItemCheckEdit(CheckEdit owner) { this.owner = owner; }

    public string Caption { get { return owner.Text; } set { owner.Text = value; } }
  }

  public class RepositoryItemRadioGroup : RepositoryItem
  {
    readonly RadioGroupItemCollection items;

    internal RepositoryItemRadioGroup(RadioGroup owner) { items = new RadioGroupItemCollection(owner); }

    public RadioGroupItemCollection Items { get { return items; } }
  }
}
