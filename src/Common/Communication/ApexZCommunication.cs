/*
 * Turns an IJsonSocket into a request and answer exchange: Send serializes a JsonMessageHeader,
 * hands it to the socket and waits for the next message the socket raises, or for a timeout.
 * MessageHandler and Disconnected both complete the one pending TaskCompletionSource, Disconnected
 * with null, so a dropped connection ends the wait at once. Connect runs auto-discovery and then,
 * if the instrument answered and the caller asked, sends remoteMode. Close sends localMode and
 * logout, then unhooks the handlers and disposes the socket if it is IDisposable. A semaphore
 * makes concurrent callers take turns, one request at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Communication.MessageHandler;
using Newtonsoft.Json;

namespace ApexZDriver.Communication
{
    public class ApexZCommunication : IApexZCommunication
    {
        /// <summary>
        /// One permit, held from sending a request until its answer or timeout, so two requests
        /// never share pendingAnswer.
        /// </summary>
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private readonly int timeOutMilliseconds;
        /// <summary>
        /// Set by Send, completed by the socket's events; Send leaves it set after a timeout so
        /// that the next Send can absorb the late answer.
        /// </summary>
        private TaskCompletionSource<string> pendingAnswer;

        public IJsonSocket Connection { get; }

        /// <summary>
        /// The default of 20000 ms applies to every Send that passes 0 or less.
        /// </summary>
        public ApexZCommunication(IJsonSocket connection, int timeOutMilliseconds = 20000)
        {
            Connection = connection;
            this.timeOutMilliseconds = timeOutMilliseconds;
            // These handlers stay attached until Close removes them.
            Connection.OnNewMessage += MessageHandler;
            Connection.OnDisconnect += Disconnected;
        }

        public async Task<AutoDiscoverResponse> Connect(bool remoteMode, bool enableJsonExceptions)
        {
            var autoDiscoverResponse = await DetectInstrument(enableJsonExceptions).ConfigureAwait(false);
            // The answer to the remoteMode write is not checked; a timeout there only delays the
            // return.
            if (autoDiscoverResponse != null && remoteMode)
                await Send(new JsonMessageHeader("write", "remoteMode"), 0, enableJsonExceptions).ConfigureAwait(false);

            return autoDiscoverResponse;
        }

        public virtual async Task Close(bool enableLocalMode = true, bool logout = true, bool enableJsonExceptions = false)
        {
            // Runs while the handlers are still attached, since each Send needs MessageHandler for
            // its answer; detached, every send would wait out its full timeout.
            await RestoreInstrument(enableLocalMode, logout, enableJsonExceptions);
            Connection.OnNewMessage -= MessageHandler;
            Connection.OnDisconnect -= Disconnected;
            (Connection as IDisposable)?.Dispose();
        }

        public async Task RestoreInstrument(bool enableLocalMode, bool logout, bool enableJsonExceptions)
        {
            if (enableLocalMode)
                await Send(new JsonMessageHeader("write", "localMode"), 0, enableJsonExceptions).ConfigureAwait(false);
            if (logout)
                await Send(new JsonMessageHeader("write", "logout"), 0, enableJsonExceptions).ConfigureAwait(false);
        }

        protected void MessageHandler(string message)
        {
            // A message arriving when no request is pending is dropped, and TrySetResult ignores a
            // second message for an already completed request.
            pendingAnswer?.TrySetResult(message);
        }

        protected void Disconnected(object sender, string message)
        {
            // Completing with null lets Send return null right away instead of waiting out its
            // timeout.
            pendingAnswer?.TrySetResult(null);
        }

        protected virtual async Task<AutoDiscoverResponse> DetectInstrument(bool enableJsonExceptions = false)
        {
            try
            {
                var message = new JsonMessageHeader("read", "autoDiscovery");
                // A timeout or disconnect yields a null answer, which Json.NET rejects with an
                // ArgumentNullException that the catch below turns into null.
                return await DeSerializeObject<AutoDiscoverResponse>(await Send(message, 0, enableJsonExceptions).ConfigureAwait(false)).ConfigureAwait(false);
            }
            catch (Exception e) when (!enableJsonExceptions || !(e is JsonException))
            {
                // Every failure becomes null except a JsonException when enableJsonExceptions is
                // true: malformed JSON gives null with the flag false and throws with it true.
                return null;
            }
        }

        /// <summary>
        /// Sends one request and waits for the instrument's answer; one request is in flight at a time.
        /// The answer to a request that timed out may still come: the next request waits for it, up to its own timeout,
        /// so that it isn't taken for that request's answer.
        /// </summary>
        /// <returns>the answer, or null when none came within the timeout (0: this communication's own)</returns>
        public async Task<string> Send(JsonMessageHeader message, int timeOutMilliseconds, bool enableJsonExceptions)
        {
            await sendLock.WaitAsync().ConfigureAwait(false);
            var timedOut = false;
            try
            {
                // For example, Send(message, 0, …) waits 20000 ms by default, while Send(message,
                // 500, …) waits 500 ms.
                var timeOut = timeOutMilliseconds > 0 ? timeOutMilliseconds : this.timeOutMilliseconds;
                // pendingAnswer is still set here only when the previous request timed out;
                // waiting lets its late answer complete that old source instead of the new one.
                if (pendingAnswer != null)
                    await Task.WhenAny(pendingAnswer.Task, Task.Delay(timeOut)).ConfigureAwait(false);
                // Assigned before the socket send so that an immediate answer finds it;
                // asynchronous continuations keep this method from resuming on the socket's event
                // thread.
                var answer = pendingAnswer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                Connection.Send(JsonConvert.SerializeObject(message));
                timedOut = await Task.WhenAny(answer.Task, Task.Delay(timeOut)).ConfigureAwait(false) != answer.Task;
                // Result does not block here, because the task has already completed.
                return timedOut ? null : answer.Task.Result;
            }
            finally
            {
                // After a timeout the source is kept for the next Send to absorb; an exception
                // thrown by Connection.Send leaves timedOut false, so the source is cleared.
                if (!timedOut)
                    pendingAnswer = null;
                sendLock.Release();
            }
        }

        /// <summary>
        /// Not async, so a parse error is thrown by this call itself rather than placed in the
        /// returned task.
        /// </summary>
        public Task<T> DeSerializeObject<T>(string json)
        {
            return Task.FromResult(JsonConvert.DeserializeObject<T>(json));
        }
    }
}
