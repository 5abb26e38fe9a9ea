using System;
using System.Windows.Forms;

namespace SerialServerManager
{
    /// <summary>
    /// Lists the virtual COM ports and removes the chosen one.
    /// </summary>
    public partial class DeletePortDlg : Form
    {
        private const string MSG_NO_PORTS = "There are no virtual COM ports to remove.";
        private const string MSG_CHOOSE_PORT = "Choose the virtual COM port to remove:";

        private PortManager _portManager = new PortManager();

        public DeletePortDlg()
        {
            InitializeComponent();

            UI.Common.SetFormTitlePicture(this);

            FillPorts();
        }

        private void FillPorts()
        {
            portsListBox.DataSource = _portManager.GetPorts();
            bool any = portsListBox.Items.Count > 0;
            infoLabel.Text = any ? MSG_CHOOSE_PORT : MSG_NO_PORTS;
            btnRemove.Enabled = any;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            PortInfo port = portsListBox.SelectedItem as PortInfo;
            if (port == null)
                return;
            _portManager.RemovePort(port);
            FillPorts();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
