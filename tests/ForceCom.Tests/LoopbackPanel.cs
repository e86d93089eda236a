using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using ForceCom;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// Every test that opens ForceCom channels or writes LoopBackForceCom.* files runs in this collection, one at a time:
    /// channel identifiers are 1 + count and the panel's files live in the one program folder.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class LoopbackCollection
    {
        public const string Name = "LoopbackPanel";
    }

    /// <summary>
    /// A panel played by ForceCom's own LOOPBACK mode (ConnectChannel mode 2) on any channel type: it answers a DATA-REQ
    /// whose data equals a LoopBackForceCom.*.request file with the matching .response file and stores what it is sent in
    /// LoopBackForceCom.write / .frmwr. Dispose closes the channel; close channels in the reverse order of creation.
    /// </summary>
    internal sealed class LoopbackPanel : IDisposable
    {
        public const string MonitorPassword = "D70DB174-B2BB-4765-871C-1811BDA221E5";

        public readonly uint Id;
        private readonly CompletionRoutine callback = (id, code, text, size) => { };

        /// <summary>Creates the channel and starts answering on strTarget ("127.0.0.1:port" for NET, a port name for COMM).</summary>
        public LoopbackPanel(ChannelType type, string strSettings, string strTarget, string strCodes, byte bAppType = 0)
        {
            Id = ForceComManager.CreateChannel((byte)type, strSettings, string.Empty);
            Assert.NotEqual(0u, Id);
            Assert.True(ForceComManager.SetWaitTimeout(Id, MonitorPassword, 5));
            // with a callback ConnectChannel returns at once and the panel waits in the background
            ForceComManager.ConnectChannel(Id, strTarget, strCodes, (byte)ConnectMode.LOOPBACK, bAppType, null, callback);
        }

        /// <summary>A NET panel on a free port of 127.0.0.1, returned once it listens.</summary>
        public static LoopbackPanel Net(string strCodes, out int i32Port, byte bAppType = 0)
        {
            i32Port = FreePort();
            int i32Listen = i32Port;
            LoopbackPanel panel = new LoopbackPanel(ChannelType.NET, string.Empty, "127.0.0.1:" + i32Port, strCodes, bAppType);
            Assert.True(WaitFor(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(ep => ep.Port == i32Listen)), "panel listens");
            return panel;
        }

        public byte LastResult
        {
            get
            {
                byte bResult = 0;
                string strText = null;
                uint dwSize = 0;
                ForceComManager.GetLastResult(Id, ref bResult, ref strText, ref dwSize);
                return bResult;
            }
        }

        public void Dispose()
        {
            ForceComManager.CloseChannel(Id);
        }

        /// <summary>The program folder, where the panel looks for its files and ForceCom for ForceParam.xml.</summary>
        public static string Folder
        {
            get
            {
                return Path.GetDirectoryName(typeof(ForceComManager).Assembly.Location);
            }
        }

        /// <summary>Lets the panel answer request with response.</summary>
        public static void Answer(string strName, byte[] bRequest, byte[] bResponse)
        {
            File.WriteAllBytes(Path.Combine(Folder, "LoopBackForceCom." + strName + ".request"), bRequest);
            File.WriteAllBytes(Path.Combine(Folder, "LoopBackForceCom." + strName + ".response"), bResponse);
        }

        /// <summary>Deletes a file the panel writes, before the step that writes it.</summary>
        public static string Fresh(string strFile)
        {
            string strPath = Path.Combine(Folder, strFile);
            File.Delete(strPath);
            return strPath;
        }

        /// <summary>The bytes of a file the panel writes in the background, once it holds i32Length of them.</summary>
        public static byte[] ReadWhenWritten(string strPath, int i32Length)
        {
            byte[] bData = null;
            WaitFor(() =>
            {
                try { bData = File.ReadAllBytes(strPath); } catch (IOException) { bData = null; }
                return (null != bData) && (bData.Length >= i32Length);
            });
            return bData;
        }

        public static int FreePort()
        {
            TcpListener lstnr = new TcpListener(IPAddress.Loopback, 0);
            lstnr.Start();
            int i32Port = ((IPEndPoint)lstnr.LocalEndpoint).Port;
            lstnr.Stop();
            return i32Port;
        }

        public static bool WaitFor(Func<bool> condition, int i32Milliseconds = 10000)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(i32Milliseconds);
            while (!condition())
            {
                if (DateTime.Now > dtEnd)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }

    /// <summary>
    /// Plays the host between a library object that talks through a send delegate (AutoConfig, Control) and a NET panel:
    /// Send writes to the panel, every chunk the panel answers goes to receive (in two pieces, its first byte alone, with
    /// blInPieces).
    /// </summary>
    internal sealed class PanelLink : IDisposable
    {
        private readonly TcpClient tcp = new TcpClient();

        public PanelLink(int i32Port, Action<byte[]> receive, bool blInPieces = false)
        {
            tcp.Connect(IPAddress.Loopback, i32Port);
            NetworkStream strm = tcp.GetStream();
            Thread thrd = new Thread(() =>
            {
                byte[] bBuffer = new byte[4105];
                int i32Read;
                try
                {
                    while (0 < (i32Read = strm.Read(bBuffer, 0, bBuffer.Length)))
                    {
                        if (blInPieces && 1 < i32Read)
                        {
                            receive(bBuffer.Take(1).ToArray());
                        }
                        receive(bBuffer.Take(i32Read).Skip(blInPieces && 1 < i32Read ? 1 : 0).ToArray());
                    }
                }
                catch (Exception)
                {
                    // the link was closed
                }
            });
            thrd.IsBackground = true;
            thrd.Start();
        }

        public void Send(byte[] bBuffer, uint dwSize)
        {
            try { tcp.GetStream().Write(bBuffer, 0, (int)dwSize); } catch (Exception) { }
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }
}
