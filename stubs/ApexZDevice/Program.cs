// Stand-in for an Apex Z particle counter, which can't be had here. It serves the driver's JSON protocol
// on ws://127.0.0.1:PORT and, with --serial, on one end of a pty pair in SerialJson's framing (STX ... ETX):
// read autoDiscovery, config and instrumentSettings answer with what the command line gives; a write is sent back.
// dotnet run --project stubs/ApexZDevice -- --firmware 2.3.0 --config FILE [--settings FILE] [--port N] [--serial PATH]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XZ.NET;

namespace ApexZDevice
{
    public static class Program
    {
        private static string firmware;
        private static string config;
        private static string settings;

        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
                options[args[i]] = args[i + 1];

            firmware = options["--firmware"];
            config = ReadConfig(options["--config"]);
            settings = options.TryGetValue("--settings", out var settingsFile) ? File.ReadAllText(settingsFile) : null;

            if (options.TryGetValue("--serial", out var serialPath))
                new Thread(() => ServeSerial(serialPath)) { IsBackground = true }.Start();

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{(options.TryGetValue("--port", out var port) ? port : "8080")}/");
            listener.Start();
            Console.WriteLine($"Apex Z stand-in, firmware {firmware}, listening on ws://127.0.0.1:{port ?? "8080"}");
            while (true)
                _ = ServeWebSocket(listener.GetContext());
        }

        private static string ReadConfig(string path)
        {
            if (!path.EndsWith(".lscx", StringComparison.OrdinalIgnoreCase))
                return File.ReadAllText(path);

            using (var reader = new StreamReader(new XZInputStream(File.OpenRead(path))))
            {
                var text = reader.ReadToEnd().Trim();
                return text.Substring(0, text.Length - 8);
            }
        }

        private static string Answer(string request)
        {
            Console.WriteLine(request);
            var header = JObject.Parse(request);
            if ((string)header["RequestType"] == "write")
                return request;

            switch ((string)header["Command"])
            {
                case "autoDiscovery":
                    return JsonConvert.SerializeObject(new { Firmware = new { Mean = firmware } });
                case "config":
                    return config;
                case "instrumentSettings":
                    return settings;
                default:
                    return null;
            }
        }

        private static async Task ServeWebSocket(HttpListenerContext context)
        {
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            var buffer = new byte[65536];
            var message = new MemoryStream();
            while (socket.State == WebSocketState.Open)
            {
                var received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (received.MessageType == WebSocketMessageType.Close)
                    break;

                message.Write(buffer, 0, received.Count);
                if (!received.EndOfMessage)
                    continue;

                var answer = Answer(Encoding.UTF8.GetString(message.ToArray()));
                message.SetLength(0);
                if (answer != null)
                    await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(answer)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
        }

        private static void ServeSerial(string path)
        {
            var port = new SerialPort(path);
            port.Open();
            var message = new MemoryStream();
            var inPacket = false;
            while (true)
            {
                var character = port.BaseStream.ReadByte();
                if (character == 2)
                {
                    inPacket = true;
                    message.SetLength(0);
                }
                else if (character == 3 && inPacket)
                {
                    inPacket = false;
                    var answer = Answer(Encoding.UTF8.GetString(message.ToArray()));
                    var bytes = Encoding.UTF8.GetBytes($"\u0002{answer}\u0003");
                    if (answer != null)
                        port.BaseStream.Write(bytes, 0, bytes.Length);
                }
                else if (inPacket)
                {
                    message.WriteByte((byte)character);
                }
            }
        }
    }
}
