/*
 * Defines the event data passed to handlers during a firmware download, and the delegate types
 * that handlers must match. Connecting, disconnecting and connected arguments all derive from one
 * base class, so each also carries a progress percentage. The connecting and disconnecting
 * arguments also carry the FTP configuration in use.
 */
using System;
using SerialServerManager;
using System.Windows.Forms;

namespace SerialServerManager
{
    /// <summary>
    /// Event data about the current firmware download.
    /// </summary>
    public class FirmwareDownloadEventArgs : EventArgs
    {
        /// <summary>
        /// Starts at 0 and is inherited by every derived argument class, so a handler reads
        /// progress the same way for each event.
        /// </summary>
        public int ProgressPercentage = 0;     
    }


    public class ConnectingEventArgs : FirmwareDownloadEventArgs
    {
        public FtpConfiguration FtpConfiguration;
    }


    public class DisconnectingEventArgs : FirmwareDownloadEventArgs
    {        
        public bool isUpdate;
        public FtpConfiguration FtpConfiguration;
    }


    public class ConnectedEventArgs : FirmwareDownloadEventArgs
    {
        /// <summary>
        /// Defaults to false, so a handler sees a failed connection unless the raiser sets it.
        /// </summary>
        public bool Succeed = false;
    }


    public delegate void FilesFoundEventHandler(object sender, FilesFoundEventArgs e);
    public delegate void CopyingEventHandler(object sender, CopyingEventArgs e);
    public delegate void CopiedEventHandler(object sender, CopiedEventArgs e);
    public delegate void ConnectingEventHandler(object sender, ConnectingEventArgs e);
    public delegate void ConnectedEventHandler(object sender, ConnectedEventArgs e);
    public delegate void DisconnectingEventHandler(object sender, DisconnectingEventArgs e);
}
