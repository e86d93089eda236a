/*
 * Declares a private, sealed, partial class nested inside the Main window. In this part it only
 * groups public fields and has no logic of its own.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Threading;

using Microsoft.Win32;
using System.Windows.Controls.Primitives;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SysCon = System.Console;


namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        private sealed partial class AuthenticationThreadArgs
        {
            /// <summary>
            /// Nothing limits either byte field, so any value from 0 to 255 can be stored.
            /// </summary>
            public byte bChannelType;
            public byte bConnectMode;
            /// <summary>
            /// Every string field and the Main reference start as null until code assigns them.
            /// </summary>
            public string str;
            public string strTitle;
            public string strMessage;
            public string strRemoteAddress;
            public string strPassword;
            public string strSettings;
            public string strInit;
            public Main cl;
        }
    }
}
