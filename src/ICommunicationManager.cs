using System;
using System.IO;

namespace SerialServerManager
{
    /// <summary>
    /// The services a device offers; each one is reached on its own port. The order follows the
    /// switch statements of the transports and indexes MessageProtocolHelper.MESSAGE_TYPES.
    /// </summary>
    public enum ServiceType
    {
        Search,
        SetConfiguration,
        GetConfiguration,
        UpdateFirmware,
        UpdatePrivateLabelInformation,
        UpdateRecoveryImage
    }

    public enum ConnectionType
    {
        Tcp,
        Udp,
        Serial
    }

    /// <summary>
    /// A link to one device: connect for a service, then send and receive raw streams.
    /// </summary>
    public interface ICommunicationManager
    {
        void Connect(ServiceType serviceType);
        void Disconnect();
        Stream Exchange(Stream data, int timeout);
        void Send(Stream data);
        Stream Receive(int timeout);
        string Id { get; }
    }

    /// <summary>
    /// The transport under the framing: it asks its listener how many bytes a reply holds once
    /// the first bytes have arrived.
    /// </summary>
    public interface ICommunicationLowestLevel : ICommunicationManager
    {
        event FirstDataRecieved FirstDataRecieved;
        string MacAddress { get; set; }
    }

    /// <summary>
    /// A link that frames each message with block numbers, as MessageProtocolHelper does.
    /// </summary>
    public interface IFramedCommunicationManager : ICommunicationManager
    {
        Stream Exchange(UInt16 inBlocksTotalNamber, UInt16 inCurrentBlockNumber, Stream data, int timeout,
            out UInt16 outBlocksTotalNamber, out UInt16 outCurrentBlockNumber);
        ConnectionType ConnectionType { get; }
    }

    public delegate void FirstDataRecieved(object sender, FirstDataRecievedEventArgs eventArgs);

    /// <summary>
    /// Carries the bytes received so far; a handler that can tell the whole length sets
    /// BytesCountToRecieve and FirstDataProcessed.
    /// </summary>
    public class FirstDataRecievedEventArgs : EventArgs
    {
        public Stream FirstData;
        public int BytesCountToRecieve;
        public bool FirstDataProcessed;

        public FirstDataRecievedEventArgs(Stream firstData)
        {
            this.FirstData = firstData;
        }
    }
}
