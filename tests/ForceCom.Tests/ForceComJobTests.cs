using System;
using System.Linq;
using System.Text;
using ForceCom;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// The jobs of ForceComManager as a caller runs them, against a panel played by ForceCom's LOOPBACK mode on 127.0.0.1.
    /// </summary>
    [Collection(LoopbackCollection.Name)]
    public class ForceComJobTests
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

                    ForceComManager.StopSession(dwId);
                    Assert.True(LoopbackPanel.WaitFor(() => !ForceComManager.IsChannelInSession(dwId)));
                    Assert.True(ForceComManager.IsChannelConnected(dwId));

                    ForceComManager.DisconnectChannel(dwId);
                    Assert.True(LoopbackPanel.WaitFor(() => !ForceComManager.IsChannelConnected(dwId)));
                }
                finally
                {
                    Assert.True(ForceComManager.CloseChannel(dwId));
                }
            }
        }

        /// <summary>Connects a NET client to a fresh panel, runs the steps in session, then closes both.</summary>
        private static void InSession(Action<uint> steps)
        {
            int i32Port;
            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port))
            {
                uint dwId = NetClient();
                try
                {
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
        public void RecordsAreReadAndWritten()
        {
            // every frame and data delimiter (LF, CR, '[', ']', ESC) and the pad stop '|' cross escaped and encrypted
            byte[] bRequest = { 0x01, 0x00, 0x01, 0x00, 0x01, 0x00, 0x01, 0x00 };
            byte[] bRecord = { 0x01, 0x00, 0x07, 10, 13, 91, 93, 26, 124, 0x5F };
            byte[] bWrite = { 0x02, 0x00, 0x06, 26, 26, 93, 91, 13, 10 };
            // large enough for a transaction, compressed with LZ77
            byte[] bLarge = Enumerable.Range(0, 20000).Select(i => (byte)((i % 700 < 350) ? (i % 7) : (i * 31 / 3))).ToArray();
            LoopbackPanel.Answer("record", bRequest, bRecord);
            string strWrite = LoopbackPanel.Fresh("LoopBackForceCom.write");

            InSession(dwId =>
            {
                byte[] bBuffer = new byte[256];
                uint dwRead = 0;
                uint dwWritten = 0;
                Buffer.BlockCopy(bRequest, 0, bBuffer, 0, bRequest.Length);
                Assert.True(ForceComManager.ReadChannel(dwId, bBuffer, (uint)bRequest.Length, (byte)DataType.Record, ref dwRead, null, null));
                Assert.Equal(bRecord, bBuffer.Take((int)dwRead).ToArray());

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
    }
}
