// Stand-in for the DevExpress XtraTab controls: a tab control and its pages on the Windows Forms TabControl.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
  public class XtraTabPage : TabPage
  {
  }

  public class TabPageChangedEventArgs : EventArgs
  {
    public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page)
    {
      PrevPage = prevPage;
      Page = page;
    }

    public XtraTabPage PrevPage { get; private set; }
    public XtraTabPage Page { get; private set; }
  }

  public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

  public class XtraTabControl : TabControl, ISupportInitialize
  {
    XtraTabPage shownPage, pendingPage;

    public event TabPageChangedEventHandler SelectedPageChanged;

    /// <summary>The designers set it before they add the pages; such a page is selected at EndInit.</summary>
    public XtraTabPage SelectedTabPage
    {
      get { return SelectedTab as XtraTabPage; }
      set
      {
        if (TabPages.Contains(value))
          SelectedTab = value;
        else
          pendingPage = value;
      }
    }

    public int SelectedTabPageIndex
    {
      get { return SelectedIndex; }
      set { SelectedIndex = value; }
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      XtraTabPage prevPage = shownPage;
      shownPage = SelectedTabPage;
      if (SelectedPageChanged != null && shownPage != prevPage)
        SelectedPageChanged(this, new TabPageChangedEventArgs(prevPage, shownPage));
    }

    void ISupportInitialize.BeginInit() { }

    void ISupportInitialize.EndInit()
    {
      if (pendingPage != null && TabPages.Contains(pendingPage))
        SelectedTabPage = pendingPage;
      pendingPage = null;
    }
  }
}
