/*
 * Text socket: Send pushes a message out, and subscribers learn of connect, disconnect and each
 * incoming message through the three events; only DisconnectEvent also passes the sender.
 */
namespace ApexZDriver.Communication
{
    public delegate void ConnectEvent(string message);

    public delegate void DisconnectEvent(object sender, string message);

    public delegate void NewMessageEvent(string message);

    public interface IJsonSocket
    {
        event ConnectEvent OnConnect;
        event DisconnectEvent OnDisconnect;
        event NewMessageEvent OnNewMessage;

        void Send(string message);
    }
}
