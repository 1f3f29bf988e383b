using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SuperSocket.ClientEngine;

namespace ApexZDriver.Instrument.JsonInterfaces
{
    /// <summary>
    /// Opens the web-socket's connection for WebSocket4Net: its SuperSocket.ClientEngine 0.9.0 waits forever
    /// when a connect completes at once, as one to an address of this machine often does.
    /// </summary>
    public class SocketConnector : IProxyConnector
    {
        public event EventHandler<ProxyEventArgs> Completed;

        /// <summary>
        /// async void gives control back to SuperSocket before connecting. Every outcome, failure
        /// included, reaches the caller only through Completed.
        /// </summary>
        public async void Connect(EndPoint remoteEndPoint)
        {
            // Yield puts the rest on another turn, so Completed never fires inside Connect even
            // when the connect finishes at once.
            await Task.Yield();
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                await socket.ConnectAsync(remoteEndPoint);
                Completed?.Invoke(this, new ProxyEventArgs(socket));
            }
            catch (Exception e)
            {
                // Completed then carries only the exception, so the unused socket is disposed
                // here.
                socket.Dispose();
                Completed?.Invoke(this, new ProxyEventArgs(e));
            }
        }
    }
}
