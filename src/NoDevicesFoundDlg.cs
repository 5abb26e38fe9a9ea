/*
 * Shows a title and a message in a fixed dialog that closes on OK, with its window title built
 * from the private label's name, version and optional comment. One constructor joins a list of
 * lines and the other takes a single string. Both set the same title and move the OK button after
 * the designer layout.
 */
using System;
using System.Windows.Forms;

namespace SerialServerManager
{
    public partial class NoDevicesFoundDlg : Form
    {
        /// <summary>
        /// Each message goes on its own line. The OK button sits 10 px above the bottom edge,
        /// below the message box, whatever the number of messages.
        /// </summary>
        public NoDevicesFoundDlg(string title, System.Collections.Generic.List<string> msg)
        {
            PrivateLabel pl = PrivateLabel.GetPrivateLabel();
            string fullName;
            if (string.IsNullOrEmpty(pl.Comment))
                fullName = string.Format("{0} {1}", pl.SoftwareName, UI.Common.GetShortProductVersion());
            else
                fullName = string.Format("{0} {1} [{2}]", pl.SoftwareName, UI.Common.GetShortProductVersion(),
                    pl.Comment);
            UI.Common.SetFormTitlePicture(this, fullName, pl.IconPath);

            InitializeComponent();
            TitleRichTextBox.Text = title;
            foreach (var message in msg)
            {
                // Each message is followed by a newline, so the text ends with one, and an empty
                // list leaves the box empty.
                this.MessageRichTextBox.Text += message + "\n";
            }

            // With the designer's 192-pixel client height and 23-pixel button, the button lands at
            // (115, 159), replacing the designer position of (125, 157).
            OkButton.Location = new System.Drawing.Point(115, ClientSize.Height - OkButton.Height - 10);
        }

        public NoDevicesFoundDlg(string title, string msg)
        {
            PrivateLabel pl = PrivateLabel.GetPrivateLabel();
            string fullName;
            if (string.IsNullOrEmpty(pl.Comment))
                fullName = string.Format("{0} {1}", pl.SoftwareName, UI.Common.GetShortProductVersion());
            else
                fullName = string.Format("{0} {1} [{2}]", pl.SoftwareName, UI.Common.GetShortProductVersion(),
                    pl.Comment);
            UI.Common.SetFormTitlePicture(this, fullName, pl.IconPath);

            InitializeComponent();
            TitleRichTextBox.Text = title;
            // The string is shown as given, with no newline added.
            this.MessageRichTextBox.Text = msg;
            OkButton.Location = new System.Drawing.Point(115, ClientSize.Height - OkButton.Height - 10);
            this.Validate();
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
