/*
 * Holds the channel and discovery info that each firmware-specific instrument class builds on, and
 * gives them one read path: Read wraps the command in a "read" JsonMessageHeader, sends it through
 * Communication, then deserializes the reply text into the caller's type. Close only passes its
 * flags to the channel.
 */
using System;
using System.Threading.Tasks;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Communication.MessageHandler;
using Newtonsoft.Json;

namespace ApexZDriver.Communication
{
    /// <summary>
    /// What the ApexZInstrument of every firmware version shares.
    /// </summary>
    public abstract class ApexZInstrumentBase : IApexZInstrumentBase
    {
        protected IApexZCommunication Communication { get; }

        public AutoDiscoverResponse InstrumentInfo { get; }

        protected ApexZInstrumentBase(IApexZCommunication communication, AutoDiscoverResponse instrumentInfo)
        {
            Communication = communication;
            InstrumentInfo = instrumentInfo;
        }

        public Task Close(bool enableLocalMode, bool logout, bool enableJsonExceptions)
        {
            return Communication.Close(enableLocalMode, logout, enableJsonExceptions);
        }

        protected async Task<T> Read<T>(string command, int timeOutMilliseconds, bool enableJsonExceptions)
        {
            // Any exception from Send or DeSerializeObject is swallowed and default(T) is
            // returned, null for the config classes. The one exception is a JsonException while
            // enableJsonExceptions is true, which reaches the caller.
            try
            {
                var message = new JsonMessageHeader("read", command);
                return await Communication.DeSerializeObject<T>(await Communication.Send(message, timeOutMilliseconds, enableJsonExceptions).ConfigureAwait(false)).ConfigureAwait(false);
            }
            catch (Exception e) when (!enableJsonExceptions || !(e is JsonException))
            {
                return default(T);
            }
        }
    }
}
