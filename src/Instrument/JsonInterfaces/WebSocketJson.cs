/*
 * Adapter that carries JSON messages over a WebSocket4Net connection using the IJsonSocket events.
 * Connect awaits whichever of the Opened or Error events fires first. Received text is passed on
 * as-is through OnNewMessage, and a close is reported through OnDisconnect.
 */
using System;
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v200;
using WebSocket4Net;
using ErrorEventArgs = SuperSocket.ClientEngine.ErrorEventArgs;

namespace ApexZDriver.Instrument.JsonInterfaces
{
    public class WebSocketJson : IJsonSocket, IDisposable
    {
        public event ConnectEvent OnConnect;
        public event DisconnectEvent OnDisconnect;
        public event NewMessageEvent OnNewMessage;

        private WebSocket socket;

        public async Task<ApexZCommunication> GetCommunication(string ip, string port)
        {
            if (!await Connect(new Uri($"ws://{ip}:{port}")).ConfigureAwait(false))
                throw new Exception("Error can not open web-socket!");

            return new ApexZCommunication(this, 20000);
        }

        public async Task<ApexZInstrument> DetectInstrument(string ip, string port)
        {
            var communication = await GetCommunication(ip, port);
            
            // A null handshake result throws. The instrument built here is always the v200 class,
            // whatever the firmware, unlike the selection ApexFactory makes.
            if (await communication.Connect(false, false).ConfigureAwait(false)==null)
                throw new Exception("Opened Web-socket but it doesn't look like an apex!");

            var apex = await communication.Connect(false, false);
            return new ApexZInstrument(communication, apex);
        }

        public void Dispose()
        {
            socket.Close();
        }

        public async Task<bool> Connect(Uri remoteUri)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            // Each call creates a new socket and replaces the previous reference without closing
            // it.
            socket = new WebSocket(remoteUri.AbsoluteUri) { Proxy = new SocketConnector() };
            socket.Closed += (sender, args) => { OnDisconnect?.Invoke(this, args.ToString()); };
            socket.MessageReceived += MessageRecived;
            socket.Opened += (sender, args) =>
            {
                // TrySetResult means only the first of Opened or Error decides the outcome. The
                // await completes only when one of them fires, because this code has no timeout of
                // its own.
                taskCompletionSource.TrySetResult(true);
                OnConnect?.Invoke(args.ToString());
            };
            socket.Error += (sender, args) => { HandleError(taskCompletionSource, args); };

            socket.Open();
            return await taskCompletionSource.Task;
        }

        public void Send(string message)
        {
            // Messages are sent as-is, with no framing; the WebSocket protocol keeps message
            // boundaries itself.
            socket.Send(message);
        }

        private void HandleError(TaskCompletionSource<bool> taskCompletionSource, object error)
        {
            taskCompletionSource.TrySetResult(false);
        }

        private void MessageRecived(object sender, MessageReceivedEventArgs e)
        {
            OnNewMessage?.Invoke(e.Message);
        }
    }
}
