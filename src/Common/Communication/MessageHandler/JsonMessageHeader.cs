/*
 * Immutable pair of request type and command; ApexZInstrumentBase.Read builds one with request
 * type "read" and a command such as "config".
 */
namespace ApexZDriver.Communication.MessageHandler
{
    public class JsonMessageHeader
    {
        public string RequestType { get; }

        public string Command { get; }

        public JsonMessageHeader(string requestType, string command)
        {
            RequestType = requestType;
            Command = command;
        }
    }
}
