/*
 * Carries JSON text over a serial port, with each message framed between character code 2 and
 * character code 3. Connect opens the port on a pool thread, writes an opening byte sequence,
 * drains stale input, and starts a background reader thread. PortHandler rebuilds frames from the
 * incoming text and raises OnNewMessage for each one on its own task. Send writes one framed
 * message in chunks. ClosePort stops the reader, writes a closing byte sequence, disposes the port
 * and raises OnDisconnect. Connect and ClosePort take the read lock and then the write lock in the
 * same order, so they cannot deadlock each other.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ApexZDriver.Communication;
using RJCP.IO.Ports;

namespace ApexZDriver.Instrument.JsonInterfaces
{
    public class SerialJson : IJsonSocket, IDisposable
    {
        public event ConnectEvent OnConnect;
        public event DisconnectEvent OnDisconnect;
        public event NewMessageEvent OnNewMessage;

        private CancellationTokenSource portHandlerCancellationToken;
        private readonly object portReadLock = new object();
        private readonly object portWriteLock = new object();

        private readonly char endDelimiter = (char)3;
        private readonly char startDelimiter = (char)2;

        public readonly string ComPort;

        private Thread portHandlerThread;
        private SerialPortStream port;


        public SerialJson(string comPort)
        {
            ComPort = comPort;
        }

        /// <summary>
        /// The argument checks run on the first enumeration, not at the call, because this is an
        /// iterator. For example, "abcdefg" with length 3 yields "abc", "def" and "g".
        /// </summary>
        public static IEnumerable<string> SplitBy(string str, int chunkLength)
        {
            if (String.IsNullOrEmpty(str))
                throw new ArgumentException();
            if (chunkLength < 1)
                throw new ArgumentException();

            for (var i = 0; i < str.Length; i += chunkLength)
            {
                // The final chunk is shortened to whatever text remains, so Substring never runs
                // past the end of the string.
                if (chunkLength + i > str.Length)
                    chunkLength = str.Length - i;

                yield return str.Substring(i, chunkLength);
            }
        }


        public void Dispose()
        {
            ClosePort();
        }

        /// <summary>
        /// One call can make up to retry plus one attempts, 100 ms apart; with the default that is
        /// four tries.
        /// </summary>
        public async Task<bool> Connect(int retry = 3)
        {
            return await Task.Run(async () =>
            {
                var isConnected = false;

                try
                {
                    lock (portReadLock)
                    {
                        lock (portWriteLock)
                        {
                            // An already open port returns true at once, so calling Connect again
                            // is harmless. A leftover closed port is cleaned up without raising
                            // OnDisconnect.
                            if (port?.IsOpen ?? false)
                                return true;
                            if (port != null)
                                ClosePort(false);

                            portHandlerCancellationToken = new CancellationTokenSource();

                            port = new SerialPortStream(ComPort)
                                   { ReadBufferSize = 10000000, WriteBufferSize = 10000000, BaudRate = 100000000 };

                            port.Open();
                            try
                            {
                                var tempBuffer = new byte[1024];
                                port.Write(new byte[] { 0x04, 0x0a }, 0, 2);
                                port.Flush();
                                Thread.Sleep(250);

                                port.DiscardInBuffer();
                                // Any input still pending after the discard is read and thrown
                                // away, so the reader thread starts at a clean point.
                                while (port.BytesToRead > 0)
                                    port.Read(tempBuffer, 0, 1024);

                                port.Write(new byte[] { 0x01, 0x0a }, 0, 2);

                                // The reader gets the token created above; ClosePort cancels that
                                // same token to stop the thread.
                                portHandlerThread = new Thread(PortHandler) { Priority = ThreadPriority.Highest, IsBackground = true };
                                portHandlerThread.Start(portHandlerCancellationToken);

                                isConnected = true;
                            }
                            catch (Exception)
                            {
                                // This cleanup passes false so that a failed attempt does not
                                // raise OnDisconnect while retries remain.
                                ClosePort(false);

                                isConnected = false;
                            }
                        }
                    }
                }
                catch
                {
                    isConnected = false;
                }

                if (isConnected)
                    return true;

                if (retry > 0)
                {
                    Thread.Sleep(100);
                    return await Connect(retry - 1);
                }

                // Only after every retry has failed is OnDisconnect raised. SerialService then
                // drops this instance from its cache.
                ClosePort();
                return false;
            });
        }

        private void PortHandler(object cancellationObject)
        {
            try
            {
                var cancellationToken = (CancellationTokenSource)cancellationObject;
                var inPacket = false;
                var stringBuilder = new StringBuilder();

                // OnConnect is raised on the reader thread, not on the thread that called Connect.
                OnConnect?.Invoke(port.PortName);

                while (port.IsOpen)
                {
                    if (cancellationToken.IsCancellationRequested)
                        break;

                    while (port.BytesToRead > 0)
                    {
                        if (cancellationToken.IsCancellationRequested)
                            break;


                        string allLines;
                        lock (portReadLock)
                        {
                            // The read lock keeps Connect and ClosePort from replacing the port in
                            // the middle of a read.
                            allLines = port.ReadExisting();
                        }

                        // The frame state and the builder persist across reads, so a message split
                        // over several reads is rebuilt. Characters outside a frame are dropped.
                        foreach (var character in allLines)
                            if (inPacket)
                            {
                                if (character == endDelimiter)
                                {
                                    var line = stringBuilder.ToString();
                                    // Each complete message is handed off on its own task, so the
                                    // reader loop never waits for subscribers. Handlers for
                                    // consecutive messages may therefore run concurrently or out
                                    // of order.
                                    new Task(() => { ProcessMessage(line); }).Start();

                                    stringBuilder.Clear();
                                    inPacket = false;
                                }
                                else
                                {
                                    stringBuilder.Append(character);
                                }
                            }
                            else
                            {
                                if (character == startDelimiter)
                                    inPacket = true;
                            }
                    }

                    Thread.Sleep(1);
                }
            }
            catch (Exception)
            {
                // A read failure closes the port and raises OnDisconnect, unless the failure was
                // caused by an intentional cancel.
                if (!((CancellationTokenSource)cancellationObject).IsCancellationRequested)
                    ClosePort();
            }
        }

        public void Send(string message)
        {
            try
            {
                // Chunks of at most 10000 characters are written, each followed by a flush. The
                // write lock keeps frames from concurrent senders from interleaving. All
                // exceptions are swallowed, so a failed send is silent.
                var newLines = SplitBy(message, 10000);
                lock (portWriteLock)
                {
                    port.Write($"{startDelimiter}");
                    port.Flush();
                    foreach (var newLine in newLines)
                    {
                        port.Write(newLine);
                        port.Flush();
                    }

                    port.Write($"{endDelimiter}");
                    port.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        private void ClosePort(bool sendDisconnect = true)
        {
            try
            {
                // Cancelling first lets the reader loop exit on its next check instead of reading
                // from a port that is being closed.
                portHandlerCancellationToken?.Cancel();

                lock (portReadLock)
                {
                    lock (portWriteLock)
                    {
                        if (port.IsOpen)
                        {
                            try
                            {
                                port.Write(new byte[] { 0x04, 0x0a }, 0, 2);
                                port.Flush();
                            }
                            catch
                            {
                            }

                            try
                            {
                                port.Close();
                            }
                            catch
                            {
                            }
                        }

                        try
                        {
                            port.Dispose();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }

            // The field is cleared even if an earlier step threw. The next Connect therefore
            // always builds a new port.
            port = null;
            if (sendDisconnect)
                OnDisconnect?.Invoke(this, "Disconnect");
        }

        private void ProcessMessage(string newLine)
        {
            try
            {
                // Subscriber exceptions are swallowed so that the dispatch task never faults.
                OnNewMessage?.Invoke(newLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
