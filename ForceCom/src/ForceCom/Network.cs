/*
 * Carries the channel over one IPv4 TCP Socket. strTarget is either "host:port" or just "port".
 * BeginConnect connects to that host and port. BeginAccept binds the port on every IPv4 interface
 * and listens, and EndAccept then puts the accepted socket in place of the listener. Reads and
 * writes map to BeginReceive and BeginSend. The Begin methods return null when the target does not
 * parse or the socket call throws, while the End methods let exceptions through. Disconnect leaves
 * a fresh socket so the channel can connect again, and Close disposes the socket and leaves none.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;

namespace ForceCom
{
    sealed class Network : Channel
    {
        
        // Local Variables
        #region LocalVariables

        private Socket sckt;

        #endregion


        // Constructor
        #region Constructor

        public Network(String strSettings, String strInit)
        {
            ChnnlType = ChannelType.NET;

            try
            {
                sckt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // If the thread cannot start, the new socket is closed and the exception is
                // rethrown.
                StartChannelThread();
            }
            catch
            {
                if (sckt != null)
                {
                    sckt.Close();
                }
                sckt = null;

                throw;
            }
        }

        #endregion


        // Private Methods        
        #region Private Methods

        private Boolean ParseTarget(ref String strAddress, ref UInt16 wPort)
        {
            String[] strTargetSettings = null;

            // An empty or null target fails parsing, so the Begin methods return null.
            if (String.IsNullOrEmpty(strTarget))
            {
                return false;
            }

            if (strTarget.Contains(':'))
            {
                strTargetSettings = strTarget.Split(':');
                if (strTargetSettings.Count() != 2 || UInt16.TryParse(strTargetSettings[1], out wPort) == false)
                {
                    return false;
                }
                strAddress = strTargetSettings[0];
            }
            else
            {
                // A bare number such as "5000" gives port 5000 with the address of IPAddress.Any.
                if (UInt16.TryParse(strTarget, out wPort) == false)
                { 
                    return false;
                }
                strAddress = IPAddress.Any.ToString();
            }

            strTargetSettings = null;

            return true;
        }

        #endregion


        #region Connection/Disconnection Methods

        // Wait for Incoming Connection
        public override IAsyncResult BeginAccept(AsyncCallback callback, Object state)
        {
            String strAddress = String.Empty;
            UInt16 wPort = 0;

            if (ParseTarget(ref strAddress, ref wPort) == false)
            {
                return null;
            }
            
            try
            {
                // Only the port from the target is used; the socket always binds on IPAddress.Any.
                sckt.Bind(new IPEndPoint(IPAddress.Any, (Int32)wPort));
                // Backlog of one. The listening socket itself is passed as the async state, so the
                // callback's AsyncState is the listener, not the caller's state.
                sckt.Listen(1);

                return sckt.BeginAccept(callback, sckt);
            }
            catch
            {
                return null;
            }
        }

        // Incoming Connection Accepted
        public override void EndAccept(IAsyncResult asncrslt)
        {
            Socket sckt_orig = null;

            try
            {
                sckt_orig = sckt;
                // The accepted socket becomes the channel socket and the listener is closed, which
                // frees the port.
                sckt = sckt_orig.EndAccept(asncrslt);

                sckt_orig.Close();
            }
            catch
            {
                throw;
            }
        }

        // OutGoing Connection
        public override IAsyncResult BeginConnect(AsyncCallback callback, Object state)
        {
            String strAddress = String.Empty;
            UInt16 wPort = 0;

            if (ParseTarget(ref strAddress, ref wPort) == false)
            {
                return null;
            }

            try
            {
                // The string overload also accepts host names, which are resolved before
                // connecting.
                return sckt.BeginConnect(strAddress, (Int32)wPort, callback, state);
            }
            catch
            {
                return null;
            }
        }

        // OutGoing Connection Accepted
        public override void EndConnect(IAsyncResult asncrslt)
        {
            try
            {
                sckt.EndConnect(asncrslt);
            }
            catch
            {
                throw;
            }
        }

        #endregion


        // Virtual Methods
        #region Virtual Methods

        public override IAsyncResult BeginRead(Byte[] buffer, Int32 offset, Int32 count, AsyncCallback callback, Object state)
        {
            try
            {
                // A failure to start the receive returns null instead of throwing.
                return sckt.BeginReceive(buffer, offset, count, SocketFlags.None, callback, state);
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
                // As usual with sockets, a return of 0 means the peer closed the connection.
                return sckt.EndReceive(asncrslt);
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
                return sckt.BeginSend(buffer, offset, count, SocketFlags.None, callback, state);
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
                sckt.EndSend(asncrslt);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Poll with SelectRead, waiting 100 µs, is true when the peer has closed and also when
        /// unread data is waiting. Only a readable socket with no bytes available makes this return false.
        /// </summary>
        protected override Boolean IsConnected()
        {
            return sckt.Connected && !(sckt.Poll(100, SelectMode.SelectRead) && sckt.Available == 0);
        }

        protected override void Disconnect()
        {
            try
            {
                // Shutdown is attempted only on a connected socket. A disposed socket cannot be
                // bound or connected again, hence the new one. If any step throws, sckt becomes
                // null, and the Begin methods then return null from their catch.
                if (sckt.Connected)
                {
                    sckt.Shutdown(SocketShutdown.Both);
                }
                sckt.Dispose();
                sckt = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            catch
            {
                sckt = null;
            }
        }

        protected override void Close()
        {
            try
            {
                if (sckt.Connected)
                {
                    sckt.Shutdown(SocketShutdown.Both);
                }
                sckt.Dispose();
            }
            catch
            {
            }
            finally
            {
                // The field is set to null even if Shutdown or Dispose threw.
                sckt = null;
            }

        }

        #endregion
    }
}
