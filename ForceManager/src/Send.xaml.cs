using System.Windows;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Send.xaml: where and how an account is sent by mail.
    /// </summary>
    public partial class Send : Window
    {
        /// <summary>
        /// Stays false when the dialog is closed with Cancel, X or Escape.
        /// </summary>
        private bool blResult = false;

        public Send()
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
        /// Asks the mail address, the password the exported file is encrypted with (strTo) and the
        /// file type (.acctrnsfr for ForceManager, .pcf for ForceManager Mobile).
        /// </summary>
        public static bool ShowSend(Window winOwner, string strOperation, out string strTo, out string strEMail, out AccountTransferFileType afType)
        {
            Send snd = null;

            strTo = string.Empty;
            strEMail = string.Empty;
            afType = AccountTransferFileType.ForceManager;

            snd = new Send();
            snd.Owner = winOwner;
            snd.lblTitle.Content = strOperation;
            snd.txtEMail.Focus();

            snd.ShowDialog();

            if (!snd.blResult)
            {
                return (false);
            }

            strTo = snd.psswrdPassword.Password;
            strEMail = snd.txtEMail.Text.Trim();
            afType = (true == snd.rdbttnForceManagerMobile.IsChecked) ? AccountTransferFileType.ForceManagerMobile : AccountTransferFileType.ForceManager;

            return (true);
        }
    }
}
