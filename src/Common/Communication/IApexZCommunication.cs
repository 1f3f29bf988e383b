/*
 * Channel an instrument talks through: Send returns the reply text for a message,
 * DeSerializeObject turns that text into a typed object, and Close ends the session.
 */
using System.Threading.Tasks;
using ApexZDriver.Communication.MessageHandler;

namespace ApexZDriver.Communication
{
    public interface IApexZCommunication
    {
        Task<string> Send(JsonMessageHeader message, int timeOutMilliseconds, bool enableJsonExceptions);

        Task<T> DeSerializeObject<T>(string json);

        Task Close(bool enableLocalMode = true, bool logout = true, bool enableJsonExceptions = false);
    }
}
