using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ForceCom;
using ForceManagerAccount;
using ForceParameter;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// ForceComManager as a caller runs it, against a panel played by ForceCom's LOOPBACK mode on 127.0.0.1.
    /// </summary>
    [Collection(LoopbackCollection.Name)]
    public class ForceComManagerTests
    {
        private const string Pw = LoopbackPanel.MonitorPassword;

        /// <summary>A NET client channel; wait timeout 5 s so that a failure ends quickly.</summary>
        private static uint NetClient()
        {
            uint dwId = ForceComManager.CreateChannel((byte)ChannelType.NET, string.Empty, string.Empty);
            Assert.NotEqual(0u, dwId);
            Assert.True(ForceComManager.SetWaitTimeout(dwId, Pw, 5));
            return dwId;
        }

        [Fact]
        public void NetChannelLogsInAndOut()
        {
            int i32Port;
            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port))
            {
                uint dwId = NetClient();
                try
                {
                    Assert.False(ForceComManager.ConnectChannel(dwId, "127.0.0.1:" + i32Port, "9999", (byte)ConnectMode.ORIGIN, 0, null, null));
                    Assert.Equal("InvalidPassword", ForceComManager.GetLastResultText(dwId));
                }
                finally
                {
                    Assert.True(ForceComManager.CloseChannel(dwId));
                }
            }

            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port))
            {
                uint dwId = NetClient();
                try
                {
                    Assert.Equal(ChannelType.NET, ForceComManager.GetChannelType(dwId));
                    Assert.True(ForceComManager.ConnectChannel(dwId, "127.0.0.1:" + i32Port, "1234", (byte)ConnectMode.ORIGIN, 0, null, null));
                    Assert.True(ForceComManager.IsChannelConnected(dwId));
                    Assert.True(ForceComManager.IsChannelInSession(dwId));

                    Assert.True(ForceComManager.StopSession(dwId), ForceComManager.GetLastResultText(dwId));
                    Assert.False(ForceComManager.IsChannelInSession(dwId));
                    Assert.True(ForceComManager.IsChannelConnected(dwId));

                    Assert.True(ForceComManager.DisconnectChannel(dwId), ForceComManager.GetLastResultText(dwId));
                    Assert.False(ForceComManager.IsChannelConnected(dwId));
                }
                finally
                {
                    Assert.True(ForceComManager.CloseChannel(dwId));
                }
            }

            // with the first of two channels closed, a new one still gets a free ID
            uint dwFirst = NetClient(), dwSecond = NetClient();
            Assert.True(ForceComManager.CloseChannel(dwFirst));
            uint dwThird = NetClient();
            Assert.True(ForceComManager.CloseChannel(dwSecond));
            Assert.True(ForceComManager.CloseChannel(dwThird));
        }

        /// <summary>Connects a NET client (with the buffer size given, before it connects) to a fresh panel, runs the steps in session, then closes both.</summary>
        private static void InSession(Action<uint> steps, ushort wBufferSize = 0)
        {
            int i32Port;
            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port))
            {
                uint dwId = NetClient();
                try
                {
                    Assert.True((0 == wBufferSize) || ForceComManager.SetBufferSize(dwId, wBufferSize));
                    Assert.True(ForceComManager.ConnectChannel(dwId, "127.0.0.1:" + i32Port, "1234", (byte)ConnectMode.ORIGIN, 0, null, null));
                    steps(dwId);
                }
                finally
                {
                    ForceComManager.CloseChannel(dwId);
                }
            }
        }

        [Fact]
        public void LogsInUnderACultureWithAnotherTimeSeparator()
        {
            // frames carry "_HH:mm:ss": under fi-FI the time separator is '.'
            CultureInfo ciThread = Thread.CurrentThread.CurrentCulture;
            CultureInfo ciDefault = CultureInfo.DefaultThreadCurrentCulture;
            CultureInfo ciFinnish = new CultureInfo("fi-FI");
            Assert.Equal(".", ciFinnish.DateTimeFormat.TimeSeparator);
            try
            {
                Thread.CurrentThread.CurrentCulture = ciFinnish;
                CultureInfo.DefaultThreadCurrentCulture = ciFinnish;
                InSession(dwId => Assert.True(ForceComManager.IsChannelInSession(dwId)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = ciThread;
                CultureInfo.DefaultThreadCurrentCulture = ciDefault;
            }
        }

        [Fact]
        public void RecordsAreReadAndWritten()
        {
            // every frame and data delimiter (LF, CR, '[', ']', ESC) and the pad stop '|' cross escaped and encrypted
            byte[] bRequest = { 0x01, 0x00, 0x01, 0x00, 0x01, 0x00, 0x01, 0x00 };
            byte[] bRecord = { 0x01, 0x00, 0x07, 10, 13, 91, 93, 26, 124, 0x5F };
            byte[] bWrite = { 0x02, 0x00, 0x06, 26, 26, 93, 91, 13, 10 };
            // large enough for a transaction, compressed with LZ77
            byte[] bLarge = Enumerable.Range(0, 20000).Select(i => (byte)((i % 700 < 350) ? (i % 7) : (i * 31 / 3))).ToArray();
            byte[] bLargeRequest = { 0x02, 0x00, 0x02, 0x00, 0x01, 0x00, 0x01, 0x00 };
            LoopbackPanel.Answer("record", bRequest, bRecord);
            LoopbackPanel.Answer("large", bLargeRequest, bLarge);
            string strWrite = LoopbackPanel.Fresh("LoopBackForceCom.write");

            InSession(dwId =>
            {
                byte[] bBuffer = new byte[256];
                uint dwRead = 0;
                uint dwWritten = 0;
                Buffer.BlockCopy(bRequest, 0, bBuffer, 0, bRequest.Length);
                Assert.True(ForceComManager.ReadChannel(dwId, bBuffer, (uint)bRequest.Length, (byte)DataType.Record, ref dwRead, null, null));
                Assert.Equal(bRecord, bBuffer.Take((int)dwRead).ToArray());

                // the panel's large answer comes back as a compressed transaction, decompressed in the caller's buffer
                byte[] bLargeBuffer = new byte[bLarge.Length];
                Buffer.BlockCopy(bLargeRequest, 0, bLargeBuffer, 0, bLargeRequest.Length);
                Assert.True(ForceComManager.ReadChannel(dwId, bLargeBuffer, (uint)bLargeRequest.Length, (byte)DataType.Record, ref dwRead, null, null));
                Assert.Equal(bLarge, bLargeBuffer.Take((int)dwRead).ToArray());

                Assert.True(ForceComManager.WriteChannel(dwId, bWrite, (uint)bWrite.Length, (byte)DataType.Record, (byte)CompressionMode.LZ77, ref dwWritten, null, null));
                Assert.Equal(bWrite, LoopbackPanel.ReadWhenWritten(strWrite, bWrite.Length));

                LoopbackPanel.Fresh("LoopBackForceCom.write");
                Assert.True(ForceComManager.WriteChannel(dwId, bLarge, (uint)bLarge.Length, (byte)DataType.Record, (byte)CompressionMode.LZ77, ref dwWritten, null, null));
                Assert.Equal((uint)bLarge.Length, dwWritten);
                Assert.Equal(bLarge, LoopbackPanel.ReadWhenWritten(strWrite, bLarge.Length));
            });
        }

        [Fact]
        public void FirmwareBlockLandsInFrmwr()
        {
            byte[] bFirmware = Enumerable.Range(0, 9000).Select(i => (byte)(i * 7 + i / 256)).ToArray();
            string strFrmwr = LoopbackPanel.Fresh("LoopBackForceCom.frmwr");

            InSession(dwId =>
            {
                uint dwWritten = 0;
                Assert.True(ForceComManager.WriteChannel(dwId, bFirmware, (uint)bFirmware.Length, (byte)DataType.Block, (byte)CompressionMode.None, ref dwWritten, null, null));
                Assert.Equal(bFirmware, LoopbackPanel.ReadWhenWritten(strFrmwr, bFirmware.Length));
            });
        }

        [Fact]
        public void SentFrameIsAcknowledged()
        {
            int i32Port;
            const string strKey = "00112233445566778899AABBCCDDEEFF";
            byte[] bEvent = Encoding.ASCII.GetBytes("1234 18 1 130 01 015");
            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port))
            {
                Assert.True(ForceComManager.SetAESKey(panel.Id, Pw, strKey));
                uint dwId = NetClient();
                try
                {
                    Assert.True(ForceComManager.SetAESKey(dwId, Pw, strKey));
                    Assert.True(ForceComManager.SendChannel(dwId, "127.0.0.1:" + i32Port, (byte)ConnectMode.ORIGIN, 0, (byte)FrameType.ADM_CID, bEvent, (ushort)bEvent.Length, null, 0, null, null));
                }
                finally
                {
                    ForceComManager.CloseChannel(dwId);
                }
            }
        }

        /// <summary>A parameter's record as the panel sends it: id (bit 15 set when indexed), length, order when indexed, value.</summary>
        private static byte[] Record(ParamInfo pi, byte bOrder, byte[] bValue)
        {
            byte[] bHeader = (1 == pi.Order) ?
                new byte[] { (byte)pi.Identifier, (byte)(pi.Identifier >> 8), (byte)bValue.Length } :
                new byte[] { (byte)pi.Identifier, (byte)((pi.Identifier | 0x8000) >> 8), (byte)bValue.Length, bOrder };
            return bHeader.Concat(bValue).ToArray();
        }

        /// <summary>Lets the panel answer the authentication request: a master installer of partition 1 at panel "Office".</summary>
        private static ParamInfoList AnswerAuthentication()
        {
            ParamInfoList prminflst = ParamInfoList.Read(Path.Combine(LoopbackPanel.Folder, "ForceParam.xml"));
            byte[] bResponse = Record(prminflst.GetParamInfo("Panel Version"), 1, Encoding.ASCII.GetBytes("FORCE___________STD_____010100EN"))
                .Concat(Record(prminflst.GetParamInfo("System Name"), 1, Encoding.ASCII.GetBytes("Office")))
                .Concat(Record(prminflst.GetParamInfo("Authentication Type"), 1, new byte[] { (byte)CodeType.MasterInstaller, 0, 1, 0, 0, 0 }))
                .Concat(Record(prminflst.GetParamInfo("Number of Installed Zones"), 1, new byte[] { 0 })).ToArray();
            LoopbackPanel.Answer("authentication", AuthenticationInfo.GetRequest(prminflst).Take(32).ToArray(), bResponse);
            return prminflst;
        }

        /// <summary>
        /// Read > Configuration as the program runs it: the whole list in requests that fit the channel's buffer
        /// (Main's 1,000 bytes with replies up to 64 KiB; the modem's 250 with up to 4,096), every reply into the account.
        /// </summary>
        [Fact]
        public void WholeConfigurationIsReadIntoTheAccount()
        {
            Account accnt = new Account("FORCE___________STD_____010100EN");
            ParamInfoList prminflst = accnt.PrmInfLst;

            foreach (int[] iSizes in new[] { new[] { 1000, 65536 }, new[] { 250, 4096 } })
            {
                List<byte[]> lstRequest = new List<byte[]>();
                int ind = 0;
                byte n = 1;
                byte[] bRequest;
                while (0 < (bRequest = prminflst.ForceComRequestRange(null, ref ind, ref n, iSizes[1], (4 * (iSizes[0] - 94)) / 5)).Length)
                {
                    // the panel answers each entry with a value made of its identifier and order
                    byte[] bResponse = new byte[0];
                    for (int i = 0; i < bRequest.Length; i += 8)
                    {
                        ParamInfo pi = prminflst.GetParamInfo(BitConverter.ToUInt16(bRequest, i));
                        for (byte bOrder = bRequest[i + 4]; bOrder <= bRequest[i + 6]; bOrder++)
                        {
                            bResponse = bResponse.Concat(Record(pi, bOrder, Value(pi, bOrder))).ToArray();
                        }
                    }
                    LoopbackPanel.Answer("config" + lstRequest.Count, bRequest, bResponse);
                    lstRequest.Add(bRequest);
                }

                byte[] pr = new byte[65536];
                int o = 0;
                InSession(dwId =>
                {
                    byte[] pr1 = new byte[65536];
                    uint ui32Ln1 = 0;
                    foreach (byte[] bPart in lstRequest)
                    {
                        Assert.True(bPart.Length <= (4 * (iSizes[0] - 94)) / 5);
                        Buffer.BlockCopy(bPart, 0, pr1, 0, bPart.Length);
                        Assert.True(ForceComManager.ReadChannel(dwId, pr1, (uint)bPart.Length, (byte)DataType.Record, ref ui32Ln1, null, null), ForceComManager.GetLastResultText(dwId));
                        Assert.InRange((int)ui32Ln1, 1, iSizes[1]);
                        Buffer.BlockCopy(pr1, 0, pr, o, (int)ui32Ln1);
                        o += (int)ui32Ln1;
                    }
                }, (ushort)iSizes[0]);

                List<AccountParameter> lstAccntParam;
                Assert.Equal(string.Empty, Account.AccntParamListFromForceComRecord(pr.Take(o).ToArray(), prminflst, null, out lstAccntParam));
                foreach (ParamInfo pi in prminflst.PrmInfoList)
                {
                    byte[] bExpected = Enumerable.Range(1, Math.Max(1, (int)pi.Order)).SelectMany(i => Value(pi, (byte)i)).ToArray();
                    Assert.Equal(bExpected, lstAccntParam.Find(x => x.Identifier == pi.Identifier).Data);
                }
            }
        }

        private static byte[] Value(ParamInfo pi, byte bOrder)
        {
            return Enumerable.Range(0, pi.Length).Select(i => (byte)(pi.Identifier + bOrder + i)).ToArray();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)] // the host hands the panel's replies on in pieces, the next while the last is still read
        public void AutoConfigReadsThePanelsAccounts(bool blInPieces)
        {
            int i32Port;
            ParamInfoList prminflst = AnswerAuthentication();
            ParamInfo piAccount = prminflst.GetParamInfo("Channel  Partition1 Accounts Network Ip");
            LoopbackPanel.Answer("account", new byte[] { (byte)piAccount.Identifier, (byte)(piAccount.Identifier >> 8), (byte)piAccount.Identifier, (byte)(piAccount.Identifier >> 8), 1, 0, 1, 0 },
                Record(piAccount, 1, new byte[] { 0x2B, 0x1A, 0, 0 }));
            string strInfo = Path.Combine(LoopbackPanel.Folder, "ACCNTINFO", "Accnt-#00001A2B-Info.xml");
            string strWrite = LoopbackPanel.Fresh("LoopBackForceCom.write");
            File.Delete(strInfo);
            AUTOCONFIG autocfg = new AUTOCONFIG();
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("1234"), 0, autocfg.szRemoteCode, 0, 4);
            byte[] bKey = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            uint[] dwAccnt = new uint[16];

            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port, (byte)ApplicationType.CMS))
            {
                uint dwId = 0;
                using (PanelLink link = new PanelLink(i32Port, bData => ForceComManager.ReceiveAutoConfig(dwId, bData, (uint)bData.Length), blInPieces))
                {
                    dwId = ForceComManager.CreateAutoConfig((id, bData, dwSize) => link.Send(bData, dwSize));
                    Assert.NotEqual(0u, dwId);
                    try
                    {
                        Assert.True(ForceComManager.SetAutoConfig(dwId, bKey, (uint)bKey.Length, autocfg, (ushort)(AutoConfigFlag.Ethernet | AutoConfigFlag.Cellular)));
                        Assert.True(LoopbackPanel.WaitFor(() => ForceComManager.GetAutoConfig(dwId, dwAccnt, (uint)dwAccnt.Length), 30000));
                    }
                    finally
                    {
                        Assert.True(ForceComManager.CloseAutoConfig(dwId));
                    }
                }
            }

            Assert.Equal(0x1A2Bu, dwAccnt[0]);
            Assert.Contains("<SystemName>Office</SystemName>", File.ReadAllText(strInfo));
            // the last parameter written to the panel: the cellular link's key, for the master installer's channel 1
            byte[] bKeyRecord = Record(prminflst.GetParamInfo("GPRS-IP Encryption Key"), 1, bKey);
            Assert.Equal(bKeyRecord, LoopbackPanel.ReadWhenWritten(strWrite, bKeyRecord.Length));
        }

        [Fact]
        public void ControlSignsInAndDatagramsReachTheRelay()
        {
            int i32Port;
            AnswerAuthentication();
            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port, (byte)ApplicationType.CMS))
            {
                uint dwId = 0;
                using (PanelLink link = new PanelLink(i32Port, bData => ForceComManager.ReceiveControl(dwId, bData, (uint)bData.Length)))
                {
                    dwId = ForceComManager.CreateControl((id, bData, dwSize) => link.Send(bData, dwSize));
                    Assert.NotEqual(0u, dwId);
                    try
                    {
                        Assert.Equal("psw=1234|outon=Ext1", ForceComManager.OperateControl(dwId, "psw=1234|outon=Ext1", null));
                    }
                    finally
                    {
                        Assert.True(ForceComManager.CloseControl(dwId));
                    }
                }
            }

            // the IP relay device is this socket
            using (UdpClient relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                IPEndPoint ep = (IPEndPoint)relay.Client.LocalEndPoint;
                relay.Client.ReceiveTimeout = 10000;
                Assert.Equal("outon=Ext1;Success|outoff=Ext2;Success", ForceComManager.OperateDatagrammControl("url=127.0.0.1:" + ep.Port + "|outon=Ext1|outoff=Ext2"));
                Assert.Equal("11:5", Encoding.ASCII.GetString(relay.Receive(ref ep)));
                Assert.Equal("22:5", Encoding.ASCII.GetString(relay.Receive(ref ep)));
            }
        }
    }
}
