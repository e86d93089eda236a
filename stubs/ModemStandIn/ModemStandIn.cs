// ModemStandIn: stands in for the dial-up modem that ForceCom's MODEM channel
// (ForceCom/src/ForceCom/Modem.cs) drives through a serial port: a Hayes-style modem with
// verbose basic result codes (OK, CONNECT, RING, NO CARRIER, ERROR).
// - Its serial port is a pseudo-terminal that socat makes at the path given; the MODEM channel
//   opens that path in the COM port's place ("/tmp/modem,9600,None,8,One").
// - It answers AT command lines there: Z, E, V, H, A, D; the setting commands of an init string
//   (<letter><n>, &<x><n>, S<n>=<v>, +<name>=<values>) are accepted with no effect.
// - The phone line is TCP on this machine. ATD<number> calls the address that the phone book
//   gives for the number (a panel listening there, e.g. ForceCom's LOOPBACK panel on a NET
//   channel), or answers NO CARRIER. Ring(address) is an incoming call from the panel at that
//   address: RING every second until ATA connects to it.
// - Once connected it carries the bytes both ways; "+++" alone goes back to command mode and
//   ATH0 hangs up; the line dropping gives NO CARRIER.
// The tests start it in-process (ForceCom.Tests links this file). By hand (README, "The links by hand"):
//   mono ModemStandIn.exe /tmp/modem 5551234=127.0.0.1:7001
// and a line "ring 127.0.0.1:7001" on its standard input rings the port; it runs until that input ends.
// Mono's SerialPort opens a pty only with stubs/ModemStandIn/ptylines.c preloaded.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public sealed class ModemStandIn : IDisposable
    {
        private const int RING_INTERVAL = 1000;
        private const int RING_COUNT = 30;

        private readonly object oSync = new object();
        private readonly Dictionary<string, string> dctPhoneBook;
        private readonly StringBuilder sbCommand = new StringBuilder();
        private readonly Process prcsPty;
        private readonly string strPty;
        private readonly Stream strmToPort;
        private readonly Stream strmFromPort;
        private readonly Timer tmrRing;

        private TcpClient tcpLine;
        private string strCaller;
        private int i32Rings;
        private int i32Plus;
        private bool blDataMode;
        private bool blEcho = true;
        private bool blVerbose = true;

        /// <summary>Makes the pty at strPtyPath; phoneBook maps a number to "host:port".</summary>
        public ModemStandIn(string strPtyPath, IDictionary<string, string> phoneBook)
        {
            dctPhoneBook = new Dictionary<string, string>(phoneBook);
            strPty = strPtyPath;
            prcsPty = Process.Start(new ProcessStartInfo("socat", "PTY,raw,echo=0,link=" + strPtyPath + " STDIO")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            strmToPort = prcsPty.StandardInput.BaseStream;
            strmFromPort = prcsPty.StandardOutput.BaseStream;
            tmrRing = new Timer(RingTick);
            new Thread(PortLoop) { IsBackground = true }.Start();
            for (int i = 0; (i < 50) && !File.Exists(strPtyPath); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>An incoming call from the panel at strCallerAddress ("host:port").</summary>
        public void Ring(string strCallerAddress)
        {
            lock (oSync)
            {
                strCaller = strCallerAddress;
                i32Rings = 0;
            }
            tmrRing.Change(0, RING_INTERVAL);
        }

        public void Dispose()
        {
            tmrRing.Dispose();
            lock (oSync)
            {
                HangUp();
            }
            try
            {
                prcsPty.Kill();
            }
            catch
            {
            }
            prcsPty.WaitForExit(2000);
            prcsPty.Dispose();
            // killed, socat leaves its link behind
            File.Delete(strPty);
        }

        public static void Main(string[] args)
        {
            Dictionary<string, string> dctBook = new Dictionary<string, string>();
            string strLine;

            for (int i = 1; i < args.Length; i++)
            {
                dctBook[args[i].Split('=')[0]] = args[i].Split('=')[1];
            }
            using (ModemStandIn mdm = new ModemStandIn(args[0], dctBook))
            {
                while ((strLine = Console.ReadLine()) != null)
                {
                    if (strLine.StartsWith("ring "))
                    {
                        mdm.Ring(strLine.Substring(5).Trim());
                    }
                }
            }
        }

        // Bytes written to the serial port: AT commands, or the call's data.
        private void PortLoop()
        {
            byte[] bBuffer = new byte[4096];
            int i32Count;

            try
            {
                while ((i32Count = strmFromPort.Read(bBuffer, 0, bBuffer.Length)) > 0)
                {
                    lock (oSync)
                    {
                        if (blDataMode)
                        {
                            FromPortData(bBuffer, i32Count);
                        }
                        else
                        {
                            FromPortCommand(bBuffer, i32Count);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void FromPortData(byte[] bBuffer, int i32Count)
        {
            bool blPlusOnly = true;

            for (int i = 0; i < i32Count; i++)
            {
                blPlusOnly &= ((byte)'+' == bBuffer[i]);
            }
            if (blPlusOnly)
            {
                // The escape: "+++" written on its own, in one piece or a byte at a time.
                i32Plus += i32Count;
                if (i32Plus >= 3)
                {
                    i32Plus = 0;
                    blDataMode = false;
                    Result("OK", 0);
                }
                return;
            }
            try
            {
                if (i32Plus > 0)
                {
                    tcpLine.GetStream().Write(Encoding.ASCII.GetBytes(new string('+', i32Plus)), 0, i32Plus);
                }
                i32Plus = 0;
                tcpLine.GetStream().Write(bBuffer, 0, i32Count);
            }
            catch
            {
            }
        }

        private void FromPortCommand(byte[] bBuffer, int i32Count)
        {
            for (int i = 0; i < i32Count; i++)
            {
                if (blEcho)
                {
                    ToPort(bBuffer, i, 1);
                }
                switch ((char)bBuffer[i])
                {
                    case '\r':
                        Command(sbCommand.ToString().Trim().ToUpperInvariant());
                        sbCommand.Length = 0;
                        break;
                    case '\n':
                        break;
                    default:
                        sbCommand.Append((char)bBuffer[i]);
                        break;
                }
            }
        }

        // One command line: "AT" and the commands after it, run left to right.
        private void Command(string strLine)
        {
            int i = 2;
            char c;

            if (!strLine.StartsWith("AT"))
            {
                return;
            }
            while (i < strLine.Length)
            {
                c = strLine[i++];
                switch (c)
                {
                    case ' ':
                        break;
                    case 'Z':
                        Number(strLine, ref i);
                        HangUp();
                        blEcho = true;
                        blVerbose = true;
                        break;
                    case 'E':
                        blEcho = (1 == Number(strLine, ref i));
                        break;
                    case 'V':
                        blVerbose = (1 == Number(strLine, ref i));
                        break;
                    case '&':
                        if ((i >= strLine.Length) || !Char.IsLetter(strLine[i]))
                        {
                            Result("ERROR", 4);
                            return;
                        }
                        i++;
                        Number(strLine, ref i);
                        break;
                    case 'S':
                        Number(strLine, ref i);
                        if ((i >= strLine.Length) || ('=' != strLine[i++]))
                        {
                            Result("ERROR", 4);
                            return;
                        }
                        Number(strLine, ref i);
                        break;
                    case 'H':
                        Number(strLine, ref i);
                        HangUp();
                        break;
                    case 'A':
                        Answer();
                        return;
                    case 'D':
                        Dial(strLine.Substring(i));
                        return;
                    case '+':
                        // an extended setting (+MS=...) runs to ';' or the end of the line
                        while ((i < strLine.Length) && (';' != strLine[i++]))
                        {
                        }
                        break;
                    default:
                        if (!Char.IsLetter(c))
                        {
                            Result("ERROR", 4);
                            return;
                        }
                        // a setting (X0, L1, M0, B1 ...)
                        Number(strLine, ref i);
                        break;
                }
            }
            Result("OK", 0);
        }

        private static int Number(string strLine, ref int i)
        {
            int i32Value = 0;

            while ((i < strLine.Length) && Char.IsDigit(strLine[i]))
            {
                i32Value = (i32Value * 10) + (strLine[i++] - '0');
            }
            return (i32Value);
        }

        // Dial modifiers (T, P, W, commas) are skipped: the number is its digits, * and #.
        private void Dial(string strDial)
        {
            StringBuilder sbNumber = new StringBuilder();
            string strAddress;

            foreach (char c in strDial)
            {
                if (Char.IsDigit(c) || ('*' == c) || ('#' == c))
                {
                    sbNumber.Append(c);
                }
            }
            if ((tcpLine != null) || !dctPhoneBook.TryGetValue(sbNumber.ToString(), out strAddress))
            {
                Result("NO CARRIER", 3);
                return;
            }
            Connect(strAddress);
        }

        private void Answer()
        {
            string strAddress = strCaller;

            strCaller = null;
            if ((tcpLine != null) || (strAddress == null))
            {
                Result("NO CARRIER", 3);
                return;
            }
            Connect(strAddress);
        }

        private void Connect(string strAddress)
        {
            TcpClient tcp = new TcpClient();

            try
            {
                tcp.Connect(strAddress.Split(':')[0], Int32.Parse(strAddress.Split(':')[1]));
            }
            catch
            {
                tcp.Close();
                Result("NO CARRIER", 3);
                return;
            }
            tcpLine = tcp;
            blDataMode = true;
            i32Plus = 0;
            Result("CONNECT", 1);
            new Thread(() => LineLoop(tcp)) { IsBackground = true }.Start();
        }

        private void HangUp()
        {
            if (tcpLine != null)
            {
                tcpLine.Close();
                tcpLine = null;
            }
            blDataMode = false;
        }

        // Bytes from the far end of the call go to the serial port until the line drops.
        private void LineLoop(TcpClient tcp)
        {
            byte[] bBuffer = new byte[4096];
            int i32Count;

            try
            {
                while ((i32Count = tcp.GetStream().Read(bBuffer, 0, bBuffer.Length)) > 0)
                {
                    lock (oSync)
                    {
                        ToPort(bBuffer, 0, i32Count);
                    }
                }
            }
            catch
            {
            }
            lock (oSync)
            {
                if (tcpLine == tcp)
                {
                    HangUp();
                    Result("NO CARRIER", 3);
                }
            }
        }

        private void RingTick(object oState)
        {
            lock (oSync)
            {
                if ((strCaller == null) || (tcpLine != null) || (++i32Rings > RING_COUNT))
                {
                    strCaller = null;
                    tmrRing.Change(Timeout.Infinite, Timeout.Infinite);
                    return;
                }
                Result("RING", 2);
            }
        }

        private void Result(string strResult, int i32Code)
        {
            ToPort(Encoding.ASCII.GetBytes(blVerbose ? ("\r\n" + strResult + "\r\n") : (i32Code.ToString() + "\r")));
        }

        private void ToPort(byte[] bData)
        {
            ToPort(bData, 0, bData.Length);
        }

        private void ToPort(byte[] bData, int i32Offset, int i32Count)
        {
            try
            {
                strmToPort.Write(bData, i32Offset, i32Count);
                strmToPort.Flush();
            }
            catch
            {
            }
        }
    }
}
