/*
 * Connection exception for unsupported firmware; it keeps the communication object under the name
 * Connection, beside the inherited discovery response, and every extra argument may be null.
 */
using System;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Instrument.Exceptions
{
    public class ApexZUnsupportedFirmwareException : ApexZConnectionException
    {
        public IApexZCommunication Connection { get; }

        public ApexZUnsupportedFirmwareException(string message, IApexZCommunication connection = null, AutoDiscoverResponse autoDiscoverResponse = null, Exception innerException = null)
            : base(message, autoDiscoverResponse, innerException)
        {
            Connection = connection;
        }
    }
}
