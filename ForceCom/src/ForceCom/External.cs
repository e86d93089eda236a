using System;

namespace ForceCom
{
    /// <summary>
    /// Holds no resource of its own; it only gives External an object to create, and Dispose just
    /// suppresses finalization.
    /// </summary>
    class ExternalPort : IDisposable
    {
        #region IDisposable members

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable members
    }

    /// <summary>
    /// Channel whose bytes are carried by the host program: writes go out through the DataTransfer
    /// delegate and incoming bytes are pushed in through Read.
    /// </summary>
    sealed class External : Channel
    {
        #region Private members

        /// <summary>
        /// Data transfer for AsyncSerialWriteCallback method
        /// </summary>
        private DataTransfer Write = null;

        /// <summary>
        /// The data transfer parameter
        /// </summary>
        private AsyncDataTransferParam adtpRead = null;

        /// <summary>
        /// Guards adtpRead between the host thread and the consumer
        /// </summary>
        private readonly object oReadLock = new object();

        /// <summary>
        /// Set once Read has delivered data to the pending read
        /// </summary>
        private bool bReadDelivered = false;

        /// <summary>
        /// The external port object
        /// </summary>
        private ExternalPort eport = null;

        #endregion Private members

        /// <summary>
        /// Initializes a new instance of the <see cref="External"/> class.
        /// </summary>
        /// <param name="Send">The send.</param>
        /// <exception cref="System.ArgumentNullException">Send</exception>
        public External(DataTransfer Send)
        {
            // The send delegate is the only outbound path, so a channel without it cannot write at
            // all.
            if (Send == null)
                throw (new ArgumentNullException("Send"));

            // Set the data transfer
            Write = new DataTransfer(Send);

            // Set the channel type
            ChnnlType = ChannelType.EXTERNAL;

            // If starting the channel thread throws, eport is cleared before rethrowing so no
            // half-built port is left referenced.
            try
            {
                // Get an instance
                eport = new ExternalPort();

                // Force start channel thread procedure
                StartChannelThread();
            }
            catch
            {
                // Set null
                eport = null;

                // Propergate
                throw;
            }
        }

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="bData">The b data.</param>
        public void Read(byte[] bData)
        {
            lock (oReadLock)
            {
                // Check
                if ((adtpRead == null) || bReadDelivered)
                    return;

                // Get the data
                adtpRead.i32Count = Math.Min(bData.Length, adtpRead.i32Count);
                // Copies at most the requested count of the incoming array at the stored offset.
                Buffer.BlockCopy(bData, 0, adtpRead.bBuffer, adtpRead.i32Offset, adtpRead.i32Count);
                bReadDelivered = true;

                // Call it back
                adtpRead.Callback.BeginInvoke(null, null, null);
            }
        }

        #region Channel

        /// <summary>
        /// Channel accept for asynchronous.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public override IAsyncResult BeginAccept(AsyncCallback callback, Object state)
        {
            // Accept has nothing to wait for on a host-driven link, so the callback is just
            // invoked asynchronously.
            return (AsyncInvoke(callback, state));
        }

        /// <summary>
        /// Channel connect for synchronous end.
        /// </summary>
        /// <param name="asncrslt"></param>
        public override void EndAccept(IAsyncResult asncrslt)
        {
        }

        /// <summary>
        /// Channel connect for asynchronous.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public override IAsyncResult BeginConnect(AsyncCallback callback, Object state)
        {
            // Connect completes at once for the same reason as accept.
            return (AsyncInvoke(callback, state));
        }

        /// <summary>
        /// Channel connect for synchronous end.
        /// </summary>
        /// <param name="asncrslt"></param>
        public override void EndConnect(IAsyncResult asncrslt)
        {
        }

        /// <summary>
        /// Channel read for asynchronous.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, Object state)
        {
            // Without a buffer or callback there is nowhere to deliver data, so no read is
            // registered.
            if ((buffer == null) || (callback == null))
                return (null);

            // Store the paramters
            lock (oReadLock)
            {
                adtpRead = new AsyncDataTransferParam();
                // Only one read can be pending; a second BeginRead replaces the first before Read
                // delivers to it.
                adtpRead.bBuffer = buffer;
                adtpRead.i32Offset = offset;
                adtpRead.i32Count = count;
                adtpRead.oState = state;
                adtpRead.Callback = callback;
                bReadDelivered = false;
            }

            // Null result means no IAsyncResult is tracked; completion comes later when Read
            // invokes the stored callback.
            return (null); // Implies Synchronous read. Variables used: adtpRead.
        }

        /// <summary>
        /// Channel read for synchronous end.
        /// </summary>
        /// <param name="asncrslt"></param>
        public override int EndRead(IAsyncResult asncrslt)
        {
            int i32RtnVal = 0;

            // Count was set by Read to the bytes delivered, e.g. a 12 byte chunk gives 12;
            // clearing adtpRead afterwards makes a later Read a no-op until the next BeginRead.
            lock (oReadLock)
            {
                if (adtpRead == null)
                    return (0);

                i32RtnVal = adtpRead.i32Count;
                adtpRead = null;
            }

            return (i32RtnVal); // Implies Synchronous End Read. Variables used: adtpRead.
        }

        /// <summary>
        /// Channel write for asynchronous.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, Object state)
        {
            byte[] bData = null;

            try
            {
                // The slice is copied into its own array so the delegate gets exactly count bytes,
                // e.g. offset 4 and count 10 sends bytes 4 to 13 only.
                bData = new byte[count];
                Buffer.BlockCopy(buffer, offset, bData, 0, count);

                //  Send callback
                Write(bData);
            }
            catch
            {
                // Any copy or send failure is reported to the caller as a null result rather than
                // an exception.
                return (null);
            }

            // The completion callback runs only after the data was handed to the send delegate.
            return (AsyncInvoke(callback, state));
        }

        /// <summary>
        /// Channel write for synchronous end.
        /// </summary>
        /// <param name="asncrslt"></param>
        public override void EndWrite(IAsyncResult asncrslt)
        {
        }

        /// <summary>
        /// Determines whether this instance is connected.
        /// </summary>
        protected override bool IsConnected()
        {
            // The link is owned by the host, so the channel always reports itself connected.
            return (true);
        }

        /// <summary>
        /// Disconnect this instance.
        /// </summary>
        protected override void Disconnect()
        {
        }

        /// <summary>
        /// Force to close this instance.
        /// </summary>
        protected override void Close()
        {
        }

        #endregion Channel
    }
}
