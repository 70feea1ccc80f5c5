// Stand-in for the DevExpress TreeList: a ListView in Details view whose column headers are the TreeList columns.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
  /// <summary>
  /// These flags are only stored; the stub shows no column or footer menu, while DevExpress offers
  /// both unless they are turned off.
  /// </summary>
  public class TreeListOptionsMenu
  {
    public bool EnableColumnMenu { get; set; } = true;
    public bool EnableFooterMenu { get; set; } = true;
  }

  public class TreeList : ListView, ISupportInitialize
  {
    readonly TreeListColumnCollection columns;
    readonly TreeListOptionsMenu optionsMenu = new TreeListOptionsMenu();

    public TreeList()
    {
      View = View.Details;
      FullRowSelect = true;
      columns = new TreeListColumnCollection(base.Columns);
    }

    public new TreeListColumnCollection Columns { get { return columns; } }
    public TreeListOptionsMenu OptionsMenu { get { return optionsMenu; } }

    void ISupportInitialize.BeginInit() { BeginUpdate(); }
    void ISupportInitialize.EndInit() { EndUpdate(); }

    /// <summary>As in DevExpress (auto width), the columns share the whole width.</summary>
    protected override void OnSizeChanged(System.EventArgs e)
    {
      base.OnSizeChanged(e);
      foreach (ColumnHeader h in base.Columns)
        h.Width = ClientSize.Width / base.Columns.Count;
    }
  }
}

namespace DevExpress.XtraTreeList.Columns
{
  /// <summary>
  /// Only stored: the stub applies none of these options to its ListView.
  /// </summary>
  public class TreeListOptionsColumn
  {
    public bool AllowEdit { get; set; } = true;
    public bool AllowFocus { get; set; } = true;
    public bool AllowMove { get; set; } = true;
    public bool ReadOnly { get; set; }
  }

  /// <summary>A column; its header shows the Caption (set from the designer's resources), else the FieldName.</summary>
  public class TreeListColumn : Component
  {
    readonly TreeListOptionsColumn optionsColumn = new TreeListOptionsColumn();
    internal readonly ColumnHeader Header = new ColumnHeader();
    string caption = "", fieldName = "";

    public string Name { get; set; }
    public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; ShowHeader(); } }
    public string Caption { get { return caption; } set { caption = value ?? ""; ShowHeader(); } }
    public TreeListOptionsColumn OptionsColumn { get { return optionsColumn; } }

    void ShowHeader() { Header.Text = caption.Length > 0 ? caption : fieldName; }
  }

  public class TreeListColumnCollection : Collection<TreeListColumn>
  {
    readonly ListView.ColumnHeaderCollection headers;

    internal TreeListColumnCollection(ListView.ColumnHeaderCollection headers) { this.headers = headers; }

    public void AddRange(TreeListColumn[] columns)
    {
      foreach (TreeListColumn c in columns)
        Add(c);
    }

    protected override void InsertItem(int index, TreeListColumn item)
    {
      base.InsertItem(index, item);
      headers.Insert(index, item.Header);
    }
  }
}
