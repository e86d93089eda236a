// CloudRelayStandIn: stands in for the cloud relay service that ForceCom's CLOUD channel
// (class Cloud in ForceCom/src/ForceCom/ForceCOM.cs) reaches over HTTP: it serves the JSON
// POSTs /api/Service/Pair, UnPair, Connect, Raw and Disconnect on http://127.0.0.1:<port>/.
// Every request is {"header":{"webUserId","oSType","oSVersion","appVersion","pairEntityId",
// "sessionToken"},"data":...}.
// - It knows panels by their pair code: "code=host:port", the address where the panel listens
//   (e.g. ForceCom's LOOPBACK panel on a NET channel).
// - Pair (data = code) gives {"pairId","isTemp"} and keeps the pair for that web user; UnPair
//   (data = pair id) drops it. Connect (header pairEntityId) opens a TCP connection to the
//   panel and gives {"sessionToken"}; Raw (data = one frame, base64) sends the frame to the
//   panel and gives {"reply"} = the panel's next frame (up to its CR), base64; Disconnect closes.
// - Refusals are HTTP errors whose reason phrase names the cause: InvalidPairCode,
//   InvalidPairEntityID, InvalidPanel, InvalidSession; a panel that does not answer within
//   RAW_TIMEOUT gives "ActionFaild-FC_Timeout" (the text that Cloud leaves out of its result).
// The tests start it in-process (ForceCom.Tests links this file). By hand (README, "The links by hand"):
//   mono CloudRelayStandIn.exe 8080 1234=127.0.0.1:7001
// then the cloud address "http://127.0.0.1:8080" and pair code 1234 reach that panel; it runs until
// its standard input ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace StandIn
{
    public sealed class CloudRelayStandIn : IDisposable
    {
        private const int RAW_TIMEOUT = 5000;

        private sealed class Session
        {
            public TcpClient tcp;
            public List<byte> lstReceived = new List<byte>();
        }

        private readonly object oSync = new object();
        private readonly Dictionary<string, string> dctPanels;
        private readonly Dictionary<string, string[]> dctPairs = new Dictionary<string, string[]>();
        private readonly Dictionary<string, Session> dctSessions = new Dictionary<string, Session>();
        private readonly JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
        private readonly HttpListener httpListener = new HttpListener();

        /// <summary>"http://127.0.0.1:port", the cloud address to give the CLOUD channel.</summary>
        public readonly string Address;

        /// <summary>Serves on port (0 = a free one); panels maps a pair code to "host:port".</summary>
        public CloudRelayStandIn(int i32Port, IDictionary<string, string> panels)
        {
            TcpListener tcpFree;

            dctPanels = new Dictionary<string, string>(panels);
            if (0 == i32Port)
            {
                tcpFree = new TcpListener(IPAddress.Loopback, 0);
                tcpFree.Start();
                i32Port = ((IPEndPoint)tcpFree.LocalEndpoint).Port;
                tcpFree.Stop();
            }
            Address = "http://127.0.0.1:" + i32Port.ToString();
            httpListener.Prefixes.Add(Address + "/");
            httpListener.Start();
            new Thread(ListenLoop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            try
            {
                httpListener.Close();
            }
            catch
            {
            }
            lock (oSync)
            {
                foreach (Session ssn in dctSessions.Values)
                {
                    ssn.tcp.Close();
                }
                dctSessions.Clear();
            }
        }

        public static void Main(string[] args)
        {
            Dictionary<string, string> dctCodes = new Dictionary<string, string>();

            for (int i = 1; i < args.Length; i++)
            {
                dctCodes[args[i].Split('=')[0]] = args[i].Split('=')[1];
            }
            using (CloudRelayStandIn rly = new CloudRelayStandIn(Int32.Parse(args[0]), dctCodes))
            {
                Console.WriteLine("Relay at " + rly.Address + ", Enter stops it");
                Console.ReadLine();
            }
        }

        private void ListenLoop()
        {
            HttpListenerContext ctx;

            while (httpListener.IsListening)
            {
                try
                {
                    ctx = httpListener.GetContext();
                }
                catch
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(o => Serve((HttpListenerContext)o), ctx);
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            Dictionary<string, object> dctRequest;
            Dictionary<string, object> dctHeader;
            object oReply;
            string strBody;

            try
            {
                using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    strBody = sr.ReadToEnd();
                }
                dctRequest = jsSerializer.Deserialize<Dictionary<string, object>>(strBody);
                dctHeader = (Dictionary<string, object>)dctRequest["header"];
                switch (ctx.Request.Url.AbsolutePath)
                {
                    case "/api/Service/Pair":
                        oReply = Pair(Field(dctHeader, "webUserId"), Field(dctRequest, "data"));
                        break;
                    case "/api/Service/UnPair":
                        oReply = UnPair(Field(dctHeader, "webUserId"), Field(dctRequest, "data"));
                        break;
                    case "/api/Service/Connect":
                        oReply = Connect(Field(dctHeader, "webUserId"), Field(dctHeader, "pairEntityId"));
                        break;
                    case "/api/Service/Raw":
                        oReply = Raw(Field(dctHeader, "sessionToken"), Field(dctRequest, "data"));
                        break;
                    case "/api/Service/Disconnect":
                        oReply = Disconnect(Field(dctHeader, "sessionToken"));
                        break;
                    default:
                        oReply = 404;
                        break;
                }
            }
            catch
            {
                oReply = 400;
            }
            Answer(ctx, oReply);
        }

        private static string Field(Dictionary<string, object> dct, string strName)
        {
            object o;

            return ((dct.TryGetValue(strName, out o) && (o != null)) ? o.ToString() : null);
        }

        // A reply is an object to send as JSON, or a refusal: its status code and reason.
        private void Answer(HttpListenerContext ctx, object oReply)
        {
            byte[] bBody = new byte[0];

            try
            {
                if (oReply is object[])
                {
                    ctx.Response.StatusCode = (int)((object[])oReply)[0];
                    ctx.Response.StatusDescription = (string)((object[])oReply)[1];
                }
                else if (oReply is int)
                {
                    ctx.Response.StatusCode = (int)oReply;
                }
                else
                {
                    bBody = Encoding.UTF8.GetBytes(jsSerializer.Serialize(oReply));
                    ctx.Response.ContentType = "application/json";
                }
                ctx.Response.ContentLength64 = bBody.Length;
                ctx.Response.OutputStream.Write(bBody, 0, bBody.Length);
                ctx.Response.Close();
            }
            catch
            {
            }
        }

        private object Pair(string strUser, string strCode)
        {
            string strPanel;
            string strPairId = Guid.NewGuid().ToString();

            lock (oSync)
            {
                if ((strUser == null) || (strCode == null) || !dctPanels.TryGetValue(strCode, out strPanel))
                {
                    return (new object[] { 403, "InvalidPairCode" });
                }
                dctPairs[strPairId] = new string[] { strUser, strPanel };
            }
            return (new Dictionary<string, object> { { "pairId", strPairId }, { "isTemp", false } });
        }

        private object UnPair(string strUser, string strPairId)
        {
            lock (oSync)
            {
                if (PanelOf(strUser, strPairId) == null)
                {
                    return (new object[] { 404, "InvalidPairEntityID" });
                }
                dctPairs.Remove(strPairId);
            }
            return (new Dictionary<string, object>());
        }

        private string PanelOf(string strUser, string strPairId)
        {
            string[] strPair;

            return (((strPairId != null) && dctPairs.TryGetValue(strPairId, out strPair) && (strPair[0] == strUser)) ? strPair[1] : null);
        }

        private object Connect(string strUser, string strPairId)
        {
            string strPanel;
            string strToken = Guid.NewGuid().ToString();
            Session ssn = new Session();

            lock (oSync)
            {
                strPanel = PanelOf(strUser, strPairId);
            }
            if (strPanel == null)
            {
                return (new object[] { 404, "InvalidPairEntityID" });
            }
            ssn.tcp = new TcpClient();
            try
            {
                ssn.tcp.Connect(strPanel.Split(':')[0], Int32.Parse(strPanel.Split(':')[1]));
            }
            catch
            {
                ssn.tcp.Close();
                return (new object[] { 503, "InvalidPanel" });
            }
            lock (oSync)
            {
                dctSessions[strToken] = ssn;
            }
            return (new Dictionary<string, object> { { "sessionToken", strToken } });
        }

        private object Raw(string strToken, string strFrame)
        {
            Session ssn;
            byte[] bFrame;
            byte[] bBuffer = new byte[4096];
            int i32Count;
            int i32End;
            DateTime dtDeadline = DateTime.Now.AddMilliseconds(RAW_TIMEOUT);

            lock (oSync)
            {
                if ((strToken == null) || !dctSessions.TryGetValue(strToken, out ssn))
                {
                    return (new object[] { 404, "InvalidSession" });
                }
            }
            lock (ssn)
            {
                try
                {
                    bFrame = Convert.FromBase64String(strFrame ?? String.Empty);
                    ssn.tcp.GetStream().Write(bFrame, 0, bFrame.Length);
                    // The panel's reply is one frame: everything up to and including its CR.
                    while ((i32End = ssn.lstReceived.IndexOf(13)) < 0)
                    {
                        if (DateTime.Now >= dtDeadline)
                        {
                            return (new object[] { 504, "ActionFaild-FC_Timeout" });
                        }
                        ssn.tcp.ReceiveTimeout = Math.Max(1, (int)(dtDeadline - DateTime.Now).TotalMilliseconds);
                        i32Count = ssn.tcp.GetStream().Read(bBuffer, 0, bBuffer.Length);
                        if (i32Count <= 0)
                        {
                            return (new object[] { 503, "InvalidPanel" });
                        }
                        ssn.lstReceived.AddRange(new ArraySegment<byte>(bBuffer, 0, i32Count));
                    }
                }
                catch (IOException)
                {
                    return (new object[] { 504, "ActionFaild-FC_Timeout" });
                }
                bFrame = ssn.lstReceived.GetRange(0, i32End + 1).ToArray();
                ssn.lstReceived.RemoveRange(0, i32End + 1);
            }
            return (new Dictionary<string, object> { { "reply", Convert.ToBase64String(bFrame) } });
        }

        private object Disconnect(string strToken)
        {
            Session ssn;

            lock (oSync)
            {
                if ((strToken == null) || !dctSessions.TryGetValue(strToken, out ssn))
                {
                    return (new object[] { 404, "InvalidSession" });
                }
                dctSessions.Remove(strToken);
            }
            ssn.tcp.Close();
            return (new Dictionary<string, object>());
        }
    }
}
