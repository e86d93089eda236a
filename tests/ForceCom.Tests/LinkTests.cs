using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ForceCom;
using StandIn;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// ForceCom's other links to a LOOPBACK panel, as the program uses them: COMM over a socat pty pair, MODEM through
    /// stubs/ModemStandIn (its phone line reaches a NET panel), CLOUD through stubs/CloudRelayStandIn.
    /// </summary>
    [Collection(LoopbackCollection.Name)]
    public class LinkTests
    {
        private const string Pw = LoopbackPanel.MonitorPassword;
        private const string strCode = "1234";
        private const string strSerial = ",9600,None,8,One";
        private const string strNumber = "5551234";
        private static readonly byte[] bRequest = { 0x03, 0x00, 0x01, 0x00, 0x03, 0x00, 0x01, 0x00 };
        private static readonly byte[] bRecord = { 0x03, 0x00, 0x04, 10, 13, 0x41, 0x42 };

        private static uint Client(ChannelType type, string strSettings, string strInit)
        {
            uint dwId = ForceComManager.CreateChannel((byte)type, strSettings, strInit);
            Assert.NotEqual(0u, dwId);
            Assert.True(ForceComManager.SetWaitTimeout(dwId, Pw, 5));
            return dwId;
        }

        /// <summary>In session, reads one record, then ends the call.</summary>
        private static void ReadAndDisconnect(uint dwId)
        {
            byte[] bBuffer = new byte[256];
            uint dwRead = 0;
            Assert.True(ForceComManager.IsChannelInSession(dwId));
            Buffer.BlockCopy(bRequest, 0, bBuffer, 0, bRequest.Length);
            Assert.True(ForceComManager.ReadChannel(dwId, bBuffer, (uint)bRequest.Length, (byte)DataType.Record, ref dwRead, null, null), ForceComManager.GetLastResultText(dwId));
            Assert.Equal(bRecord, bBuffer.Take((int)dwRead).ToArray());
            Assert.True(ForceComManager.DisconnectChannel(dwId), ForceComManager.GetLastResultText(dwId));
            Assert.False(ForceComManager.IsChannelInSession(dwId));
        }

        private static string PtyPath()
        {
            return Path.Combine(Path.GetTempPath(), "forcecom-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        }

        [Fact]
        public void CommLogsInReadsARecordAndDisconnects()
        {
            // a null-modem cable: a pty pair, the panel on one end, the client on the other, each path in the COM port's place
            string strPty = PtyPath();
            LoopbackPanel.Answer("link", bRequest, bRecord);
            using (Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + strPty + "p pty,raw,echo=0,link=" + strPty + "c") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(LoopbackPanel.WaitFor(() => File.Exists(strPty + "p") && File.Exists(strPty + "c")));
                    using (LoopbackPanel panel = new LoopbackPanel(ChannelType.COMM, strPty + "p" + strSerial, strPty + "p", strCode))
                    {
                        // the panel empties its port when it starts to wait: a SES-REQ sent before that is lost, and resent
                        uint dwId = Client(ChannelType.COMM, strPty + "c" + strSerial, string.Empty);
                        Assert.True(ForceComManager.SetRetryNumber(dwId, Pw, 3));
                        try
                        {
                            Assert.True(ForceComManager.ConnectChannel(dwId, string.Empty, strCode, (byte)ConnectMode.ORIGIN, 0, null, null), ForceComManager.GetLastResultText(dwId));
                            ReadAndDisconnect(dwId);
                            Assert.True(ForceComManager.IsChannelConnected(dwId)); // the port stays open until CloseChannel
                        }
                        finally
                        {
                            ForceComManager.CloseChannel(dwId);
                        }
                    }
                }
                finally
                {
                    socat.Kill();
                    socat.WaitForExit(2000);
                    File.Delete(strPty + "p");
                    File.Delete(strPty + "c");
                }
            }
        }

        /// <summary>A modem on a new pty whose phone line reaches a NET panel; the client channel opened on it.</summary>
        private static void WithModem(Action<ModemStandIn, uint, string> steps)
        {
            int i32Port;
            string strPty = PtyPath();
            LoopbackPanel.Answer("link", bRequest, bRecord);
            using (LoopbackPanel panel = LoopbackPanel.Net(strCode, out i32Port))
            using (ModemStandIn modem = new ModemStandIn(strPty, new Dictionary<string, string> { { strNumber, "127.0.0.1:" + i32Port } }))
            {
                // the init string follows ATZ0 and ATE0V1X0: the program's default (LocalSettings.DefaultModemInit)
                uint dwId = Client(ChannelType.MODEM, strPty + strSerial, "&K0S10=255B1+MS=B103,0,300,300,300,300");
                try
                {
                    steps(modem, dwId, "127.0.0.1:" + i32Port);
                    Assert.True(LoopbackPanel.WaitFor(() => !ForceComManager.IsChannelConnected(dwId)), "hung up");
                }
                finally
                {
                    ForceComManager.CloseChannel(dwId);
                }
            }
        }

        [Fact]
        public void ModemDialsOutLogsInAndHangsUp()
        {
            WithModem((modem, dwId, strPanel) =>
            {
                Assert.True(ForceComManager.ConnectChannel(dwId, "T" + strNumber, strCode, (byte)ConnectMode.ORIGIN, 0, null, null), ForceComManager.GetLastResultText(dwId));
                Assert.True(ForceComManager.IsChannelConnected(dwId));
                ReadAndDisconnect(dwId);
            });
        }

        [Fact]
        public void ModemAnswersARingAndHangsUp()
        {
            WithModem((modem, dwId, strPanel) =>
            {
                // the panel calls: the modem rings until the channel answers (ATA)
                modem.Ring(strPanel);
                Assert.True(ForceComManager.ConnectChannel(dwId, string.Empty, strCode, (byte)ConnectMode.ANSWER, 0, null, null), ForceComManager.GetLastResultText(dwId));
                Assert.True(ForceComManager.IsChannelInSession(dwId));
                ForceComManager.DisconnectChannel(dwId);
            });
        }

        [Fact]
        public void CloudPairsConnectsReadsAndUnpairs()
        {
            int i32Port;
            string strUser = Guid.NewGuid().ToString();
            LoopbackPanel.Answer("link", bRequest, bRecord);
            using (LoopbackPanel panel = LoopbackPanel.Net(strCode, out i32Port))
            using (CloudRelayStandIn relay = new CloudRelayStandIn(0, new Dictionary<string, string> { { strCode, "127.0.0.1:" + i32Port } }))
            {
                // pair as the program does: the cloud identifier and "Code:" with the code
                uint dwId = Client(ChannelType.CLOUD, strUser, "Code:" + strCode);
                string strPair = ForceComManager.Pair(dwId, relay.Address);
                Assert.False(string.IsNullOrEmpty(strPair));
                Assert.Equal(strPair, ForceComManager.GetPairIdentifire(dwId));
                Assert.True(ForceComManager.CloseChannel(dwId));

                // connect with the pair identifier, log in and read through the relay
                dwId = Client(ChannelType.CLOUD, strUser, strPair);
                try
                {
                    Assert.True(ForceComManager.ConnectChannel(dwId, relay.Address, strCode, (byte)ConnectMode.ORIGIN, 0, null, null), ForceComManager.GetLastResultText(dwId));
                    Assert.True(ForceComManager.IsChannelConnected(dwId));
                    ReadAndDisconnect(dwId);
                    Assert.True(LoopbackPanel.WaitFor(() => !ForceComManager.IsChannelConnected(dwId)));
                }
                finally
                {
                    ForceComManager.CloseChannel(dwId);
                }

                dwId = Client(ChannelType.CLOUD, strUser, strPair);
                try
                {
                    byte bResult = 0;
                    string strText = null;
                    uint dwSize = 0;
                    ForceComManager.UnPair(dwId, relay.Address);
                    ForceComManager.GetLastResult(dwId, ref bResult, ref strText, ref dwSize);
                    Assert.Equal((byte)LastResult.Success, bResult);
                    Assert.True(string.IsNullOrEmpty(ForceComManager.GetPairIdentifire(dwId)));
                }
                finally
                {
                    ForceComManager.CloseChannel(dwId);
                }
            }
        }

        [Fact]
        public void CloudPairWithAWrongCodeIsRefused()
        {
            using (CloudRelayStandIn relay = new CloudRelayStandIn(0, new Dictionary<string, string> { { strCode, "127.0.0.1:1" } }))
            {
                uint dwId = Client(ChannelType.CLOUD, Guid.NewGuid().ToString(), "Code:9999");
                try
                {
                    Assert.True(string.IsNullOrEmpty(ForceComManager.Pair(dwId, relay.Address)));
                    Assert.Contains("InvalidPairCode", ForceComManager.GetLastResultText(dwId));
                    Assert.True(string.IsNullOrEmpty(ForceComManager.GetPairIdentifire(dwId)));
                }
                finally
                {
                    ForceComManager.CloseChannel(dwId);
                }
            }
        }
    }
}
