/*
 * Exercises connection, driver choice and configuration transfer against the device program over
 * WebSocket or a socat pty pair, and the request and answer pairing of ApexZCommunication against
 * an in-memory socket. The device logs each request it receives, so a test can check that a
 * command such as remoteMode or logout was sent by calling device.Printed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Communication.MessageHandler;
using ApexZDriver.Instrument;
using ApexZDriver.Instrument.Exceptions;
using ApexZDriver.Instrument.JsonInterfaces;
using Xunit;

namespace ApexZDriver.Tests
{
    public class CommunicationTests
    {
        /// <summary>
        /// The driver is picked by firmware: "2.3.0 build 7" still gets v230, while "2.4.0" and
        /// "unknown" make Connect return null.
        /// </summary>
        [Theory]
        [InlineData("1.0.5", typeof(v101.ApexZInstrument))]
        [InlineData("2.0.1", typeof(v200.ApexZInstrument))]
        [InlineData("2.1.0", typeof(v210.ApexZInstrument))]
        [InlineData("2.2.3", typeof(v220.ApexZInstrument))]
        [InlineData("2.3.0 build 7", typeof(v230.ApexZInstrument))]
        [InlineData("2.4.0", null)]
        [InlineData("unknown", null)]
        public async Task ConnectPicksTheDriverOfTheFirmwareAndCloseRestoresTheInstrument(string firmware, Type driver)
        {
            using (var device = new ApexZDevice(firmware))
            {
                var instrument = await ApexFactory.Connect(new AutoDiscoverResponse { DeviceIp = "127.0.0.1", Port = device.Port });

                Assert.Equal(driver, instrument?.GetType());
                // A null driver leaves no instrument to close, so the test ends here.
                if (instrument == null)
                    return;
                Assert.Equal("127.0.0.1", instrument.InstrumentInfo.DeviceIp);
                Assert.Equal(device.Port, instrument.InstrumentInfo.Port);
                Assert.Equal(firmware, instrument.InstrumentInfo.Firmware.Mean);
                // The device logs the remoteMode write that Connect sends.
                Assert.True(device.Printed("remoteMode"));

                // With local mode and logout both requested, Close sends localMode and then
                // logout.
                await instrument.Close(true, true, false);
                Assert.True(device.Printed("localMode"));
                Assert.True(device.Printed("logout"));
            }
        }

        [Fact]
        public async Task ConnectFailsWhenNothingListens()
        {
            int port;
            using (var device = new ApexZDevice("2.3.0"))
            {
                // Disposing the device frees the port, so the connect below reaches nothing that
                // listens.
                port = device.Port;
            }

            await Assert.ThrowsAsync<ApexZConnectionException>(() => ApexFactory.Connect(new AutoDiscoverResponse { DeviceIp = "127.0.0.1", Port = port }));
        }

        [Fact]
        public async Task ConnectOverASerialPortKeepsOneConnectionAPort()
        {
            using (var device = new ApexZDevice("2.2.0", serial: true))
            {
                // Connecting by port path alone: the port path stands where DeviceIp would be, as
                // the assertion below checks.
                var instrument = await ApexFactory.Connect(device.SerialPort);
                var connection = SerialService.Current.GetSerialConnection(device.SerialPort);
                Assert.IsType<v220.ApexZInstrument>(instrument);
                Assert.Equal(device.SerialPort, instrument.InstrumentInfo.DeviceIp);
                await instrument.Close(true, true, false);

                // A second connect to the same port, this time given as DeviceIp, must reuse the
                // connection SerialService cached for that path, even after Close.
                instrument = await ApexFactory.Connect(new AutoDiscoverResponse { DeviceIp = device.SerialPort });
                Assert.IsType<v220.ApexZInstrument>(instrument);
                Assert.Same(connection, SerialService.Current.GetSerialConnection(device.SerialPort));
                await instrument.Close(true, true, false);
                Assert.True(device.Printed("logout"));

                // Once disposed, the cached connection is replaced by a new one on the next
                // lookup.
                connection.Dispose();
                Assert.NotSame(connection, SerialService.Current.GetSerialConnection(device.SerialPort));
            }
        }

        [Fact]
        public async Task ConnectOverASerialPortFailsWithoutAnApexZ()
        {
            // A path with no device behind it fails with ApexZConnectionException.
            var missing = await Assert.ThrowsAsync<ApexZConnectionException>(() => ApexFactory.Connect("/dev/no-such-port"));
            Assert.IsType<ApexZConnectionException>(missing);

            using (var device = new ApexZDevice("2.3.0", serial: true, deviceOnSerial: false))
            {
                var connection = SerialService.Current.GetSerialConnection(device.SerialPort);
                // The pty opens but nothing answers auto-discovery, so Connect reports an
                // unsupported device and replaces the cached connection.
                await Assert.ThrowsAsync<ApexZUnsupportedDeviceException>(() => ApexFactory.Connect(device.SerialPort));
                Assert.NotSame(connection, SerialService.Current.GetSerialConnection(device.SerialPort));
            }
        }

        [Fact]
        public async Task ALateAnswerIsNotTakenForTheNextRequest()
        {
            var socket = new SilentSocket();
            // A 100 ms timeout makes the first Send return null quickly.
            var communication = new ApexZCommunication(socket, 100);
            Assert.Null(await communication.Send(new JsonMessageHeader("read", "config"), 0, false));

            // This Send first waits, up to 100 ms, for the answer to the timed-out config request.
            var next = communication.Send(new JsonMessageHeader("read", "instrumentSettings"), 0, false);
            // The late "config" completes the old request's source, so the new request goes out
            // next and is not matched to it.
            socket.Answer("config");
            // Two sent messages show that the second request went out only after the late answer
            // was absorbed.
            Assert.True(SpinWait.SpinUntil(() => socket.Sent.Count == 2, 1000));
            socket.Answer("instrumentSettings");
            // The second request gets its own answer, not the stale "config".
            Assert.Equal("instrumentSettings", await next);
        }

        /// <summary>A connection whose instrument answers only when the test says so.</summary>
        private class SilentSocket : IJsonSocket
        {
            /// <summary>
            /// Connect and disconnect handlers are accepted and dropped; only OnNewMessage is ever
            /// raised.
            /// </summary>
            public event ConnectEvent OnConnect { add { } remove { } }
            public event DisconnectEvent OnDisconnect { add { } remove { } }
            public event NewMessageEvent OnNewMessage;

            public ConcurrentQueue<string> Sent { get; } = new ConcurrentQueue<string>();

            public void Send(string message)
            {
                Sent.Enqueue(message);
            }

            public void Answer(string message)
            {
                // Raises the message on the test's own thread, as a socket raises it on its
                // receive thread.
                OnNewMessage?.Invoke(message);
            }
        }

        [Fact]
        public async Task WebSocketJsonDetectsAnInstrument()
        {
            using (var device = new ApexZDevice("2.0.0"))
            {
                var communication = await new WebSocketJson().GetCommunication("127.0.0.1", device.Port.ToString());
                // Connect(false, false) only runs auto-discovery, without sending remoteMode.
                Assert.Equal("2.0.0", (await communication.Connect(false, false)).Firmware.Mean);
                await communication.Close();

                // DetectInstrument connects and picks the driver, so firmware 2.0.0 comes back as
                // the v200 instrument and its config type.
                var instrument = await new WebSocketJson().DetectInstrument("127.0.0.1", device.Port.ToString());
                Assert.Equal("2.0.0", instrument.InstrumentInfo.Firmware.Mean);
                Assert.IsType<v200.Concretes.InstrumentConfig>(await instrument.GetConfig(0, false));
            }
        }

        [Fact]
        public async Task GetInstrumentConfigDownloadsTheConfigOfA2xDevice()
        {
            // Serves a freshly generated ApexZ50Standard template of file version 2.03 as the
            // device's config.
            using (var device = new ApexZDevice("2.3.0", ApexZDevice.Template(ApexConfigType.ApexZ50Standard, "2.03")))
            {
                var apex = new AutoDiscoverResponse { DeviceIp = "127.0.0.1", Port = device.Port, Firmware = new AutoDiscoveryFirmware { Mean = "2.3.0" } };

                var config = Assert.IsType<v230.Concretes.InstrumentConfig>(await ConfigurationHelper.GetInstrumentConfig(apex));
                Assert.Equal("ApexZ50", config.Validation.Model);
                // GetInstrumentConfig logs out once it has downloaded the config.
                Assert.True(device.Printed("logout"));
                // Convert to the v230 type keeps the model of the downloaded config.
                Assert.Equal("ApexZ50", (await ConfigurationHelper.Convert<v230.Concretes.InstrumentConfig>(apex)).Validation.Model);
            }
        }

        [Fact]
        public async Task SaveAndConvertTheConfigOfA1xDevice()
        {
            using (var device = new ApexZDevice("1.0.5"))
            {
                var apex = new AutoDiscoverResponse { DeviceIp = "127.0.0.1", Port = device.Port, Firmware = new AutoDiscoveryFirmware { Mean = "1.0.5" } };
                var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Device.lscx");

                // SaveConfigToFile returns the path it wrote to.
                Assert.Equal(path, await ConfigurationHelper.SaveConfigToFile(apex, path));
                // The 1.0.5 config is read back from the file as the v200 type, and ConfigName is
                // taken from the file name without its extension.
                var saved = Assert.IsType<v200.Concretes.InstrumentConfig>(ConfigurationHelper.GetInstrumentConfig(new FileInfo(path)));
                Assert.Equal("Device", saved.ConfigName);
                Assert.Equal("Cleanroom A", Assert.Single(saved.Groups).Name);
                Assert.Equal("Manual", saved.Settings.zeroCountParam.mode);

                var stream = new MemoryStream();
                await ConfigurationHelper.SaveConfigToStream(apex, stream);
                // A config saved to a stream from the 1.0.5 device carries file version 2.00.
                Assert.Equal("2.00", ConfigurationHelper.GetInstrumentConfig(new MemoryStream(stream.ToArray())).Validation.Version);

                var converted = await ConfigurationHelper.Convert<v230.Concretes.InstrumentConfig>(apex);
                // Converting the same device's config to the v230 type raises its file version to
                // 2.03.
                Assert.Equal("2.03", converted.Validation.Version);
            }
        }
    }
}
