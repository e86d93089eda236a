using System.Windows;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Connect.xaml: the address and the way of a connection to the panel.
    /// </summary>
    public partial class Connect : Window
    {
        /// <summary>
        /// Stays false when the dialog is closed with Cancel, X or Escape.
        /// </summary>
        private bool blResult = false;

        /// <summary>
        /// Set by a Connect button (PSTN, cloud, local): the caller then connects (ConnectMode ORIGIN)
        /// instead of waiting for the panel's call.
        /// </summary>
        private bool blDial = false;

        public Connect()
        {
            InitializeComponent();

            DataContext = this;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseButton.Left == e.ChangedButton)
            {
                DragMove();
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key)
            {
                Close();
            }
        }

        private void bttnDial_Click(object sender, RoutedEventArgs e)
        {
            blDial = true;
            blResult = true;
            Close();
        }

        private void bttnOk_Click(object sender, RoutedEventArgs e)
        {
            blResult = true;
            Close();
        }

        private void bttnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows the connect field (strGrdConnectField names its label resource) with its value and the
        /// button row named strGrdConnect: "grdConnectWaitConnect" (PSTN: dial or wait for the call),
        /// "grdWaitConnect" (network) or "grdConnect" (cloud, local). blDial comes back
        /// true when a Connect button was pressed, which Main.PanelButtons.cs reads as "connect"
        /// (ConnectMode 0, ORIGIN), and false for Wait Connect (ConnectMode 1, ANSWER).
        /// </summary>
        public static bool ShowConnect(Window winOwner, string strTitle, string strGrdConnect, string strGrdConnectField, string strGrdConnectFieldValue,
            bool blUsePstnPassword, out bool blDial, out string strRemoteAddress, out string strPassword)
        {
            Connect cnnct = null;
            FrameworkElement frmwrkelmnt = null;

            blDial = false;
            strRemoteAddress = string.Empty;
            strPassword = string.Empty;

            cnnct = new Connect();
            cnnct.Owner = winOwner;
            cnnct.lblTitle.Content = strTitle;
            cnnct.txtblckConnectField.Text = (Application.Current as App).FindStringResource(strGrdConnectField);
            cnnct.txtConnectField.Text = (null == strGrdConnectFieldValue) ? string.Empty : strGrdConnectFieldValue;

            if (!blUsePstnPassword)
            {
                cnnct.txtblckPassword.Visibility = Visibility.Collapsed;
                cnnct.psswrdPassword.Visibility = Visibility.Collapsed;
            }

            // An unknown row name shows the plain Connect row.
            frmwrkelmnt = cnnct.FindName(string.IsNullOrEmpty(strGrdConnect) ? "grdConnect" : strGrdConnect) as FrameworkElement;
            if (null == frmwrkelmnt)
            {
                frmwrkelmnt = cnnct.grdConnect;
            }
            frmwrkelmnt.Visibility = Visibility.Visible;
            cnnct.txtConnectField.Focus();

            cnnct.ShowDialog();

            if (!cnnct.blResult)
            {
                return (false);
            }

            blDial = cnnct.blDial;
            strRemoteAddress = cnnct.txtConnectField.Text.Trim();
            strPassword = cnnct.psswrdPassword.Password;

            return (true);
        }
    }
}
