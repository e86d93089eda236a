/*
 * Drives a serial-port modem with Hayes-style AT commands as a Channel. The constructor parses a
 * five-field settings string, opens the port, and sends a reset, an echo/verbose/result-code setup
 * and the caller's init string, each of which must be answered with OK; it then starts the channel
 * thread. BeginConnect dials strTarget and BeginAccept waits for RING and then answers. Each runs
 * on a background thread that marks the link connected, waits about ten seconds, and calls back
 * unless blAbortCommand was set. Once connected, reads and writes go to the port's base stream.
 * Command is the shared AT exchange, and blAbortCommand is the way HangUp cuts short a running
 * Command or wait.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Linq;
using System.Threading;


namespace ForceCom
{
    sealed class Modem : Channel
    {
        // Constants
        #region Constants

        private const int MAX_COMMAND_LENGTH = 90;

        // OS Timeouts
        private const int COMMAND_TIMEOUT = 1000;
        /// <summary>
        /// All timeouts are in milliseconds. Command sets these two on the stream, so a blocking
        /// Read returns within 500 ms and the loop can recheck its deadline and the abort flag.
        /// </summary>
        private const int COMMANDWRITE_TIMEOUT = 500;
        private const int COMMANDREAD_TIMEOUT = 500;
        /// <summary>
        /// How long dialing or answering may take to produce CONNECT.
        /// </summary>
        private const int CONNECT_TIMEOUT = 30000;
        /// <summary>
        /// A timeout of 0 is Command's sign for no deadline: the read loop then runs until the
        /// answer, ERROR or an abort.
        /// </summary>
        private const int ANSWER_TIMEOUT = 0;
        private const int PROCESSING_TIMEOUT = 200;
        /// <summary>
        /// ConnectSynchronization reaches the same 10 s as 50 waits of PROCESSING_TIMEOUT (50 × 200
        /// ms).
        /// </summary>
        private const int CONNECTSYNCHRONIZATION_TIMEOUT = 10000;


        // AT commands
        private const string strAT = "AT";
        // AT command return values
        private const string strOK = "OK";
        /// <summary>
        /// Replies are matched case-insensitively as substrings of the text received so far, not as
        /// whole lines.
        /// </summary>
        private const string strError = "ERROR";
        private const string strConnect = "CONNECT";
        private const string strRing = "RING";
        // AT dial commands
        private const string strDial = "D";
        // AT answer commands
        private const string strAnswer = "A";
        // AT escape sequence
        private const string strEscapeDataMode = "+++";
        private const string strEscapeDataModeChar = "+";

        // AT on-line command
        private const string strReturnDataMode = "O0";

        // AT hang-up commands
        private const string strHangUp = "H0";

        // Line Feed Chars
        private const string strCRLF = "\r\n";
        private const string strCR = "\r";
        private const string strLF = "\n";
        private const string strBackspace = "\b";

        // Factory Defaults for Global Cable/Telephone Modem (Errocom GSM, SII CM54, Crow TL300CI)
        private const string strFactoryDefault = "Z0";

        // Set Echo for Global Cable/Telephone Modem
        private const string strEchoDisable = "E0";

        // Generate Verbose Result Codes for Global Cable/Telephone Modem
        private const string strVerboseEnable = "V1";

        // Generate Extended Result Codes for Global Cable/Telephone Modem
        private const string strExtResultCodesDisable = "X0";

        // Default AT string for Global Cable/Telephone Modem
        private const string strDefault = strEchoDisable + strVerboseEnable + strExtResultCodesDisable;

        #endregion


        // Local Variables
        #region LocalVariables

        private SerialPort mport;

        /// <summary>
        /// Set only by HangUp. Command and ConnectSynchronization poll it so that they return
        /// early.
        /// </summary>
        private Boolean blAbortCommand;
        /// <summary>
        /// The dial or answer worker. It sets this to null itself on exit, and HangUp treats a
        /// non-null value as an attempt still in progress.
        /// </summary>
        private Thread thrdConnect;
        /// <summary>
        /// Set as soon as CONNECT is seen, before the synchronization wait. IsConnected returns it,
        /// and HangUp uses it to decide whether the escape sequence is needed.
        /// </summary>
        private Boolean blConnected;

        #endregion


        // Constructor
        #region Constructor

        public Modem(String strSettings, String strInit)
        {
            // This local array shadows the field of the same name; this.strPortSettings below
            // receives the whole string.
            String[] strPortSettings = null;

            // A null or empty string is rejected before anything is opened.
            if (String.IsNullOrEmpty(strSettings))
            {
                throw new ArgumentNullException("Settings");
            }

            ChnnlType = ChannelType.MODEM;

            strPortSettings = strSettings.Split(',');
            // Expects exactly five comma-separated fields, for example "COM1,9600,None,8,One":
            // port, baud, parity, data bits, stop bits. Enum.IsDefined on a string matches names
            // case-sensitively, so "none" is refused here even though Enum.Parse below ignores
            // case. Baud and data bits are not checked here; a non-number makes Int32.Parse throw
            // inside the try below.
            if ((strPortSettings.Count() == 5)
                && Enum.IsDefined(typeof(Parity), strPortSettings[2])
                && Enum.IsDefined(typeof(StopBits), strPortSettings[4]))
            {
                this.strPortSettings = strSettings;
                // The init string is sent later as "AT" + init + CR, so an empty value sends a
                // bare "AT".
                this.strDeviceInit = strInit;
            }
            else
            {
                strPortSettings = null;
                throw new ArgumentOutOfRangeException("Settings");
            }

            // On any failure the port is closed, mport is set to null and the original exception
            // is rethrown.
            try
            {
                mport = new SerialPort();

                mport.PortName = strPortSettings[0];
                mport.BaudRate = Int32.Parse(strPortSettings[1]);
                mport.Parity = (Parity)Enum.Parse(typeof(Parity), strPortSettings[2], true);
                try { mport.ParityReplace = 0; } catch (NotImplementedException) { } // Mono's SerialPort lacks this setter
                mport.DataBits = Int32.Parse(strPortSettings[3]);
                mport.StopBits = (StopBits)Enum.Parse(typeof(StopBits), strPortSettings[4], true);
                mport.Handshake = Handshake.None;

                try { mport.ReceivedBytesThreshold = 1; } catch (NotImplementedException) { } // Mono's SerialPort lacks this setter

                mport.Open();

                // The two literals equal strAT + strFactoryDefault and strAT + strDefault. Each
                // step must see OK within COMMAND_TIMEOUT (1 s), or the constructor fails.
                if (!Command("ATZ0\r", strOK, COMMAND_TIMEOUT))
                {
                    throw new Exception("Media doesn't Response");
                }
                if (!Command("ATE0V1X0\r", strOK, COMMAND_TIMEOUT))
                {
                    throw new Exception("Media doesn't Response");
                }
                if (!Command(String.Concat(strAT, strDeviceInit, "\r"), strOK, COMMAND_TIMEOUT))
                {
                    throw new Exception("Media doesn't Response");
                }

                // The channel thread starts only after the modem has answered all three setup
                // commands.
                StartChannelThread();
            }
            catch
            {
                if ((mport != null) && mport.IsOpen)
                {
                    mport.Close();
                }

                mport = null;

                throw;
            }
            finally
            {
                strPortSettings = null;
            }
        }

        #endregion

        #region Connection/Disconnection

        /// <summary>
        /// Returns at once with a DummyAsyncResult. Success is reported only through AsyncInvoke,
        /// so if no CONNECT arrives within 30 s, ERROR comes back or an abort happens, the callback
        /// is never called. With strTarget "123" the modem receives "ATD123\r".
        /// </summary>
        public override IAsyncResult BeginConnect(AsyncCallback callback, Object state)
        {
            thrdConnect = new Thread(() =>
            {
                if (Command(String.Concat("ATD", strTarget, "\r"), strConnect, CONNECT_TIMEOUT))
                {
                    blConnected = true;

                    // Holds off the callback for about 10 s after CONNECT, or less if HangUp sets
                    // the abort flag.
                    ConnectSynchronization();

                    if (!blAbortCommand)
                    {
                        AsyncInvoke(callback, state);
                    }
                }

                // Clearing the field tells HangUp that no attempt is running any more.
                thrdConnect = null;
            });

            thrdConnect.IsBackground = true;
            thrdConnect.Start();
            return new DummyAsyncResult();
        }

        public override IAsyncResult BeginAccept(AsyncCallback callback, Object state)
        {
            thrdConnect = new Thread(() =>
            {
                // With an empty command nothing is written, and ANSWER_TIMEOUT means no deadline,
                // so this blocks until RING, ERROR or an abort.
                if (Command(String.Empty, strRing, ANSWER_TIMEOUT)) // check if RING to avoid overlaping operation with ORIGIN on only skywalk modem
                {
                    // After RING, ATA has 30 s to produce CONNECT.
                    if (Command("ATA\r", strConnect, CONNECT_TIMEOUT))
                    {
                        blConnected = true;

                        ConnectSynchronization();

                        if (!blAbortCommand)
                        {
                            AsyncInvoke(callback, state);
                        }

                    }
                }

                thrdConnect = null;
            });

            thrdConnect.IsBackground = true;
            thrdConnect.Start();
            return new DummyAsyncResult();
        }

        /// <summary>
        /// The DummyAsyncResult carries nothing, and the worker thread has already set the
        /// connection state, so nothing is left to finish here.
        /// </summary>
        public override void EndAccept(IAsyncResult asncrslt)
        {
        }

        public override void EndConnect(IAsyncResult asncrslt)
        {
        }

        #endregion

        #region ReceiveTransmit

        public override IAsyncResult BeginRead(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                // EndRead relies on getting back exactly this delegate's AsyncResult. A failure to
                // start the read returns null instead of throwing.
                return new Func<Byte[], Int32, Int32, Int32>(mport.BaseStream.Read).BeginInvoke(buffer, offset, count, callback, state); // a delegate: Mono's stream would hold writes back behind a pending BeginRead
            }
            catch
            {
                return null;
            }
        }

        public override Int32 EndRead(IAsyncResult asncrslt)
        {
            try
            {
                // The cast recovers the delegate from the AsyncResult, so only a result from this
                // BeginRead works; anything else throws InvalidCastException. Exceptions from the
                // blocking Read, such as a timeout, surface here through EndInvoke.
                return ((Func<Byte[], Int32, Int32, Int32>)((System.Runtime.Remoting.Messaging.AsyncResult)asncrslt).AsyncDelegate).EndInvoke(asncrslt);
            }
            catch
            {
                throw;
            }
        }

        public override IAsyncResult BeginWrite(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                // A failure to start the write returns null instead of throwing.
                return mport.BaseStream.BeginWrite(buffer, offset, count, callback, state);
            }
            catch
            {
                return null;
            }
        }

        public override void EndWrite(IAsyncResult asncrslt)
        {
            try
            {
                mport.BaseStream.EndWrite(asncrslt);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Virtual Methods

        protected override bool IsConnected()
        {
            return blConnected;
        }

        protected override void Disconnect()
        {
            if (!mport.IsOpen)
            {
                return;
            }

            HangUp();
        }

        /// <summary>
        /// The order matters: first stop any dial or answer worker, then leave data mode if
        /// connected, then send the hang-up command.
        /// </summary>
        private void HangUp()
        {
            if (!mport.IsOpen)
            {
                return;
            }

            if (thrdConnect != null)
            {
                // Set the abort flag so the worker's Command or ConnectSynchronization loop exits,
                // then give it one second. Abort is used only if the worker is still alive after
                // that.
                blAbortCommand = true;

                YieldWait(COMMAND_TIMEOUT);

                if ((thrdConnect != null) && thrdConnect.IsAlive)
                {
                    try
                    {
                        thrdConnect.Abort();
                    }
                    catch
                    {
                    }
                    YieldWait(PROCESSING_TIMEOUT);
                    thrdConnect = null;
                }

                // The flag must be reset; left true, every later Command would return false at its
                // first check.
                blAbortCommand = false;
            }

            if (blConnected)
            {
                // The escape is sent one '+' at a time. Each Command first discards buffers and
                // waits 200 ms, and a further 200 ms follows it, so the pluses are about 400 ms
                // apart, with one more second of silence before ATH0.
                Command("+", String.Empty, ANSWER_TIMEOUT);
                YieldWait(PROCESSING_TIMEOUT);
                Command("+", String.Empty, ANSWER_TIMEOUT);
                YieldWait(PROCESSING_TIMEOUT);
                Command("+", String.Empty, ANSWER_TIMEOUT);
                YieldWait(PROCESSING_TIMEOUT);

                YieldWait(COMMAND_TIMEOUT);
            }

            // ATH0 is sent whether or not the link was up, and its reply is not awaited.
            Command("ATH0\r", String.Empty, ANSWER_TIMEOUT);

            YieldWait(COMMAND_TIMEOUT);

            blConnected = false;
        }

        /// <summary>
        /// Once the port is closed, mport stays set but IsOpen is false, so later Disconnect or
        /// Close calls return at once.
        /// </summary>
        protected override void Close()
        {
            if (!mport.IsOpen)
            {
                return;
            }

            HangUp();

            // Resets the modem before the port is closed; the reply is not checked.
            Command("ATZ0\r", String.Empty, ANSWER_TIMEOUT);

            YieldWait(COMMAND_TIMEOUT);
                
            try
            {
                mport.Close();
            }
            catch
            {
            }
            YieldWait(PROCESSING_TIMEOUT);
        }

        #endregion

        #region StreamAccess

        /// <summary>
        /// Sends strCommand if it is not empty. If strAnswer is empty, it returns true right after
        /// a successful write. Otherwise it reads until strAnswer appears (true), or ERROR appears,
        /// the deadline passes or an abort is seen (false). Stream timeouts are swapped for the
        /// exchange and restored afterwards.
        /// </summary>
        private Boolean Command(String strCommand, String strAnswer, Int32 i32Timeout)
        {
            Int32 i32Offset = 0;
            Int32 i32Bytes = 0;

            Int32 i32OldWriteTimeout = -1;
            Int32 i32OldReadTimeout = -1;

            Int64 i64Timeout = 0;

            Boolean blRet = false;
            Boolean blWriteFailed = false;

            String strReceived = String.Empty;

            Byte[] bytBuffer = null;

            try
            {
                // Stale bytes are dropped so that an earlier reply, for example an OK, cannot
                // satisfy this command.
                mport.DiscardOutBuffer();
                mport.DiscardInBuffer();
            }
            catch
            {
            }
            YieldWait(PROCESSING_TIMEOUT);

            // Once the abort flag is set, nothing is written.
            if (blAbortCommand)
            {
                return false;
            }

            try
            {
                // The old timeouts are saved because the data-mode BeginRead and BeginWrite use
                // the same base stream. If they cannot be read or set, the method returns false
                // before writing.
                i32OldWriteTimeout = mport.BaseStream.WriteTimeout;
                i32OldReadTimeout = mport.BaseStream.ReadTimeout;

                mport.BaseStream.WriteTimeout = COMMANDWRITE_TIMEOUT;
                mport.BaseStream.ReadTimeout = COMMANDREAD_TIMEOUT;
            }
            catch
            {
                return false;
            }

            if (!String.IsNullOrEmpty(strCommand))
            {
                bytBuffer = Encoding.ASCII.GetBytes(strCommand);

                // Reports the outgoing bytes as MediaOutput before they are written.
                Monitor(bytBuffer, 0, (ushort)bytBuffer.Length, DataDirection.MediaOutput);

                try
                {
                    mport.BaseStream.Write(bytBuffer, 0, bytBuffer.Length);
                }
                catch
                {
                    // A failed write gives false, and the timeouts are still restored below.
                    blWriteFailed = true;
                }
            }

            if (blWriteFailed)
            {
                blRet = false;
            }
            else if (String.IsNullOrEmpty(strAnswer))
            {
                blRet = true;
            }
            else
            {
                bytBuffer = new Byte[MAX_COMMAND_LENGTH];

                if (i32Timeout != ANSWER_TIMEOUT)
                {
                    // Ticks count 100 ns units, so a 1000 ms timeout puts the deadline 1000 ×
                    // ONEMILLE_IN100NANO ticks ahead.
                    i64Timeout = DateTime.Now.Ticks + i32Timeout * ONEMILLE_IN100NANO;
                }
                else
                {
                    i64Timeout = 0;
                }

                i32Offset = 0;

                while ((i64Timeout == 0) || (i64Timeout > DateTime.Now.Ticks))
                {
                    if (blAbortCommand)
                    {
                        blRet = false;
                        break;
                    }

                    try
                    {                        
                        // A read that times out after 500 ms without data throws; the catch
                        // continues, so the deadline and abort flag are rechecked.
                        i32Bytes = mport.BaseStream.Read(bytBuffer, i32Offset, bytBuffer.Length - i32Offset);
                    }
                    catch
                    {
                        continue;
                    }

                    if (i32Bytes > 0)
                    {
                        Monitor(bytBuffer, (ushort)i32Offset, (ushort)i32Bytes, DataDirection.MediaInput);
                        i32Offset += i32Bytes;

                        // The whole accumulated buffer is decoded each time, so an answer split
                        // across two reads still matches. The answer is tested before ERROR, so a
                        // buffer that contains both counts as success.
                        strReceived = Encoding.ASCII.GetString(bytBuffer, 0, i32Offset);

                        if (strReceived.IndexOf(strAnswer, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            blRet = true;
                            break;
                        }
                        else if (strReceived.IndexOf(strError, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            blRet = false;
                            break;
                        }
                                        
                        // Complete lines are removed: everything through the last CR is dropped
                        // and the rest is moved to the front. ASCII maps one char to one byte, so
                        // the string index is also the byte index. Example: "RING\r\nCON" (9
                        // bytes) has its last CR at 4, so 5 bytes go and "\nCON" (4 bytes)
                        // remains; a following "NECT" then completes CONNECT.
                        i32Bytes = strReceived.LastIndexOf("\r", StringComparison.OrdinalIgnoreCase);

                        if (i32Bytes != -1)
                        {
                            i32Bytes++;

                            i32Offset -= i32Bytes;

                            if (i32Offset > 0)
                            {
                                Array.Copy(bytBuffer, i32Bytes, bytBuffer, 0, i32Offset);
                                Array.Clear(bytBuffer, i32Offset, bytBuffer.Length - i32Offset);
                            }
                        }                                         
                    }
                }
            }

            try
            {
                // If the timeouts cannot be restored, the result is false even after a matched
                // answer.
                mport.BaseStream.WriteTimeout = i32OldWriteTimeout;
                mport.BaseStream.ReadTimeout = i32OldReadTimeout;
            }
            catch
            {
                blRet = false;
            }

            return blRet;
        }

        /// <summary>
        /// A fixed wait of 50 × 200 ms ≈ 10 s that checks the abort flag before each step.
        /// </summary>
        private void ConnectSynchronization()
        {
            Int32 count;

            count = 0;
            while (!blAbortCommand && (count < 50))
            {
                YieldWait(PROCESSING_TIMEOUT);

                count++;
            } 
        }

        #endregion
    }
}
