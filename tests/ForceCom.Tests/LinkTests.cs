using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ForceParameter;
using StandIn;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// ForceCom's other links (issue 6), each to a LOOPBACK panel as the program uses them:
    /// COMM over a socat pty pair, MODEM through stubs/ModemStandIn, CLOUD through
    /// stubs/CloudRelayStandIn.
    /// </summary>
    public class LinkTests
    {
        private const string strCode = "1234";
        private const string strSerial = ",9600,None,8,One";
        private static readonly string strDir = AppDomain.CurrentDomain.BaseDirectory;

        // TEMP until LoopbackPanel.cs: a LOOPBACK panel answering the authentication request.
        private static byte[] Request()
        {
            return (AuthenticationInfo.GetRequest(ParamInfoList.Read(Path.Combine(strDir, "ForceParam.xml"))));
        }

        private static byte[] Reply = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        private static Task<bool> StartPanel(uint dwPanel, string strTarget)
        {
            File.WriteAllBytes(Path.Combine(strDir, "LoopBackForceCom.link.request"), Request().Take(32).ToArray());
            File.WriteAllBytes(Path.Combine(strDir, "LoopBackForceCom.link.response"), Reply);
            return (Task.Run(() => ForceComManager.ConnectChannel(dwPanel, strTarget, strCode, (byte)ConnectMode.LOOPBACK, 0, null, null)));
        }

        private static int FreePort()
        {
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int i32Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return (i32Port);
        }

        /// <summary>Logged in: reads the authentication record, as the program does first.</summary>
        private static void ReadRecord(uint dwChannel)
        {
            byte[] bBuffer = Request();
            uint dwRead = 0;

            Assert.True(ForceComManager.IsChannelInSession(dwChannel), ForceComManager.GetLastResultText(dwChannel));
            Assert.True(ForceComManager.ReadChannel(dwChannel, bBuffer, 32, (byte)DataType.Record, ref dwRead, null, null), ForceComManager.GetLastResultText(dwChannel));
            Assert.Equal(Reply, bBuffer.Take((int)dwRead).ToArray());
        }

        [Fact]
        public void Comm_LogsInReadsARecordAndDisconnects()
        {
            string strPty = Path.Combine(Path.GetTempPath(), "fc6-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Process prcs = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + strPty + "a pty,raw,echo=0,link=" + strPty + "b") { UseShellExecute = false });
            try
            {
                for (int i = 0; (i < 50) && !File.Exists(strPty + "b"); i++) Thread.Sleep(100);
                uint dwPanel = ForceComManager.CreateChannel((byte)ChannelType.COMM, strPty + "b" + strSerial, string.Empty);
                Task<bool> tskPanel = StartPanel(dwPanel, string.Empty);
                Thread.Sleep(300);
                uint dwClient = ForceComManager.CreateChannel((byte)ChannelType.COMM, strPty + "a" + strSerial, string.Empty);
                Assert.True(ForceComManager.ConnectChannel(dwClient, string.Empty, strCode, (byte)ConnectMode.ORIGIN, 0, null, null), ForceComManager.GetLastResultText(dwClient));
                ReadRecord(dwClient);
                Assert.True(ForceComManager.DisconnectChannel(dwClient), ForceComManager.GetLastResultText(dwClient));
                Assert.True(ForceComManager.CloseChannel(dwClient));
                Assert.True(ForceComManager.CloseChannel(dwPanel));
            }
            finally
            {
                prcs.Kill();
                prcs.Dispose();
            }
        }
    }
}
