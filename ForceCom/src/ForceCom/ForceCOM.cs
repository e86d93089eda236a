/*
 * Keeps numbered registries of channels and controls, and provides two channel types and a command
 * processor. ChannelManager and ControlManager each hand out the lowest free key from Count + 1
 * upward and dispose an object when it is removed. Cloud carries the Channel Begin/End calls over
 * JSON POST requests made with a WebClient. Each request runs on a background thread, and a server
 * reply is buffered until EndRead drains it. Communication carries the same calls over a serial
 * port opened from a five-part settings string. Control checks a command line by connecting an
 * External channel with its "psw=" value, reading an authentication record and disconnecting, and
 * it can also switch outputs by sending short UDP datagrams.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;
using System.IO.Ports;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;


namespace ForceCom
{
    #region TCP/IP routines
    /// <summary>
    /// Process-wide registry of live channels keyed by numeric ID; every add and every removal
    /// takes oDictionarySync.
    /// </summary>
    static class ChannelManager
    {
        public static object oDictionarySync = new object();
        public static SortedDictionary<uint, Channel> ChannelDictionary = new SortedDictionary<uint, Channel>();

        /// <summary>
        /// Gives the channel the next ID and also writes that ID into the channel itself. With
        /// channels 1 and 2 already registered, the new one gets ID 3.
        /// </summary>
        public static uint AddChannel(ref Channel chnnl)
        {
            // Stays 0 for a null channel, and since assigned IDs start at 1, a return of 0 means
            // nothing was registered.
            uint ui32newID = 0;

            if (chnnl == null) return ui32newID;

            lock (oDictionarySync)
            {
                // IDs run from Count + 1, skipping any key already in use, so the first channel
                // is 1.
                ui32newID = (uint)(1+ChannelDictionary.Count);
                while (ChannelDictionary.ContainsKey(ui32newID)) ui32newID++;
                // The loop has already stepped past used keys, so this Add cannot meet a
                // duplicate: with keys {1, 3}, Count + 1 = 3 is taken, so the new key is 4.
                ChannelDictionary.Add(ui32newID, chnnl);
                // The key is written back into the channel while still under the lock, so the
                // stored object and its own ID agree.
                chnnl.ui32ChnnlID = ui32newID;
            }

            return ui32newID;
        }

        /// <summary>
        /// Returns false for an unknown ID; otherwise the channel is disposed first and only then
        /// dropped from the dictionary.
        /// </summary>
        public static Boolean RemoveChannel(uint dwId)
        {
            Boolean blresult = false;
            if (!ChannelDictionary.ContainsKey(dwId)) return blresult;

            lock (oDictionarySync)
            {
                ChannelDictionary[dwId].Dispose();
                blresult = ChannelDictionary.Remove(dwId);
            }
            // A full garbage collection is forced after each removal, outside the lock.
            GC.Collect();

            return blresult;
        }
    }
    #endregion

    
    #region Cloud
    /// <summary>
    /// Every operation is a JSON POST of jsnwrpr to a service path under the WebClient base
    /// address; a non-empty session token from the Connect service is what marks the channel as
    /// connected.
    /// </summary>
    sealed class Cloud : Channel
    {
        const string strHttpPrefix = "http://";
        const string strHttpsPrefix = "https://";
        #region Cloud Socket private string constants
        const string strHttp = "http";
        const string strPairServiceSuffix = "/api/Service/Pair";
        const string strUnPairServiceSuffix = "/api/Service/UnPair";
        const string strConnectServiceSuffix = "/api/Service/Connect";
        const string strRawServiceSuffix = "/api/Service/Raw";
        const string strDisconnectServiceSuffix = "/api/Service/Disconnect";
        #endregion
        
        /// <summary>
        /// Serialized with JObject.FromObject, so these field names become the JSON keys as
        /// written; oSType is the ForceManager value formatted with "D", giving "4", and appVersion
        /// is the executing assembly's version.
        /// </summary>
        public class JsonWrapperHeader
        {
            public string webUserId;
            public string oSType = ((Int32)OSIdentifier.ForceManager).ToString("D");
            public string oSVersion;
            public string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            public string pairEntityId;
            public string sessionToken;
        };

        /// <summary>
        /// One reused request object: the header persists across calls, while data carries the
        /// per-request payload (pair code, byte array or pair ID) and is reset to null by SendQuery
        /// right after serialization.
        /// </summary>
        public class JsonWrapper
        {
            public JsonWrapperHeader header = new JsonWrapperHeader();
            public object data;
        };

        public enum OSIdentifier
        {
            UnKnown = 0,
            iOS = 1,
            Android = 2,
            WindowsPhone = 3,
            ForceManager = 4
        }

        /// <summary>
        /// Taken from the "isTemp" field of the Pair reply.
        /// </summary>
        Boolean blIsTempPair;
        JsonWrapper jsnwrpr;
        WebClient wbclnt;
        Thread thrd;
        /// <summary>
        /// Non-empty only while a pairing is still to be done; filled from a "Code:" init string
        /// and emptied after a successful Pair request.
        /// </summary>
        String PairCode = String.Empty;
        
        #region buffered read data fields
        /// <summary>
        /// Decoded bytes of the last Raw reply that have not been read yet; null means nothing is
        /// pending, and EndRead shrinks it as it hands bytes out.
        /// </summary>
        Byte[] bPendingReply;
        /// <summary>
        /// Target buffer, range, callback and state from the latest BeginRead, kept so the write
        /// thread can signal the reader once a reply arrives.
        /// </summary>
        Byte[] bRead;
        Int32 i32ReadOffset;
        Int32 i32ReadCount;
        AsyncCallback ReadCallback;
        Object oReadState;
        #endregion
        
        /// <summary>
        /// strSettings becomes the web user ID; strInit is either "Code:" plus a pairing code or an
        /// existing pair entity ID. For "Code:1234", PairCode becomes "1234" and pairEntityId stays
        /// null.
        /// </summary>
        public Cloud(String strSettings, String strInit)
        {
            if (String.IsNullOrEmpty(strSettings) || String.IsNullOrEmpty(strInit)) throw new ArgumentNullException();
            ChnnlType = ChannelType.CLOUD;

            try
            {
                jsnwrpr = new JsonWrapper();
                jsnwrpr.header.webUserId = strSettings;

                if (strInit.StartsWith("Code:")) PairCode = strInit.Substring("Code:".Length);
                else jsnwrpr.header.pairEntityId = strInit;

                // This assigns the process-wide ServicePointManager callback, so it applies to
                // every HTTPS connection in the process, accepting a server certificate only when
                // no SSL policy errors were reported.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((sender, certification, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; });
                wbclnt = new WebClient();
                // UTF-8 is used both to encode the JSON body that UploadString sends and to decode
                // the reply string.
                wbclnt.Encoding = Encoding.UTF8;                

                StartChannelThread();
            }
            catch
            {
                throw;
            }
        }
        #region Channel abstract implementation
        public String GetPairIdentifire()
        {
            return jsnwrpr.header.pairEntityId;
        }

        /// <summary>
        /// There is no listening side to a cloud channel, so accept completes at once through
        /// AsyncInvoke.
        /// </summary>
        public override IAsyncResult BeginAccept(AsyncCallback callback, Object state)
        {
            return AsyncInvoke(callback, state);
        }

        public override void EndAccept(IAsyncResult asncrslt)
        {
        }

        public override IAsyncResult BeginConnect(AsyncCallback callback, Object state)
        {
            if ((null == wbclnt) || string.IsNullOrWhiteSpace(strTarget) || (null != thrd)) return null;
            
            if (strTarget.StartsWith(strHttp)) wbclnt.BaseAddress = strTarget;
            else wbclnt.BaseAddress = strHttpsPrefix + strTarget;

            // The background thread first pairs if a code is pending, then calls Connect to get
            // the session token, and only then invokes the callback; on failure the error is
            // recorded through SetLastResult and the callback is never called.
            thrd = new Thread(new ThreadStart(() =>
            {
                String strMonitor = String.Empty;
                JObject jbjObj = null;
                Thread.CurrentThread.IsBackground = true;

                try
                {
                    if (!string.IsNullOrEmpty(PairCode))
                    {
                        jsnwrpr.data = PairCode;
                        jbjObj = JObject.Parse(SendQuery(strPairServiceSuffix));
                        jsnwrpr.header.pairEntityId = jbjObj.GetValue("pairId", StringComparison.OrdinalIgnoreCase).Value<String>();
                        blIsTempPair = jbjObj.GetValue("isTemp", StringComparison.OrdinalIgnoreCase).Value<Boolean>();
                        PairCode = string.Empty;
                    }

                    jbjObj = JObject.Parse(SendQuery(strConnectServiceSuffix));
                    jsnwrpr.header.sessionToken = jbjObj.GetValue("sessionToken", StringComparison.OrdinalIgnoreCase).Value<String>();

                    AsyncInvoke(callback, state);
                }
                catch (WebException e)
                {
                    if (WebExceptionStatus.ProtocolError == e.Status)
                    {
                        strMonitor = "Error: " + ((HttpWebResponse)e.Response).StatusCode + " (" + ((HttpWebResponse)e.Response).StatusCode.ToString("d") + ") Description: " + ((HttpWebResponse)e.Response).StatusDescription;
                        Monitor(strMonitor, DataDirection.MediaInput);
                        // A protocol error whose status description is "ActionFaild-FC_Timeout" is
                        // only monitored and leaves the last result untouched; any other one
                        // stores the formatted text as error data.
                        if (!string.Equals("ActionFaild-FC_Timeout", ((HttpWebResponse)e.Response).StatusDescription))
                            SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(strMonitor), 0, (ushort)strMonitor.Length);
                    }
                    else
                    {
                        Monitor(e.Message, DataDirection.MediaInput);
                        SetLastResult(LastResult.Error);
                    }
                }
                catch (Exception e)
                {
                    Monitor(e.Message, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error);
                }
                finally
                {
                    // Clearing thrd in finally is what allows the next BeginConnect or BeginWrite
                    // to start, whether this request succeeded or failed.
                    jsnwrpr.data = null;
                    thrd = null;
                }
                
            }));
            thrd.Start();
            
            // The returned object carries no completion state; completion is reported only through
            // the callback from the thread.
            return new DummyAsyncResult();
        }

        public override void EndConnect(IAsyncResult asncrslt)
        {
        }

        /// <summary>
        /// Stores the read request; if a reply is already waiting the callback fires now, otherwise
        /// the write thread fires it when the Raw reply is decoded.
        /// </summary>
        public override IAsyncResult BeginRead(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            bRead = buffer;
            i32ReadOffset = offset;
            i32ReadCount = count;
            ReadCallback = callback;
            oReadState = state;

            if (null == bPendingReply) return new DummyAsyncResult();
            return AsyncInvoke(ReadCallback, oReadState);
        }

        /// <summary>
        /// Expects bPendingReply to be non-null. It copies at most i32ReadCount bytes and keeps the
        /// rest pending: with 10 bytes pending and count 4, it returns 4 and keeps 6; a following
        /// read with count 8 returns those 6 and sets the buffer to null.
        /// </summary>
        public override int EndRead(IAsyncResult asncrslt)
        {
            Int32 i32readsize;

            if (i32ReadCount < bPendingReply.Length)
            {
                // The target slice is zeroed before the copy, and the copy lands at i32ReadOffset
                // in the caller's buffer.
                Array.Clear(bRead, i32ReadOffset, i32ReadCount);
                Buffer.BlockCopy(bPendingReply, 0, bRead, i32ReadOffset, i32ReadCount);
                i32readsize = bPendingReply.Length - i32ReadCount;
                // The unread tail is moved to the front and the array trimmed to it, so the next
                // EndRead again starts at index 0.
                Array.Copy(bPendingReply, i32ReadCount, bPendingReply, 0, i32readsize);
                Array.Resize(ref bPendingReply, i32readsize);
                i32readsize = i32ReadCount;
            }
            else
            {
                // When the reply fits, all of it is handed out and the pending buffer is released,
                // so a later BeginRead waits for the next reply.
                i32readsize = bPendingReply.Length;
                Array.Clear(bRead, i32ReadOffset, i32readsize);
                Buffer.BlockCopy(bPendingReply, 0, bRead, i32ReadOffset, i32readsize);
                bPendingReply = null;
            }

            return i32readsize;
        }

        /// <summary>
        /// Refuses with null while another request thread is running. The bytes are copied into the
        /// wrapper so the caller may reuse its buffer, and the write callback fires immediately,
        /// before the server has answered.
        /// </summary>
        public override IAsyncResult BeginWrite(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            if (null != thrd) return null;

            jsnwrpr.data = new Byte[count];
            Buffer.BlockCopy(buffer, offset, (Byte[])jsnwrpr.data, 0, count);

            thrd = new Thread(new ThreadStart(() =>
            {
                String strMonitor = String.Empty;
                JObject jbjObj = null;
                Thread.CurrentThread.IsBackground = true;

                try
                {
                    jbjObj = JObject.Parse(SendQuery(strRawServiceSuffix));
                    // The reply is Base64 text in the "reply" field; assigning it replaces
                    // whatever was still pending in bPendingReply.
                    bPendingReply = Convert.FromBase64String(jbjObj.GetValue("reply", StringComparison.OrdinalIgnoreCase).Value<String>());

                    // Uses the callback and state saved by the most recent BeginRead.
                    AsyncInvoke(ReadCallback, oReadState);
                }
                catch (WebException e)
                {
                    if (WebExceptionStatus.ProtocolError == e.Status)
                    {
                        strMonitor = "Error: " + ((HttpWebResponse)e.Response).StatusCode + " (" + ((HttpWebResponse)e.Response).StatusCode.ToString("d") + ") Description: " + ((HttpWebResponse)e.Response).StatusDescription;
                        Monitor(strMonitor, DataDirection.MediaInput);
                        if (!string.Equals("ActionFaild-FC_Timeout", ((HttpWebResponse)e.Response).StatusDescription))
                            SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(strMonitor), 0, (ushort)strMonitor.Length);
                    }
                    else
                    {
                        Monitor(e.Message, DataDirection.MediaInput);
                        SetLastResult(LastResult.Error);
                    }
                }
                catch (Exception e)
                {
                    Monitor(e.Message, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error);
                }
                finally
                {
                    jsnwrpr.data = null;
                    thrd = null;
                }

            }));
            thrd.Start();

            return AsyncInvoke(callback, state);
        }

        public override void EndWrite(IAsyncResult asncrslt)
        {
        }

        /// <summary>
        /// Connected means a session token is held; the token is set by BeginConnect and cleared by
        /// Disconnect.
        /// </summary>
        protected override Boolean IsConnected()
        {
            return !string.IsNullOrEmpty(jsnwrpr.header.sessionToken);
        }

        /// <summary>
        /// Sends the Disconnect request only when a token is held. The token is cleared in finally,
        /// so the channel counts as disconnected even when the request fails.
        /// </summary>
        protected override void Disconnect()
        {
            String strMonitor = String.Empty;

            if (IsConnected())
            {
                try
                {
                    SendQuery(strDisconnectServiceSuffix);
                }
                catch (WebException e)
                {
                    if (WebExceptionStatus.ProtocolError == e.Status)
                    {
                        strMonitor = "Error: " + ((HttpWebResponse)e.Response).StatusCode + " (" + ((HttpWebResponse)e.Response).StatusCode.ToString("d") + ") Description: " + ((HttpWebResponse)e.Response).StatusDescription;
                        Monitor(strMonitor, DataDirection.MediaInput);
                        if (!string.Equals("ActionFaild-FC_Timeout", ((HttpWebResponse)e.Response).StatusDescription))
                            SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(strMonitor), 0, (ushort)strMonitor.Length);
                    }
                    else
                    {
                        Monitor(e.Message, DataDirection.MediaInput);
                        SetLastResult(LastResult.Error);
                    }
                }
                catch (Exception e)
                {
                    Monitor(e.Message, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error);
                }
                finally
                {
                    jsnwrpr.data = null;
                    jsnwrpr.header.sessionToken = null;
                }
            }
        }

        /// <summary>
        /// Disconnect has to run before the dispose because its request goes out through wbclnt.
        /// </summary>
        protected override void Close()
        {
            Disconnect();

            try
            {
                wbclnt.Dispose();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Cloud extended methods
        /// <summary>
        /// Synchronous pairing. Without a pending code it sets InvalidPassword and returns an empty
        /// string. On success it returns the new pair entity ID; after a WebException the previous
        /// ID is kept, and after any other failure it is set to empty. Unlike the thread paths,
        /// every protocol error here is stored as an error, including the timeout description.
        /// </summary>
        public string Pair(string strTarget)
        {
            String strMonitor = String.Empty;
            JObject jbjObj = null;

            if (string.IsNullOrWhiteSpace(PairCode))
            {
                SetLastResult(LastResult.InvalidPassword);
                return String.Empty;
            }

            // Storing the target lets a later BeginConnect reach the same service without a second
            // address.
            this.strTarget = strTarget;

            try
            {
                if (strTarget.StartsWith(strHttp))
                    wbclnt.BaseAddress = strTarget;
                else
                    wbclnt.BaseAddress = strHttpsPrefix + strTarget;

                jsnwrpr.data = PairCode;
                jbjObj = JObject.Parse(SendQuery(strPairServiceSuffix));
                jsnwrpr.header.pairEntityId = jbjObj.GetValue("pairId", StringComparison.OrdinalIgnoreCase).Value<String>();
                blIsTempPair = jbjObj.GetValue("isTemp", StringComparison.OrdinalIgnoreCase).Value<Boolean>();
                PairCode = string.Empty;
                SetLastResult(LastResult.Success);
            }
            catch (WebException e)
            {
                if (WebExceptionStatus.ProtocolError == e.Status)
                {
                    strMonitor = "Error: " + ((HttpWebResponse)e.Response).StatusCode + " (" + ((HttpWebResponse)e.Response).StatusCode.ToString("d") + ") Description: " + ((HttpWebResponse)e.Response).StatusDescription;
                    Monitor(strMonitor, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(strMonitor), 0, (ushort)strMonitor.Length);
                }
                else
                {
                    Monitor(e.Message, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error);
                }
            }
            catch (Exception e)
            {
                jsnwrpr.header.pairEntityId = String.Empty;
                Monitor(e.Message, DataDirection.MediaInput);
                SetLastResult(LastResult.Error);
            }
            finally
            {
                jsnwrpr.data = null;
            }
            return jsnwrpr.header.pairEntityId;
        }

        /// <summary>
        /// Does nothing when no pair ID is held; otherwise it sends that ID as data. The ID is
        /// cleared in finally, so the channel is unpaired locally even when the request fails.
        /// </summary>
        public void UnPair(String strTarget)
        {
            String strMonitor = String.Empty;

            if (string.IsNullOrWhiteSpace(jsnwrpr.header.pairEntityId))
            {
                return;
            }

            this.strTarget = strTarget;

            try
            {
                if (strTarget.StartsWith(strHttp))
                    wbclnt.BaseAddress = strTarget;
                else
                    wbclnt.BaseAddress = strHttpsPrefix + strTarget;

                jsnwrpr.data = jsnwrpr.header.pairEntityId;
                SendQuery(strUnPairServiceSuffix);
                SetLastResult(LastResult.Success);
            }
            catch (WebException e)
            {
                if (WebExceptionStatus.ProtocolError == e.Status)
                {
                    strMonitor = "Error: " + ((HttpWebResponse)e.Response).StatusCode + " (" + ((HttpWebResponse)e.Response).StatusCode.ToString("d") + ") Description: " + ((HttpWebResponse)e.Response).StatusDescription;
                    Monitor(strMonitor, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error, Encoding.ASCII.GetBytes(strMonitor), 0, (ushort)strMonitor.Length);
                }
                else
                {
                    Monitor(e.Message, DataDirection.MediaInput);
                    SetLastResult(LastResult.Error);
                }
            }
            catch (Exception e)
            {
                Monitor(e.Message, DataDirection.MediaInput);
                SetLastResult(LastResult.Error);
            }
            finally
            {
                jsnwrpr.data = null;
                jsnwrpr.header.pairEntityId = null;
            }
        }
        #endregion

        #region Cloud Socket private
        /// <summary>
        /// Serializes the whole wrapper, clears data at once so the payload cannot ride along on a
        /// later request, logs the outgoing and incoming JSON, and returns the raw reply text.
        /// Exceptions from UploadString are not caught here; each caller handles them.
        /// </summary>
        private string SendQuery(string strServiceSuffix)
        {
            String strMonitor = String.Empty;

            strMonitor = JObject.FromObject(jsnwrpr).ToString();
            jsnwrpr.data = null;
            Monitor(strMonitor, DataDirection.MediaOutput);

            // The suffix is resolved against BaseAddress, so the base address has to be set before
            // any call.
            wbclnt.Headers.Add("Content-Type", "application/json");
            strMonitor = wbclnt.UploadString(strServiceSuffix, strMonitor);
            Monitor(strMonitor, DataDirection.MediaInput);

            return strMonitor;
        }
        #endregion
    }
    #endregion


    #region Communication
    /// <summary>
    /// Serial channel whose Begin/End calls map onto the SerialPort's BaseStream; connected simply
    /// means the port is open.
    /// </summary>
    sealed class Communication : Channel
    {
        SerialPort sport;

        /// <summary>
        /// Settings take the form "port,baud,parity,databits,stopbits", for example
        /// "COM3,9600,None,8,One". Enum.IsDefined is case-sensitive, so parity and stop bits must
        /// match the enum names exactly, even though Enum.Parse below ignores case.
        /// </summary>
        public Communication(String strSettings, String strInit)
        {
            String[] strPortSettings = null;

            if (String.IsNullOrEmpty(strSettings)) throw new ArgumentNullException("Settings");
            ChnnlType = ChannelType.COMM;
            
            strPortSettings = strSettings.Split(',');
            // A wrong field count or an unknown parity or stop-bits name throws
            // ArgumentOutOfRangeException before any port object is created.
            if ((strPortSettings.Count() == 5) && Enum.IsDefined(typeof(Parity), strPortSettings[2]) && Enum.IsDefined(typeof(StopBits), strPortSettings[4]))
                this.strPortSettings = strSettings;
            else
                throw new ArgumentOutOfRangeException("Settings");

            try
            {
                sport = new SerialPort();
                sport.PortName = strPortSettings[0];
                // Int32.Parse throws on non-numeric baud or data bits; the catch below then closes
                // anything opened and rethrows.
                sport.BaudRate = Int32.Parse(strPortSettings[1]);
                sport.Parity = (Parity)Enum.Parse(typeof(Parity), strPortSettings[2], true);
                try { sport.ParityReplace = (Byte)0; } catch (NotImplementedException) { } // Mono's SerialPort lacks this setter
                sport.DataBits = Int32.Parse(strPortSettings[3]);
                sport.StopBits = (StopBits)Enum.Parse(typeof(StopBits), strPortSettings[4], true);
                sport.Handshake = Handshake.None;
                try { sport.ReceivedBytesThreshold = 1; } catch (NotImplementedException) { } // Mono's SerialPort lacks this setter
                sport.Open();
                
                StartChannelThread();
            }
            catch
            {
                // On any failure the port is closed if it was opened and the field is dropped
                // before rethrowing, so no half-opened port is left behind.
                if (sport != null && sport.IsOpen) sport.Close();
                sport = null;
                throw;
            }
            finally
            {
                strPortSettings = null;
            }
        }

        #region Channel abstract implementation
        /// <summary>
        /// Accept and connect only discard buffered bytes in both directions, so a session starts
        /// without leftovers, then complete through AsyncInvoke.
        /// </summary>
        public override IAsyncResult BeginAccept(AsyncCallback callback, Object state)
        {
            sport.DiscardOutBuffer();
            sport.DiscardInBuffer();
            return AsyncInvoke(callback, state);
        }

        public override void EndAccept(IAsyncResult asncrslt)
        {
        }

        public override IAsyncResult BeginConnect(AsyncCallback callback, Object state)
        {
            sport.DiscardOutBuffer();
            sport.DiscardInBuffer(); 
            return AsyncInvoke(callback, state);
        }

        public override void EndConnect(IAsyncResult asncrslt)
        {
        }

        /// <summary>
        /// A failure to start the read is reported as a null result rather than an exception.
        /// </summary>
        public override IAsyncResult BeginRead(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                return new Func<Byte[], Int32, Int32, Int32>(sport.BaseStream.Read).BeginInvoke(buffer, offset, count, callback, state); // a delegate: Mono's stream would hold writes back behind a pending BeginRead
            }
            catch
            {
                return null;
            }
        }

        public override int EndRead(IAsyncResult asncrslt)
        {
            try
            {
                // The delegate is recovered from the remoting AsyncResult, so only results
                // returned by this BeginRead can be passed here.
                return ((Func<Byte[], Int32, Int32, Int32>)((System.Runtime.Remoting.Messaging.AsyncResult)asncrslt).AsyncDelegate).EndInvoke(asncrslt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// As with reads, a write that cannot start yields null.
        /// </summary>
        public override IAsyncResult BeginWrite(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                return sport.BaseStream.BeginWrite(buffer, offset, count, callback, state);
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
                sport.BaseStream.EndWrite(asncrslt);
            }
            catch
            {
                throw;
            }
        }
        
        protected override Boolean IsConnected()
        {
            return sport.IsOpen;
        }

        /// <summary>
        /// The port stays open; only pending input and output are discarded, and errors while doing
        /// so are ignored.
        /// </summary>
        protected override void Disconnect()
        {
            if (sport.IsOpen == false) return;
            try
            {
                sport.DiscardOutBuffer();
                sport.DiscardInBuffer();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closing an already closed port is a no-op; otherwise buffers are discarded first, and
        /// errors from Close are ignored.
        /// </summary>
        protected override void Close()
        {
            if (sport.IsOpen == false) return;
            Disconnect();

            try
            {
                sport.Close();
            }
            catch
            {
            }
        }
        #endregion
    }
    #endregion




    #region Control
    /// <summary>
    /// Keys looked up by plain substring search in a "|"-separated command line; each value runs
    /// from after the key to the next "|" or the end, as in "psw=1234|tmout=5".
    /// </summary>
    public static class CommandAttributes
    {
        #region Command attributes constants
        public static readonly String strTimeout = "tmout=";
        public static readonly String strLog = "log=";
        public static readonly String strAccnt = "accnt=";
        public static readonly String strPsw = "psw=";
        public static readonly String strPrmRd = "prmrd=";
        public static readonly String strPrmWr = "prmwr=";
        public static readonly String strArm = "arm=";
        public static readonly String strHome1 = "home1=";
        public static readonly String strHome2 = "home2=";
        public static readonly String strHome3 = "home3=";
        public static readonly String strHome4 = "home4=";
        public static readonly String strShbbt = "shbbt=";
        public static readonly String strDisarm = "disarm=";
        public static readonly String strZnByps = "znbyps=";
        public static readonly String strZnUnbyps = "znunbyps=";
        public static readonly String strOutOn = "outon=";
        public static readonly String strOutOff = "outoff=";
        public static readonly String strRslt = "rslt=";
        public static readonly String strUrl = "url=";
        #endregion
    }

    /// <summary>
    /// Command processor tied to one External channel; both the finalizer and Dispose call Clear.
    /// </summary>
    class Control : CriticalFinalizerObject, IDisposable
    {
        /// <summary>
        /// Passed as the first argument of External's SetWaitTimeout and SetRetryNumber calls.
        /// </summary>
        const String MONITOR_PASSWORD = "D70DB174-B2BB-4765-871C-1811BDA221E5";
        internal uint ui32CntrlID;
        

        External extChnnl;
        /// <summary>
        /// Buffer size, wait timeout and retry count are applied to the External channel once, in
        /// the constructor.
        /// </summary>
        ushort wForceComBufferSize = 1000;
        ushort wForceComWaitTimeout = 3;
        ushort wForceComRetryNumber = 1;
        public ControlSend Send;
        public ControlCallBack CallBack;
        Thread thrd;

        ForceParameter.ParamInfoList PrmInfLst;

        /// <summary>
        /// Loads ForceParam.xml from the application directory and wires External's outgoing data
        /// to SendDataCallback, which forwards it through the caller's Send delegate tagged with
        /// this control's ID.
        /// </summary>
        public Control(ControlSend snd)
        {
            if (snd == null) throw new ArgumentNullException();

            try
            {
                PrmInfLst = ForceParameter.ParamInfoList.Read(System.IO.Path.Combine(ForceComManager.strAppDirectory, "ForceParam.xml"));
                Send = new ControlSend(snd);

                extChnnl = new External(new DataTransfer(SendDataCallback));
                extChnnl.SetBufferSize(wForceComBufferSize);
                extChnnl.SetWaitTimeout(MONITOR_PASSWORD, wForceComWaitTimeout);
                extChnnl.SetRetryNumber(MONITOR_PASSWORD, wForceComRetryNumber);
            }
            catch
            {
                throw;
            }
        }

        ~Control()
        {
            Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Each resource is set to null after it is released, so repeated calls from Dispose and
        /// the finalizer do no extra work; a running operation thread is aborted and any abort
        /// error is ignored.
        /// </summary>
        private void Clear()
        {
            if (null != thrd)
            {
                if (thrd.IsAlive)
                {
                    try
                    {
                        thrd.Abort();
                    }
                    catch
                    {
                    }
                }
                thrd = null;
            }

            if (null != extChnnl)
            {
                extChnnl.Dispose();
                extChnnl = null;
            }

            Send = null;

            if (null != CallBack)
                CallBack = null;
        }

        /// <summary>
        /// Null or empty data is dropped, and exceptions from the Send delegate are swallowed.
        /// </summary>
        void SendDataCallback(Byte[] bData)
        {
            if (null == Send || null == bData || 0 == bData.Length) return;

            try
            {
                Send(ui32CntrlID, bData, (uint)bData.Length);
            }
            catch
            {
                return;
            }
        }
        
        /// <summary>
        /// Incoming bytes are passed to the External channel; null or empty input is ignored and
        /// read errors are swallowed.
        /// </summary>
        public void Receive(Byte[] bData)
        {
            if (null == extChnnl || null == bData || 0 == bData.Length) return;

            try
            {
                extChnnl.Read(bData);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Only one background operation runs at a time; while thrd is set, "Pending" is returned.
        /// Without a callback the command runs synchronously and its result is returned; with one,
        /// "Pending" comes back at once and the result is delivered later through CallBack with the
        /// control ID.
        /// </summary>
        public String Operate(String strCmdLine, ControlCallBack cntrlcllbck)
        {
            if (null != thrd) return LastResult.Pending.ToString();
            if (null == cntrlcllbck)
            {
                CallBack = null;
                return Operate(strCmdLine);
            }

            CallBack = new ControlCallBack(cntrlcllbck);
            thrd = new Thread(new ThreadStart(() =>
            {
                try
                {
                    CallBack(ui32CntrlID, Operate(strCmdLine));
                }
                catch
                {
                }
                finally
                {
                    thrd = null;
                }
            }));
            thrd.Start();

            return LastResult.Pending.ToString();
        }

        /// <summary>
        /// Requires "url=address:port". Blank input gives "InternalError", a missing url gives an
        /// empty string, and a missing colon or bad port gives Error. Then for each of the four
        /// outon/outoff Ext1/Ext2 keys found, a fixed datagram is sent and "key;outcome" entries
        /// are joined with "|", for example "outon=Ext1;Success|outoff=Ext2;Success".
        /// </summary>
        public static String OperateDatagramm(String strCmdLine)
        {
            int i32PrtIndx = 0;
            ushort ui16Port = 0;
            String strTemp = String.Empty;
            String strResult = String.Empty;
            String strUrl = String.Empty;

            if (string.IsNullOrWhiteSpace(strCmdLine))
                return "InternalError";

            strTemp = GetCmdLineAttrbts(strCmdLine, CommandAttributes.strUrl);  
            if (string.IsNullOrWhiteSpace(strTemp))
                return String.Empty;

            // The address is the text before the first ':' and the port is the rest, which must
            // parse as 0 to 65535.
            i32PrtIndx = strTemp.IndexOf(":");
            if (-1 == i32PrtIndx)
                return LastResult.Error.ToString();
            
            strUrl = strTemp.Substring(0, i32PrtIndx);
            if (!UInt16.TryParse(strTemp.Substring(i32PrtIndx + 1), out ui16Port))
                return LastResult.Error.ToString();

            strTemp = CommandAttributes.strOutOn + "Ext1";
            if(-1 < strCmdLine.IndexOf(strTemp))
                strResult = strTemp + ";" + SendUDP("11:5", strUrl, ui16Port);

            strTemp = CommandAttributes.strOutOn + "Ext2";
            if (-1 < strCmdLine.IndexOf(strTemp))
            {
                if (string.IsNullOrWhiteSpace(strResult))
                    strResult = strTemp + ";" + SendUDP("12:5", strUrl, ui16Port);
                else
                    strResult = strResult + "|" + strTemp + ";" + SendUDP("12:5", strUrl, ui16Port);
            }

            strTemp = CommandAttributes.strOutOff + "Ext1";
            if (-1 < strCmdLine.IndexOf(strTemp))
            {
                if (string.IsNullOrWhiteSpace(strResult))
                    strResult = strTemp + ";" + SendUDP("21:5", strUrl, ui16Port);
                else
                    strResult = strResult + "|" + strTemp + ";" + SendUDP("21:5", strUrl, ui16Port);
            }

            strTemp = CommandAttributes.strOutOff + "Ext2";
            if (-1 < strCmdLine.IndexOf(strTemp))
            {
                if (string.IsNullOrWhiteSpace(strResult))
                    strResult = strTemp + ";" + SendUDP("22:5", strUrl, ui16Port);
                else
                    strResult = strResult + "|" + strTemp + ";" + SendUDP("22:5", strUrl, ui16Port);
            }

            return strResult;
        }

        /// <summary>
        /// Uses an IPv4 UDP socket; it returns "Success" or the exception message, and a bad
        /// address is caught the same way because IPAddress.Parse runs inside the try.
        /// </summary>
        private static String SendUDP(string strDatagram, string strAddress, ushort ui16Port)
        {
            System.Net.Sockets.Socket sck = null;
            sck = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            
            try
            {
                sck.SendTo(Encoding.ASCII.GetBytes(strDatagram), SocketFlags.None, new IPEndPoint(IPAddress.Parse(strAddress), ui16Port));
            }
            catch(Exception res)
            {
                return res.Message;
            }
            finally
            {
                // The socket is closed in every case, including the early return from the catch.
                sck.Close();
            }
            
            return LastResult.Success.ToString();
        }

        /// <summary>
        /// Returns "Pending" if External is already in a session and InvalidPassword when "psw=" is
        /// absent. It connects with the password, reads the record built by GetRequest, and parses
        /// it. After a successful connect, every exit path disconnects, and on success the command
        /// line comes back unchanged.
        /// </summary>
        private String Operate(String strCmdLine)
        {
            uint ui32buffersize = 0;
            String strTemp = string.Empty;
            Byte[] bRawData = null;
            ForceParameter.AuthenticationInfo AuthInfo = null;

                if (null == extChnnl || null == strCmdLine) return "InternalError";
                if (extChnnl.IsChannelInSession()) return LastResult.Pending.ToString();
                
                strTemp = GetCmdLineAttrbts(strCmdLine, CommandAttributes.strPsw);
                if (string.IsNullOrWhiteSpace(strTemp)) return LastResult.InvalidPassword.ToString();
                
                if (!extChnnl.ConnectChannel(String.Empty, strTemp, 0, 5, null, null))
                    return extChnnl.GetLastResultText();

                bRawData = ForceParameter.AuthenticationInfo.GetRequest(PrmInfLst);
                if (!extChnnl.ReadChannel(ref bRawData, 32, 0, ref ui32buffersize, null, null))
                {
                    extChnnl.DisconnectChannel();
                    return extChnnl.GetLastResultText();
                }

                // A null parse result means the bytes read did not form a valid authentication
                // record, which is reported as "InvalidRecord".
                AuthInfo = ForceParameter.AuthenticationInfo.FromRecord(bRawData, 0, (int)ui32buffersize, PrmInfLst);
                if (null == AuthInfo)
                {
                    extChnnl.DisconnectChannel();
                    return "InvalidRecord";
                }

                extChnnl.DisconnectChannel();
            return strCmdLine;
        }

        /// <summary>
        /// Finds the first occurrence of the key and returns the text up to the next "|": for
        /// "psw=1234|tmout=5" and "psw=" it returns "1234"; a missing key or empty input gives an
        /// empty string.
        /// </summary>
        private static String GetCmdLineAttrbts(String strCmdLine, String strAttrbts)
        {
            int i32index = 0;
            String strResult = String.Empty;

            if (string.IsNullOrEmpty(strCmdLine) || String.IsNullOrEmpty(strAttrbts)) return String.Empty;
            i32index = strCmdLine.IndexOf(strAttrbts);
            if (-1 == i32index) return String.Empty;
            strResult = strCmdLine.Substring(i32index + strAttrbts.Length);
            i32index = strResult.IndexOf("|");
            if (i32index > 0) return strResult.Substring(0, i32index);
            return strResult;
        }
    }

    /// <summary>
    /// Registry of controls that works like ChannelManager: it assigns the lowest free key from
    /// Count + 1 upward, writes that key into ui32CntrlID, and disposes a control when it is
    /// removed.
    /// </summary>
    class ControlManager
    {
        public static object oDictionarySync = new object();
        public static SortedDictionary<uint, Control> ControlDictionary = new SortedDictionary<uint, Control>();

        public static uint AddControl(ref Control cntrl)
        {
            uint ui32newID = 0;

            if (cntrl == null) return ui32newID;

            lock (oDictionarySync)
            {
                ui32newID = (uint)(1+ControlDictionary.Count);
                while (ControlDictionary.ContainsKey(ui32newID)) ui32newID++;
                ControlDictionary.Add(ui32newID, cntrl);
                cntrl.ui32CntrlID = ui32newID;
            }

            return ui32newID;
        }

        public static Boolean RemoveControl(uint dwId)
        {
            Boolean blresult = false;
            if (!ControlDictionary.ContainsKey(dwId)) return blresult;

            lock (oDictionarySync)
            {
                // Disposal runs under the lock before removal, so the control is released before
                // it leaves the registry.
                ControlDictionary[dwId].Dispose();
                blresult = ControlDictionary.Remove(dwId);
            }
            GC.Collect();
            
            return blresult;
        }
    }
    #endregion




    #region AsyncDataTransferParam
    /// <summary>
    /// Holds the buffer, range, callback and state of one Begin-style transfer call together in a
    /// single object.
    /// </summary>
    class AsyncDataTransferParam
    {
        public Byte[] bBuffer;
        public Int32 i32Offset;
        public Int32 i32Count;
        public AsyncCallback Callback;
        public Object oState;
    }
    #endregion
}
