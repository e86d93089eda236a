using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Numerics;
using System.Text;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace ForceCom
{
    /// <summary>channel class</summary>
    internal abstract class Channel : CriticalFinalizerObject, IDisposable
    {
        /// <summary>default Monitor password</summary>
        private const string MONITOR_PASSWORD = "D70DB174-B2BB-4765-871C-1811BDA221E5";
        /// <summary>the version of ForceCom communication protocol</summary>
        private const UInt16 FORCECOM_VERSION = 1;
        /// <summary>the timeout value of the Inter thread channel</summary>
        private const Int32 THREADCHANNEL_TIMEOUT = 100;
        /// <summary>one millisecond interval in 100 nano seconds</summary>
        public const Int64 ONEMILLE_IN100NANO = 10000L;
        /// <summary>one second interval in 100 nano seconds</summary>
        private const Int64 ONESEC_IN100NANO = ONEMILLE_IN100NANO * 1000L;
	    /// <summary>in 100 nano seconds, 1M</summary>
	    private const Int64 THREADCHANNEL_TIMEOUT_TICK		 = 1000000L;
	    /// <summary>in 100 nano seconds, 120 seconds</summary>
	    private const Int64 WAIT_TIMEOUT_TICK				 = 1000000L*1200;
	    /// <summary>in 100 nano seconds, 10 second</summary>
	    private const Int64 SUPERVISION_TIMEOUT_TICK		 = 1000000L*100;//100nano*1M must be quota of 10M (10=1 second)
	    /// <summary>in 100 nano seconds, 10 second</summary>
	    private const Int64 ENDCONNECT_TIMEOUT_TICK			 = 1000000L*100;//100nano*1M must be quota of 10M (10=1 second)

	    /// <summary>in 100 nano seconds, 4 minutes</summary>
	    private const Int64 STATE_TIMEOUT_TICK               = ONESEC_IN100NANO * 240;
	    /// <summary>in 100 nano seconds, 10 minutes</summary>
	    private const Int64 SESSIONIDLE_TIMEOUT_TICK         = ONESEC_IN100NANO * 600;
	    /// <summary>in 100 nano seconds, 30 minutes</summary>
	    private const Int64 SESSION_TIMEOUT_TICK             = ONESEC_IN100NANO * 1800;
	    /// <summary>in 100 nano seconds, 1 hour</summary>
	    private const Int64 CONNECTION_TIMEOUT_TICK          = ONESEC_IN100NANO * 3600;
	    /// <summary>in 100 nano seconds, 60 minutes</summary>
	    private const Int64 OPERATION_TIMEOUT_TICK           = ONESEC_IN100NANO * 3600;
        /// <summary>the maximum wait timeout value</summary>
        private const UInt16 MAX_WAIT_TIMEOUT = (6 * 100);
        /// <summary>the ID, for internal use only</summary>
        internal UInt32 ui32ChnnlID = 0;
        /// <summary>the Channel type</summary>
        protected ChannelType ChnnlType = ChannelType.SOCKET;
        /// <summary>the send buffer</summary>
        protected byte[] bSend = null;
        /// <summary>the string that contents the authenticate codes, separated by space</summary>
        protected string[] strCode = null;
        /// <summary>the Connect mode</summary>
        protected ConnectMode CnnctMode = ConnectMode.ORIGIN;
        /// <summary>the Application type</summary>
        protected ApplicationType AppType = ApplicationType.SECURITY;
        /// <summary>the Completion event</summary>
        protected EventWaitHandle CompletionEvent = null;
        /// <summary>the Completion callback</summary>
        protected CompletionRoutine CallBack = null;
        /// <summary>the Monitor Callback</summary>
        protected MonitorCompletionRoutine MonitorCallBack = null;
        /// <summary>the Progress Callback</summary>
        protected ProgressCompletionRoutine ProgressCallBack = null;

        /// <summary>reconnect listener socket flag for loopback connect mode</summary>
        private Boolean blLoopBackListenerReConnect = false;
        /// <summary>the worker thread</summary>
        private Thread thrd = null;
        /// <summary>the event handler signaled if the state has changed</summary>
        private AutoResetEvent arevState = null;
        /// <summary>the timeout of wait state</summary>
        private Int64 i64WaitTime = 0; // ワイト状態にかかる時間
        /// <summary>the timeout of some states</summary>
        private Int64 i64StateTime = 0; // ステイト状態にかかる時間
        /// <summary>the timeout of some states</summary>
        private Int64 i64ExtraTime = 0; // エクストゥラ状態にかかる時間
        /// <summary>the current wait timeout value for retry</summary>
        private UInt16 wRetryCounter = 0;
        /// <summary>the channel state</summary>
        private volatile ChannelState ChnnlState = ChannelState.Ready;
        /// <summary>the result of the wait state</summary>
        private volatile WaitResult WaitRslt = WaitResult.None;
        /// <summary>the Last Result of reading the Frame</summary>
        private volatile LastResult FrmLstRslt = LastResult.None;
        /// <summary>the Frame Type</summary>
        private FrameType FrmTp = FrameType.NULL;
        /// <summary>the data</summary>
        private byte[] bData = new Byte[0];
        /// <summary>the exdata</summary>
        private byte[] bXData = new Byte[0];
        /// <summary>the exdata</summary>
        private byte[] bTimestamp = new Byte[0];
        /// <summary>the number of the bytes actually transferred</summary>
        private UInt32 dwTransferred = 0;
        /// <summary>the Data Register Address</summary>
        private DataType DtTp = DataType.Record;
        /// <summary>the Data Register Value</summary>
        private byte[] bReadBuffer = null;
        /// <summary>the Data Register Value Size</summary>
        private UInt32 dwReadDataSize = 0;
        /// <summary>the Data Register Value</summary>
        private byte[] bWriteBuffer = null;
        /// <summary>the Data Register Value Size</summary>
        private UInt32 dwWriteDataSize = 0;
        /// <summary>the segment data size</summary>
        private UInt16 wSegmentDataSize = 0;
        /// <summary>the max number of retry for timeout</summary>
        private UInt16 wRetryNumber = 1;
        /// <summary>the transactive data size</summary>
        private UInt32 dwTransactionDataSize = 0;
        /// <summary>the transactive sequence number</summary>
        private UInt16 wTransactionSequence = 0;
        /// <summary>the input buffer</summary>
        private byte[] bInputBuffer = new byte[4105];
        /// <summary>the input length</summary>
        private UInt16 wInputDataSize = 0;
        /// <summary>the output buffer</summary>
        private byte[] bOutputBuffer = new byte[4105];
        /// <summary>the output length</summary>
        private UInt16 wOutputDataSize = 0;
        /// <summary>the buffer size</summary>
        private UInt16 wForceComBufferSize = 4105;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_g1 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_p1 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_a1 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_b1 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_g2 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_p2 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_a2 = null;
        /// <summary>the AES key</summary>
        private byte[] bKeyExchange_b2 = null;
        /// <summary>the ForceCom frame</summary>
        protected ForceComFrame fcfrm = new ForceComFrame();
        /// <summary>the ForceCom version</summary>
        private UInt16 wForceComVersion = FORCECOM_VERSION;
        /// <summary>the last result</summary>
        private volatile byte bLastResult = (byte)LastResult.None;
        /// <summary>the string of last result</summary>
        private string strLastResult = string.Empty;
        /// <summary>the port settings for a COMM channel</summary>
        protected String strPortSettings = string.Empty;
        /// <summary>the device init commands for a MODEM channel</summary>
        protected String strDeviceInit = string.Empty;
        /// <summary>the telephone number or IP address of the remote channel</summary>
        protected String strTarget = string.Empty;
        /// <summary>the selected authenticate code</summary>
        protected Int32 i32CurrentCodeIndex = -1;
        /// <summary>in 100 nano seconds, 120 second default wait response timeout</summary>
        private Int64 i64WaitTimeoutTick = WAIT_TIMEOUT_TICK;
        /// <summary>the compression mode</summary>
        private CompressionMode CmprssnMd = CompressionMode.LZ77;
        /// <summary>the InOut spinlock</summary>
        private SpinLock splockSetWaitResult = new SpinLock();
        /// <summary>the write completion event</summary>
        private ManualResetEvent mrevWrite = new ManualResetEvent(true);

        /// <summary>Callback function</summary>
        /// <param name="asncrslt">asyncresult</param>
        public delegate void AsyncMethodCaller(IAsyncResult asncrslt);

        /// <summary>Make Async Callback</summary>
        /// <param name="asncrslt"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        abstract public IAsyncResult BeginAccept(AsyncCallback callback, Object state);

        /// <summary>End Async Callback</summary>
        /// <param name="asncrslt"></param>
        abstract public void EndAccept(IAsyncResult asncrslt);

        /// <summary>Make Async Callback</summary>
        /// <param name="asncrslt"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        abstract public IAsyncResult BeginConnect(AsyncCallback callback, Object state);

        /// <summary>End Async Callback</summary>
        /// <param name="asncrslt"></param>
        abstract public void EndConnect(IAsyncResult asncrslt);
        /// <summary>Make Async Read</summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        abstract public IAsyncResult BeginRead(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state);

        /// <summary>End Async Read</summary>
        /// <param name="asncrslt"></param>
        abstract public Int32 EndRead(IAsyncResult asncrslt);
        /// <summary>Make Async Write</summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        abstract public IAsyncResult BeginWrite(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state);

        /// <summary>End Async Read</summary>
        /// <param name="asncrslt"></param>
        abstract public void EndWrite(IAsyncResult asncrslt);

        /// <summary>a virtual function</summary>
        abstract protected Boolean IsConnected();

        /// <summary>a virtual function</summary>
        abstract protected void Disconnect();

        /// <summary>a virtual function</summary>
        abstract protected void Close();

        /// <summary>Finalizes this instance.</summary>
        ~Channel()
        {
            // Stops the worker and drops transport and protocol state when the object is
            // collected; StopChannelThread returns at once when thrd is already null, so running
            // after Dispose does nothing more.
            StopChannelThread();
        }

        /// <summary>Releases the unmanaged resources and disposes of the managed resources used.</summary>
        public void Dispose()
        {
            // Same shutdown as the finalizer; after the first call thrd is null, so further calls
            // return immediately.
            StopChannelThread();
        }

        /// <summary>start the channel thread</summary>
        protected void StartChannelThread()
        {
            // Only one worker per channel: a second call while a thread exists creates neither a
            // new event nor a new thread.
            if (thrd != null)
            {
                return;
            }
            // The event must exist before the thread starts, because ChannelThread waits on
            // arevState on its first pass and SetWaitResult refuses to post anything while it is
            // null.
            arevState = new AutoResetEvent(false);
            thrd = new Thread(new ThreadStart(ChannelThread));
            // As a background thread the worker does not keep the process alive on its own.
            thrd.IsBackground = true; // バックグラウンドスレッドにする
            thrd.Start();
        }

        /// <summary>stop the channel thread</summary>
        protected void StopChannelThread()
        {
            // Nothing to stop when no worker was started or it was already stopped; this check
            // makes Dispose and the finalizer idempotent.
            if (thrd == null)
            {
                return;
            }
            // The transport is closed before the worker is told to stop, so the Stop state is
            // handled with the connection already shut.
            Close();
            try
            {
                // Releases a ReadCallback that may be blocked on mrevWrite, so it does not hold
                // shutdown up for its one-second wait.
                this.mrevWrite.Set();
                // Posting Stop ends the ChannelThread loop, whose condition compares ChnnlState
                // with Stop on every pass.
                this.SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Stop);
                // Gives the worker one 100 ms wake-up interval (THREADCHANNEL_TIMEOUT) to see Stop
                // and leave its loop before the abort fallback below.
                YieldWait(THREADCHANNEL_TIMEOUT);
                if (thrd.IsAlive)
                {
                    // Fallback for a worker that has not left its loop in time; any exception here
                    // is swallowed by the empty catch.
                    thrd.Abort();
                }
            }
            catch
            {
            }
            finally
            {
                // Clearing thrd and arevState also ends any WaitChannelState loop, stops
                // SetWaitResult from posting, and makes the worker's next WaitOne throw, which its
                // catch takes as the end of the loop.
                thrd = null;
                arevState = null;
            }
            // Runs after the thread reference is dropped, wiping codes, key material, counters and
            // buffers.
            Clear();
        }

        /// <summary>clear the buffers</summary>
        protected void Clear()
        {
            // Drops the authentication codes; an index of -1 is the value that means no code list
            // is selected.
            strCode = null;
            i32CurrentCodeIndex = -1;
            bSend = null;
            // All eight key-exchange arrays are dropped; each KeyExchange or MAST_KEY handling
            // allocates fresh arrays for the next session.
            bKeyExchange_g1 = null;
            bKeyExchange_p1 = null;
            bKeyExchange_a1 = null;
            bKeyExchange_b1 = null;
            bKeyExchange_g2 = null;
            bKeyExchange_p2 = null;
            bKeyExchange_a2 = null;
            bKeyExchange_b2 = null;
            // Transfer counters and the references to caller buffers are released so a later
            // ReadChannel or WriteChannel starts from zero.
            dwTransferred = 0;
            bReadBuffer = null;
            dwReadDataSize = 0;
            bWriteBuffer = null;
            dwWriteDataSize = 0;
            wSegmentDataSize = 0;
            dwTransactionDataSize = 0;
            wTransactionSequence = 0;
            // The fixed 4105-byte input and output buffers are zeroed rather than replaced,
            // because ReadCallback and the write path keep using these same arrays for the life of
            // the channel.
            Array.Clear(bInputBuffer, 0, bInputBuffer.Length);
            wInputDataSize = 0;
            Array.Clear(bOutputBuffer, 0, bOutputBuffer.Length);
            wOutputDataSize = 0;
            fcfrm.Clear();
        }

        /// <summary>a virtual function</summary>
        /// <param name="strTarget">The address string to connect, telephone number or IP address</param>
        /// <param name="bMode">The Connect Mode</param>
        /// <param name="bAppType">The application type</param>
        /// <param name="bFrameType">The frame type</param>
        /// <param name="bData">The data</param>
        /// <param name="wDataSize">The sizeof data</param>
        /// <param name="bXData">The exdata</param>
        /// <param name="wXDataSize">The sizeof exdata</param>
        /// <param name="strCompletionEventName">The completion event</param>
        /// <param name="CompletionCallBack">The completion callback</param>
        /// <returns>boolean</returns>
        public Boolean SendChannel(String strTarget, Byte bMode, Byte bAppType, Byte bFrameType, Byte[] bData, UInt16 wDataSize, Byte[] bXData, UInt16 wXDataSize, String strCompletionEventName, CompletionRoutine CompletionCallBack)
        {
            // Rejects unknown mode or application values, size counts larger than their arrays or
            // given without an array, and any call while the channel is busy: a one-shot send
            // starts only from Ready or WaitSession. For example wDataSize 10 with a 4-byte bData
            // fails here with Error.
            UInt16 wFrameSize = 0; byte[] bDataNew = null; byte[] bXDataNew = null; if (!Enum.IsDefined(typeof(ConnectMode), bMode) ||
             !Enum.IsDefined(typeof(ApplicationType), bAppType) ||
             ((bData != null) && (wDataSize > bData.Length)) ||
             ((bXData != null) && (wXDataSize > bXData.Length)) ||
             ((bData == null) && (wDataSize != 0)) ||
             ((bXData == null) && (wXDataSize != 0)) ||
             ((ChnnlState != ChannelState.Ready) && (ChnnlState != ChannelState.WaitSession
             )))
            {
                SetLastResult(LastResult.Error);
                return false;
            }
            // The target and mode are kept for the BeginSend connect and for the handlers that
            // choose between calling-side and loopback behaviour.
            this.strTarget = strTarget;
            CnnctMode = ((ConnectMode)bMode);
            // This side builds the send frame as master, and blIncrementSequenceNumber is set to
            // match blMaster before BuildFrame runs.
            fcfrm.blMaster = true;
            fcfrm.blIncrementSequenceNumber = fcfrm.blMaster;
            AppType = ((ApplicationType)bAppType);
            // bSend starts as a 4105-byte scratch buffer, the largest frame the channel allows,
            // and is trimmed below to the length BuildFrame reports.
            bSend = new Byte[4105];
            if (wDataSize > 0)
            {
                // The caller's arrays are copied into exact-length arrays so BuildFrame sees only
                // the first wDataSize and wXDataSize bytes; a size of 0 passes null instead.
                bDataNew = new Byte[wDataSize];
                Buffer.BlockCopy(bData, 0, bDataNew, 0, wDataSize);
            }
            if (wXDataSize > 0)
            {
                bXDataNew = new Byte[wXDataSize];
                Buffer.BlockCopy(bXData, 0, bXDataNew, 0, wXDataSize);
            }
            // The frame is built once here; the Send state copies bSend to the output buffer on
            // the first attempt and calls RebuildFrame on each retry.
            wFrameSize = fcfrm.BuildFrame((FrameType)bFrameType, bDataNew, bXDataNew, bSend, false);
            bDataNew = null;
            bXDataNew = null;
            // With a BuildFrame result of 0 bSend becomes an empty array.
            Array.Resize(ref bSend, wFrameSize);
            // An event name must name an existing system event: OpenExisting throws otherwise, and
            // that exception reaches the caller before any state change is posted.
            CompletionEvent = (String.IsNullOrEmpty(strCompletionEventName)) ? null : EventWaitHandle.OpenExisting(strCompletionEventName);
            // With either an event or a callback set, the call returns false right after posting
            // and completion is reported through them instead.
            CallBack = (CompletionCallBack == null) ? null : new CompletionRoutine(CompletionCallBack);
            // With a live transport on a non-EXTERNAL channel the frame goes out at once;
            // otherwise BeginSend opens the connection first and SendConnectCallback moves on to
            // Send.
            if ((ChannelType.EXTERNAL != ChnnlType) && IsConnected())
            {
                SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Send); // ChnnlStateChangedHandler が呼ばれる
            }
            else
            {
                SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.BeginSend);
            }
            // Pending is not handled by WaitChannelState, so a synchronous caller keeps polling
            // until a handler stores a final result.
            SetLastResult(LastResult.Pending);
            // Asynchronous mode: false here means started, not failed; the outcome arrives through
            // SetLastResult.
            if ((CompletionEvent != null) || (CallBack != null))
            {
                return false;
            }
            // Synchronous mode allows one response window per retry, e.g. 3 retries times 120 s
            // gives 360 s; success is a Sent result or the channel settling in WaitSession or
            // Ready.
            if (!WaitChannelState(wRetryNumber*i64WaitTimeoutTick,  ChannelState.WaitSession, ChannelState.Ready))
            {
                // On failure the send is ended from a pool thread through EndSend, which
                // disconnects and returns the channel to Ready.
                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                return false;
            }
            return true;
        }

        /// <summary>open the communication channel</summary>
        /// <param name="strTarget">The address string to connect, telephone number or IP address</param>
        /// <param name="strSpaceSeparatedCodes">The string of security codes, separator is SPACE</param>
        /// <param name="bMode">The Connect Mode</param>
        /// <param name="bAppType">The application type</param>
        /// <param name="strCompletionEventName">The completion event</param>
        /// <param name="CompletionCallBack">The completion callback</param>
        /// <returns>boolean</returns>
        public Boolean ConnectChannel(String strTarget, String strSpaceSeparatedCodes, Byte bMode, Byte bAppType, String strCompletionEventName, CompletionRoutine CompletionCallBack)
        {
            Int64 i64ConnectTimeoutTick = 0;
            // Codes are stored with the internal monitor password, so the connect fails at once
            // for an empty list, a code over 16 characters or a repeated code; it also fails
            // unless the channel is Ready.
            if (!SetAuthenticationCodes(MONITOR_PASSWORD, strSpaceSeparatedCodes) ||
                !Enum.IsDefined(typeof(ConnectMode), bMode) ||
                !Enum.IsDefined(typeof(ApplicationType), bAppType) ||
                (ChnnlState != ChannelState.Ready))
            {
                return false;
            }
            this.strTarget = strTarget;
            CnnctMode = (ConnectMode)bMode;
            // LOOPBACK makes this side the answering peer: it is not master, does not increment
            // sequence numbers, and listens again when the link drops while it waits for a
            // session.
            switch (CnnctMode)
            {
                case ConnectMode.LOOPBACK:
                    blLoopBackListenerReConnect = true;
                    fcfrm.blMaster = false;
                    // Loopback transfers start compressed only on MODEM channels; other transports
                    // start without compression until a TRANS_STRT announces a mode.
                    fcfrm.blIncrementSequenceNumber = false; CmprssnMd = ((ChannelType.MODEM == ChnnlType) ?
                    CompressionMode.LZ77 :
                    CompressionMode.None
                    );
                    break;
                // ORIGIN and ANSWER both run the frame sequence as master.
                default:
                    fcfrm.blMaster = true;
                    fcfrm.blIncrementSequenceNumber = true;
                    break;
            }
            AppType = (ApplicationType)bAppType;
            // Same completion rules as SendChannel: a given event name must already exist and
            // either completion route makes the call asynchronous.
            CompletionEvent = (String.IsNullOrEmpty(strCompletionEventName)) ? null : EventWaitHandle.OpenExisting(strCompletionEventName);
            CallBack = (CompletionCallBack == null) ? null : new CompletionRoutine(CompletionCallBack);
            // ORIGIN connects out and allows STATE_TIMEOUT_TICK, 240 s; ANSWER and LOOPBACK wait
            // for an incoming connection and allow three times that, 720 s.
            switch (CnnctMode)
            {
                case ConnectMode.ORIGIN:
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.BeginConnect);
                    i64ConnectTimeoutTick = Channel.STATE_TIMEOUT_TICK;
                    break;
                case ConnectMode.ANSWER:
                case ConnectMode.LOOPBACK:
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.WaitConnect);
                    i64ConnectTimeoutTick = Channel.STATE_TIMEOUT_TICK * 3;
                    break;
            }
            SetLastResult(LastResult.Pending);
            if ((CompletionEvent != null) || (CallBack != null))
            {
                return false;
            }
            // Success once the channel reaches Session, or Supervision when the keep-alive
            // deadline has already fired; failure or timeout tears the connection down from a pool
            // thread.
            if (!WaitChannelState(i64ConnectTimeoutTick, ChannelState.Session, ChannelState.Supervision))
            {
                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                return false;
            }
            return true;
        }

        /// <summary>abort the current operation</summary>
        /// <returns>boolean</returns>
        public Boolean AbortOperation()
        {
            // Without a worker thread there is no operation to abort.
            if (thrd == null)
            {
                return true;
            }
            // The recovery depends on how far the channel got: before a session exists it
            // disconnects, inside a session it returns to Session, and during a multi-frame
            // transfer it first sends TRANS_ABORT.
            switch (ChnnlState)
            {
                case ChannelState.Ready:
                    return true;
                case ChannelState.BeginConnect:
                case ChannelState.WaitSession:
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                    // Session setup cannot be resumed, so the link is dropped and the call waits
                    // for Ready.
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    return WaitChannelState(wRetryNumber * i64WaitTimeoutTick, ChannelState.Ready, ChannelState.Ready);
                case ChannelState.BeginSend:
                case ChannelState.Send:
                case ChannelState.EndSend:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                    // Posting Session directly abandons the single-frame exchange in progress; the
                    // Session entry action disarms the response deadline and rearms the keep-alive
                    // deadline.
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    return WaitChannelState(wRetryNumber * i64WaitTimeoutTick, ChannelState.Session, ChannelState.Session);
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                    // An open transaction is closed with a TRANS_ABORT frame; the peer's ACK or
                    // DUH then brings the channel back to Session.
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                    return WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.Session, ChannelState.Session);
                // Already idle in a session, so there is nothing to abort.
                case ChannelState.Session:
                    return true;
                // Connection waits and teardown states are left to finish on their own.
                case ChannelState.WaitConnect:
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                default:
                    break;
            }
            return true;
        }

        /// <summary>a virtual function</summary>
        /// <returns>boolean</returns>
        public Boolean IsChannelInSession()
        {
            // Every state from BeginSession through EndSession counts as in session, including key
            // exchange and authentication; ReadCallback uses this to decide whether a closed read
            // is reported as ConnectionLost.
            switch (ChnnlState)
            {
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction: 
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>stop the session</summary>
        /// <returns>boolean</returns>
        public Boolean StopSession()
        {
            // Without a worker thread there is no session to stop.
            if (thrd == null)
            {
                return true;
            }
            // In-session states post EndSession, which sends STOP_SES; the peer's ACK moves the
            // channel to WaitSession with SessionStopped, while a DUH or exhausted NAK retries
            // disconnect.
            switch (ChnnlState)
            {
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.EndSession);
                    return WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.WaitSession, ChannelState.Ready);
                // A stop already under way is only waited for.
                case ChannelState.EndSession:
                    return WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.WaitSession, ChannelState.Ready);
                case ChannelState.WaitSession:
                    return true;
                default:
                    break;
            }
            // States outside a session, Ready included, count as already stopped.
            return true;
        }

        /// <summary>start the session</summary>
        /// <returns>boolean</returns>
        public Boolean StartSession()
        {
            // A new session can only be opened on a connection resting in WaitSession, such as
            // after StopSession, and never in LOOPBACK mode, where the peer's SES_REQ opens
            // sessions.
            if ((thrd == null) || (CnnctMode == ConnectMode.LOOPBACK) || (ChnnlState != ChannelState.WaitSession))
            {
                SetLastResult(LastResult.Error);
                return false;
            }
            // BeginSession sends SES_REQ; the handshake then continues through KeyExchange and
            // Authentication on the worker thread.
            SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.BeginSession);
            SetLastResult(LastResult.Pending);
            if ((CompletionEvent != null) || (CallBack != null))
            {
                return false;
            }
            // Same wait rule as ConnectChannel, with one response window per retry.
            return WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.Session, ChannelState.Supervision);
        }

        /// <summary>IsChannelConnected</summary>
        /// <returns>boolean</returns>
        public Boolean IsChannelConnected()
        {
            // Asks the transport directly and does not look at the protocol state.
            return IsConnected();
        }

        /// <summary>close the communication channel</summary>
        /// <returns>boolean</returns>
        public Boolean DisconnectChannel()
        {
            // Without a worker thread the channel counts as disconnected.
            if (thrd == null)
            {
                return true;
            }
            // Before a session exists the transport is closed directly; inside a session
            // EndConnect first sends CON_TER and waits up to 10 s for the peer's reply before
            // disconnecting.
            switch (ChnnlState)
            {
                case ChannelState.Ready:
                    return true;
                case ChannelState.BeginSend:
                case ChannelState.Send:
                case ChannelState.EndSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    break;
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                    SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                    break;
                // A teardown already under way is only waited for.
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                    break;
                // Stop means the worker is ending; nothing more to wait for.
                case ChannelState.Stop:
                default:
                    return true;
            }
            // Both teardown paths post Ready after Disconnect; Stop also ends the wait.
            return WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.Ready, ChannelState.Stop);
        }

        /// <summary>close the communication channel</summary>
        public void BeginDisconnectChannel()
        {
            if (thrd == null)
            {
                return;
            }
            // Same choice of teardown as DisconnectChannel, but posted from a pool thread and not
            // waited for, so the caller returns at once.
            switch (ChnnlState)
            {
                case ChannelState.BeginSend:
                case ChannelState.Send:
                case ChannelState.EndSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    break;
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                    break;
                case ChannelState.Ready:
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                    break;
                case ChannelState.Stop:
                    break;
            }
        }

        /// <summary>get the last result of the communication</summary>
        /// <param name="rbLastResult">The last result value of the communication</param>
        /// <param name="rstrLastResultText">The last result text of the communication</param>
        /// <param name="rdwTransferred">The number of the bytes actually transferred</param>
        public void GetLastResult(ref Byte rbLastResult, ref String rstrLastResultText, ref UInt32 rdwTransferred)
        {
            // Copies the shared result fields into the caller's variables.
            rbLastResult = bLastResult;
            rstrLastResultText = strLastResult;
            // The byte count is reported only with Success; any other result gives 0 even when
            // part of the data arrived.
            rdwTransferred = (bLastResult == (byte)LastResult.Success) ? dwTransferred : 0;
        }

        /// <summary>GetLastResultText</summary>
        /// <returns>string</returns>
        public String GetLastResultText()
        {
            // Text stored with the result, such as a DUH reason text or a pair code, takes
            // priority over the enum name.
            if (!String.IsNullOrWhiteSpace(strLastResult))
            {
                return strLastResult;
            }
            // Success without text and values 127 through 149 are reported with the Error name
            // instead of their own names.
            if (((byte)LastResult.Success == bLastResult) || ((127 <= bLastResult) && (149 >= bLastResult)))
            {
                return LastResult.Error.ToString();
            }
            // Other values map to their LastResult names; an undefined value yields null from
            // Enum.GetName.
            return Enum.GetName(typeof(LastResult), (LastResult)(bLastResult));
        }

        /// <summary>GetTransactionProgress</summary>
        /// <param name="rbProgress">The amount of data already transferred against the total len</param>
        public void GetTransactionProgress(ref Byte rbProgress)
        {
            // Percentage of the current transaction, 0 when none is running: 1024 of 4096 bytes
            // gives 25. Both counts are the sizes on the wire as announced in TRANS_STRT.
            rbProgress = (dwTransactionDataSize == 0) ? (byte)0 : (byte)((100 * dwTransferred) / dwTransactionDataSize);
        }

        /// <summary>set the framework attributes</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="wFrameAttributes">The framework attributes</param>
        /// <returns>boolean</returns>
        public Boolean SetFrameAttributes(String strPassword, UInt16 wFrameAttributes)
        {
            // Every monitor-level setter requires the caller to pass the internal password string
            // exactly; any other value leaves the setting unchanged and returns false.
            if (!String.Equals(MONITOR_PASSWORD, strPassword))
            {
                return false;
            }
            // The 16-bit value is cast to FrameAttributes as given, without checking for undefined
            // bits.
            fcfrm.FrmAttrbts = (FrameAttributes)wFrameAttributes;
            return true;
        }

        /// <summary>setting a time correction value of the time stamp check</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="i64TimeCorrection">The time correction value</param>
        /// <param name="i64NegativeWindow">The interval where the time stamp compares</param>
        /// <param name="i64PositiveWindow">The interval where the time stamp compares</param>
        /// <returns>boolean</returns>
        public Boolean SetTimeStampCorrection(String strPassword, Int64 i64TimeCorrection, Int64 i64NegativeWindow=400000000L, Int64 i64PositiveWindow=200000000L)
        {
            if (!String.Equals(MONITOR_PASSWORD, strPassword))
            {
                return false;
            }
            // The values are handed to the frame object for its time-stamp checks; the total
            // window is kept precomputed, 600,000,000 with the default arguments.
            fcfrm.i64TimeStampCorrection = (i64TimeCorrection);
            fcfrm.i64TimeStampNegativeWindow = (i64NegativeWindow);
            fcfrm.i64TimeStampPositiveWindow = (i64PositiveWindow);
            fcfrm.i64TimeStampWindow = (fcfrm.i64TimeStampNegativeWindow + fcfrm.i64TimeStampPositiveWindow);
            return true;
        }

        /// <summary>set the retry number</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="ui16RetryNumber">The retry number</param>
        /// <returns>boolean</returns>
        public Boolean SetRetryNumber(String strPassword, UInt16 ui16RetryNumber)
        {
            if (!String.Equals(MONITOR_PASSWORD, strPassword))
            {
                return false;
            }
            // The count is used both as the number of attempts per exchange and as the multiplier
            // of the wait timeout in the synchronous calls; with 0 those synchronous waits end at
            // once with Timeout and no frame is resent.
            wRetryNumber = (ui16RetryNumber);
            return true;
        }

        /// <summary>set the monitor callback</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="CompletionMonitorCallBack">The monitor callback</param>
        /// <returns>boolean</returns>
        public Boolean SetMonitorCallBack(String strPassword, MonitorCompletionRoutine CompletionMonitorCallBack)
        {
            if (!String.Equals(MONITOR_PASSWORD, strPassword))
            {
                return false;
            }
            // null turns monitoring off; both Monitor overloads check this field before copying
            // any bytes.
            MonitorCallBack = (CompletionMonitorCallBack == null) ? null : new MonitorCompletionRoutine(CompletionMonitorCallBack);
            return true;
        }

        /// <summary>set the progress callback</summary>
        /// <param name="CompletionProgressCallBack">The progress callback</param>
        /// <returns>boolean</returns>
        public Boolean SetProgressCallBack(ProgressCompletionRoutine CompletionProgressCallBack)
        {
            // Unlike the other setters this one needs no password; TransactionProgress invokes the
            // callback after each transaction segment.
            ProgressCallBack = (CompletionProgressCallBack == null) ? null : new ProgressCompletionRoutine(CompletionProgressCallBack);
            return true;
        }

        /// <summary>set the panel ID</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="strPanelID">The panel ID, a hexa-dicimal string is,12 characters max</param>
        /// <returns>boolean</returns>
        public Boolean SetPanelID(String strPassword, String strPanelID)
        {
            // Requires the internal password; strPanelID must not be null, since its length is
            // read without a check.
            Int32 i32Size = 0; Int32 i32Index = 0; Int32 i32ToIndex = 0; if (!String.Equals(MONITOR_PASSWORD, strPassword))
            {
                return false;
            }
            // The old ID is zeroed first so leading bytes not covered by the new value end up 0.
            Array.Clear(fcfrm.bPanelID, 0, fcfrm.bPanelID.Length);
            // An odd digit count gets a leading zero so every byte has two digits: "ABC" becomes
            // "0ABC".
            if ((strPanelID.Length % 2) != 0)
            {
                strPanelID = "0" + strPanelID;
            }
            // Right-aligns the value: with a six-byte array and two parsed bytes, writing starts
            // at index 4; when the text has more bytes than the array, writing starts at 0 and the
            // trailing digit pairs are ignored.
            i32Size = strPanelID.Length / 2;
            i32Size = (i32Size < fcfrm.bPanelID.Length) ? fcfrm.bPanelID.Length - i32Size : 0;
            i32Index = i32Size;

            for (i32ToIndex = 0; (i32Index < fcfrm.bPanelID.Length) && (i32ToIndex < strPanelID.Length); i32Index++, i32ToIndex += 2)
            {
                // Byte.Parse throws on a pair that is not hex, leaving the bytes written so far in
                // place.
                fcfrm.bPanelID[i32Index] = Byte.Parse(strPanelID.Substring(i32ToIndex, 2), NumberStyles.HexNumber);
            }
            return true;
        }

        /// <summary>set the AES cipher key for Data Encryption</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="strAESKey">The AES cipher Key, a hexa-dicimal string is,32 characters max</param>
        /// <returns>boolean</returns>
        public Boolean SetAESKey(String strPassword, String strAESKey)
        {
            // Same password rule and right-aligned hex layout as SetPanelID, applied to
            // fcfrm.bAESKey; a later key exchange writes into the same array.
            Int32 i32Size = 0; Int32 i32Index = 0; Int32 i32ToIndex = 0; if (!String.Equals(MONITOR_PASSWORD, strPassword))
            {
                return false;
            }
            Array.Clear(fcfrm.bAESKey, 0, fcfrm.bAESKey.Length);
            // "ABC" becomes "0ABC" so each byte reads two digits.
            if ((strAESKey.Length % 2) != 0)
            {
                strAESKey = "0" + strAESKey;
            }
            // With more digit pairs than key bytes, writing starts at index 0 and the extra
            // trailing pairs are ignored; with fewer, the leading bytes stay zero.
            i32Size = strAESKey.Length / 2;
            i32Size = (i32Size < fcfrm.bAESKey.Length) ? fcfrm.bAESKey.Length - i32Size : 0;
            i32Index = i32Size;

            for (i32ToIndex = 0; (i32Index < fcfrm.bAESKey.Length) && (i32ToIndex < strAESKey.Length); i32Index++, i32ToIndex += 2)
            {
                // A pair that is not hex makes Byte.Parse throw, leaving a partly written key.
                fcfrm.bAESKey[i32Index] = Byte.Parse(strAESKey.Substring(i32ToIndex, 2), NumberStyles.HexNumber);
            }
            return true;
        }

        /// <summary>set the max size of the data buffer</summary>
        /// <param name="wBufferSize">The buffer size</param>
        /// <returns>boolean</returns>
        public Boolean SetBufferSize(UInt16 wBufferSize)
        {
            // Refused while a session is being set up or running, because the size is exchanged in
            // SES_REQ/SES_RES; the enum comparison covers every state declared from BeginSession
            // up to, not including, EndSession. The accepted range is 94 to 4105, the length of
            // the input and output buffers.
            if ((ChnnlState >= ChannelState.BeginSession) && (ChnnlState < ChannelState.EndSession) ||
                (wBufferSize < 94) || (wBufferSize > 4105))
            {
                return false;
            }
            wForceComBufferSize = wBufferSize;
            return true;
        }

        /// <summary>get the max size of the data buffer</summary>
        /// <returns>The buffer size</returns>
        public UInt16 GetBufferSize()
        {
            // After a session handshake this is the smaller of the local and peer sizes.
            return wForceComBufferSize;
        }

        /// <summary>set the authentication codes</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="strSpaceSeparatedCodes">The string of security codes, separator is SPACE</param>
        /// <returns>boolean</returns>
        public Boolean SetAuthenticationCodes(String strPassword, String strSpaceSeparatedCodes)
        {
            // Rejected for a wrong password, during session setup or a session, and for a null or
            // empty list.
            Int32 i32Index = -1; Int32 i32ToIndex = -1; Int32 i32Size = -1; if (!String.Equals(MONITOR_PASSWORD, strPassword) ||
             ((ChnnlState >= ChannelState.BeginSession) && (ChnnlState < ChannelState.EndSession)) || String.IsNullOrEmpty(strSpaceSeparatedCodes))
            {
                return false;
            }
            // Splitting on single spaces keeps an empty entry for each doubled space; such entries
            // stay in the array and count in its length but skip the checks below.
            strCode = strSpaceSeparatedCodes.Split(' ');
            // Authentication starts with the first code and moves on after each InvalidPassword
            // reply.
            i32CurrentCodeIndex = 0;
            i32Size = strCode.Length;
            for (i32Index = 0; i32Index < i32Size; i32Index++)
            {
                if (!String.IsNullOrEmpty(strCode[i32Index]))
                {
                    // One code over 16 characters discards the whole list.
                    if (strCode[i32Index].Length > 16)
                    {
                        strCode = null;
                        i32CurrentCodeIndex = -1;
                        return false;
                    }
                    // Each code is compared with every later one, so "1111 2222 1111" is refused
                    // and the list discarded.
                    for (i32ToIndex = i32Index + 1; i32ToIndex < i32Size; i32ToIndex++)
                    {
                        if (String.Equals(strCode[i32Index], strCode[i32ToIndex]))
                        {
                            strCode = null;
                            i32CurrentCodeIndex = -1;
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>set the wait timeout</summary>
        /// <param name="strPassword">The password to be set for access authentication</param>
        /// <param name="wWaitTimeout">The wait timeout, from 1 to 600</param>
        /// <returns>boolean</returns>
        public Boolean SetWaitTimeout(String strPassword, UInt16 wWaitTimeout)
        {
            // Accepts 1 to 600 seconds, only outside session setup and sessions.
            if (!String.Equals(MONITOR_PASSWORD, strPassword) ||
                ((ChnnlState >= ChannelState.BeginSession) && (ChnnlState < ChannelState.EndSession)) ||
                (wWaitTimeout == 0) || (MAX_WAIT_TIMEOUT < wWaitTimeout))
            {
                return false;
            }
            // Seconds to 100 ns ticks: 30 s gives 30 * 1000 * 10000 = 300,000,000 ticks. This sets
            // each frame's response window and the per-retry unit of the synchronous waits.
            i64WaitTimeoutTick = (Int64)wWaitTimeout * 1000L /* Second */ * Channel.ONEMILLE_IN100NANO /* 0.1 u Second */;
            return true;
        }

        /// <summary>get the channel type</summary>
        /// <returns>ChannelType</returns>
        public ChannelType GetChannelType()
        {
            return ChnnlType;
        }

        /// <summary>Read a data from the communication channel</summary>
        /// <param name="rbBuffer">The buffer that receives the data read from the communication channel</param>
        /// <param name="dwDataSize">The number of bytes to be read</param>
        /// <param name="bDataType">The Data Type</param>
        /// <param name="rdwTransferred">The number of the bytes actually transferred</param>
        /// <param name="strCompletionEventName">The completion event</param>
        /// <param name="CompletionCallBack">The completion callback</param>
        /// <returns>boolean</returns>
        public Boolean ReadChannel(ref Byte[] rbBuffer, UInt32 dwDataSize, Byte bDataType, ref UInt32 rdwTransferred, String strCompletionEventName, CompletionRoutine CompletionCallBack)
        {
            // rbBuffer carries the request and receives the reply: its first dwDataSize bytes are
            // sent in DATA_REQ and the returned data is copied back into it, so it must be large
            // enough for the answer. Operation and Control types cannot be read, and the state
            // must be at least Session in enum order.
            if ((rbBuffer == null) || (rbBuffer.Length==0) || (dwDataSize == 0) ||
                (ChnnlState < ChannelState.Session) ||
                ((byte)DataType.Operation == bDataType) ||
                ((byte)DataType.Control == bDataType))
            {
                return false;
            }
            // The caller's array itself is kept, not a copy, and the worker writes into it until
            // the read completes, so it must stay untouched while an asynchronous read is pending.
            bReadBuffer = rbBuffer;
            dwReadDataSize = (dwDataSize);
            DtTp = ((DataType)bDataType);
            // Reads start out expecting LZ77; a TRANS_STRT reply replaces this with the mode its
            // attributes announce.
            CmprssnMd = (CompressionMode.LZ77);
            
            CompletionEvent = (String.IsNullOrEmpty(strCompletionEventName)) ? null : EventWaitHandle.OpenExisting(strCompletionEventName);
            CallBack = (CompletionCallBack == null) ? null : new CompletionRoutine(CompletionCallBack);

            // Clearing the result lets the wait below succeed as soon as the state is Session,
            // instead of being decided by a result left over from an earlier call.
            SetLastResult(LastResult.None);
            // Waits for anything still running, such as a keep-alive, to bring the channel back to
            // Session.
            if (!WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.Session, ChannelState.Session))
            {
                return false;
            }
            // Modem links first run a keep-alive exchange, a NULL frame answered by ACK, and wait
            // for it whatever its outcome.
            if (ChannelType.MODEM == ChnnlType)
            {
                SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Supervision);
                SetLastResult(LastResult.None);
                WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.Session, ChannelState.Session);
            }
            // Counters are reset before Read is posted, because the worker updates them as frames
            // arrive.
            dwTransactionDataSize = 0;
            dwTransferred = 0;
            SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Read);
            SetLastResult(LastResult.Pending);
            if ((CompletionEvent != null) || (CallBack!=null))
            {
                return false;
            }
            // Large reads span many frames, so the synchronous wait allows
            // CONNECTION_TIMEOUT_TICK, one hour; Supervision also counts as finished because the
            // keep-alive deadline may fire right after Session.
            if (!WaitChannelState(CONNECTION_TIMEOUT_TICK, ChannelState.Session, ChannelState.Supervision))
            {
                // On failure an open multi-frame read is aborted with TRANS_ABORT; otherwise the
                // channel is put back to Session.
                if (ChannelState.ReadTransaction == ChnnlState)
                {
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                }
                else
                {
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                }
                return false;
            }
            // For a multi-frame read this is the length after decompression; for a single frame it
            // is the DATA length.
            rdwTransferred = dwTransferred;
            return true;
        }

        /// <summary>ReadChannelAuthenticationInfo</summary>
        /// <param name="athntinf">authentication inforamation</param>
        /// <param name="prminflst">parameter information list</param>
        /// <param name="cmprsmd">compression mode</param>
        /// <returns>string error message</returns>
        public String ReadChannelAuthenticationInfo(ref ForceParameter.AuthenticationInfo athntinf, ref ForceParameter.ParamInfoList prminflst, ref CompressionMode cmprsmd)
        {
            Byte bOffset = 0;
            // This local shadows the field of the same name and receives each read's byte count.
            UInt32 dwTransferred = 0;
            Byte[] bbuffer = null;
            ForceParameter.FirmwareVersion fwversion = null;
            // The request record also serves as the receive buffer, so its length bounds the
            // reply; the first 32 bytes are sent as the request.
            bbuffer = ForceParameter.AuthenticationInfo.GetRequest(prminflst);
            // Synchronous reads: no event or callback, so a failure returns the stored result
            // text.
            if (!ReadChannel(ref bbuffer, 32, (Byte)DataType.Record, ref dwTransferred, String.Empty, null))
            {
                return GetLastResultText();
            }
            athntinf = ForceParameter.AuthenticationInfo.FromRecord(bbuffer, 0, (int)dwTransferred, prminflst);
            if (athntinf == null)
            {
                return "InvalidRecord";
            }
            // The firmware version in the reply decides which parameter records follow and which
            // compression the caller should use.
            fwversion = new ForceParameter.FirmwareVersion(ForceParameter.VersionLine.FirmwareVersion(athntinf.strSystemVersion));
            // Second request: parameter ranges, 8 request bytes.
            bbuffer = ForceParameter.ParameterRangeAccess.GetRequest(prminflst);
            if (!ReadChannel(ref bbuffer, 8, (Byte)DataType.Record, ref dwTransferred, String.Empty, null))
            {
                return GetLastResultText();
            }
            if (!ForceParameter.ParameterRangeAccess.FromRecord(bbuffer, 0, (int)dwTransferred, prminflst))
            {
                return "InvalidRecord";
            }
            // For firmware 1.1.0 or later the caller is told to use no compression and the
            // bit-access record is read; older firmware gets LZ77 and a fixed access adjustment
            // below.
            if (0 <= fwversion.CompareTo("1.1.0"))
            {
                cmprsmd = CompressionMode.None;
                bbuffer = ForceParameter.ParameterBitAccess.GetRequest(prminflst);
                if (!ReadChannel(ref bbuffer, 8, (Byte)DataType.Record, ref dwTransferred, String.Empty, null))
                {
                    return GetLastResultText();
                }
                if (!ForceParameter.ParameterBitAccess.FromRecord(bbuffer, 0, (int)dwTransferred, prminflst))
                {
                    return "InvalidRecord";
                }
            }
            else
            {
                cmprsmd = CompressionMode.LZ77;
                // For older firmware the listed parameter identifiers lose their Write access bit,
                // overall and for every ordered entry, and two other identifiers lose their
                // attributes.
                foreach (ForceParameter.ParamInfo PrmInf in prminflst.PrmInfoList)
                {
                    switch(PrmInf.Identifier){
                        case 0x4A:
                        case 0x4E:
                        case 0x0855:
                        case 0x0856:
                        case 0x085C:
                        case 0x085D:
                            PrmInf.Access = (ForceParameter.ParameterAccess)((Byte)PrmInf.Access & ~(Byte)ForceParameter.ParameterAccess.Write);
                            if (PrmInf.OrderAccess != null && (0 < PrmInf.OrderAccess.Count))
                            {
                                // The loop addresses OrderAccess entries 1 through Count.
                                bOffset = 0;
                                while(bOffset < PrmInf.OrderAccess.Count)
                                {
                                    PrmInf.OrderAccess[(Byte)(bOffset + 1)] = (ForceParameter.ParameterAccess)((Byte)PrmInf.OrderAccess[(Byte)(bOffset + 1)] & ~(Byte)ForceParameter.ParameterAccess.Write);
                                    bOffset++;
                                }
                            }
                            break;
                        case 0x085E:
                        case 0x085F:
                            PrmInf.Attributes = ForceParameter.ParameterAttributes.None;
                            break;
                    }
                }
            }
            bbuffer = null;
            fwversion = null;
            // An empty string means all reads succeeded; any other return value is an error text.
            return String.Empty;
        }

        /// <summary>Write a data to the communication channel</summary>
        /// <param name="bBuffer">The buffer that contains the data to be written to the communication channel</param>
        /// <param name="dwDataSize">The number of bytes to be written</param>
        /// <param name="bDataType">The Data Type</param>
        /// <param name="bCompressionMode">The compression mode</param>
        /// <param name="rdwTransferred">The number of the bytes actually transferred</param>
        /// <param name="strCompletionEventName">The completion event</param>
        /// <param name="CompletionCallBack">The completion callback</param>
        /// <returns>boolean</returns>
        public Boolean WriteChannel(Byte[] bBuffer, UInt32 dwDataSize, Byte bDataType, Byte bCompressionMode, ref UInt32 rdwTransferred, String strCompletionEventName, CompletionRoutine CompletionCallBack)
        {
            // Only a missing or empty buffer, a zero size or a state before Session is rejected;
            // dwDataSize must not exceed bBuffer.Length, because it is used later as a copy
            // length.
            if ((bBuffer==null) || (bBuffer.Length==0) || 
                (dwDataSize == 0) ||
                (ChnnlState < ChannelState.Session))
            {
                return false;
            }
            // The caller's buffer is kept by reference; a compressed multi-frame write passes this
            // field by ref to LZCompress, which may replace it with another array.
            bWriteBuffer = bBuffer;
            dwWriteDataSize = (dwDataSize);
            DtTp = ((DataType)bDataType);
            // The byte is cast to CompressionMode unchecked; any value other than LZ77 sends the
            // data uncompressed.
            CmprssnMd = ((CompressionMode)bCompressionMode);
            CompletionEvent = (String.IsNullOrEmpty(strCompletionEventName)) ? null : (EventWaitHandle.OpenExisting(strCompletionEventName));
            CallBack = (CompletionCallBack == null) ? null : new CompletionRoutine(CompletionCallBack);
            SetLastResult(LastResult.None);
            // Same preparation as ReadChannel: wait for Session, then run a keep-alive first on
            // modem links.
            if (!WaitChannelState(wRetryNumber * i64WaitTimeoutTick, ChannelState.Session, ChannelState.Session))
            {
                return false;
            }
            if (ChannelType.MODEM == ChnnlType)
            {
                SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Supervision);
                SetLastResult(LastResult.None);
                WaitChannelState(wRetryNumber*i64WaitTimeoutTick, ChannelState.Session, ChannelState.Session);
            }
            dwTransactionDataSize = 0;
            dwTransferred = 0;
            // Write chooses between a single DATA or OPERATION frame and a TRANS_STRT multi-frame
            // transfer, based on the negotiated buffer size.
            SetWaitResult(WaitResult.ChnnlStateChanged, ChannelState.Write);
            SetLastResult(LastResult.Pending);
            if ((CompletionEvent != null) || (CallBack != null))
            {
                return false;
            }
            // Same one-hour bound and abort handling as ReadChannel.
            if (!WaitChannelState(CONNECTION_TIMEOUT_TICK, ChannelState.Session, ChannelState.Supervision))
            {
                if (ChannelState.WriteTransaction == ChnnlState)
                {
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                }
                else
                {
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                }
                return false;
            }
            // dwTransferred equals the caller's dwDataSize after the peer's final ACK, even when
            // compressed data was sent.
            rdwTransferred = dwTransferred;
            return true;
        }

        /// <summary>append the data to the monitor buffer in callback</summary>
        /// <param name="strData">The data to be monitored</param>
        /// <param name="dtdrctn">The direction of the data</param>
        protected void Monitor(String strData, DataDirection dtdrctn)
        {
            // No monitoring without a callback or for empty text.
            if ((MonitorCallBack == null) || String.IsNullOrEmpty(strData))
            {
                return;
            }
            // The text is sent as ASCII bytes; characters outside ASCII become '?'.
            Byte[] bData = System.Text.Encoding.ASCII.GetBytes(strData);
            // BeginInvoke runs the monitor callback on a pool thread, so a slow monitor does not
            // stall the channel; no end call is made.
            MonitorCallBack.BeginInvoke(ui32ChnnlID, bData, (UInt16)(bData.Length), dtdrctn, null, null);
        }

        /// <summary>append the data to the monitor buffer in callback</summary>
        /// <param name="bData">The data buffer to be monitored</param>
        /// <param name="wIndex">The index of the buffer</param>
        /// <param name="wSize">The buffer size</param>
        /// <param name="dtdrctn">The direction of the data</param>
        protected void Monitor(Byte[] bData, UInt16 wIndex, UInt16 wSize, DataDirection dtdrctn)
        {
            Byte[] bDataNew = null;
            // Ignores empty ranges and ranges that run past the end of bData.
            if ((MonitorCallBack == null) || !((0 < wSize) && ((wIndex + wSize) <= bData.Length)))
            {
                return;
            }
            // The slice is copied because the input and output buffers are cleared and reused
            // while the callback may still be running.
            bDataNew = new Byte[wSize];
            Buffer.BlockCopy(bData, wIndex, bDataNew, 0, wSize);
            MonitorCallBack.BeginInvoke(ui32ChnnlID, bDataNew, wSize, dtdrctn, null, null);
        }

        /// <summary>write the progressing value to the progress callback</summary>
        protected void TransactionProgress()
        {
            Byte bProgress = 0;
            if (ProgressCallBack == null)
            {
                return;
            }
            // Reports the current percentage asynchronously after each acknowledged or received
            // segment and at the end of a read transaction.
            GetTransactionProgress(ref bProgress);
            ProgressCallBack.BeginInvoke(ui32ChnnlID, bProgress, null, null);
        }

        /// <summary>Yield while the time is over</summary>
        /// <param name="i32Milliseconds">The time in milliseconds</param>
        public static void YieldWait(Int32 i32Milliseconds)
        {
            // Busy-yields until the deadline instead of sleeping; 100 ms is 1,000,000 ticks, and
            // zero or negative values return at once.
            for (Int64 i64EndTick = (DateTime.Now.Ticks + ((Int64)i32Milliseconds * ONEMILLE_IN100NANO)); i64EndTick > DateTime.Now.Ticks; Thread.Yield())
            {; }
        }

        /// <summary>
        /// Polls the shared result and state from the caller's thread until they decide the
        /// outcome: a failure result returns false, a matching state with a neutral, connected or
        /// success result returns true, and Pending or other results keep it waiting. It also stops
        /// when the worker goes away.
        /// </summary>
        private Boolean WaitChannelState(Int64 i64Timeout, ChannelState csWait1, ChannelState csWait2)
        {
            // The relative timeout becomes an absolute tick deadline; 120 s adds 1,200,000,000.
            i64Timeout += DateTime.Now.Ticks;
            // The loop also ends when StopChannelThread clears thrd or arevState.
            while (thrd!=null && arevState!=null && i64Timeout > DateTime.Now.Ticks)
            {
                Thread.Yield();
                switch ((LastResult)bLastResult)
                {
                    case LastResult.InvalidPassword:
                        // Codes remain to be tried, so the worker will send the next one; keep
                        // waiting.
                        if (i32CurrentCodeIndex < strCode.Length)
                        {
                            break;
                        }
                        return false;
                    case LastResult.SystemArmed:
                    case LastResult.UserNotAuthorized:
                    case LastResult.UnsupportedCommand:
                    case LastResult.InvalidSequenceNumber:
                    case LastResult.OperationDenied6:
                    case LastResult.OperationDenied7:
                    case LastResult.OperationDenied8:
                    case LastResult.OperationDenied9:
                    case LastResult.UserConfirmationRequired:
                    case LastResult.NoFreeChannel:
                    case LastResult.ParameterError:
                    case LastResult.SystemBusy:
                    case LastResult.NotRegistered:
                    // Protocol refusals and generic errors end the wait at once.
                    case LastResult.Error:
                        return false;
                    // With no result stored, only reaching one of the two target states counts.
                    case LastResult.None:
                        if ((ChnnlState != csWait1) && (ChnnlState != csWait2))
                        {
                            break;
                        }
                        return true;
                    // A one-shot send is complete as soon as the peer's ACK is seen, whatever the
                    // state at that moment.
                    case LastResult.Sent:
                        return true;
                    // Connected results, including the per-code variants, still wait for the
                    // target state, because Session is posted after the result is stored.
                    case LastResult.ConnectedCode1:
                    case LastResult.ConnectedCode2:
                    case LastResult.ConnectedCode3:
                    case LastResult.ConnectedCode4:
                    case LastResult.ConnectedCode5:
                    case LastResult.ConnectedCode6:
                    case LastResult.ConnectedCode7:
                    case LastResult.ConnectedCode8:
                    case LastResult.ConnectedCode9:
                    case LastResult.Connected:
                        if ((ChnnlState != csWait1) && (ChnnlState != csWait2))
                        {
                            break;
                        }
                        return true;
                    // Session negotiation refusals and buffer errors are final.
                    case LastResult.InvalidAppType:
                    case LastResult.InvalidVersion:
                    case LastResult.BufferTooSmall:
                    case LastResult.BufferOverflow:
                        return false;
                    case LastResult.TransactionAborted:
                    case LastResult.SessionStopped:
                    case LastResult.ConnectionTerminated:
                    case LastResult.ConnectionLost:
                    case LastResult.Disconnected:
                        // the handler sets these before the state change that it queues: wait for the state to settle
                        if ((ChnnlState == csWait1) || (ChnnlState == csWait2))
                        {
                            return true;
                        }
                        // While the state is still moving outside Ready, WaitSession and Session,
                        // keep waiting; once it rests in one of them without matching a target,
                        // the operation failed.
                        if ((ChnnlState != ChannelState.Ready) && (ChnnlState != ChannelState.WaitSession) && (ChnnlState != ChannelState.Session))
                        {
                            break;
                        }
                        return false;
                    case LastResult.Timeout:
                        // A non-zero retry counter means the worker is resending, so the timeout
                        // is not final yet; after the last retry the outcome depends only on
                        // having reached a target state.
                        if (wRetryCounter != 0)
                        {
                            break;
                        }
                        return ((ChnnlState == csWait1) || (ChnnlState == csWait2));
                    // Success still waits for the state change posted after it, e.g. Session after
                    // a read.
                    case LastResult.Success:
                        if ((ChnnlState != csWait1) && (ChnnlState != csWait2))
                        {
                            break;
                        }
                        return true;
                }
                Thread.Yield();
            }
            // Leaving the loop before the deadline means the worker went away, reported as Error;
            // otherwise the caller's own deadline passed, reported as Timeout.
            if (i64Timeout > DateTime.Now.Ticks)
            {
                SetLastResult(LastResult.Error);
            }
            else
            {
                SetLastResult(LastResult.Timeout);
            }
            return false;
        }

        /// <summary>
        /// Posts a state change from a pool thread. Handlers running on the worker use this form
        /// because the worker empties WaitRslt only after the handler returns, so a direct
        /// SetWaitResult from a handler would spin on a slot it is itself holding.
        /// </summary>
        private void SetWaitResultAsync(WaitResult wrNew, ChannelState csNew)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                SetWaitResult(wrNew, csNew);
                return;
            });
        }

        /// <summary>
        /// One-slot mailbox: the new WaitResult and ChnnlState are stored together only when the
        /// slot is empty, and then the worker is woken. ChnnlState is assigned nowhere else, so
        /// every state change passes through here.
        /// </summary>
        private void SetWaitResult(WaitResult wrNew, ChannelState csNew)
        {
            Boolean blLock = false;
            // A poster waits at most the response timeout, 120 s by default, for the worker to
            // empty the slot; after that the request is not posted and no error is reported.
            Int64 i64EndTick = (DateTime.Now.Ticks + i64WaitTimeoutTick);
            try
            {
                // The spin lock admits one poster at a time, so two changes never claim the same
                // empty slot; it stays held while waiting for the slot to free.
                splockSetWaitResult.Enter(ref blLock);
                // After StopChannelThread clears arevState nothing more is posted.
                while (arevState != null && (i64EndTick > DateTime.Now.Ticks))
                {
                    if (WaitResult.None == WaitRslt)
                    {
                        WaitRslt = wrNew;
                        // The state is stored before the worker is signalled, so the handler it
                        // runs already sees the new state.
                        ChnnlState = csNew;
                        arevState.Set();
                        return;
                    }
                    Thread.Yield();
                }
            }
            catch
            {
            }
            finally
            {
                if (blLock)
                {
                    splockSetWaitResult.Exit();
                }
            }
        }

        /// <summary>a virtual function</summary>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        protected IAsyncResult AsyncInvoke(AsyncCallback callback, Object state)
        {
            // Runs the callback on a pool thread through delegate BeginInvoke, passing null as its
            // IAsyncResult, and blocks until it returns; the completed IAsyncResult of that call
            // is returned, so a subclass Begin method can complete synchronously.
            IAsyncResult iar;
            AsyncMethodCaller amc = (callback.Invoke);
            iar = amc.BeginInvoke(null, null, null);
            iar.AsyncWaitHandle.WaitOne();
            amc.EndInvoke(iar);
            iar.AsyncWaitHandle.Close();
            amc = null;
            return iar;
        }

        /// <summary>a channel threaded routine</summary>
        protected void ChannelThread()
        {
            // Worker loop: each pass checks the three deadlines, waits up to 100 ms for a posted
            // WaitResult, runs the handler for the current mode and then empties the slot. It runs
            // until Stop is posted or the event wait throws.
            while (ChannelState.Stop != ChnnlState)
            {
                // extra timeout verif で(スタート)
                if (i64ExtraTime>0)
                {
                    // A deadline fires only while the slot is empty and is disarmed before
                    // posting, so it fires once; the current state is reposted unchanged so the
                    // timeout handler sees where it fired. Because only this thread empties the
                    // slot, the post normally succeeds at once.
                    if ((i64ExtraTime <= DateTime.Now.Ticks) && (WaitResult.None == WaitRslt))
                    {
                        i64ExtraTime = 0;
                        SetWaitResult(WaitResult.ExtraTimeout, ChnnlState);
                    }
                }
                // state timeout verif で(スタート)
                if (i64StateTime>0){
                    // State deadline, same rule; if the extra deadline already filled the slot on
                    // this pass, this one waits for a later pass.
                    if ((i64StateTime <= DateTime.Now.Ticks) && (WaitResult.None == WaitRslt))
                    {
                        i64StateTime = 0;
                        SetWaitResult(WaitResult.StateTimeout, ChnnlState);
                    }
                }
                // wait timeout verif で(スタート)
                if (i64WaitTime>0){
                    // Response deadline for the last frame sent, checked after the other two.
                    if ((i64WaitTime <= DateTime.Now.Ticks) && (WaitResult.None == WaitRslt))
                    {
                        i64WaitTime = 0;
                        SetWaitResult(WaitResult.WaitTimeout, ChnnlState);
                    }
                }
                try{
                    // Wakes on a post or after 100 ms, which sets the resolution of all three
                    // deadlines.
                    arevState.WaitOne(Channel.THREADCHANNEL_TIMEOUT);
                }catch{
                    // StopChannelThread sets arevState to null, so WaitOne throws and the loop
                    // ends after closing the transport.
                    Close();
                    break;
                }
                // N定義 / 通信プロトコル用タスクステートに入る
                if (WaitResult.None != WaitRslt)
                {
                    // ORIGIN and ANSWER share one set of handlers as the calling side; LOOPBACK
                    // uses its own set, which plays the answering peer.
                    switch (WaitRslt)
                    {
                        case WaitResult.WaitTimeout:
                            switch (CnnctMode)
                            {
                                case ConnectMode.ORIGIN:
                                case ConnectMode.ANSWER:
                                    WaitTimeoutHandler();
                                    break;
                                case ConnectMode.LOOPBACK:
                                    LoopBackWaitTimeoutHandler();
                                    break;
                            }
                            break;
                        case WaitResult.StateTimeout:
                            switch (CnnctMode)
                            {
                                case ConnectMode.ORIGIN:
                                case ConnectMode.ANSWER:
                                    StateTimeoutHandler();
                                    break;
                                case ConnectMode.LOOPBACK:
                                    LoopBackStateTimeoutHandler();
                                    break;
                            }
                            break;
                        case WaitResult.ExtraTimeout:
                            switch (CnnctMode)
                            {
                                case ConnectMode.ORIGIN:
                                case ConnectMode.ANSWER:
                                    ExtraTimeoutHandler();
                                    break;
                                case ConnectMode.LOOPBACK:
                                    LoopBackExtraTimeoutHandler();
                                    break;
                            }
                            break;
                        case WaitResult.WriteComplet:
                            switch (CnnctMode)
                            {
                                case ConnectMode.ORIGIN:
                                case ConnectMode.ANSWER:
                                    WriteCompletHandler();
                                    break;
                                case ConnectMode.LOOPBACK:
                                    LoopBackWriteCompletHandler();
                                    break;
                            }
                            // Releases a ReadCallback waiting on mrevWrite now that the written
                            // frame has been handled.
                            mrevWrite.Set();
                            break;
                        case WaitResult.ReadComplet:
                            switch
                            (CnnctMode)
                            {
                                case ConnectMode.ORIGIN:
                                case ConnectMode.ANSWER:
                                    // A frame that failed parsing only records its error; the
                                    // state handlers never see it.
                                    if (LastResult.Success == FrmLstRslt)
                                    {
                                        ReadCompletHandler();
                                    }
                                    else
                                    {
                                        SetLastResult(FrmLstRslt);
                                    }
                                    break;
                                case ConnectMode.LOOPBACK:
                                    // Besides valid frames, the loopback peer accepts CON_REQ,
                                    // PAIR and UNPAIR with a time stamp error while waiting for a
                                    // connection or session.
                                    if ((LastResult.Success == FrmLstRslt) ||
                                        (((ChannelState.WaitSession == ChnnlState) || (ChannelState.WaitConnect == ChnnlState)) && ((FrameType.CON_REQ == FrmTp) || (FrameType.PAIR == FrmTp) || (FrameType.UNPAIR == FrmTp))
                                        && (LastResult.InvalidTimeStamp == FrmLstRslt)
                                        ))
                                    {
                                        LoopBackReadCompletHandler();
                                    }
                                    else
                                    {
                                        SetLastResult(FrmLstRslt);
                                        // Inside a session the loopback peer answers a bad frame
                                        // here, since no state handler runs: NAK for a time stamp
                                        // error, otherwise DUH with the numeric result and its
                                        // name when the value is 1 to 126, or an empty DUH.
                                        if ((ChannelState.WaitSession <= ChnnlState) && (ChnnlState < ChannelState.EndSession))
                                        {
                                            if (LastResult.InvalidTimeStamp == FrmLstRslt)
                                            {
                                                wOutputDataSize = fcfrm.BuildFrame(FrameType.NAK, null, null, bOutputBuffer, false);
                                            }
                                            else if ((0 < bLastResult) && (0x7F > bLastResult))
                                            {
                                                wOutputDataSize = fcfrm.BuildFrame(FrameType.DUH, Encoding.ASCII.GetBytes(bLastResult.ToString("D")), Encoding.ASCII.GetBytes(Enum.GetName(typeof(LastResult), bLastResult)), bOutputBuffer, false);
                                            }
                                            else
                                            {
                                                wOutputDataSize = fcfrm.BuildFrame(FrameType.DUH, null, null, bOutputBuffer, false);
                                            }
                                            // Same write sequence as after a state change: release
                                            // readers, pause 10 ms, monitor the frame, then hold
                                            // readers until the write is handled.
                                            mrevWrite.Set();
                                            YieldWait(THREADCHANNEL_TIMEOUT / 10);
                                            Monitor(bOutputBuffer, 0, wOutputDataSize, DataDirection.Output);
                                            mrevWrite.Reset();
                                            BeginWrite(bOutputBuffer, 0, wOutputDataSize, new AsyncCallback(WriteCallback), null);
                                        }
                                    }
                                    break;
                            }
                            break;
                        case WaitResult.ChnnlStateChanged:
                            switch (CnnctMode)
                            {
                                case ConnectMode.ORIGIN:
                                case ConnectMode.ANSWER:
                                    ChnnlStateChangedHandler();
                                    break;
                                case ConnectMode.LOOPBACK:
                                    LoopBackChnnlStateChangedHandler();
                                    break;
                            }
                            // A handler that built a frame leaves its length in wOutputDataSize;
                            // the worker sends it here, so the state handlers never write to the
                            // transport themselves.
                            if (wOutputDataSize > 0)
                            {
                                // mrevWrite is set and then reset around a 10 ms pause, letting a
                                // ReadCallback already waiting run before the write starts; it
                                // stays reset until the WriteComplet handling sets it again.
                                mrevWrite.Set();
                                YieldWait(THREADCHANNEL_TIMEOUT / 10);
                                Monitor(bOutputBuffer, 0, wOutputDataSize, DataDirection.Output);
                                mrevWrite.Reset();
                                // WriteCallback clears wOutputDataSize and the buffer once the
                                // transport finishes.
                                BeginWrite(bOutputBuffer, 0, wOutputDataSize, new AsyncCallback(WriteCallback), null);
                            }
                            break;
                    }
                    // Emptying the slot lets the next SetWaitResult through, including those
                    // queued by the handler that just ran.
                    WaitRslt = WaitResult.None;
                    YieldWait(THREADCHANNEL_TIMEOUT / 10);
                }
            }
        }

        /// <summary>
        /// Completion of an outgoing connect: on failure it only returns, and the 240 s
        /// BeginConnect deadline later ends the attempt with Timeout; on success it starts the
        /// session handshake and the read loop.
        /// </summary>
        private void ConnectCallback(IAsyncResult asncrrslt)
        {
            try
            {
                EndConnect(asncrrslt);
            }
            catch
            {
                return;
            }
            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.BeginSession);
            // The input buffer is reset before the first read so no bytes from an earlier
            // connection are parsed.
            wInputDataSize = 0;
            Array.Clear(bInputBuffer, 0, bInputBuffer.Length);
            // Starts the chain of reads; each ReadCallback issues the next one.
            BeginRead(bInputBuffer, 0, bInputBuffer.Length, new AsyncCallback(ReadCallback), null);
        }

        /// <summary>
        /// Completion of the connect made for a one-shot send: marks the link Connected and goes
        /// straight to Send, with no session handshake.
        /// </summary>
        private void SendConnectCallback(IAsyncResult asncrrslt)
        {
            try
            {
                EndConnect(asncrrslt);
            }
            catch
            {
                return;
            }
            SetLastResult(LastResult.Connected);
            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Send);
            wInputDataSize = 0;
            Array.Clear(bInputBuffer, 0, bInputBuffer.Length);
            BeginRead(bInputBuffer, 0, bInputBuffer.Length, new AsyncCallback(ReadCallback), null);
        }

        /// <summary>
        /// Completion of an incoming connection: the loopback peer waits in WaitSession for the
        /// caller's SES_REQ, while ANSWER mode starts the handshake itself as master.
        /// </summary>
        private void AcceptCallback(IAsyncResult asncrrslt)
        {
            try
            {
                EndAccept(asncrrslt);
            }
            catch
            {
                return;
            }
            if (ConnectMode.LOOPBACK == CnnctMode)
            {
                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
            }
            else
            {
                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.BeginSession);
            }
            wInputDataSize = 0;
            Array.Clear(bInputBuffer, 0, bInputBuffer.Length);
            BeginRead(bInputBuffer, 0, bInputBuffer.Length, new AsyncCallback(ReadCallback), null);
        }

        /// <summary>
        /// Write errors are swallowed; WriteComplet is still posted so the worker's write handling
        /// and mrevWrite release happen, and a missing reply is caught later by the response
        /// deadline.
        /// </summary>
        private void WriteCallback(IAsyncResult asncrrslt)
        {
            try
            {
                EndWrite(asncrrslt);
            }
            catch
            {
            }
            // write complet で
            SetWaitResultAsync(WaitResult.WriteComplet, ChnnlState);
            // Marks the output buffer empty for the next frame a handler builds.
            wOutputDataSize = 0;
            Array.Clear(bOutputBuffer, 0, bOutputBuffer.Length);
        }

        /// <summary>
        /// Collects received bytes in bInputBuffer and cuts out a frame that starts with LF (10)
        /// and ends with CR (13), then posts ReadComplet and issues the next read.
        /// </summary>
        private void ReadCallback(IAsyncResult asncrrslt)
        {
            int nIndex = 0;
            try
            {
                // A read error is handled like a closed connection.
                nIndex = EndRead(asncrrslt);
            }
            catch
            {
                nIndex = 0;
            }
            // Zero bytes or an error end the read chain: no new read is issued, and inside a
            // session the caller sees ConnectionLost.
            if (0 >= nIndex)
            {
                if (IsChannelInSession())
                {
                    SetLastResult(LastResult.ConnectionLost);
                }
                return;
            }
            // Waits up to 1 s for mrevWrite, which the worker keeps reset while a frame is being
            // written.
            mrevWrite.WaitOne(1000);
            if (0 < nIndex)
            {
                // Monitors only the new bytes, which were read into the buffer at offset
                // wInputDataSize.
                Monitor(bInputBuffer, wInputDataSize, (UInt16)nIndex, DataDirection.Input);
                wInputDataSize += (UInt16)nIndex;
                // Searches backward for the last LF at or before the end of the data; everything
                // before it is discarded, so only the newest frame start is kept.
                nIndex = Array.LastIndexOf(bInputBuffer, (Byte)10, ((wInputDataSize < bInputBuffer.Length) ? (int)wInputDataSize : bInputBuffer.Length - 1));
                if (-1 == nIndex)
                {
                    // With no LF at all the bytes cannot start a frame and are dropped.
                    wInputDataSize = 0;
                }
                else
                {
                    if (0 < nIndex)
                    {
                        // Moves the data so the LF sits at index 0. Example: 7 bytes 'xx', LF,
                        // 'ABC', CR have the LF at 2; 5 bytes remain and the CR is then found at
                        // index 4.
                        wInputDataSize -= (UInt16)nIndex;
                        Array.Copy(bInputBuffer, nIndex, bInputBuffer, 0, wInputDataSize);
                        Array.Clear(bInputBuffer, wInputDataSize, (bInputBuffer.Length - wInputDataSize));
                    }
                    nIndex = Array.IndexOf(bInputBuffer, (Byte)13, 0, wInputDataSize);
                    // A CR after the LF completes a frame; without one the bytes stay for the next
                    // read.
                    if (0 < nIndex)
                    {
                        // Serial and modem channels also show each complete frame to the monitor.
                        if ((ChannelType.MODEM == ChnnlType) || (ChannelType.COMM == ChnnlType))
                        {
                            Monitor(bInputBuffer, 0, (UInt16)(nIndex + 1), DataDirection.FrameInput);
                        }
                        wInputDataSize = (UInt16)(nIndex + 1);
                        // ParseFrame fills the shared frame fields read by the worker; ReadComplet
                        // is posted only after they are set.
                        FrmLstRslt = fcfrm.ParseFrame(ref FrmTp, ref bData, ref bXData, ref bTimestamp, bInputBuffer, wInputDataSize);
                        // Bytes after the CR are not kept for the next frame.
                        wInputDataSize = 0;
                        SetWaitResultAsync(WaitResult.ReadComplet, ChnnlState);
                    }
                }
                // Zeroes the unused tail so a later backward search cannot find an old LF.
                Array.Clear(bInputBuffer, wInputDataSize, (bInputBuffer.Length - wInputDataSize));
            }
            // The next read appends after any bytes kept from an incomplete frame.
            BeginRead(bInputBuffer, wInputDataSize, (bInputBuffer.Length - wInputDataSize), new AsyncCallback(ReadCallback), null);
        }

        /// <summary>
        /// Runs when the response deadline for the last frame passes in ORIGIN or ANSWER mode and
        /// chooses between a resend and giving up.
        /// </summary>
        private void WaitTimeoutHandler()
        {
            switch (ChnnlState)
            {
                case ChannelState.Send:
                    // The counter is decremented only when non-zero; with wRetryNumber 3 a frame
                    // goes out three times: 3 to 2 resend, 2 to 1 resend, 1 to 0 give up.
                    if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                    {
                        SetLastResult(LastResult.Timeout);
                        // Giving up on a one-shot send ends it with Timeout and disconnects
                        // through EndSend.
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                    }
                    else
                    {
                        // Reposting Send makes its entry action rebuild the stored frame with
                        // RebuildFrame.
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Send);
                    }
                    break;
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                case ChannelState.EndConnect:
                    if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                    {
                        // After the last retry the sequence flag is restored and the connection
                        // dropped with Timeout.
                        fcfrm.blIncrementSequenceNumber = (true);
                        SetLastResult(LastResult.Timeout);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    }
                    else
                    {
                        // For a resend the same state is posted again with sequence increment
                        // turned off, so its entry action rebuilds the frame; ReadCompletHandler
                        // turns the flag back on with the next reply.
                        fcfrm.blIncrementSequenceNumber = (false);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                    }
                    break;
                // Idle and teardown states have no outstanding frame to resend.
                case ChannelState.Ready:
                case ChannelState.BeginSend:
                case ChannelState.EndSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the state-level deadline for the calling side.
        /// </summary>
        private void StateTimeoutHandler()
        {
            switch (ChnnlState)
            {
                // A send setup, an outgoing connect or a listen that outlasts 240 s ends with
                // Timeout and a disconnect.
                case ChannelState.BeginSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                    SetLastResult(LastResult.Timeout);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    break;
                // An idle session starts a keep-alive after SUPERVISION_TIMEOUT_TICK, 10 s; the
                // ACK returns to Session, which rearms the deadline, so a keep-alive goes out
                // every 10 s of idle time.
                case ChannelState.Session:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Supervision);
                    break;
                case ChannelState.Ready:
                case ChannelState.Send:
                case ChannelState.EndSend:
                case ChannelState.WaitSession:
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The calling side never arms the extra deadline and takes no action for one in any state.
        /// </summary>
        private void ExtraTimeoutHandler()
        {
            switch (ChnnlState)
            {
                case ChannelState.Ready:
                case ChannelState.BeginSend:
                case ChannelState.Send:
                case ChannelState.EndSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                default:
                    break;
            }
        }

        /// <summary>
        /// On the calling side write completion leads to no state change in any state; progress
        /// comes from the peer's replies.
        /// </summary>
        private void WriteCompletHandler()
        {
            switch (ChnnlState)
            {
                case ChannelState.Ready:
                case ChannelState.BeginSend:
                case ChannelState.Send:
                case ChannelState.EndSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Session:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts on a valid parsed frame for the calling side according to the current state: each
        /// request state expects ACK, DUH, NAK or a specific reply, stores the result and posts the
        /// next state.
        /// </summary>
        private void ReadCompletHandler()
        {
            UInt16 wIndex = 0; int iIndex = 0; Byte[] bValue = null; Byte[] bValue2 = null;
            // Any reply turns sequence increment back on after a resend may have turned it off.
            fcfrm.blIncrementSequenceNumber = (true);
            switch (ChnnlState){
                // A frame arriving before the send's connection completes is ignored.
                case ChannelState.BeginSend:
                    return;
                case ChannelState.Send:
                    switch (FrmTp){
                        case FrameType.ACK:
                            // An ACK to a one-shot send may carry a pair code and a panel ID; each
                            // is stored as result text covering the attribute name plus 6 or 16
                            // following characters.
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strPairCode, false);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.PairCode, bData, (UInt16)iIndex, (UInt16)(DataAttributes.strPairCode.Length + 6));
                            }
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strPanelID, false);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.PanelID, bData, (UInt16)iIndex, (UInt16)(DataAttributes.strPanelID.Length + 16));
                            }
                            // KeepConnection is reported only when the attribute appears as a
                            // whole ';'-separated field.
                            if (-1 < (iIndex = IndexOfDataAttributes(bData, DataAttributes.strKeepConnection, true)))
                            {
                                SetLastResult(LastResult.KeepConnection);
                            }
                            // Each SetLastResult notifies the event and callback, so callers see
                            // PairCode, PanelID and KeepConnection before the final Sent.
                            SetLastResult(LastResult.Sent);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            break;
                        case FrameType.DUH:
                            if (-1 < (iIndex = IndexOfDataAttributes(bData, DataAttributes.strKeepConnection, true)))
                            {
                                SetLastResult(LastResult.KeepConnection);
                            }
                            // DUH carries a numeric reason in its data and text in its extra data,
                            // which becomes the result text.
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            break;
                        case FrameType.NAK:
                            if (-1 < (iIndex = IndexOfDataAttributes(bData, DataAttributes.strKeepConnection, true)))
                            {
                                SetLastResult(LastResult.KeepConnection);
                            }
                            // NAK reports a rejected time stamp; the send is retried with a
                            // rebuilt frame until the counter runs out.
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            }
                            else
                            {
                                // resend data
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Send);
                            }
                            break;
                        default:
                            SetLastResult(LastResult.Error);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            break;
                    }
                    break;
                // In an idle session only NAK, DUH, TRANS_STRT and CON_TER lead to action and
                // other frames are ignored; the setup states jump here for frames they do not
                // expect.
                case ChannelState.Session:
                    switch (FrmTp)
                    {
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.DUH:
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            // A DUH whose reason parses as Set leaves the session running; any
                            // other reason disconnects.
                            if ((Byte)LastResult.Set == bLastResult)
                            {
                                break;
                            }
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        case FrameType.TRANS_STRT:
                            // A transaction start from the peer is answered with TRANS_ABORT.
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            break;
                    }
                    break;
                case ChannelState.BeginSession:
                    // Frames other than SES_RES are handled as in Session, so a DUH or CON_TER
                    // during setup still ends it.
                    if (FrameType.SES_RES != FrmTp)
                    {
                        goto case ChannelState.Session;
                    }
                    // SES_RES needs 7 bytes: application type, 16-bit version, two bytes skipped,
                    // then the peer's 16-bit buffer size.
                    if ((bData == null) || (bData.Length < 7))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        break;
                    }
                    wIndex = 0;
                    if ((byte)AppType != bData[wIndex])
                    {
                        SetLastResult(LastResult.InvalidAppType);
                        break;
                    }
                    wIndex++;
                    // BitConverter reads in the platform's byte order, which on little-endian
                    // platforms matches the low-byte-first layout written for SES_REQ.
                    wForceComVersion = BitConverter.ToUInt16(bData, wIndex);
                    wIndex += 2;
                    // A peer reporting a newer version than FORCECOM_VERSION is refused; an equal
                    // or older one is accepted.
                    if (wForceComVersion > FORCECOM_VERSION)
                    {
                        SetLastResult(LastResult.InvalidVersion);
                        break;
                    }
                    wIndex += 2;
                    // The channel adopts the smaller of the two sizes: 4105 locally and 1024 from
                    // the peer gives 1024.
                    wForceComBufferSize = Math.Min(wForceComBufferSize, BitConverter.ToUInt16(bData, wIndex));
                    i64WaitTime = 0;
                    wRetryCounter = 0;
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.KeyExchange);
                    break;
                case ChannelState.KeyExchange:
                    if (FrmTp != FrameType.SLAVE_KEY)
                    {
                        goto case ChannelState.Session;
                    }
                    // SLAVE_KEY carries two values, each an 8-byte field after a 16-bit length of
                    // 8, 20 bytes in all.
                    if ((bData == null) || (bData.Length < 20))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        break;
                    }
                    wIndex = 0;
                    if (8 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        break;
                    }
                    wIndex += 2;
                    bValue = new byte[8];
                    Buffer.BlockCopy(bData, wIndex, bValue, 0, 8);
                    // The first derived value is written into fcfrm.bAESKey; the second is copied
                    // into bytes 8 to 15 of the same key below.
                    ForceComData.DiffieHellmanKeyExchange(bValue, bKeyExchange_p1, bKeyExchange_a1, fcfrm.bAESKey);
                    wIndex += 8;
                    if (8 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        break;
                    }
                    wIndex += 2;
                    bValue = new byte[8];
                    bValue2 = new byte[8];
                    Buffer.BlockCopy(bData, wIndex, bValue, 0, 8);
                    ForceComData.DiffieHellmanKeyExchange(bValue, bKeyExchange_p2, bKeyExchange_a2, bValue2);
                    Buffer.BlockCopy(bValue2, 0, fcfrm.bAESKey, 8, 8);
                    bValue = null;
                    bValue2 = null;
                    i64WaitTime = 0;
                    wRetryCounter = 0;
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Authentication);
                    break;
                case ChannelState.Authentication:
                    switch (FrmTp)
                    {
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            // With more than one code the result names the accepted code: index 0
                            // gives ConnectedCode1's value and index 2 that value plus 2; one
                            // code, or an index of 9 or more, gives Connected.
                            if ((1 < strCode.Length) &&
                                (9 > i32CurrentCodeIndex))
                            {
                                SetLastResult((LastResult)((Byte)((Byte)LastResult.ConnectedCode1 + i32CurrentCodeIndex)));
                            }
                            else
                            {
                                SetLastResult(LastResult.Connected);
                            }
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            // A rejected code moves to the next one and re-enters Authentication;
                            // when the list is used up, or for any other reason, the channel
                            // disconnects.
                            if ((byte)LastResult.InvalidPassword == bLastResult)
                            {
                                if ((++i32CurrentCodeIndex) < strCode.Length)
                                {
                                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Authentication);
                                    break;
                                }
                            }
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                // Keep-alive reply: ACK, DUH or exhausted NAK retries all return to Session; only
                // CON_TER ends the connection.
                case ChannelState.Supervision:
                    switch (FrmTp)
                    {
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.TRANS_STRT:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                // A single-frame read is answered with DATA directly, or with TRANS_STRT when the
                // answer needs a multi-frame transaction.
                case ChannelState.Read:
                    switch (FrmTp)
                    {
                        case FrameType.DATA:
                            dwTransferred = ((UInt32)bData.Length);
                            // The reply must fit the caller's buffer and carry the requested data
                            // type; otherwise nothing is copied and the result says why, while the
                            // channel still returns to Session.
                            if (dwTransferred > bReadBuffer.Length)
                            {
                                SetLastResult(LastResult.BufferTooSmall);
                            }
                            else if (DtTp != ParseDataType(bXData))
                            {
                                SetLastResult(LastResult.ParameterError);
                            }
                            else
                            {
                                Buffer.BlockCopy(bData, 0, bReadBuffer, 0, (Int32)dwTransferred);
                                SetLastResult(LastResult.Success);
                            }
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.TRANS_STRT:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            // IndexOf returns -1 when the length attribute is missing, which the
                            // cast turns into 0xFFFF.
                            wIndex = ((UInt16)Encoding.ASCII.GetString(bXData).IndexOf(XDataAttributes.strTransactionLength));
                            if ((0xFFFFU == wIndex) || (DtTp != ParseDataType(bXData)))
                            {
                                SetLastResult(LastResult.ParameterError);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                                break;
                            }
                            wIndex += ((UInt16)XDataAttributes.strTransactionLength.Length);
                            // The hex length runs to the next ';' or to the end of the extra data:
                            // '001F40' followed by ';' gives 8000 bytes.
                            iIndex = Array.IndexOf(bXData, (byte)0x3B /* ; */, wIndex);
                            iIndex = (iIndex == (-1)) ? (bXData.Length - wIndex) : (iIndex - wIndex);
                            dwTransactionDataSize = ForceComDataExtension.ToBinary(dwTransactionDataSize, bXData, wIndex, (ushort)iIndex, NumberStyles.HexNumber);
                            if (0 == dwTransactionDataSize)
                            {
                                SetLastResult(LastResult.ParameterError);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                                break;
                            }
                            // The announced size must fit the caller's buffer, because segments
                            // are copied into it before decompression.
                            if (dwTransactionDataSize > bReadBuffer.Length)
                            {
                                SetLastResult(LastResult.BufferTooSmall);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                                break;
                            }
                            // The mode announced by the peer replaces the LZ77 default set by
                            // ReadChannel.
                            CmprssnMd = (ParseCompressionMode(bXData));
                            // The ReadTransaction entry action sends GET_NEXT to ask for the first
                            // segment.
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.ReadTransaction);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.Write:
                    switch (FrmTp)
                    {
                        case FrameType.ACK:
                            dwTransferred = (dwWriteDataSize);
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.Success);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.StartTransaction:
                    switch (FrmTp)
                    {
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WriteTransaction);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.TRANS_ABORT:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.TransactionAborted);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.ReadTransaction:
                    switch (FrmTp)
                    {
                        case FrameType.DATA:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            // Each segment is appended to the caller's buffer; a segment that
                            // would pass the announced total, or that has another data type,
                            // aborts the transaction.
                            if ((dwTransferred + bData.Length) > dwTransactionDataSize)
                            {
                                dwTransferred = 0;
                                SetLastResult(LastResult.BufferOverflow);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            }
                            else if (DtTp != ParseDataType(bXData))
                            {
                                dwTransferred = 0;
                                SetLastResult(LastResult.ParameterError);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            }
                            else
                            {
                                Buffer.BlockCopy(bData, 0, bReadBuffer, ((Int32)dwTransferred), bData.Length);
                                dwTransferred += ((UInt16)bData.Length);
                                TransactionProgress();
                                // Reposting ReadTransaction sends GET_NEXT for the next segment.
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.ReadTransaction);
                            }
                            break;
                        case FrameType.TRANS_END:
                            // The total received must equal the announced size before
                            // decompressing; a mismatch reports Error.
                            if (dwTransferred != dwTransactionDataSize)
                            {
                                dwTransferred = 0;
                                SetLastResult(LastResult.Error);
                            }
                            else
                            {
                                TransactionProgress();
                                switch (CmprssnMd)
                                {
                                    case CompressionMode.LZ77:
                                        // LZDecompress works on the caller's buffer through ref
                                        // and returns the decompressed length, with 0 treated as
                                        // failure below; uncompressed data keeps the received
                                        // count.
                                        dwTransferred = ForceComData.LZDecompress(ref bReadBuffer, new UInt32(), dwTransactionDataSize);
                                        break;
                                    case CompressionMode.None:
                                        // Nop;
                                        break;
                                    default:
                                        // Nop;
                                        break;
                                }
                                if (dwTransferred == 0)
                                {
                                    SetLastResult(LastResult.Error);
                                }
                                else
                                {
                                    SetLastResult(LastResult.Success);
                                }
                            }
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.DUH:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.TRANS_ABORT:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.TransactionAborted);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.CON_TER:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.WriteTransaction:
                    switch (FrmTp)
                    {
                        // The peer acknowledged the last segment, so its size counts as sent; the
                        // transaction ends when the count reaches the announced total, otherwise
                        // the next segment is built.
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            dwTransferred += wSegmentDataSize;
                            TransactionProgress();
                            if (dwTransferred == dwTransactionDataSize)
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndTransaction);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WriteTransaction);
                            }
                            break;
                        case FrameType.DUH:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.TRANS_ABORT:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.TransactionAborted);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.CON_TER:
                            dwTransferred = 0;
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.EndTransaction:
                    switch (FrmTp)
                    {
                        case FrameType.ACK:
                            // The final result reports the caller's original size, not the
                            // compressed size that was sent.
                            dwTransferred = (dwWriteDataSize);
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.Success);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.AbortTransaction:
                    switch (FrmTp)
                    {
                        // An ACK to an abort still reports TransactionAborted.
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.TransactionAborted);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.EndSession:
                    switch (FrmTp)
                    {
                        // STOP_SES acknowledged: the connection stays open in WaitSession for
                        // StartSession.
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.SessionStopped);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        case FrameType.CON_TER:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.EndConnect:
                    switch (FrmTp)
                    {
                        // The peer acknowledged CON_TER, so the transport can now be closed by
                        // Disconnect.
                        case FrameType.ACK:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        case FrameType.DUH:
                            i64WaitTime = 0;
                            wRetryCounter = 0;
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChnnlState);
                            }
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.Ready:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                case ChannelState.Answer:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                default:
                    break;
            }
        }

        /// <summary>
        /// Entry actions of each state for the calling side: build the frame to send into
        /// bOutputBuffer, which the worker sends afterwards, start transport operations and arm the
        /// deadlines. The retry counter is loaded only on the first entry, so a repost of the same
        /// state after a timeout keeps counting down.
        /// </summary>
        private void ChnnlStateChangedHandler()
        {
            Byte bFormat = 0; UInt16 wIndex = 0; UInt32 dwCompressedSize = 0; Byte[] bValue = null; Byte[] bValue2 = null;
            switch (ChnnlState)
            {
                case ChannelState.BeginSend:
                    // A null from BeginConnect means the connect could not start; the channel
                    // returns to Ready with Error.
                    if (BeginConnect(new AsyncCallback(SendConnectCallback), null) == null)
                    {
                        SetLastResult(LastResult.Error);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                        break;
                    }
                    i64WaitTime = 0;
                    // The send's connection must complete within 240 s.
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK); // Send
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.Send:
                    // The first entry sends bSend as built and loads the counter; a later entry is
                    // a resend, which rebuilds the frame through RebuildFrame and copies the
                    // length it returns, with 0 ending the send with Error.
                    dwCompressedSize = (UInt32)bSend.Length;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    else
                    {
                        dwCompressedSize = fcfrm.RebuildFrame(bSend);
                        if (0 == dwCompressedSize)
                        {
                            SetLastResult(LastResult.Error);
                            goto case ChannelState.EndSend;
                        }
                    }
                    Buffer.BlockCopy(bSend, 0, bOutputBuffer, 0, (Int32)dwCompressedSize);
                    wOutputDataSize = ((UInt16)(dwCompressedSize));
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    break;
                case ChannelState.EndSend:
                    bSend = null;
                    // EXTERNAL channels keep their transport open after a send.
                    if (ChannelType.EXTERNAL != ChnnlType)
                    {
                        Disconnect();
                        SetLastResult(LastResult.Disconnected);
                    }
                    i64WaitTime = 0;
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    // Returns to Ready once the send has finished.
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                    break;
                case ChannelState.BeginConnect:
                    if (BeginConnect(new AsyncCallback(ConnectCallback), null) == null)
                    {
                        SetLastResult(LastResult.Error);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                        break;
                    }
                    i64WaitTime = 0;
                    // The connect must complete within 240 s.
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK); // Connect
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.WaitConnect:
                    if (BeginAccept(new AsyncCallback(AcceptCallback), null) == null)
                    {
                        SetLastResult(LastResult.Error);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                        break;
                    }
                    i64WaitTime = 0;
                    // An incoming connection must arrive within 240 s.
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK); // WaitConnect
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.BeginSession:
                    // SES_REQ payload, low byte first: application type, version 1, the 16-bit
                    // value 5 and the local buffer size; 4105 (0x1009) is written as 0x09, 0x10.
                    bValue = new byte[7];
                    wIndex = 0;
                    bValue[wIndex] = ((byte)AppType);
                    wIndex++;
                    bValue[wIndex] = 1;
                    wIndex++;
                    bValue[wIndex] = 0;
                    wIndex++;
                    bValue[wIndex] = 5;
                    wIndex++;
                    bValue[wIndex] = 0;
                    wIndex++;
                    bValue[wIndex] = ((byte)(wForceComBufferSize & 0xFFu));
                    wIndex++;
                    bValue[wIndex] = ((byte)((wForceComBufferSize & 0xFF00u) >> 8));
                    wIndex++;
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.SES_REQ, bValue, null, bOutputBuffer, false);
                    bValue = null;
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    // Only the first entry loads the counter; a resend after a timeout keeps the
                    // decremented value.
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.KeyExchange:
                    // Each half of the MAST_KEY payload is three length-prefixed fields: the
                    // 8-byte p1 or p2, the 4-byte g1 or g2, and the 8 bytes the call places in
                    // bValue.
                    bValue = new Byte[8];
                    bKeyExchange_g1 = new Byte[4];
                    bKeyExchange_p1 = new Byte[8];
                    bKeyExchange_a1 = new Byte[8];
                    ForceComData.DiffieHellmanKeyExchange(bKeyExchange_g1, bKeyExchange_p1, bKeyExchange_a1, bValue);
                    // (8 + 2) * 4 + (4 + 2) * 2 = 52 bytes: four 8-byte and two 4-byte fields,
                    // each after a two-byte length.
                    bValue2 = new Byte[(8 + 2) * 4 + (4 + 2) * 2];
                    wIndex = 0;
                    bValue2[wIndex] = 8;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bKeyExchange_p1, 0, bValue2, wIndex, 8);
                    wIndex += 8;
                    bValue2[wIndex] = 4;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bKeyExchange_g1, 0, bValue2, wIndex, 4);
                    wIndex += 4;
                    bValue2[wIndex] = 8;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bValue, 0, bValue2, wIndex, 8);
                    wIndex += 8;
                    bValue = new Byte[8];
                    bKeyExchange_g2 = new Byte[4];
                    bKeyExchange_p2 = new Byte[8];
                    bKeyExchange_a2 = new Byte[8];
                    // The second set is produced the same way and appended after the first 26
                    // bytes.
                    ForceComData.DiffieHellmanKeyExchange(bKeyExchange_g2, bKeyExchange_p2, bKeyExchange_a2, bValue);
                    bValue2[wIndex] = 8;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bKeyExchange_p2, 0, bValue2, wIndex, 8);
                    wIndex += 8;
                    bValue2[wIndex] = 4;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bKeyExchange_g2, 0, bValue2, wIndex, 4);
                    wIndex += 4;
                    bValue2[wIndex] = 8;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bValue, 0, bValue2, wIndex, 8);
                    wIndex += 8;
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.MAST_KEY, bValue2, null, bOutputBuffer, false);
                    bValue = null; bValue2 = null;
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.Authentication:
                    // Sends the code selected by i32CurrentCodeIndex as ASCII; after a rejection
                    // the index has already moved to the next code.
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.AUTHENT, Encoding.ASCII.GetBytes(strCode[i32CurrentCodeIndex]), null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.Session:
                    i64WaitTime = 0;
                    // An idle session has no reply outstanding, so only the 10 s keep-alive
                    // deadline is armed.
                    i64StateTime = (DateTime.Now.Ticks + Channel.SUPERVISION_TIMEOUT_TICK); // Session -> Supervision timeout に入る
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.Supervision:
                    // The keep-alive is a NULL frame; its reply is handled in ReadCompletHandler's
                    // Supervision case.
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.NULL, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.Read:
                    // The request frame needs more than 91 bytes of room beyond the request: with
                    // a 4105-byte buffer a request of 4013 bytes passes and 4014 is refused. The
                    // subtraction is unsigned, so a request larger than the buffer wraps to a
                    // negative Int32 and is refused too.
                    if ((Int32)(wForceComBufferSize - dwReadDataSize) <= 91)
                    {
                        SetLastResult(LastResult.BufferTooSmall);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                        break;
                    }
                    bValue = new Byte[dwReadDataSize];
                    Buffer.BlockCopy(bReadBuffer, 0, bValue, 0, ((Int32)dwReadDataSize));
                    bFormat = (byte)DtTp;
                    // A data type beyond the known names falls back to the first name.
                    if (bFormat >= XDataAttributes.strDataType.Length)
                    {
                        bFormat = 0;
                    }
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.DATA_REQ, bValue, Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), bOutputBuffer, false);
                    bValue = null;
                    // The built frame must also fit the negotiated size.
                    if (wOutputDataSize > wForceComBufferSize)
                    {
                        SetLastResult(LastResult.BufferTooSmall);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                        break;
                    }
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.ReadTransaction:
                    // GET_NEXT asks the peer for the next segment; its DATA reply is handled in
                    // ReadCompletHandler.
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.GET_NEXT, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.Write:
                    // A write frame needs more than 88 bytes of room beyond the data: with 4105
                    // bytes a single frame holds up to 4016 data bytes and larger data goes to a
                    // transaction. The subtraction is unsigned, so data larger than the buffer
                    // wraps to a negative Int32 and also goes to a transaction.
                    if (wForceComBufferSize <= 88)
                    {
                        SetLastResult(LastResult.BufferTooSmall);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                        break;
                    }
                    if ((Int32)(wForceComBufferSize - dwWriteDataSize) <= 88)
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.StartTransaction);
                        break;
                    }
                    dwTransferred = 0;
                    wSegmentDataSize = ((UInt16)dwWriteDataSize);
                    bValue = new Byte[wSegmentDataSize];
                    Buffer.BlockCopy(bWriteBuffer, 0, bValue, 0, ((Int32)dwWriteDataSize));
                    // Operation data goes as an OPERATION frame without a type attribute; other
                    // types go as DATA with their type name.
                    if (DataType.Operation==DtTp)
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.OPERATION, bValue, null, bOutputBuffer, false);
                    }
                    else
                    {
                        bFormat = (byte)DtTp;
                        if (bFormat >= XDataAttributes.strDataType.Length)
                        {
                            bFormat = 0;
                        }
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.DATA, bValue, Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), bOutputBuffer, false);
                    }
                    bValue = null;
                    // When the frame cannot be built or is still too large, the same data is sent
                    // as a transaction instead.
                    if ((0 == wOutputDataSize) || (wOutputDataSize > wForceComBufferSize))
                    {
                        wSegmentDataSize = 0;
                        wOutputDataSize = 0;
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.StartTransaction);
                        break;
                    }
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.StartTransaction:
                    dwTransferred = 0;
                    // Block data is sent as is; Record and Text data are compressed in place when
                    // LZ77 is chosen, and the resulting size becomes the transaction size.
                    if (DataType.Block == DtTp)
                    {
                        dwTransactionDataSize = (dwWriteDataSize);
                    }
                    else
                    {
                        // Data.Record or Data.Text
                        switch (CmprssnMd)
                        {
                            case CompressionMode.LZ77:
                                dwTransactionDataSize = ForceComData.LZCompress(ref bWriteBuffer, new UInt32(), dwWriteDataSize);
                                break;
                            case CompressionMode.None:
                            default:
                                // data.record or data.text
                                dwTransactionDataSize = dwWriteDataSize;
                                break;
                        }
                        // A size of 0 is treated as a compression failure and ends the write with
                        // Error.
                        if (0 == dwTransactionDataSize)
                        {
                            SetLastResult(LastResult.Error);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                            break;
                        }
                    }
                    bFormat = ((byte)(DtTp));
                    if (bFormat >= XDataAttributes.strDataType.Length)
                    {
                        bFormat = 0;
                    }
                    switch ((CmprssnMd))
                    {
                        case CompressionMode.LZ77:
                            // Length of the TRANS_STRT attributes: length name, 6 hex digits, ';'
                            // and the type name, plus ';' and the compression name when LZ77 is
                            // set.
                            dwCompressedSize = ((UInt32)(XDataAttributes.strTransactionLength.Length + 6 + 1 + 1 + XDataAttributes.strTransactionCompressionMode.Length + XDataAttributes.strDataType[bFormat].Length));
                            break;
                        case CompressionMode.None:
                        default:
                            dwCompressedSize = ((UInt32)(XDataAttributes.strTransactionLength.Length + 6 + 1 + XDataAttributes.strDataType[bFormat].Length));
                            break;
                    }
                    wIndex = 0;
                    bValue = new Byte[dwCompressedSize];
                    Buffer.BlockCopy(Encoding.ASCII.GetBytes(XDataAttributes.strTransactionLength), 0, bValue, ((Int32)wIndex), (XDataAttributes.strTransactionLength.Length));
                    wIndex = ((UInt16)(wIndex + XDataAttributes.strTransactionLength.Length));
                    // The transaction size is written as six uppercase hex digits: 8000 becomes
                    // '001F40'.
                    Buffer.BlockCopy(ForceComDataExtension.ToASCII(dwTransactionDataSize, "X6"), 0, bValue, ((Int32)wIndex), 6);
                    wIndex += 6;
                    bValue[wIndex] = 0x3B; // ;
                    wIndex++;
                    Buffer.BlockCopy(Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), 0, bValue, ((Int32)wIndex), (XDataAttributes.strDataType[bFormat].Length));
                    wIndex = ((UInt16)(wIndex + XDataAttributes.strDataType[bFormat].Length));
                    switch ((CmprssnMd))
                    {
                        case CompressionMode.LZ77:
                            bValue[wIndex] = 0x3B; // ;
                            wIndex++;
                            Buffer.BlockCopy(Encoding.ASCII.GetBytes(XDataAttributes.strTransactionCompressionMode), 0, bValue, ((Int32)wIndex), (XDataAttributes.strTransactionCompressionMode.Length));
                            wIndex = ((UInt16)(wIndex + XDataAttributes.strTransactionCompressionMode.Length));
                            break;
                    }
                    // The attributes travel in the extra data; the frame has no data part.
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.TRANS_STRT, null, bValue, bOutputBuffer, false);
                    bValue = null;
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.WriteTransaction:
                    // Every segment has been acknowledged, so the transaction is closed.
                    if (dwTransferred == dwTransactionDataSize)
                    {
                        i64WaitTime = 0;
                        i64StateTime = 0;
                        i64ExtraTime = 0;
                        wRetryCounter = 0;
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndTransaction);
                        break;
                    }
                    dwCompressedSize = (dwTransactionDataSize - dwTransferred);
                    // Segments leave 88 bytes for frame overhead: 4105 gives 4017 data bytes,
                    // capped by what remains to send.
                    wSegmentDataSize = ((UInt16)(wForceComBufferSize - 88));
                    if (wSegmentDataSize > dwCompressedSize)
                    {
                        wSegmentDataSize = ((UInt16)(dwCompressedSize));
                    }
                    // Builds the segment and shrinks it until the frame fits: a build failure
                    // removes 16 bytes, an oversize frame removes the excess, so a 4120-byte frame
                    // against a 4105 limit cuts the segment by 15.
                    while (true)
                    {
                        bValue = new Byte[wSegmentDataSize];
                        Buffer.BlockCopy(bWriteBuffer, ((Int32)dwTransferred), bValue, 0, wSegmentDataSize);
                        bFormat = (byte)DtTp;
                        if (bFormat >= XDataAttributes.strDataType.Length)
                        {
                            bFormat = 0;
                        }
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.DATA, bValue, Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), bOutputBuffer, true);
                        bValue = null;
                        if (0 == wOutputDataSize)
                        {
                            // Rebuilds inside this loop run with sequence increment off; the flag
                            // is set again once a frame fits.
                            fcfrm.blIncrementSequenceNumber = (false);
                            wSegmentDataSize -= (16);
                            continue;
                        }
                        if (wOutputDataSize > wForceComBufferSize)
                        {
                            fcfrm.blIncrementSequenceNumber = (false);
                            wSegmentDataSize = ((UInt16)(wSegmentDataSize - (wOutputDataSize - wForceComBufferSize)));
                            continue;
                        }
                        break;
                    }
                    fcfrm.blIncrementSequenceNumber = (true);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.EndTransaction:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.TRANS_END, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.AbortTransaction:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.TRANS_ABORT, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.EndSession:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.STOP_SES, Encoding.ASCII.GetBytes(DataAttributes.strKeepConnection), null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                    }
                    break;
                case ChannelState.EndConnect:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.CON_TER, null, null, bOutputBuffer, false);
                    // CON_TER gets only 10 s and a single attempt for its reply before the channel
                    // disconnects anyway.
                    i64WaitTime = (DateTime.Now.Ticks + Channel.ENDCONNECT_TIMEOUT_TICK); // EndConnect
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = (1);
                    }
                    break;
                case ChannelState.Disconnect:
                    // Disconnect and Clear drop the transport, codes, keys and buffers; the
                    // channel then returns to Ready with Disconnected.
                    Disconnect();
                    Clear();
                    i64WaitTime = 0;
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    SetLastResult(LastResult.Disconnected);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                    break;
                // Resting states disarm all deadlines and the retry counter.
                case ChannelState.Ready:
                case ChannelState.WaitSession:
                case ChannelState.Answer:
                case ChannelState.Stop:
                default:
                    i64WaitTime = 0;
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
            }

        }

        /// <summary>
        /// Response-deadline handling for the loopback peer, which never resends its replies.
        /// </summary>
        private void LoopBackWaitTimeoutHandler()
        {
            switch (ChnnlState)
            {
                case ChannelState.Send:
                    if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                    {
                        SetLastResult(LastResult.Timeout);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                    }
                    else
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Send);
                    }
                    break;
                // WaitSession checks the link every second: a dropped link is listened for again
                // while blLoopBackListenerReConnect is set, otherwise the channel disconnects; a
                // live link stays in WaitSession.
                case ChannelState.WaitSession:
                case ChannelState.Answer:
                    // In Answer with result value 149 the peer moves on to Session instead.
                    if ((ChannelState.Answer == ChnnlState) && (149 == bLastResult))
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                        break;
                    }
                    if (!IsConnected())
                    {
                        SetLastResult(LastResult.ConnectionLost);
                        if (blLoopBackListenerReConnect)
                        {
                            Disconnect();
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitConnect);
                            break;
                        }
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                        break;
                    }
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                    break;
                // A session with no frame from the caller for 240 s is dropped with Timeout.
                case ChannelState.Session:
                    SetLastResult(LastResult.Timeout);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    break;
                // An unanswered reply or transfer step returns the peer to Session without
                // retrying.
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    break;
                case ChannelState.EndConnect:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// State-deadline handling for the loopback peer.
        /// </summary>
        private void LoopBackStateTimeoutHandler()
        {
            switch (ChnnlState)
            {
                // Connection setup that outlasts its deadline returns straight to Ready with
                // Timeout.
                case ChannelState.BeginSend:
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                    SetLastResult(LastResult.Timeout);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                    break;
                // Stores Timeout, then goes back to WaitSession unless the stored result value is
                // 149, in which case it disconnects.
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.Authentication:
                case ChannelState.Session:
                case ChannelState.Answer:
                    SetLastResult(LastResult.Timeout);
                    if (149 != bLastResult)
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                    }
                    else
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    }
                    break;
                // A transfer that outlasts its deadline ends the connection through EndConnect
                // with Timeout.
                case ChannelState.Supervision:
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                case ChannelState.EndSession:
                    SetLastResult(LastResult.Timeout);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the idle deadline armed on entering Session.
        /// </summary>
        private void LoopBackExtraTimeoutHandler()
        {
            switch (ChnnlState)
            {
                // Ten minutes without a request leaves the session and ends the connection through
                // EndConnect with Timeout.
                case ChannelState.Session:
                case ChannelState.Supervision:
                    SetLastResult(LastResult.Timeout);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In loopback mode progress follows write completion: once the peer's reply has gone out,
        /// this decides the next state.
        /// </summary>
        private void LoopBackWriteCompletHandler()
        {
            switch (ChnnlState)
            {
                // These states wait for the caller's next frame, so only the response deadline is
                // cleared.
                case ChannelState.BeginSession:
                case ChannelState.KeyExchange:
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                case ChannelState.WriteTransaction:
                    i64WaitTime = 0;
                    break;
                case ChannelState.Authentication:
                    // After a DUH for a wrong code the peer keeps waiting for another AUTHENT.
                    if ((byte)LastResult.InvalidPassword == bLastResult)
                    {
                        i64WaitTime = 0;
                        break;
                    }
                    // The ACK has gone out, so the session is open; the connected result names the
                    // accepted code as on the calling side.
                    i64StateTime = 0;
                    if ((1 < strCode.Length) && (9 > i32CurrentCodeIndex))
                    {
                        SetLastResult((LastResult)((Byte)((Byte)LastResult.ConnectedCode1 + i32CurrentCodeIndex)));
                    }
                    else
                    {
                        SetLastResult(LastResult.Connected);
                    }
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    break;
                case ChannelState.Answer:
                    // Results 149, 147 and 148 keep the connection but leave the session; 160
                    // disconnects; anything else returns to Session.
                    if ((149 == bLastResult) || (147 == bLastResult) || (148 == bLastResult))
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                        break;
                    }
                    if (160 == bLastResult)
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                        break;
                    }
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    break;
                case ChannelState.Supervision:
                case ChannelState.AbortTransaction:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    break;
                case ChannelState.Read:
                case ChannelState.EndTransaction:
                    // The single DATA reply or the final TRANS_END has gone out, so the read
                    // counts as complete with the full response length.
                    dwTransferred = dwReadDataSize;
                    bReadBuffer = null;
                    SetLastResult(LastResult.Success);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    break;
                case ChannelState.Write:
                    SetLastResult(LastResult.Success);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Session);
                    break;
                // STOP_SES handled: wait for a new SES_REQ on the same connection.
                case ChannelState.EndSession:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                    break;
                case ChannelState.EndConnect:
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Disconnect);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Acts on a valid frame for the loopback peer: answers session setup, key exchange and
        /// authentication, serves DATA_REQ from response files and stores written data in files.
        /// </summary>
        private void LoopBackReadCompletHandler()
        {
            UInt16 wIndex = 0; UInt16 wBufferSize = 0; int iIndex = 0; String strText = String.Empty;
            switch (ChnnlState)
            {
                case ChannelState.Send:
                    switch (FrmTp)
                    {
                        // An ACK carrying KeepConnection turns this side into the answering peer
                        // on the same connection: it stops being master and waits for the caller's
                        // SES_REQ instead of disconnecting.
                        case FrameType.ACK:
                            SetLastResult(LastResult.Sent);
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strPairCode, false);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.PairCode, bData, (UInt16)iIndex, (UInt16)(DataAttributes.strPairCode.Length + 6));
                            }
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strPanelID, false);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.PanelID, bData, (UInt16)iIndex, (UInt16)(DataAttributes.strPanelID.Length + 16));
                            }
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strKeepConnection, true);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.KeepConnection);
                                // With the reconnect flag cleared, a dropped link disconnects
                                // instead of listening again.
                                blLoopBackListenerReConnect = false;
                                fcfrm.blMaster = false;
                                fcfrm.blIncrementSequenceNumber = fcfrm.blMaster;
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                                break;
                            }
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            break;
                        case FrameType.DUH:
                            SetLastResult(ParseDUHReason(bData), bXData, 0, (UInt16)bXData.Length);
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strKeepConnection, true);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.KeepConnection);
                                blLoopBackListenerReConnect = false;
                                fcfrm.blMaster = false;
                                fcfrm.blIncrementSequenceNumber = fcfrm.blMaster;
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WaitSession);
                                break;
                            }
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            break;
                        case FrameType.NAK:
                            SetLastResult(LastResult.InvalidTimeStamp);
                            iIndex = IndexOfDataAttributes(bData, DataAttributes.strKeepConnection, true);
                            if (-1 < iIndex)
                            {
                                SetLastResult(LastResult.KeepConnection);
                            }
                            if ((0 == wRetryCounter) || (0 == (--wRetryCounter)))
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            }
                            else
                            {
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Send);
                            }
                            break;
                        default:
                            SetLastResult(LastResult.Error);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSend);
                            break;
                    }
                    break;
                // While waiting, announcement frames are answered through Answer with a result
                // naming what arrived, and SES_REQ starts a session.
                case ChannelState.WaitConnect:
                case ChannelState.WaitSession:
                    switch (FrmTp)
                    {
                        case FrameType.ADM_CID:
                        case FrameType.NULL:
                            SetLastResult(LastResult.Success);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                            break;
                        case FrameType.PAIR:
                            SetLastResult(LastResult.PairSuccess);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                            break;
                        case FrameType.UNPAIR:
                            SetLastResult(LastResult.UnPairSuccess);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                            break;
                        case FrameType.CON_REQ:
                            SetLastResult(LastResult.ConnectionRequest);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                            break;
                        case FrameType.CON_TER:
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                            break;
                        case FrameType.SES_REQ:
                            // A short SES_REQ, a wrong application type, a newer version or a
                            // buffer under 94 bytes ends the connection through EndConnect, which
                            // reports the result.
                            if ((bData == null) || (bData.Length < 7))
                            {
                                SetLastResult(LastResult.InvalidFrame);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                                break;
                            }
                            wIndex = 0;
                            if ((byte)AppType != bData[wIndex])
                            {
                                SetLastResult(LastResult.InvalidAppType);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                                break;
                            }
                            wIndex++;
                            wForceComVersion = BitConverter.ToUInt16(bData, wIndex);
                            wIndex += 2;
                            if (wForceComVersion > FORCECOM_VERSION)
                            {
                                SetLastResult(LastResult.InvalidVersion);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                                break;
                            }
                            wIndex += 2;
                            wBufferSize = BitConverter.ToUInt16(bData, wIndex);
                            if (94 > wBufferSize)
                            {
                                SetLastResult(LastResult.BufferTooSmall);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                                break;
                            }
                            // Adopts the smaller buffer size before replying with SES_RES.
                            wForceComBufferSize = Math.Min(wForceComBufferSize, wBufferSize);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.BeginSession);
                            break;
                        default:
                            SetLastResult(LastResult.InvalidFrame);
                            break;
                    }
                    break;
                case ChannelState.BeginSession:
                    // Any frame other than MAST_KEY is handled as in WaitSession.
                    if (FrameType.MAST_KEY != FrmTp)
                    {
                        goto case ChannelState.WaitSession;
                    }
                    // MAST_KEY must hold 52 bytes: for each half, p (8), g (4) and the caller's
                    // value (8), each after a 16-bit length checked in that order.
                    if ((bData == null) || (bData.Length < 52))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex = 0;
                    if (8 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex += 2;
                    // Kept in fields because the KeyExchange entry action uses them to build the
                    // reply and derive the key.
                    bKeyExchange_p1 = new Byte[8];
                    Buffer.BlockCopy(bData, wIndex, bKeyExchange_p1, 0, 8);
                    wIndex += 8;
                    if (4 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex += 2;
                    bKeyExchange_g1 = new Byte[4];
                    Buffer.BlockCopy(bData, wIndex, bKeyExchange_g1, 0, 4);
                    wIndex += 4;
                    if (8 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex += 2;
                    bKeyExchange_a1 = new Byte[8];
                    Buffer.BlockCopy(bData, wIndex, bKeyExchange_a1, 0, 8);
                    wIndex += 8;
                    if (8 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex += 2;
                    bKeyExchange_p2 = new Byte[8];
                    Buffer.BlockCopy(bData, wIndex, bKeyExchange_p2, 0, 8);
                    wIndex += 8;
                    if (4 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex += 2;
                    bKeyExchange_g2 = new Byte[4];
                    Buffer.BlockCopy(bData, wIndex, bKeyExchange_g2, 0, 4);
                    wIndex += 4;
                    if (8 != BitConverter.ToUInt16(bData, wIndex))
                    {
                        SetLastResult(LastResult.InvalidFrame);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    wIndex += 2;
                    bKeyExchange_a2 = new Byte[8];
                    Buffer.BlockCopy(bData, wIndex, bKeyExchange_a2, 0, 8);
                    wIndex += 8;
                    // Authentication starts from the first code.
                    i32CurrentCodeIndex = 0;
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.KeyExchange);
                    break;
                case ChannelState.KeyExchange:
                    // A repeated MAST_KEY restarts the key exchange; other frames are handled as
                    // in WaitSession.
                    if (FrameType.AUTHENT != FrmTp)
                    {
                        if (FrameType.MAST_KEY != FrmTp)
                        {
                            goto case ChannelState.WaitSession;
                        }
                        goto case ChannelState.BeginSession;
                    }
                    // The AUTHENT data is compared as ASCII text with each stored code.
                    strText = Encoding.ASCII.GetString(bData, 0, bData.Length);
                    for (iIndex = 0; iIndex < strCode.Length; iIndex++)
                    {
                        if (String.Equals(strText, strCode[iIndex]))
                        {
                            break;
                        }
                    }
                    // Unknown code: the index advances and a DUH goes out through Authentication
                    // until the index reaches the list length, after which the connection ends.
                    if (iIndex == strCode.Length)
                    {
                        SetLastResult(LastResult.InvalidPassword);
                        if (i32CurrentCodeIndex < strCode.Length)
                        {
                            i32CurrentCodeIndex++;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Authentication);
                            break;
                        }
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                        break;
                    }
                    SetLastResult(LastResult.None);
                    // The matching code's index is kept so the connected result can name it.
                    i32CurrentCodeIndex = iIndex;
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Authentication);
                    break;
                case ChannelState.Authentication:
                    // After a rejected code the next AUTHENT is handled like the first.
                    if ((byte)LastResult.InvalidPassword == bLastResult)
                    {
                        goto case ChannelState.KeyExchange;
                    }
                    goto case ChannelState.Session;
                case ChannelState.Session:
                    switch (FrmTp)
                    {
                        // Keep-alive and operation frames are acknowledged through Supervision.
                        case FrameType.OPERATION:
                        case FrameType.NULL:
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Supervision);
                            break;
                        // A data request is answered from a response file; the request's data type
                        // sets the attribute of the reply.
                        case FrameType.DATA_REQ:
                            dwTransferred = 0;
                            dwReadDataSize = 0;
                            wSegmentDataSize = 0;
                            // With no more than 88 bytes of buffer there is no room for data, so
                            // the request is refused.
                            if (wForceComBufferSize <= 88)
                            {
                                SetLastResult(LastResult.BufferTooSmall);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                                break;
                            }
                            bReadBuffer = LoopBackGetDataReqData(bData, bXData);
                            if (bReadBuffer == null)
                            {
                                LoopBackWriteToFile(Path.Combine(ForceComManager.strAppDirectory, "LoopBackForceCom.Received.request.fail"), bData);
                                strText = "Fail Get DATA-REQ Data from File";
                                SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(strText), 0, (UInt16)(strText.Length));
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                                break;
                            }
                            wSegmentDataSize = 0;
                            dwTransferred = 0;
                            dwReadDataSize = ((UInt16)bReadBuffer.Length);
                            if (0 == dwReadDataSize)
                            {
                                bReadBuffer = null;
                                SetLastResult(LastResult.BufferTooSmall);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                                break;
                            }
                            DtTp = ParseDataType(bXData);
                            // A response that fits one frame with at least 88 bytes to spare goes
                            // as a single DATA; otherwise it is sent as a transaction. The trial
                            // build writes into bOutputBuffer, which the next entry action
                            // overwrites.
                            if (((Int32)(wForceComBufferSize - dwReadDataSize) >= 88) &&
                                (wForceComBufferSize >= fcfrm.BuildFrame(FrameType.DATA, bReadBuffer, Encoding.ASCII.GetBytes(XDataAttributes.strDataType[(byte)DtTp]), bOutputBuffer, false)))
                            {
                                SetLastResult(LastResult.Read);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Read);
                                break;
                            }
                            SetLastResult(LastResult.Read);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.StartTransaction);
                            break;
                        case FrameType.DATA:
                            // Single-frame write: acknowledged through Write and saved to the
                            // write file.
                            dwTransferred = ((UInt16)bData.Length);
                            DtTp = ParseDataType(bXData);
                            SetLastResult(LastResult.Write);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Write);
                            LoopBackWriteToFile(Path.Combine(ForceComManager.strAppDirectory, "LoopBackForceCom.write"), bData);
                            break;
                        case FrameType.TRANS_STRT:
                            if (wForceComBufferSize <= 88)
                            {
                                SetLastResult(LastResult.BufferTooSmall);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                                break;
                            }
                            // Same length parsing as the calling side; the peer also refuses sizes
                            // above 0xFFFFFF, the largest six-digit hex value.
                            wIndex = ((UInt16)Encoding.ASCII.GetString(bXData).IndexOf(XDataAttributes.strTransactionLength));
                            if (0xFFFFU == wIndex)
                            {
                                SetLastResult(LastResult.ParameterError);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                                break;
                            }
                            wIndex += ((UInt16)XDataAttributes.strTransactionLength.Length);
                            iIndex = Array.IndexOf(bXData, (byte)0x3B /* ; */, wIndex);
                            iIndex = (iIndex == (-1)) ? (bXData.Length - wIndex) : (iIndex - wIndex);
                            dwTransactionDataSize = ForceComDataExtension.ToBinary(dwTransactionDataSize, bXData, wIndex, (ushort)iIndex, NumberStyles.HexNumber);
                            if ((0 == dwTransactionDataSize) || (0xFFFFFFU < dwTransactionDataSize))
                            {
                                SetLastResult(LastResult.ParameterError);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                                break;
                            }
                            DtTp = ParseDataType(bXData);
                            CmprssnMd = ParseCompressionMode(bXData);
                            SetLastResult(LastResult.Write);
                            // The receive buffer is sized from the announced length, and the
                            // current sequence number is recorded to follow the segments.
                            bWriteBuffer = new Byte[dwTransactionDataSize];
                            dwTransferred = 0;
                            wTransactionSequence = fcfrm.wSequenceNumber;
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WriteTransaction);
                            break;
                        case FrameType.CON_TER:
                            SetLastResult(LastResult.ConnectionTerminated);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndConnect);
                            break;
                        // EndSession answers with ACK or STOP_SES depending on the stored result
                        // value.
                        case FrameType.STOP_SES:
                            SetLastResult(LastResult.SessionStopped);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSession);
                            break;
                        default:
                            break;
                    }
                    break;
                case ChannelState.Read:
                case ChannelState.Write:
                case ChannelState.EndTransaction:
                case ChannelState.AbortTransaction:
                    // During a reply STOP_SES ends the session; other frames are handled as in
                    // WaitSession.
                    if (FrameType.STOP_SES == FrmTp)
                    {
                        SetLastResult(LastResult.SessionStopped);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndSession);
                        break;
                    }
                    goto case ChannelState.WaitSession;
                case ChannelState.StartTransaction:
                case ChannelState.ReadTransaction:
                    // Each GET_NEXT asks for the next segment of the response.
                    if (FrameType.GET_NEXT == FrmTp)
                    {
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.ReadTransaction);
                        break;
                    }
                    if (FrameType.TRANS_ABORT == FrmTp)
                    {
                        SetLastResult(LastResult.TransactionAborted);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                        break;
                    }
                    // Other frames pass through the Authentication case on to the Session
                    // handling.
                    goto case ChannelState.Authentication;
                case ChannelState.WriteTransaction:
                    if (FrameType.DATA == FrmTp)
                    {
                        // Incoming segments are appended to the buffer sized from TRANS_STRT;
                        // overflow or a change of data type aborts.
                        if ((dwTransferred + bData.Length) > dwTransactionDataSize)
                        {
                            dwTransferred = 0;
                            SetLastResult(LastResult.BufferOverflow);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                        }
                        else if (DtTp != ParseDataType(bXData))
                        {
                            dwTransferred = 0;
                            SetLastResult(LastResult.ParameterError);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.AbortTransaction);
                        }
                        else
                        {
                            Buffer.BlockCopy(bData, 0, bWriteBuffer, ((Int32)dwTransferred), bData.Length);
                            dwTransferred += ((UInt32)bData.Length);
                            TransactionProgress();
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.WriteTransaction);
                        }
                    }
                    else if (FrameType.TRANS_END == FrmTp)
                    {
                        if (dwTransferred != dwTransactionDataSize)
                        {
                            dwTransferred = 0;
                            SetLastResult(LastResult.Error);
                            SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                            break;
                        }
                        // Block data is stored as received; other types are decompressed when the
                        // transaction announced LZ77.
                        if (DataType.Block != DtTp)
                        {
                            switch (CmprssnMd)
                            {
                                case CompressionMode.LZ77:
                                    dwTransferred = ForceComData.LZDecompress(ref bWriteBuffer, new UInt32(), dwTransactionDataSize);
                                    break;
                                case CompressionMode.None:
                                default:
                                    dwTransferred = dwTransactionDataSize;
                                    break;
                            }
                            if (0 == dwTransferred)
                            {
                                SetLastResult(LastResult.Error);
                                SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                                break;
                            }
                        }
                        SetLastResult(LastResult.Success);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                        // Block data is saved to the .frmwr file and other data to the .write file
                        // in the application directory.
                        if (DataType.Block == DtTp)
                        {
                            LoopBackWriteToFile(Path.Combine(ForceComManager.strAppDirectory, "LoopBackForceCom.frmwr"), bWriteBuffer);
                        }
                        else
                        {
                            LoopBackWriteToFile(Path.Combine(ForceComManager.strAppDirectory, "LoopBackForceCom.write"), bWriteBuffer);
                        }
                    }
                    else if (FrameType.TRANS_ABORT == FrmTp)
                    {
                        SetLastResult(LastResult.TransactionAborted);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                    }
                    else
                    {
                        goto case ChannelState.Authentication;
                    }
                    break;
                case ChannelState.Ready:
                case ChannelState.BeginSend:
                case ChannelState.EndSend:
                case ChannelState.BeginConnect:
                case ChannelState.Answer:
                case ChannelState.Supervision:
                case ChannelState.EndSession:
                case ChannelState.EndConnect:
                case ChannelState.Disconnect:
                case ChannelState.Stop:
                default:
                    break;
            }
        }

        /// <summary>
        /// Entry actions of each state for the loopback peer: build the reply frame, start
        /// listening or connecting and arm the deadlines. The retry counter is cleared on entry in
        /// most states, so the peer does not resend.
        /// </summary>
        private void LoopBackChnnlStateChangedHandler()
        {
            Byte bFormat = 0; UInt16 wIndex = 0; UInt32 dwCompressedSize = 0; Byte[] bValue = null; Byte[] bValue2 = null;
            switch (ChnnlState)
            {
                case ChannelState.Ready:
                case ChannelState.Stop:
                    i64WaitTime = 0;
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.BeginSend:
                    // A one-shot send works as on the calling side.
                    if (BeginConnect(new AsyncCallback(SendConnectCallback), null) == null)
                    {
                        SetLastResult(LastResult.Error);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                        break;
                    }
                    i64WaitTime = 0;
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.WaitSession:
                    // A 1 s response deadline makes LoopBackWaitTimeoutHandler check the link once
                    // a second while no frame arrives.
                    i64WaitTime = (DateTime.Now.Ticks + Channel.ONESEC_IN100NANO);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.BeginConnect:
                case ChannelState.WaitConnect:
                    // Loopback listens even in BeginConnect and allows a full hour for an incoming
                    // connection.
                    if (BeginAccept(new AsyncCallback(AcceptCallback), null) == null)
                    {
                        SetLastResult(LastResult.Error);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                        break;
                    }
                    i64WaitTime = 0;
                    i64StateTime = (DateTime.Now.Ticks + Channel.CONNECTION_TIMEOUT_TICK);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.Send:
                    // A resend copies the stored frame into the output buffer and rebuilds it
                    // there.
                    if (0 == wRetryCounter)
                    {
                        wRetryCounter = wRetryNumber;
                        Buffer.BlockCopy(bSend, 0, bOutputBuffer, 0, bSend.Length);
                        wOutputDataSize = ((UInt16)(bSend.Length));
                    }
                    else
                    {
                        Buffer.BlockCopy(bSend, 0, bOutputBuffer, 0, bSend.Length);
                        wOutputDataSize = fcfrm.RebuildFrame(bOutputBuffer);
                        if (0 == wOutputDataSize)
                        {
                            SetLastResult(LastResult.Error);
                            goto case ChannelState.EndSend;
                        }
                    }
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    break;
                case ChannelState.EndSend:
                    bSend = null;
                    // A loopback send always disconnects at the end, EXTERNAL channels included.
                    Disconnect();
                    i64WaitTime = 0;
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    SetLastResult(LastResult.Disconnected);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                    break;
                case ChannelState.BeginSession:
                    // SES_RES mirrors SES_REQ but writes 0 in the slot where the caller writes 5.
                    bValue = new byte[7];
                    wIndex = 0;
                    bValue[wIndex] = ((byte)AppType);
                    wIndex++;
                    bValue[wIndex] = 1;
                    wIndex++;
                    bValue[wIndex] = 0;
                    wIndex++;
                    bValue[wIndex] = 0;
                    wIndex++;
                    bValue[wIndex] = 0;
                    wIndex++;
                    bValue[wIndex] = ((byte)(wForceComBufferSize & 0xFFu));
                    wIndex++;
                    bValue[wIndex] = ((byte)((wForceComBufferSize & 0xFF00u) >> 8));
                    wIndex++;
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.SES_RES, bValue, null, bOutputBuffer, false);
                    bValue = null;
                    // Both deadlines run: the caller must send MAST_KEY within the response
                    // timeout and setup must finish within 240 s.
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.KeyExchange:
                    // SLAVE_KEY is two length-prefixed 8-byte values, 20 bytes, one per half of
                    // the exchange.
                    bValue2 = new Byte[(8 + 2) * 2];
                    wIndex = 0;
                    bValue = new Byte[8];
                    bKeyExchange_b1 = new Byte[8];
                    // For each half one call produces the value returned to the caller and a
                    // second derives a key half from the caller's value; the first half goes into
                    // fcfrm.bAESKey, the second into its bytes 8 to 15.
                    ForceComData.DiffieHellmanKeyExchange(bKeyExchange_g1, bKeyExchange_p1, bKeyExchange_b1, bValue);
                    bValue2[wIndex] = 8;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bValue, 0, bValue2, wIndex, 8);
                    wIndex += 8;
                    ForceComData.DiffieHellmanKeyExchange(bKeyExchange_a1, bKeyExchange_p1, bKeyExchange_b1, fcfrm.bAESKey);
                    bValue = new Byte[8];
                    bKeyExchange_b2 = new Byte[8];
                    ForceComData.DiffieHellmanKeyExchange(bKeyExchange_g2, bKeyExchange_p2, bKeyExchange_b2, bValue);
                    bValue2[wIndex] = 8;
                    wIndex++;
                    bValue2[wIndex] = 0;
                    wIndex++;
                    Buffer.BlockCopy(bValue, 0, bValue2, wIndex, 8);
                    wIndex += 8;
                    ForceComData.DiffieHellmanKeyExchange(bKeyExchange_a2, bKeyExchange_p2, bKeyExchange_b2, bValue);
                    Buffer.BlockCopy(bValue, 0, fcfrm.bAESKey, 8, 8);
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.SLAVE_KEY, bValue2, null, bOutputBuffer, false);
                    bValue = null; bValue2 = null;
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.Authentication:
                    // Replies DUH with the result code and name for a rejected code, ACK
                    // otherwise; write completion then decides the next state.
                    if ((byte)LastResult.InvalidPassword == bLastResult)
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.DUH, Encoding.ASCII.GetBytes(bLastResult.ToString("D")), Encoding.ASCII.GetBytes(Enum.GetName(typeof(LastResult), bLastResult)), bOutputBuffer, false);
                    }
                    else
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, null, null, bOutputBuffer, false);
                    }
                    i64StateTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.Session:
                    // A session allows 240 s between frames, 30 min in total and 10 min idle; the
                    // last two are armed only when not already running, so returning from a
                    // request does not restart the session limit.
                    i64WaitTime = (DateTime.Now.Ticks + Channel.STATE_TIMEOUT_TICK);
                    if (0 == i64StateTime)
                    {
                        i64StateTime = (DateTime.Now.Ticks + Channel.SESSION_TIMEOUT_TICK);
                    }
                    if (0 == i64ExtraTime)
                    {
                        i64ExtraTime = (DateTime.Now.Ticks + Channel.SESSIONIDLE_TIMEOUT_TICK);
                    }
                    wRetryCounter = 0;
                    break;
                case ChannelState.Supervision:
                    // Keep-alives and operations get a plain ACK; the idle and session deadlines
                    // keep running.
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    wRetryCounter = 0;
                    break;
                case ChannelState.Read:
                    dwTransferred = 0;
                    // Single-frame reply with the whole response; whether it fits was decided in
                    // the Session case.
                    wSegmentDataSize = ((UInt16)dwReadDataSize);
                    bValue = new Byte[wSegmentDataSize];
                    Buffer.BlockCopy(bReadBuffer, 0, bValue, 0, ((Int32)dwReadDataSize));
                    bFormat = (byte)DtTp;
                    if (bFormat >= XDataAttributes.strDataType.Length)
                    {
                        bFormat = 0;
                    }
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.DATA, bValue, Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), bOutputBuffer, false);
                    bValue = null;
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.StartTransaction:
                    dwTransferred = 0;
                    wSegmentDataSize = 0;
                    switch (CmprssnMd)
                    {
                        case CompressionMode.LZ77:
                            // Response data is compressed in place according to CmprssnMd before
                            // its size is announced.
                            dwTransactionDataSize = ForceComData.LZCompress(ref bReadBuffer, new UInt32(), dwReadDataSize);
                            break;
                        case CompressionMode.None:
                        default:
                            dwTransactionDataSize = dwReadDataSize;
                            break;
                    }
                    if (0 == dwTransactionDataSize)
                    {
                        SetLastResult(LastResult.Error);
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Answer);
                        break;
                    }
                    bFormat = ((byte)(DtTp));
                    if (bFormat >= XDataAttributes.strDataType.Length)
                    {
                        bFormat = 0;
                    }
                    switch ((CmprssnMd))
                    {
                        case CompressionMode.LZ77:
                            dwCompressedSize = ((UInt32)(XDataAttributes.strTransactionLength.Length + 6 + 1 + 1 + XDataAttributes.strTransactionCompressionMode.Length + XDataAttributes.strDataType[bFormat].Length));
                            break;
                        case CompressionMode.None:
                        default:
                            dwCompressedSize = ((UInt32)(XDataAttributes.strTransactionLength.Length + 6 + 1 + XDataAttributes.strDataType[bFormat].Length));
                            break;
                    }
                    wIndex = 0;
                    bValue = new Byte[dwCompressedSize];
                    Buffer.BlockCopy(Encoding.ASCII.GetBytes(XDataAttributes.strTransactionLength), 0, bValue, ((Int32)wIndex), (XDataAttributes.strTransactionLength.Length));
                    wIndex = ((UInt16)(wIndex + XDataAttributes.strTransactionLength.Length));
                    Buffer.BlockCopy(ForceComDataExtension.ToASCII(dwTransactionDataSize, "X6"), 0, bValue, ((Int32)wIndex), 6);
                    wIndex += 6;
                    bValue[wIndex] = 0x3B; // ;
                    wIndex++;
                    Buffer.BlockCopy(Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), 0, bValue, ((Int32)wIndex), (XDataAttributes.strDataType[bFormat].Length));
                    wIndex = ((UInt16)(wIndex + XDataAttributes.strDataType[bFormat].Length));
                    // The sequence number at TRANS_STRT is the base for counting GET_NEXT
                    // requests.
                    wTransactionSequence = fcfrm.wSequenceNumber;
                    switch ((CmprssnMd))
                    {
                        case CompressionMode.LZ77:
                            bValue[wIndex] = 0x3B; // ;
                            wIndex++;
                            Buffer.BlockCopy(Encoding.ASCII.GetBytes(XDataAttributes.strTransactionCompressionMode), 0, bValue, ((Int32)wIndex), (XDataAttributes.strTransactionCompressionMode.Length));
                            wIndex = ((UInt16)(wIndex + XDataAttributes.strTransactionCompressionMode.Length));
                            break;
                    }
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.TRANS_STRT, null, bValue, bOutputBuffer, false);
                    bValue = null;
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.ReadTransaction:
                    if (dwTransferred == dwTransactionDataSize)
                    {
                        i64WaitTime = 0;
                        i64ExtraTime = 0;
                        wRetryCounter = 0;
                        SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.EndTransaction);
                        break;
                    }
                    // A GET_NEXT that advanced the sequence by exactly one confirms the last
                    // segment, which then counts as sent; otherwise the same segment is built
                    // again.
                    if ((wTransactionSequence + 1) == fcfrm.wSequenceNumber)
                    {
                        wTransactionSequence = fcfrm.wSequenceNumber;
                        dwTransferred += wSegmentDataSize;
                    }
                    dwCompressedSize = (dwTransactionDataSize - dwTransferred);
                    wSegmentDataSize = ((UInt16)(wForceComBufferSize - 88));
                    if (wSegmentDataSize > dwCompressedSize)
                    {
                        wSegmentDataSize = ((UInt16)(dwCompressedSize));
                    }
                    while (true)
                    {
                        bValue = new Byte[wSegmentDataSize];
                        Buffer.BlockCopy(bReadBuffer, ((Int32)dwTransferred), bValue, 0, wSegmentDataSize);
                        bFormat = (byte)DtTp;
                        if (bFormat >= XDataAttributes.strDataType.Length)
                        {
                            bFormat = 0;
                        }
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.DATA, bValue, Encoding.ASCII.GetBytes(XDataAttributes.strDataType[bFormat]), bOutputBuffer, true);
                        bValue = null;
                        if (0 == wOutputDataSize)
                        {
                            // Same shrinking loop as the calling side's WriteTransaction.
                            wSegmentDataSize -= (16);
                            continue;
                        }
                        if (wOutputDataSize > wForceComBufferSize)
                        {
                            wSegmentDataSize = ((UInt16)(wSegmentDataSize - (wOutputDataSize - wForceComBufferSize)));
                            continue;
                        }
                        break;
                    }
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.EndTransaction:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.TRANS_END, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.AbortTransaction:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.TRANS_ABORT, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.EndSession:
                    // Result value 159 answers with ACK, any other with STOP_SES; both carry the
                    // keep-connection attribute.
                    if (159 == bLastResult)
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, Encoding.ASCII.GetBytes(DataAttributes.strKeepConnection), null, bOutputBuffer, false);
                    }
                    else
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.STOP_SES, Encoding.ASCII.GetBytes(DataAttributes.strKeepConnection), null, bOutputBuffer, false);
                    }
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.EndConnect:
                    // Result values 129 and 163 send CON_TER and 160 sends ACK, EXTERNAL channels
                    // adding the keep-connection attribute; other results continue in Answer with
                    // the state deadline cleared.
                    if ((129 == bLastResult) || (163 == bLastResult))
                    {
                        if (ChannelType.EXTERNAL == ChnnlType)
                        {
                            wOutputDataSize = fcfrm.BuildFrame(FrameType.CON_TER, Encoding.ASCII.GetBytes(DataAttributes.strKeepConnection), null, bOutputBuffer, false);
                        }
                        else
                        {
                            wOutputDataSize = fcfrm.BuildFrame(FrameType.CON_TER, null, null, bOutputBuffer, false);
                        }
                        i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                        i64StateTime = 0;
                        i64ExtraTime = 0;
                        wRetryCounter = 0;
                        break;
                    }
                    if (160 == bLastResult)
                    {
                        if (ChannelType.EXTERNAL == ChnnlType)
                        {
                            wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, Encoding.ASCII.GetBytes(DataAttributes.strKeepConnection), null, bOutputBuffer, false);
                        }
                        else
                        {
                            wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, null, null, bOutputBuffer, false);
                        }
                        i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                        i64StateTime = 0;
                        i64ExtraTime = 0;
                        wRetryCounter = 0;
                        break;
                    }
                    i64StateTime = 0;
                    goto case ChannelState.Answer;
                case ChannelState.Answer:
                    // DUH with code and name for results 1 to 126 that are not None, Success or
                    // the listed values, an empty DUH for other such results, ACK with
                    // keep-connection for 149 and 147, and a plain ACK otherwise.
                    if (((byte)LastResult.None != bLastResult) && ((byte)LastResult.Success != bLastResult)
                        && (149 != bLastResult) && (147 != bLastResult) && (148 != bLastResult) && (160 != bLastResult))
                    {
                        if ((0 < bLastResult) && (0x7F > bLastResult))
                        {
                            wOutputDataSize = fcfrm.BuildFrame(FrameType.DUH, Encoding.ASCII.GetBytes(bLastResult.ToString("D")), Encoding.ASCII.GetBytes(Enum.GetName(typeof(LastResult), bLastResult)), bOutputBuffer, false);
                        }
                        else
                        {
                            wOutputDataSize = fcfrm.BuildFrame(FrameType.DUH, null, null, bOutputBuffer, false);
                        }
                    }
                    else if ((149 == bLastResult) || (147 == bLastResult))
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, Encoding.ASCII.GetBytes(DataAttributes.strKeepConnection), null, bOutputBuffer, false);
                    }
                    else
                    {
                        wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, null, null, bOutputBuffer, false);
                    }
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.Write:
                    wOutputDataSize = fcfrm.BuildFrame(FrameType.ACK, null, null, bOutputBuffer, false);
                    i64WaitTime = (DateTime.Now.Ticks + i64WaitTimeoutTick);
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    break;
                case ChannelState.WriteTransaction:
                    // Records the sequence of the segment just received; each segment gets an ACK
                    // like a single write.
                    if ((wTransactionSequence + 1) == fcfrm.wSequenceNumber)
                    {
                        wTransactionSequence = fcfrm.wSequenceNumber;
                    }
                    goto case ChannelState.Write;
                case ChannelState.Disconnect:
                    Disconnect();
                    Clear();
                    i64WaitTime = 0;
                    i64StateTime = 0;
                    i64ExtraTime = 0;
                    wRetryCounter = 0;
                    SetLastResult(LastResult.Disconnected);
                    SetWaitResultAsync(WaitResult.ChnnlStateChanged, ChannelState.Ready);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Serves a loopback DATA_REQ from files: a 'LoopBackForceCom.*.request' file in the
        /// application directory whose bytes equal the request names the '.response' file with the
        /// same base name, whose bytes are returned; 'LoopBackForceCom.status.request' pairs with
        /// 'LoopBackForceCom.status.response'.
        /// </summary>
        private Byte[] LoopBackGetDataReqData(Byte[] bData, Byte[] bXData)
        {
            String strPath = String.Empty;
            String[] strPathArray = null;
            Byte[] bValue = null;
            // Only Record requests with data and extra data are served.
            if ((bData==null) || (bData.Length==0) || (bXData==null) || (bXData.Length==0) ||
                (DataType.Record != ParseDataType(bXData)))
            {
                return null;
            }
            try
            {
                strPathArray = Directory.GetFiles(ForceComManager.strAppDirectory, "LoopBackForceCom.*.request"); // Target file
                foreach (String strTmpPath in strPathArray)
                {
                    // Files are compared whole in the order the directory lists them; the first
                    // match with an existing response wins, and a match without one is passed
                    // over.
                    if (Enumerable.SequenceEqual(bData, File.ReadAllBytes(strTmpPath)))
                    {
                        strPath = Path.ChangeExtension(strTmpPath, ".response");
                        if (File.Exists(strPath))
                        {
                            bValue = File.ReadAllBytes(strPath);
                            return bValue;
                        }
                    }
                }
                bValue = null;
            }
            catch
            {
                // A file error gives null, which the caller reports as a failed request.
                bValue = null;
            }
            return bValue;
        }

        /// <summary>Set the last result</summary>
        /// <param name="LstRslt">The last result to set up</param>
        /// <param name="bText">The data buffer to add</param>
        /// <param name="wIndex">The index of the databuffer</param>
        /// <param name="wSize">The size of the databuffer</param>
        protected void SetLastResult(LastResult LstRslt, Byte[] bText = null, UInt16 wIndex = 0, UInt16 wSize = 0)
        {
            // Stores the result for WaitChannelState and GetLastResult, then notifies the caller;
            // None is stored without notification and sets the text to null.
            bLastResult = (byte)LstRslt;
            if ((byte)LastResult.None == bLastResult)
            {
                strLastResult = null;
                return;
            }
            // The text is the ASCII slice of bText from wIndex for wSize bytes; a missing or
            // out-of-range slice gives an empty text.
            if ((bText == null) || (0 == wSize) || (wIndex + wSize) > bText.Length)
            {
                strLastResult = string.Empty;
            }
            else
            {
                strLastResult = Encoding.ASCII.GetString(bText, wIndex, wSize);
            }
            // Every stored result other than None signals the event and invokes the callback,
            // Pending included.
            if (CompletionEvent != null)
            {
                CompletionEvent.Set();
            }
            if (CallBack != null)
            {
                // The transferred count reaches the callback only with Success.
                UInt32 dwTransferredSize = ((byte)LastResult.Success == bLastResult) ? dwTransferred : 0;
                CallBack.BeginInvoke(ui32ChnnlID, bLastResult, strLastResult, dwTransferredSize, null, null);
            }
        }

        /// <summary>ParseDataType</summary>
        /// <param name="bXData">exdata of the frame</param>
        /// <returns>DataType</returns>
        private DataType ParseDataType(Byte[] bXData)
        {
            Byte bIndex = 0;
            // Returns the DataType whose name in XDataAttributes.strDataType appears anywhere in
            // the text, testing names in array order; the index is cast to DataType, so the array
            // order must follow the enum, as the builders that index it by (byte)DtTp also
            // require. Empty text or no match gives Record.
            String strFindxx = Encoding.ASCII.GetString(bXData);
            if (String.IsNullOrWhiteSpace(strFindxx))
            {
                return DataType.Record;
            }
            for (bIndex = 0; bIndex < XDataAttributes.strDataType.Length; bIndex++)
            {
                if ((-1 != strFindxx.IndexOf(XDataAttributes.strDataType[bIndex])))
                {
                    return (DataType)bIndex;
                }
            }
            return DataType.Record;
        }

        /// <summary>ParseCompressionMode</summary>
        /// <param name="bXData">exdata of the frame</param>
        /// <returns>CompressionMode</returns>
        private CompressionMode ParseCompressionMode(Byte[] bXData)
        {
            // LZ77 when the compression attribute appears anywhere in the extra data; None
            // otherwise.
            String strFindxx = Encoding.ASCII.GetString(bXData);
            if (String.IsNullOrWhiteSpace(strFindxx) || (-1 == strFindxx.IndexOf(XDataAttributes.strTransactionCompressionMode)))
            {
                return CompressionMode.None;
            }
            return CompressionMode.LZ77;
        }

        /// <summary>IndexOfDataAttributes</summary>
        /// <param name="bData">data of the frame</param>
        /// <param name="strDataAttributes">dataattributes</param>
        /// <param name="blFixedLength">whether the length is fixed or not</param>
        /// <returns>int</returns>
        private int IndexOfDataAttributes(Byte[] bData, String strDataAttributes, Boolean blFixedLength = true)
        {
            // Finds an attribute as a ';'-separated field of the frame data and returns its
            // character index, or -1; only the first occurrence is examined.
            Int32 iIndex = 0;
            String strFind = String.Empty;
            if ((bData == null) || (bData.Length==0) || String.IsNullOrEmpty(strDataAttributes))
            {
                return -1;
            }
            strFind = Encoding.ASCII.GetString(bData);
            iIndex = strFind.IndexOf(strDataAttributes);
            // Not found, or the data is exactly the attribute.
            if ((-1 == iIndex) || (strFind.Length == strDataAttributes.Length))
            {
                return iIndex;
            }
            // At the start it must be followed by ';' when blFixedLength is set; otherwise it may
            // be the prefix of a longer field, such as a name followed by its value.
            if (0 == iIndex)
            {
                if (blFixedLength && (0x3B /* ; */ != bData[strDataAttributes.Length]))
                {
                    return -1;
                }
                return iIndex;
            }
            else if ((iIndex + strDataAttributes.Length) == strFind.Length)
            {
                // At the very end it must follow a ';'.
                if (0x3B /* ; */ != bData[iIndex - 1])
                {
                    return -1;
                }
                return iIndex;
            }
            // In the middle it must follow a ';' and, when fixed, be followed by one: seeking 'K',
            // 'A;K;B' gives 2, while 'A;KX;B' gives -1 when fixed and 2 when not.
            if ((0x3B /* ; */ != bData[iIndex - 1]) ||
                (blFixedLength && (0x3B /* ; */ != bData[iIndex + strDataAttributes.Length])))
            {
                return -1;
            }
            return iIndex;
        }

        /// <summary>ParseDUHReason</summary>
        /// <param name="bData">data of the frame</param>
        /// <returns>LastResult</returns>
        private LastResult ParseDUHReason(Byte[] bData)
        {
            // Reads the decimal reason before the first ';' of a DUH's data: '23;text' gives 23
            // when that is a defined LastResult; empty data, a non-number or an undefined value
            // gives Error.
            Byte bReason = 0;
            int iIndex = 0;
            String strReason = String.Empty;
            if ((bData == null) || (bData.Length==0))
            {
                return LastResult.Error;
            }
            strReason = Encoding.ASCII.GetString(bData);

            iIndex = strReason.IndexOf(";");
            if (-1 < iIndex)
            {
                strReason = strReason.Substring(0, iIndex);
            }
            if (Byte.TryParse(strReason, out bReason) && (false != Enum.IsDefined(typeof(LastResult), bReason)))
            {
                return (LastResult)bReason;
            }
            return LastResult.Error;
        }

        /// <summary>
        /// Saves loopback data on a pool thread, overwriting the file.
        /// </summary>
        private void LoopBackWriteToFile(String strPath, Byte[] bData)
        {
            String slogStr = string.Empty;
            // The data is copied first because the caller's buffers are cleared or reused before
            // the write runs.
            Byte[] bValue = new Byte[bData.Length];
            Buffer.BlockCopy(bData, 0, bValue, 0, bData.Length);
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    File.WriteAllBytes(strPath, bValue);
                }
                catch
                {
                    // A failed write becomes an Error result whose text names the path.
                    slogStr = "Fail write to " + strPath;
                    SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(slogStr), 0, (UInt16)(slogStr.Length));
                }
                bValue = null;
                return;
            });
        }
    }
}
