using System;
using System.Threading.Tasks;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Helper;
using ApexZDriver.Instrument.Exceptions;
using ApexZDriver.v101;
using ApexZDriver.v200;
using ApexZDriver.v210;
using ApexZDriver.v220;
using ApexZDriver.v230;

namespace ApexZDriver.Instrument.JsonInterfaces
{
    public static class ApexFactory
    {
        public static async Task<IApexZInstrumentBase> Connect(AutoDiscoverResponse apex, bool remoteMode = true, int timeOutMilliseconds = 20000)
        {
            return await GetInstrument(apex, remoteMode, timeOutMilliseconds);
        }

        public static async Task<IApexZInstrumentBase> Connect(string comPort, bool remoteMode = true)
        {
            return await GetInstrument(comPort, remoteMode);
        }

        private static async Task<IApexZInstrumentBase> GetInstrument(string comPort, bool remoteMode = true)
        {
            // SerialService hands back the cached SerialJson for this port name when one exists,
            // so repeated calls share one physical link.
            var connection = SerialService.Current.GetSerialConnection(comPort);
            if (!await connection.Connect())
                throw new ApexZConnectionException("Error can not open Serial Port!");
                
            var apexConnection = new ApexZSerialCommunication(connection);
            var apex = await apexConnection.Connect(remoteMode, false);

            // A null handshake result means the port answered but not like an instrument. The
            // serial link is disposed before throwing, and the response passed to the exception is
            // null here.
            if (apex == null)
            {
                connection.Dispose();
                throw new ApexZUnsupportedDeviceException("Opened SerialPort but it doesn't look like an apex!", apexConnection, apex);
            }

            // In the serial path DeviceIp holds the COM port name, and CreateInstrument copies it
            // into InstrumentInfo.
            apex.DeviceIp = comPort;
            return CreateInstrument(apexConnection, apex);
        }

        private static async Task<IApexZInstrumentBase> GetInstrument(AutoDiscoverResponse apex, bool remoteMode = true, int timeOutMilliseconds = 20000)
        {
            // Discovery results that are not IP based keep their COM port name in DeviceIp, so
            // they are routed to the serial overload.
            if (apex.IsIpBased == false)
                return await GetInstrument(apex.DeviceIp, remoteMode);
            
            //Read IP/Port from Discovery
            var connection = new WebSocketJson();
            if (!await connection.Connect(new Uri($"ws://{apex.DeviceIp}:{apex.Port}")).ConfigureAwait(false))
                throw new ApexZConnectionException("Error can not open web-socket!", apex);

            var apexConnection = new ApexZCommunication(connection, timeOutMilliseconds);
            var response = await apexConnection.Connect(remoteMode, false).ConfigureAwait(false);
            if (response == null)
                throw new ApexZUnsupportedDeviceException("Opened Web-socket but it doesn't look like an apex!", apexConnection, apex);
            
            // The response read from the device is overwritten with the address actually used, so
            // the instrument reports the endpoint it is connected through.
            response.DeviceIp   = apex.DeviceIp;
            response.Port       = apex.Port;

            return CreateInstrument(apexConnection, response);
        }

        private static IApexZInstrumentBase CreateInstrument(IApexZCommunication apexConnection, AutoDiscoverResponse apex)
        {
            // A null result means no instrument is built and the caller receives null, not an
            // exception.
            var firmwareVersion = apex?.Firmware == null ? null : ConfigurationHelper.GetVersion(apex.Firmware);
            if (firmwareVersion == null)
                return null;
                
            // Each threshold is an exclusive upper bound. For example, a version at or above
            // FirmwareVersion21 but below FirmwareVersion22 gets the v210 class.
            if(firmwareVersion < Configuration.FirmwareVersion20)
            {
                // The nested initializer without new assigns DeviceIp on the InstrumentInfo object
                // the constructor created, instead of replacing that object.
                return new v101.ApexZInstrument(apexConnection, apex)
                {
                    InstrumentInfo =
                    {
                        DeviceIp = apex.DeviceIp
                    }
                };
            }
                
            if(firmwareVersion < Configuration.FirmwareVersion21)
            {
                return new v200.ApexZInstrument(apexConnection, apex)
                {
                    InstrumentInfo =
                    {
                        DeviceIp = apex.DeviceIp
                    }
                };
            }

            if (firmwareVersion < Configuration.FirmwareVersion22)
            {
                return new v210.ApexZInstrument(apexConnection, apex)
                {
                    InstrumentInfo =
                    {
                        DeviceIp = apex.DeviceIp
                    }
                };
            }
                
            if (firmwareVersion < Configuration.FirmwareVersion23)
            {
                return new v220.ApexZInstrument(apexConnection, apex)
                {
                    InstrumentInfo =
                    {
                        DeviceIp = apex.DeviceIp
                    }
                };
            }

            if (firmwareVersion < Configuration.FirmwareVersion24)
            {
                return new v230.ApexZInstrument(apexConnection, apex)
                {
                    InstrumentInfo =
                    {
                        DeviceIp = apex.DeviceIp
                    }
                };
            }

            // Firmware at or above FirmwareVersion24 has no matching class, and the caller
            // receives null.
            return null;
        }
    }
}
