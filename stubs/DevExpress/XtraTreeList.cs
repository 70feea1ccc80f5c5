// Stand-in for the DevExpress TreeList: a ListView in Details view whose column headers are the TreeList columns.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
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
  }
}

namespace DevExpress.XtraTreeList.Columns
{
  public class TreeListOptionsColumn
  {
    public bool AllowEdit { get; set; } = true;
    public bool AllowFocus { get; set; } = true;
    public bool AllowMove { get; set; } = true;
    public bool ReadOnly { get; set; }
  }

  /// <summary>A column; its header shows the FieldName, as a DevExpress column with no caption does.</summary>
  public class TreeListColumn : Component
  {
    readonly TreeListOptionsColumn optionsColumn = new TreeListOptionsColumn();
    internal readonly ColumnHeader Header = new ColumnHeader();

    public string Name { get; set; }
    public string FieldName { get { return Header.Text; } set { Header.Text = value; } }
    public TreeListOptionsColumn OptionsColumn { get { return optionsColumn; } }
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
