using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SerialServerManager.Messages;
using Xunit;

namespace SerialServerManager.Tests
{
    public class SearchTests
    {
        [Fact]
        public void AllNetworksFindTheDevice()
        {
            List<FoundEventArgs> found = new List<FoundEventArgs>();
            // AllIp takes no address and sweeps every network; the handler may also see events
            // whose Found is false, so the last check looks for one found event with the lab MAC
            // rather than a single event.
            SearchCompleteEventArgs result = Lab.Search(SearchOption.AllIp, null, (s, e) => found.Add(e));

            DeviceInfo device = Assert.Single(result.DevicesInfo);
            Assert.Equal("LAB-SERVER", device.DeviceName);
            Assert.Equal("0050C2A1B2C3", device.MacAddress);
            Assert.Equal(Lab.DeviceIp, device.IpAddress);
            Assert.Equal(2, device.PortsNumber);
            Assert.Equal("TCP Server 4001", device.GridPort1);
            Assert.False(device.DifferentNetwork);
            Assert.Contains(found, e => e.Found && e.DeviceInfo.MacAddress == "0050C2A1B2C3");
        }

        [Fact]
        public void OneAddressFindsTheDeviceThere()
        {
            List<FoundEventArgs> found = new List<FoundEventArgs>();
            SearchCompleteEventArgs result = Lab.Search(SearchOption.CertainIp, Lab.DeviceIp, (s, e) => found.Add(e));

            // With CertainIp the result's device id is the searched address, and exactly one
            // DeviceFound event is raised, for that address.
            Assert.Equal(Lab.DeviceIp, Assert.Single(result.DevicesInfo).Id);
            Assert.Equal(Lab.DeviceIp, Assert.Single(found).Address);
        }

        [Fact]
        public void AnAddressWhereNothingAnswersFindsNothing()
        {
            string silent = Lab.DeviceIp.Substring(0, Lab.DeviceIp.LastIndexOf('.')) + ".99";

            Assert.Empty(Lab.Search(SearchOption.CertainIp, silent).DevicesInfo);
        }

        [Fact]
        public void TheNoDevicesDialogShowsOkBelowItsMessages()
        {
            using (NoDevicesFoundDlg dialog = new NoDevicesFoundDlg("No serial servers were found.", new List<string> { "Check the cable." }))
            {
                // Find also searches nested controls; indexing [0] throws and fails the test if
                // the button is missing.
                Control ok = dialog.Controls.Find("OkButton", true)[0];

                // The button must lie wholly inside the client area and start no higher than the
                // message box's bottom edge, so it is neither clipped nor drawn over the text.
                Assert.True(dialog.ClientRectangle.Contains(ok.Bounds));
                Assert.True(ok.Top >= dialog.Controls.Find("MessageRichTextBox", true)[0].Bottom);
            }
        }

        [Fact]
        public void OneSerialPortFindsTheDeviceOnItsLine()
        {
            // The serial line is a file named ttyDevice in the lab folder, and a serial search
            // uses that path as the device id instead of an address.
            string line = Path.Combine(Lab.Folder, "ttyDevice");
            DeviceInfo device = Assert.Single(Lab.Search(SearchOption.CertainSerial, line).DevicesInfo);

            Assert.Equal(line, device.Id);
            Assert.Equal("0050C2A1B2C3", device.MacAddress);
            Assert.Equal("LAB-SERVER", device.DeviceName);
        }

        [Fact]
        public void AllSerialPortsFindNoneWhereTheMachineListsNone()
        {
            Assert.Empty(Lab.Search(SearchOption.AllSerial, null).DevicesInfo);
        }

        [Fact]
        public void TheRefreshSearchesAKnownDeviceThroughItsConnectionPoint()
        {
            string id = Lab.FindDevice();
            DeviceManager manager = DeviceManager.GetDeviceManager();
            // The first search leaves a TCP connection point registered in DeviceManager under the
            // found id, and the refresh search is handed that same point.
            IFramedCommunicationManager connectionPoint = manager.GetDeviceConnectionPoint(id);
            Assert.Equal(ConnectionType.Tcp, connectionPoint.ConnectionType);
            List<FoundEventArgs> found = new List<FoundEventArgs>();
            try
            {
                SearchCompleteEventArgs result = Lab.Search(SearchOption.ConnectionPoint, id, (s, e) => found.Add(e), connectionPoint);
                Assert.Equal(id, Assert.Single(result.DevicesInfo).Id);
            }
            finally
            {
                // Released in finally so a failed assertion does not leave the connection point
                // held for later tests; the found events are checked only after the release.
                manager.ReleaseDeviceConnectionPoint(id);
            }
            Assert.True(Assert.Single(found).Found);
        }

        /// <summary>
        /// A well-formed one-port reply; each ABadReplyRaisesItsCode case damages one part of it by
        /// text replacement.
        /// </summary>
        const string REPLY = "[Device_Info]\r\nMfg=M\r\nFamily=F\r\nModel=X\r\nFirmware=1.0.0\r\nHardware=1\r\nIPAddr=10.1.2.3\r\n" +
            "Netmask=255.255.255.0\r\nConfigPort=9999\r\nName=N\r\nMAC=001122334455\r\nLinkStatus=Up\r\n" +
            "[General]\r\nPortsNumber=1\r\n[Port1]\r\nProtocol=UDP\r\nTcpMode=Client\r\nPort=4001\r\nMEI=0\r\n";

