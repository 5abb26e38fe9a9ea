using System;
using System.Windows.Forms;

namespace SerialServerManager
{
    /// <summary>
    /// A message shown over its owner for a given time, as while a device reboots.
    /// </summary>
    public partial class SplashForm : Form
    {
        public SplashForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the message over the owner and returns when the time is up and the splash closed.
        /// </summary>
        public void ShowSplash(Form owner, string message, int milliseconds)
        {
            Text = owner.Text;
            Icon = owner.Icon;
            messageLabel.Text = message;
            closeTimer.Interval = Math.Max(1, milliseconds);
            closeTimer.Start();
            ShowDialog(owner);
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            closeTimer.Stop();
            Close();
        }
    }
}
