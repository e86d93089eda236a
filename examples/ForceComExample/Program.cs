using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ForceCom;
using ForceParameter;

namespace ForceComExample
{
    /// <summary>
    /// Starts a panel played by ForceCom's LOOPBACK mode on 127.0.0.1, connects a NET client to it through
    /// ForceComManager, logs in with the panel's code, reads the panel's System Name record and prints it.
    /// </summary>
    internal static class Program
    {
        private const string MonitorPassword = "D70DB174-B2BB-4765-871C-1811BDA221E5";

        private static int Main()
        {
            string strFolder = Path.GetDirectoryName(typeof(ForceComManager).Assembly.Location);
            ParamInfoList prminflst = ParamInfoList.Read(Path.Combine(strFolder, "ForceParam.xml"));
            ParamInfo prminf = prminflst.GetParamInfo("System Name");

            // The read request for System Name, and the record the panel answers it with.
            byte[] bRequest = new byte[8];
            int i32Length = prminflst.ForceComRequest(bRequest, 0, null, prminf.Identifier, 1);
            byte[] bName = Encoding.ASCII.GetBytes("Example Panel");
            byte[] bRecord = new byte[] { (byte)prminf.Identifier, (byte)(prminf.Identifier >> 8), (byte)bName.Length }.Concat(bName).ToArray();
            File.WriteAllBytes(Path.Combine(strFolder, "LoopBackForceCom.example.request"), bRequest.Take(i32Length).ToArray());
            File.WriteAllBytes(Path.Combine(strFolder, "LoopBackForceCom.example.response"), bRecord);

            // The panel listens on a free port of this machine.
            TcpListener lstnr = new TcpListener(IPAddress.Loopback, 0);
            lstnr.Start();
            int i32Port = ((IPEndPoint)lstnr.LocalEndpoint).Port;
            string strTarget = "127.0.0.1:" + i32Port;
            lstnr.Stop();
            uint dwPanel = ForceComManager.CreateChannel((byte)ChannelType.NET, string.Empty, string.Empty);
            ForceComManager.SetWaitTimeout(dwPanel, MonitorPassword, 5);
            ForceComManager.ConnectChannel(dwPanel, strTarget, "1234", (byte)ConnectMode.LOOPBACK, 0, null, (id, code, text, size) => { });
            for (int i = 0; (i < 500) && !IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(ep => ep.Port == i32Port); i++)
            {
                Thread.Sleep(20);
            }

            uint dwClient = ForceComManager.CreateChannel((byte)ChannelType.NET, string.Empty, string.Empty);
            ForceComManager.SetWaitTimeout(dwClient, MonitorPassword, 5);
            int i32Exit = 1;
            if (!ForceComManager.ConnectChannel(dwClient, strTarget, "1234", (byte)ConnectMode.ORIGIN, 0, null, null))
            {
                Console.WriteLine("Log in failed: " + ForceComManager.GetLastResultText(dwClient));
            }
            else
            {
                Console.WriteLine("Logged in to the panel at " + strTarget);
                byte[] bBuffer = new byte[256];
                uint dwRead = 0;
                Buffer.BlockCopy(bRequest, 0, bBuffer, 0, i32Length);
                if (ForceComManager.ReadChannel(dwClient, bBuffer, (uint)i32Length, (byte)DataType.Record, ref dwRead, null, null))
                {
                    Console.WriteLine("Read record of " + dwRead + " bytes: " + BitConverter.ToString(bBuffer, 0, (int)dwRead));
                    Console.WriteLine(prminf.Name + ": " + Parameter.DataToString(bBuffer, 3, bBuffer[2], prminf.Type, (ushort)TextCodePage.EN, null));
                    i32Exit = 0;
                }
                else
                {
                    Console.WriteLine("Read failed: " + ForceComManager.GetLastResultText(dwClient));
                }
                ForceComManager.DisconnectChannel(dwClient);
            }
            ForceComManager.CloseChannel(dwClient);
            ForceComManager.CloseChannel(dwPanel);
            return i32Exit;
        }
    }
}
