using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ForceCom;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// The frame rules a panel applies to what it receives. (A frame built and parsed back with escaping, encryption and CRC,
    /// and the LZ round trip, are covered by ForceComManagerTests.RecordsAreReadAndWritten: its records hold every delimiter byte and its large write is
    /// LZ compressed.)
    /// </summary>
    [Collection(LoopbackCollection.Name)]
    public class FrameRuleTests
    {
        [Fact]
        public void BadCrcAndStaleTimestampAreRefused()
        {
            // a SES-REQ sent by hand: CRC "0000" (not the frame's), its length, and a timestamp of 2020
            const string strBody = "\"SES-REQ\"0001R0L0#0000000000000001[]_12:00:00,01-01-2020";
            byte[] bFrame = Encoding.ASCII.GetBytes("\n0000" + strBody.Length.ToString("X4") + strBody + "\r");
            byte[] bReply = new byte[4105];
            int i32Port;

            using (LoopbackPanel panel = LoopbackPanel.Net("1234", out i32Port))
            using (TcpClient tcp = new TcpClient())
            {
                tcp.Connect(IPAddress.Loopback, i32Port);
                tcp.ReceiveTimeout = 10000;
                NetworkStream strm = tcp.GetStream();

                strm.Write(bFrame, 0, bFrame.Length);
                Assert.Contains("\"DUH\"", Encoding.ASCII.GetString(bReply, 0, strm.Read(bReply, 0, bReply.Length)));
                Assert.Equal((byte)LastResult.InvalidCRC, panel.LastResult);

                // with the CRC ignored the timestamp is checked: 2020 is out of the -40 s..+20 s window
                Assert.True(ForceComManager.SetFrameAttributes(panel.Id, LoopbackPanel.MonitorPassword, (ushort)FrameAttributes.IgnoreCRC));
                strm.Write(bFrame, 0, bFrame.Length);
                Assert.Contains("\"NAK\"", Encoding.ASCII.GetString(bReply, 0, strm.Read(bReply, 0, bReply.Length)));
                Assert.Equal((byte)LastResult.InvalidTimeStamp, panel.LastResult);
            }
        }
    }
}
