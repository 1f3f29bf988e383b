/*
 * Process-wide cache of serial connections, keyed by exact COM port name and reached through the
 * static Current instance. A connection that raises OnDisconnect is removed, so the next request
 * for that port creates a new SerialJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApexZDriver.Communication;

namespace ApexZDriver.Instrument.JsonInterfaces
{
    public class SerialService : IDisposable
    {
        public static SerialService Current { get; } = new SerialService();

        private readonly object connectionLock = new object();

        private List<SerialJson> Connections { get; }


        public SerialService()
        {
            Connections = new List<SerialJson>();
        }

        public SerialJson GetSerialConnection(string comport)
        {
            SerialJson serial;
            lock (connectionLock)
            {
                // The name comparison is ordinal and case-sensitive, so "COM3" and "com3" get
                // separate entries.
                serial = Connections.FirstOrDefault(c => c.ComPort.Equals(comport));
                if (serial != null)
                    return serial;

                serial            = new SerialJson(comport);
                // Subscribing here is what lets a closed connection leave the cache on its own.
                serial.OnDisconnect += Disconnected;
                Connections.Add(serial);
            }

            return serial;
        }

        protected void Disconnected(object sender, string message)
        {
            if (!(sender is SerialJson serial))
                return;
            RemoveConnection(serial);
        }

        protected void RemoveConnection(SerialJson connection)
        {
            lock (connectionLock)
            {
                // Unsubscribing and removing happen under the same lock as lookups, so a lookup
                // never sees a half-removed entry.
                connection.OnDisconnect -= Disconnected;
                Connections.Remove(connection);
            }
        }

        public void Dispose()
        {
            // The list is copied before iterating because RemoveConnection changes it. The
            // connections are detached but not disposed.
            foreach (var stream in Connections.ToArray())
                RemoveConnection(stream);
        }
    }
}
