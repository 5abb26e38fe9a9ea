/*
 * Tests reading and writing a device configuration through ConfigurationEngene against the device
 * Lab finds, and saving and reopening configurations as .cfg text. Calls that need the device go
 * through WithDevice, which takes the device's connection point and releases it afterwards. The
 * file tests write a configuration with ToStream, read it back with the stream constructor and
 * compare the serialized text of both, so a field that is lost or altered on the way shows up as a
 * difference. The test that changes the device writes the old name and rate back in a finally
 * block.
 */
using System;
using System.ComponentModel;
using System.IO;
using SerialServerManager.Messages;
using Xunit;

namespace SerialServerManager.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Runs an engine call on the device's connection point, as the screen takes and releases it.
        /// </summary>
        static T WithDevice<T>(Func<IFramedCommunicationManager, T> call)
        {
            string id = Lab.FindDevice();
            DeviceManager manager = DeviceManager.GetDeviceManager();
            try
            {
                return call(manager.GetDeviceConnectionPoint(id));
            }
            finally
            {
                // In finally, so the device is released even when the call or an assertion inside
                // it throws.
                manager.ReleaseDeviceConnectionPoint(id);
            }
        }

        static ConfigurationRequest Get()
        {
            return WithDevice(connectionPoint => new ConfigurationEngene().GetConfiguration(connectionPoint));
        }

        static void Set(ConfigurationRequest configuration)
        {
            WithDevice(connectionPoint =>
            {
                new ConfigurationEngene().SetConfiguration(new SetConfigurationParams(connectionPoint, configuration));
                // The value is discarded; it exists only because WithDevice takes a Func with a
                // result.
                return 0;
            });
        }

        [Fact]
        public void TheDeviceConfigurationIsRead()
        {
            ConfigurationRequest configuration = Get();

            // These are the values the test device holds before any test runs: this name and
            // password, two ports, and UDP on the second port.
            Assert.Equal("LAB-SERVER", configuration.GeneralSettings.Server_name);
            Assert.Equal("1", configuration.GeneralSettings.Password);
            Assert.Equal(2, configuration.PortsSettings.Count);
            Assert.Equal(Protocol.UDP, configuration.PortsSettings[1].SocketSettings.Network_protocol);
        }

        [Fact]
        public void WhatIsSetIsWhatTheNextGetReturns()
        {
            ConfigurationRequest configuration = Get();
            configuration.GeneralSettings.Server_name = "RENAMED";
            configuration.PortsSettings[0].SerialSettings.Baud_rate = BaudRate.br57600;
            Set(configuration);
            try
            {
                ConfigurationRequest again = Get();
                Assert.Equal("RENAMED", again.GeneralSettings.Server_name);
                Assert.Equal(BaudRate.br57600, again.PortsSettings[0].SerialSettings.Baud_rate);
                // The device's search reply must carry the new server name too, and exactly one
                // device must answer at the device's address.
                Assert.Equal("RENAMED", Assert.Single(Lab.Search(SearchOption.CertainIp, Lab.DeviceIp).DevicesInfo).DeviceName);
            }
            finally
            {
                // Writes back the name and the 9600 rate that TheDeviceConfigurationIsRead and
                // AnAsyncCallRefusedWhileOneRunsLeavesTheNextOneWorking expect, even when an
                // assertion above failed.
                configuration.GeneralSettings.Server_name = "LAB-SERVER";
                configuration.PortsSettings[0].SerialSettings.Baud_rate = BaudRate.br9600;
                Set(configuration);
            }
        }

        static string Text(ConfigurationRequest configuration)
        {
            MemoryStream stream = new MemoryStream();
            ConfigurationRequest.ToStream(stream, configuration);
            // StreamReader starts at the stream's current position, so the text is complete only
            // when ToStream leaves the position at the start.
            return new StreamReader(stream).ReadToEnd();
        }

        /// <summary>
        /// Writes a configuration to a .cfg file and opens it again, as Save Cfg and Open Cfg do.
        /// </summary>
        static ConfigurationRequest SaveAndOpen(ConfigurationRequest configuration)
        {
            // Each call gets a new folder, so no two tests share a file.
            string file = Path.Combine(Lab.NewFolder(), "device.cfg");
            using (Stream save = new FileStream(file, FileMode.Create))
                ConfigurationRequest.ToStream(save, configuration);
            // The using block above has already closed the writing stream, so the whole file is on
            // disk before it is opened again.
            using (Stream open = new FileStream(file, FileMode.Open, FileAccess.Read))
                return new ConfigurationRequest(open);
        }

        [Fact]
        public void AConfigurationFileKeepsEveryPortMode()
        {
            ConfigurationRequest configuration = new ConfigurationRequest();
            for (int i = 0; i < 3; i++)
                configuration.PortsSettings.Add(new PortSettings());
            // Each of the three ports gets different settings: port 0 a TCP server with a filter
            // in slot 2, port 1 UDP with send range 3 and receive range 1, port 2 a keepalive
            // watchdog with delimiter removal.
            SocketSettings server = configuration.PortsSettings[0].SocketSettings;
            server.Tcp_mode = TcpConnectionMode.Server;
            server.Listen_on_port = 4001;
            server.Connection_filter_mode = ConnectionFilterMode.IPAddress;
            server.Connection_filter_enabled_2 = OptionEnableState.True;
            server.Connection_filter_address_2 = "10.0.0.7";
            SocketSettings udp = configuration.PortsSettings[1].SocketSettings;
            udp.Network_protocol = Protocol.UDP;
            udp.Send_to_mode = UDPSendReceiveMode.UnicastRange;
            udp.Send_to_range_enabled_3 = OptionEnableState.True;
            udp.Send_to_address_low_3 = "10.0.0.10";
            udp.Send_to_address_high_3 = "10.0.0.20";
            udp.Send_to_range_port_3 = 5000;
            udp.Receive_from_mode = UDPSendReceiveMode.UnicastRange;
            udp.Receive_from_range_enabled_1 = OptionEnableState.True;
            udp.Receive_from_address_low_1 = "10.0.1.1";
            udp.Receive_from_address_high_1 = "10.0.1.9";
            AdvancedSettings advanced = configuration.PortsSettings[2].AdvancedSettings;
            advanced.Network_watchdog_enabled = OptionEnableState.True;
            advanced.Network_watchdog = 120;
            advanced.Network_watchdog_mode = EPANetworkWatchdogMode.ECFG_PANW_KEEPALIVE;
            advanced.Delimiter_removal = OptionEnableState.True;

            ConfigurationRequest opened = SaveAndOpen(configuration);

            // Whole-text equality first, then spot checks on single fields.
            Assert.Equal(Text(configuration), Text(opened));
            Assert.Equal("10.0.0.7", opened.PortsSettings[0].SocketSettings.Connection_filter_address_2);
            // Slot 1 stays False next to the enabled slot 2, so numbered slots are read back
            // separately.
            Assert.Equal(OptionEnableState.False, opened.PortsSettings[0].SocketSettings.Connection_filter_enabled_1);
            Assert.Equal(5000, opened.PortsSettings[1].SocketSettings.Send_to_range_port_3);
            Assert.Equal("10.0.1.9", opened.PortsSettings[1].SocketSettings.Receive_from_address_high_1);
            Assert.Equal(EPANetworkWatchdogMode.ECFG_PANW_KEEPALIVE, opened.PortsSettings[2].AdvancedSettings.Network_watchdog_mode);
            // Only port 2 turned delimiter removal on, so port 1 keeps False and settings do not
            // spill from one port to another.
            Assert.Equal(OptionEnableState.False, opened.PortsSettings[1].AdvancedSettings.Delimiter_removal);
        }

        [Fact]
        public void AFileKeepsPortsNumberedPastNine()
        {
            ConfigurationRequest configuration = new ConfigurationRequest();
            for (int i = 0; i < 12; i++)
                configuration.PortsSettings.Add(new PortSettings());
            // Only the twelfth port differs, so reading 57600 back at index 11 shows that
            // two-digit port numbers are not taken for another port's.
            configuration.PortsSettings[11].SerialSettings.Baud_rate = BaudRate.br57600;

            ConfigurationRequest opened = SaveAndOpen(configuration);

            Assert.Equal(12, opened.PortsSettings.Count);
            Assert.Equal(BaudRate.br57600, opened.PortsSettings[11].SerialSettings.Baud_rate);
        }

        [Fact]
        public void AnAsyncCallRefusedWhileOneRunsLeavesTheNextOneWorking()
        {
            ConfigurationRequest configuration = Get();
            ConfigurationEngene engene = new ConfigurationEngene();
            RunWorkerCompletedEventArgs got = WithDevice(connectionPoint =>
            {
                // The first async set must finish without error even though a second start was
                // refused with InvalidOperationException while it ran.
                Assert.Null(Lab.Run(done => engene.Completed += (s, e) => done(e), () =>
                {
                    engene.SetConfigurationAsync(connectionPoint, configuration);
                    Assert.Throws<InvalidOperationException>(() => engene.SetConfigurationAsync(connectionPoint, configuration));
                }).Error);
                // The same engine must then accept a new call, and its completion Result is the
                // configuration it read.
                return Lab.Run(done => engene.Completed += (s, e) => done(e), () => engene.GetConfigurationAsync(connectionPoint));
            });

            Assert.Null(got.Error);
            Assert.Equal("LAB-SERVER", ((ConfigurationRequest)got.Result).GeneralSettings.Server_name);
        }

        [Fact]
        public void DhcpIsReadWithoutAddresses()
        {
            ConfigurationRequest configuration = new ConfigurationRequest();
            configuration.NetworkSettings.Network_mode = DHCPMode.DHCP;
            configuration.NetworkSettings.Ip_address = "10.9.9.9";

            ConfigurationRequest opened = SaveAndOpen(configuration);

            Assert.Equal(DHCPMode.DHCP, opened.NetworkSettings.Network_mode);
            Assert.Equal("0.0.0.0", opened.NetworkSettings.Ip_address);
            Assert.Empty(opened.PortsSettings);
        }

        [Fact]
        public void AnUnknownEnumTextFails()
        {
            ConfigurationRequest configuration = new ConfigurationRequest();
            configuration.PortsSettings.Add(new PortSettings());
            // A new PortSettings writes its rate as 9600; 9601 matches no BaudRate description, so
            // reading the text must fail.
            string text = Text(configuration).Replace("baudrate=9600", "baudrate=9601");

            Exception ex = Assert.ThrowsAny<Exception>(() => new ConfigurationRequest(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text))));
            // The error message must name the bad text.
            Assert.Contains("9601", ex.Message);
        }
    }
}
