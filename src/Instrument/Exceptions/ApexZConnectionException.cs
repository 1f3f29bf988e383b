/*
 * Exception raised when connecting to an instrument fails; it can carry the auto-discovery
 * response for the device involved, and that response may be null.
 */
using System;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Instrument.Exceptions
{
    public class ApexZConnectionException : Exception
    {
        public AutoDiscoverResponse AutoDiscoverResponse { get; }

        public ApexZConnectionException(string message, AutoDiscoverResponse autoDiscoverResponse = null, Exception innerException = null) : base(
            message,
            innerException)
        {
            AutoDiscoverResponse = autoDiscoverResponse;
        }
    }
}