        /// <summary>
        /// Dropping the netmask line gives 2, a non-numeric PortsNumber gives 3, an unknown
        /// protocol gives 4, PortsNumber=2 with no [Port2] section gives the same 4, and
        /// PortsNumber=9 gives 6.
        /// </summary>
        [Theory]
        [InlineData("Netmask=255.255.255.0\r\n", "", 2)]
        [InlineData("PortsNumber=1", "PortsNumber=one", 3)]
        [InlineData("Protocol=UDP", "Protocol=SCTP", 4)]
        [InlineData("PortsNumber=1", "PortsNumber=2", 4)]
        [InlineData("PortsNumber=1", "PortsNumber=9", 6)]
        public void ABadReplyRaisesItsCode(string part, string replacement, int code)
        {
            MemoryStream reply = new MemoryStream(Encoding.ASCII.GetBytes(REPLY.Replace(part, replacement)));

            DeviceInfoException ex = Assert.Throws<DeviceInfoException>(() => DeviceInfo.FromStream(new DeviceInfo(), reply));
            Assert.Equal(code, ex.ErrorCode);
        }

        [Fact]
        public void AGoodReplyIsRead()
        {
            DeviceInfo device = new DeviceInfo();
            DeviceInfo.FromStream(device, new MemoryStream(Encoding.ASCII.GetBytes(REPLY)));

            Assert.Equal(Protocol.UDP, Assert.Single(device.DevicePortInfos).ProtocolMode);
            // GridPort1 joins protocol and port number into "UDP 4001", and GridPort2 stays empty
            // for a one-port device.
            Assert.Equal("UDP 4001", device.GridPort1);
            Assert.Equal("", device.GridPort2);
            Assert.True(device.DifferentNetwork);
        }

        [Fact]
        public void TheTcpLinkSendsAWrittenRequestFromItsStart()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpCommunicationManager link = new TcpCommunicationManager("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // Connect, send and disconnect all happen before AcceptTcpClient; the listener's
            // backlog holds the connection and its data until accepted.
            link.Connect(ServiceType.GetConfiguration);
            MemoryStream request = new MemoryStream();
            // Write leaves the stream's position at 3, its end, so the check below shows Send
            // sends from the start regardless of position.
            request.Write(new byte[] { 1, 2, 3 }, 0, 3);
            link.Send(request);
            link.Disconnect();

            using (TcpClient device = listener.AcceptTcpClient())
            {
                // One spare byte: a read of exactly 3 with the fourth byte still 0 shows nothing
                // beyond the request was sent.
                byte[] received = new byte[4];
                Assert.Equal(3, device.GetStream().Read(received, 0, received.Length));
                Assert.Equal(new byte[] { 1, 2, 3, 0 }, received);
            }
            listener.Stop();
        }

        /// <summary>
        /// A reply frame to a get-configuration request, as a device sends it.
        /// </summary>
        static byte[] Frame(byte type, bool corruptCrc)
        {
            // The 13-byte body is a type byte, two fixed bytes and the six MAC bytes from the hex
            // string; the CRC covers the body only.
            byte[] body = new byte[13];
            body[0] = type;
            body[1] = 0xAA;
            body[2] = 10;
            Common.StrHexToBytes("001122334455").CopyTo(body, 3);
            SsmCRC crc = new SsmCRC();
            crc.CRCInit();
            // XOR with 1 flips the lowest CRC bit when corruptCrc is set, so only the checksum
            // fails while the rest of the frame stays well formed.
            uint sum = crc.CRCFast(body, 0, body.Length) ^ (corruptCrc ? 1u : 0u);
            // Three header bytes with the body length last, then the body, the CRC most
            // significant byte first, and one closing byte.
            List<byte> frame = new List<byte> { 0xFF, 0, (byte)body.Length };
            frame.AddRange(body);
            frame.AddRange(new byte[] { (byte)(sum >> 24), (byte)(sum >> 16), (byte)(sum >> 8), (byte)sum, 0x55 });
            return frame.ToArray();
        }

        [Theory]
        [InlineData(0xBA, true, 7)]
        [InlineData(0xBB, false, 4)]
        public void ABadReplyFrameRaisesItsCode(byte type, bool corruptCrc, int code)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int requests = 0;
            // The device thread answers every read with the same frame and counts each read as a
            // request; it stops when the helper disconnects and Read returns 0, and Join below
            // ensures the count is final before it is checked.
            Thread device = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[1024];
                    while (stream.Read(buffer, 0, buffer.Length) > 0)
                    {
                        requests++;
                        byte[] reply = Frame(type, corruptCrc);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            });
            device.Start();

            MessageProtocolHelper helper = new MessageProtocolHelper(
                new TcpCommunicationManager("001122334455", "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            helper.Connect(ServiceType.GetConfiguration);
            ushort total, current;
            MessageProtocolHelperException ex = Assert.Throws<MessageProtocolHelperException>(
                () => helper.Exchange(0, 1, new MemoryStream(), 2000, out total, out current));
            helper.Disconnect();
            device.Join();
            listener.Stop();

            Assert.Equal(code, ex.ErrorCode);
            // a CRC error is sent again, up to three times; a NACK is not
            Assert.Equal(code == 7 ? 3 : 1, requests);
        }
    }
}
