using System;
using System.Windows.Forms;

namespace SerialServerManager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application: the search screen.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
