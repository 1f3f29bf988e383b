/*
 * Connection exception for an endpoint that opened but did not answer like a supported instrument;
 * it also keeps the communication object, and every extra argument may be null.
 */
using System;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Instrument.Exceptions
{
    public class ApexZUnsupportedDeviceException : ApexZConnectionException
    {
        public IApexZCommunication Communication { get; }

        public ApexZUnsupportedDeviceException(string message, IApexZCommunication communication = null, AutoDiscoverResponse autoDiscoverResponse = null, Exception innerException = null)
            : base(message, autoDiscoverResponse, innerException)
        {
            Communication = communication;
        }
    }
}
