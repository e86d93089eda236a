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
        /// Bytes pushed in by Read that no pending read has taken yet
        /// </summary>
        private byte[] bPendingInput = new byte[0];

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
                // Bytes that come while no read is pending, or beyond its count, wait for the next
                // read.
                int i32Pending = bPendingInput.Length;
                Array.Resize(ref bPendingInput, i32Pending + bData.Length);
                Buffer.BlockCopy(bData, 0, bPendingInput, i32Pending, bData.Length);

                // Check
                if ((adtpRead == null) || bReadDelivered || (0 == bPendingInput.Length))
                    return;

                // Get the data
                adtpRead.i32Count = Math.Min(bPendingInput.Length, adtpRead.i32Count);
                // Copies at most the requested count of the waiting bytes at the stored offset.
                Buffer.BlockCopy(bPendingInput, 0, adtpRead.bBuffer, adtpRead.i32Offset, adtpRead.i32Count);
                byte[] bRest = new byte[bPendingInput.Length - adtpRead.i32Count];
                Buffer.BlockCopy(bPendingInput, adtpRead.i32Count, bRest, 0, bRest.Length);
                bPendingInput = bRest;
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

            // Bytes that came while no read was pending go to this one now.
            Read(new byte[0]);

            // Null result means no IAsyncResult is tracked; completion comes when bytes are
            // waiting or later when Read delivers them and invokes the stored callback.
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
            // after adtpRead is cleared, a later Read keeps its bytes for the next BeginRead.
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
