using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace SerialServerManager
{
    /// <summary>
    /// Shows how a network-connected device and this computer see each other: the device's
    /// address, mask and MAC and whether it answers a ping, this computer's adapters and OS, and
    /// whether the device is on a local network.
    /// </summary>
    public partial class DiagnosticDlg : Form
    {
        private const int PING_TIMEOUT_MS = 1000;

        public DiagnosticDlg(string deviceId)
        {
            InitializeComponent();

            UI.Common.SetFormTitlePicture(this);

            DeviceInfo deviceInfo = DeviceManager.GetDeviceManager().GetDeviceInfo(deviceId);

            UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Blue, "Serial server {0}", deviceInfo.DeviceName);
            UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "  IP address: {0}", deviceInfo.IpAddress);
            UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "  Subnet mask: {0}", deviceInfo.SubnetMask);
            UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "  MAC address: {0}", deviceInfo.MacAddress);
            try
            {
                PingReply reply = new Ping().Send(deviceInfo.IpAddress, PING_TIMEOUT_MS);
                if (reply.Status == IPStatus.Success)
                    UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Green, "  Answers a ping in {0} ms.", reply.RoundtripTime);
                else
                    UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Red, "  Does not answer a ping ({0}).", reply.Status);
            }
            catch (Exception ex)
            {
                UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Red, "  Ping failed: {0}", ex.Message);
            }

            UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Blue, "\nThis computer");
            UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "  Operating system: {0}", ComputerInfo.GetComputerOSVersion());
            foreach (ComputerInfo.AdapterInformation adapter in ComputerInfo.GetAdaptersInformation())
            {
                UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "  Adapter {0}", adapter.adapterName);
                foreach (KeyValuePair<string, string> ipAndMask in adapter.IpAndMaskCollection)
                    UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "    Address {0}, mask {1}", ipAndMask.Key, ipAndMask.Value);
                foreach (string gateway in adapter.GatewaysCollection)
                    UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Black, "    Gateway {0}", gateway);
            }

            if (deviceInfo.DifferentNetwork)
                UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Red, "\nThe serial server is not on a local network.");
            else
                UI.Common.WriteLineToRichTextBox(rtbDiagnostic, Color.Green, "\nThe serial server is on a local network.");
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
