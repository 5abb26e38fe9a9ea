using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SerialServerManager.UI
{
    /// <summary>
    /// What every screen shares: the title and icon of the private label, coloured progress text
    /// and the configuration pages beside the executable.
    /// </summary>
    public class Common
    {
        private static readonly string WEB_FOLDER = SerialServerManager.Common.STARTUP_DIRECTORY_NAME + "Web" + Path.DirectorySeparatorChar;

        public static readonly string WEB_PATH_TO_LOGIN = WEB_FOLDER + "login.html";
        public static readonly string WEB_PATH_GENERAL = WEB_FOLDER + "general.html";
        public static readonly string WEB_PATH_SAVE = WEB_FOLDER + "save.html";

        /// <summary>
        /// Major, minor and build of the program, as "1.0.0".
        /// </summary>
        public static string GetShortProductVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        }

        /// <summary>
        /// Titles the form with the private label's program name, version and comment, and gives
        /// it the private label's icon.
        /// </summary>
        public static void SetFormTitlePicture(Form form)
        {
            PrivateLabel privateLabel = PrivateLabel.GetPrivateLabel();
            string title;
            if (string.IsNullOrEmpty(privateLabel.Comment))
                title = string.Format("{0} {1}", privateLabel.SoftwareName, GetShortProductVersion());
            else
                title = string.Format("{0} {1} [{2}]", privateLabel.SoftwareName, GetShortProductVersion(), privateLabel.Comment);
            SetFormTitlePicture(form, title, privateLabel.IconPath);
        }

        /// <summary>
        /// Sets the form's title, and its icon when the icon file exists.
        /// </summary>
        public static void SetFormTitlePicture(Form form, string title, string iconPath)
        {
            form.Text = title;
            if (File.Exists(iconPath))
                form.Icon = new Icon(iconPath);
        }

        public static void WriteLineToRichTextBox(RichTextBox richTextBox, Color color, string format, params object[] args)
        {
            WriteToRichTextBox(richTextBox, color, format + "\n", args);
        }

        /// <summary>
        /// Appends the text at the end in the given colour; format holds no placeholders when no
        /// args are given, so it is shown as it is.
        /// </summary>
        public static void WriteToRichTextBox(RichTextBox richTextBox, Color color, string format, params object[] args)
        {
            richTextBox.SelectionStart = richTextBox.TextLength;
            richTextBox.SelectionLength = 0;
            richTextBox.SelectionColor = color;
            richTextBox.AppendText(args.Length == 0 ? format : string.Format(format, args));
            richTextBox.SelectionColor = richTextBox.ForeColor;
            richTextBox.ScrollToCaret();
        }
    }
}
