/*
 * Pairs a display text with any Tag object; ToString returns Text, so list controls that render
 * items through ToString show that text.
 */
using System.Resources;

using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraTab;

using Client.Panels;
using DevExpress.XtraEditors.Controls;

namespace Client.Panels
{
    public class MyChkItem
    {
        public string Text { set; get; }
        public object Tag { set; get; }

        public override string ToString()
        {
            return Text;
        }

        public MyChkItem(string txt)
        {
            Text = txt;
        }
    }
}
