/*
 * Starts the device program as a child dotnet process on a free loopback port and, when serial is
 * asked for, first links two ptys with socat, so that the driver opens one end and the device the
 * other. The constructor returns only after the device has printed its first line; a background
 * thread then collects the device's later output, which is the requests it logs, so tests can poll
 * Printed for them. Dispose kills the device and socat and waits for both to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ApexZDriver.Instrument;

namespace ApexZDriver.Tests
{
    /// <summary>
    /// Runs the device stand-in (stubs/ApexZDevice) on a free port, and a socat pty pair when asked.
    /// </summary>
    public sealed class ApexZDevice : IDisposable
    {
        private readonly Process device;
        private readonly Process socat;
        private readonly StringBuilder output = new StringBuilder();

        public int Port { get; }

        /// <summary>The driver's end of the pty pair whose other end the device serves.</summary>
        public string SerialPort { get; }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public ApexZDevice(string firmware, string config = null, bool serial = false, bool deviceOnSerial = true)
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped at once so
            // the device can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ApexZDevice.dll"));
            // The settings file is always passed; config falls back to config101.json when the
            // caller gives none.
            foreach (var argument in new[] { "--firmware", firmware, "--config", config ?? Data("config101.json"), "--settings", Data("settings101.json"), "--port", Port.ToString() })
                info.ArgumentList.Add(argument);

            if (serial)
            {
                var folder = Directory.CreateTempSubdirectory().FullName;
                SerialPort = Path.Combine(folder, "driver");
                socat = Process.Start("socat", $"pty,raw,echo=0,link={SerialPort} pty,raw,echo=0,link={folder}/device");
                // Polls until socat has created both links, so that neither the device nor the
                // driver opens a path that does not exist yet.
                while (!File.Exists(SerialPort) || !File.Exists($"{folder}/device"))
                    Thread.Sleep(20);
                // With deviceOnSerial false nothing reads the device end, so the driver's end is a
                // port with no instrument behind it.
                if (deviceOnSerial)
                {
                    info.ArgumentList.Add("--serial");
                    info.ArgumentList.Add($"{folder}/device");
                }
            }

            device = Process.Start(info);
            // Blocks until the device prints its listening line, which comes after its listener
            // has started.
            device.StandardOutput.ReadLine();
            new Thread(() =>
            {
                string line;
                while ((line = device.StandardOutput.ReadLine()) != null)
                    lock (output) output.AppendLine(line);
            }) { IsBackground = true }.Start();
        }

        /// <summary>Waits up to five seconds for the device to print the text.</summary>
        public bool Printed(string text)
        {
            // 100 rounds of 50 ms make the five seconds.
            for (var wait = 0; wait < 100 && !Output.Contains(text); wait++)
                Thread.Sleep(50);
            return Output.Contains(text);
        }

        /// <summary>Writes a template of the library to a file the device can serve.</summary>
        public static string Template(ApexConfigType type, string version)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "template.lscx");
            // Writes the generated .lscx bytes unchanged; the device unpacks .lscx files itself
            // when it reads its config.
            File.WriteAllBytes(path, InstrumentConfigExt.GenerateNewConfig(type, version));
            return path;
        }

        public static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Data", name);
        }

        public void Dispose()
        {
            // Killing the device also drops any WebSocket the driver still holds open.
            device.Kill();
            device.WaitForExit();
            socat?.Kill();
            socat?.WaitForExit();
        }
    }
}
