/*
 * Lays out four captioned text boxes in a two-column grid and turns the filled ones into tagged
 * lines. Boxes() fixes the field order that Tags and Captions follow, so index i of each array
 * names the same field.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Client.Panels
{
    /// <summary>
    /// Company details of a licence request. License_Form requires the company name and puts
    /// GetStrings() into LicStruct.ListVersionInfo after the "#$VERSION$#" lines.
    /// </summary>
    public class LicenseCompanyInfoPanel : UserControl
    {
        public TextBox TXB_CompanyName = new TextBox();
        private TextBox TXB_Address = new TextBox();
        private TextBox TXB_Contact = new TextBox();
        private TextBox TXB_Email = new TextBox();

        /// <summary>
        /// These arrays and Boxes() must keep the same length and order; both loops run to
        /// boxes.Length and index the arrays with it.
        /// </summary>
        private static readonly string[] Tags = { "#$COMPANY$#", "#$ADDRESS$#", "#$CONTACT$#", "#$EMAIL$#" };
        private static readonly string[] Captions = { "Company name *", "Address", "Contact person", "E-mail" };

        public LicenseCompanyInfoPanel()
        {
            TextBox[] boxes = Boxes();
            for (int i = 0; i < boxes.Length; i++)
            {
                Label l = new Label();
                l.Text = Captions[i];
                // i % 2 picks the column (x 3 or 303) and i / 2 the row, 48 px apart; e.g. i = 3
                // (E-mail) puts its label at x 303, y 54 and its box at y 72.
                l.SetBounds(3 + (i % 2) * 300, 6 + (i / 2) * 48, 290, 16);
                boxes[i].SetBounds(3 + (i % 2) * 300, 24 + (i / 2) * 48, 290, 20);
                boxes[i].Anchor = AnchorStyles.Top | AnchorStyles.Left;
                Controls.Add(l);
                Controls.Add(boxes[i]);
            }
        }

        private TextBox[] Boxes()
        {
            return new TextBox[] { TXB_CompanyName, TXB_Address, TXB_Contact, TXB_Email };
        }

        /// <summary>
        /// One tagged line per filled field; null when nothing is filled.
        /// </summary>
        public List<string> GetStrings()
        {
            List<string> list = new List<string>();
            TextBox[] boxes = Boxes();
            for (int i = 0; i < boxes.Length; i++)
            {
                // Fields holding only spaces are skipped and values are trimmed, so " ACME "
                // becomes "#$COMPANY$#ACME".
                if (boxes[i].Text.Trim().Length > 0)
                    list.Add(Tags[i] + boxes[i].Text.Trim());
            }
            return list.Count > 0 ? list : null;
        }
    }
}
