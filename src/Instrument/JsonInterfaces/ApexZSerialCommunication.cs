/*
 * Serial variant of the instrument protocol: it changes only discovery and shutdown. Discovery is
 * retried because the first exchanges over a serial link can fail. Close undoes the instrument
 * state and detaches this object's handlers, but it leaves the underlying serial connection open.
 */
using System;
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Communication.MessageHandler;
using Newtonsoft.Json;

namespace ApexZDriver.Instrument.JsonInterfaces
{
    public class ApexZSerialCommunication : ApexZCommunication
    {
        public ApexZSerialCommunication(IJsonSocket connection) : base(connection)
        {

        }
        
        public override async Task Close(bool enableLocalMode = true, bool logout = true, bool enableJsonExceptions = false)
        {
            // The instrument is restored while the message handler is still attached, so any
            // replies to the restore commands can still be received.
            await RestoreInstrument(enableLocalMode, logout, enableJsonExceptions);
            Connection.OnNewMessage -= MessageHandler;
            Connection.OnDisconnect -= Disconnected;
        }

        /// <summary>
        /// This is some kind of a hack for serial port,
        ///
        /// it's giving device a chance to wake up first,
        /// otherwise you get malformed json...
        /// </summary>
        /// <param name="enableJsonExceptions"></param>
        /// <returns></returns>
        protected override async Task<AutoDiscoverResponse> DetectInstrument(bool enableJsonExceptions = false)
        {
            // Three attempts in all; an exception on any attempt is caught and used up.
            var retries = 3;

            do
            {
                try
                {
                    var message = new JsonMessageHeader("read", "autoDiscovery");
                    // Each attempt sends a fresh read of autoDiscovery, with 1000 passed to Send,
                    // and deserializes the reply.
                    return await DeSerializeObject<AutoDiscoverResponse>(await Send(message, 1000, enableJsonExceptions).ConfigureAwait(false)).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    retries--;
                    // Only after the last attempt, and only when exceptions are requested, a
                    // JsonReaderException is rethrown. The exact type check means subclasses are
                    // not rethrown; every other failure ends in null.
                    if (retries <= 0 && enableJsonExceptions && e.GetType().Equals(typeof(JsonReaderException)))
                        throw e;
                }
            } while (retries > 0);

            return null;
        }
    }
}
