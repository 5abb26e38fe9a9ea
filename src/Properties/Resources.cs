/*
 * Supplies the device list's toolbar images; each property calls Blank on every read, so every get
 * returns a new 16 by 16 bitmap that the caller owns and can dispose without touching any other
 * read.
 */
using System.Drawing;

namespace SerialServerManager.Properties
{
    /// <summary>
    /// The toolbar images of the device list. They are blank placeholders.
    /// </summary>
    internal class Resources
    {
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }

        internal static Bitmap III { get { return Blank(); } }
        internal static Bitmap SWWW { get { return Blank(); } }
        internal static Bitmap SSS { get { return Blank(); } }
        internal static Bitmap RRRR { get { return Blank(); } }
        internal static Bitmap NNN { get { return Blank(); } }
        internal static Bitmap QQQ { get { return Blank(); } }
        internal static Bitmap EEEE { get { return Blank(); } }
    }
}
