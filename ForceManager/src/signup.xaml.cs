/*
 * Lets a first-time user create the administrator account and then opens the main window. Key
 * presses elsewhere in the window are sent to the first password box, and each password field has
 * a hint text box over it that hides on focus and reappears when the field is left empty. The
 * signup button checks that the two entries match and sets the admin password and access in the
 * account file. It then reads the settings with the new user, stores the user and settings on App,
 * logs the signup and shows Main.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using ForceManagerAccount;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Signup.xaml
    /// </summary>
    public partial class Signup : Window
    {
        public Signup()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;

            // The revision is appended with a hyphen only when it has text, giving "name
            // version-revision"; otherwise the title is "name version".
            if (String.IsNullOrWhiteSpace(App.strAppRevision))
            {
                Title = App.strAppName + " " + App.strAppVersion;
            }
            else
            {
                Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision;
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            char[] c = new char[1];

            // Escape closes the window but does not return, so the rest of the handler still runs
            // for that key.
            if (Key.Escape == e.Key)
            {
                Close();
            }

            // Keys typed directly into either password box are left alone; only keys pressed
            // elsewhere are redirected.
            if (psswrdCreateAdminPassword.IsFocused || psswrdConfirmAdminPassword.IsFocused)
            {
                return;
            }

            //If any key is pressed, automatically give focus to password box
            txtCreateAdminPassword.Visibility = System.Windows.Visibility.Hidden;
            psswrdCreateAdminPassword.Focus();

            //If it is the ABC-XYZ or 0123-789 key, pass on the keystroke to the password box
            if (((int)(Key.D0) <= (int)(e.Key) && (int)(Key.D9) >= (int)(e.Key)) ||
                    ((int)(Key.NumPad0) <= (int)(e.Key) && (int)(Key.NumPad9) >= (int)(e.Key)) ||
                    ((int)(Key.A) <= (int)(e.Key) && (int)(Key.Z) >= (int)(e.Key)))
            {
                // Numpad keys are mapped onto the matching top-row digit key first, so both
                // produce the same character. For example, NumPad3 becomes D0 + 3 = D3, whose
                // virtual-key code casts to '3'. Letters come from their virtual-key codes, so
                // they are always upper case ('A'..'Z').
                if ((int)(Key.NumPad0) <= (int)(e.Key) && (int)(Key.NumPad9) >= (int)(e.Key))
                {
                    c[0] = (char)(KeyInterop.VirtualKeyFromKey(Key.D0 + ((int)(e.Key) - (int)(Key.NumPad0))));
                }
                else
                {
                    c[0] = (char)(KeyInterop.VirtualKeyFromKey(e.Key));
                }

                // Replaces any existing password with the single typed character rather than
                // appending it.
                psswrdCreateAdminPassword.Password = new string(c);

                // Calls the non-public Select method on PasswordBox with start 1 and length 0,
                // which places the caret after the one character so further typing continues from
                // there.
                psswrdCreateAdminPassword.GetType().GetMethod("Select", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(psswrdCreateAdminPassword, new object[] { 1, 0 }); 
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseButton.Left == e.ChangedButton)
            {
                this.DragMove();
            }
        }

        private void bttnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bttnSignup_Click(object sender, RoutedEventArgs e)
        {
            string    strMessage = String.Empty;
            User      userForceManager = null;
            Settings  sttngForceManager = null;

            // An empty password or a confirmation that differs is rejected. OK leaves the window
            // open to retry, and Cancel closes it.
            if ((0 == psswrdCreateAdminPassword.Password.Length) ||
                (false == psswrdCreateAdminPassword.Password.Equals(psswrdConfirmAdminPassword.Password)))
            {
                //Confirm closing this window.
                if (MessageBoxResult.OK == (Message.ShowMessage(
                                         this,
                                         (System.Windows.Application.Current as App).FindStringResource("Signup"),
                                         (
                                         (System.Windows.Application.Current as App).FindStringResource("InvalidPassword") +
                                         "\r\n" +
                                         (System.Windows.Application.Current as App).FindStringResource("PleaseTryAgain")
                                         ), 
                                         MessageBoxButton.OKCancel)))
                {
                }
                else
                {
                    Close();
                }

                return;
            }

            userForceManager = new User();

            // Index 0 with every permission bit set (uint.MaxValue) makes this user the full
            // administrator.
            userForceManager.i32Index = 0;

            //Initialize user permissions.
            userForceManager.dwPermissions = uint.MaxValue;

            userForceManager.strName = (System.Windows.Application.Current as App).FindStringResource("Admin");

            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                //Create admin password
                //It is an error if the password is already set
                if (
                    (false == userForceManager.SetAdminPassword(String.Empty, psswrdCreateAdminPassword.Password, (System.Windows.Application.Current as App).LocalSttngsForceManager.GetAccountFileName())) ||
                    (false == userForceManager.SetAccess((System.Windows.Application.Current as App).LocalSttngsForceManager.GetAccountFileName()))
                   )
                {
                    strMessage = (System.Windows.Application.Current as App).FindStringResource("FailedCreateAdministrator");
                }
            }
            catch (Exception excp)
            {
                // A non-empty strMessage is the only failure signal for the steps below, whether
                // it comes from a false result or an exception.
                strMessage = excp.Message;
            }

            // Reached after both success and caught exceptions, so the wait cursor is always
            // cleared.
            Mouse.OverrideCursor = null;

            if (0 < strMessage.Length)
            {
                Message.ShowMessage(this, (System.Windows.Application.Current as App).FindStringResource("Signup"), strMessage, MessageBoxButton.OK);
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    //Read the account information, using the user credentials.
                    sttngForceManager = Settings.Read(userForceManager, (System.Windows.Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                }
                catch (Exception excp)
                {
                    strMessage = excp.Message;
                }

                Mouse.OverrideCursor = null;

                if (0 < strMessage.Length)
                {
                    Message.ShowMessage(this, (System.Windows.Application.Current as App).FindStringResource("Signup"), strMessage, MessageBoxButton.OK);
                }
                else
                {
                    (System.Windows.Application.Current as App).SttngsForceManager = sttngForceManager;
                    (System.Windows.Application.Current as App).UserForceManager   = userForceManager;

                    // Index -1 is passed for the new log record, stamped with local time and the
                    // admin's name.
                    AppLogRecord.Write(new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName = userForceManager.strName, Record = (System.Windows.Application.Current as App).FindStringResource("Signup") });

                    (System.Windows.Application.Current as App).MainWindow = new Main();
                    (System.Windows.Application.Current as App).MainWindow.Show();
                }
            }

            // Runs after either success or failure past validation. On failure the window closes
            // once the error message has been dismissed.
            Close();
        }

        private void txtCreateAdminPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.TextBox).Visibility = System.Windows.Visibility.Hidden;
            // The text box acts as a hint over the password box. Focusing it hides the hint and
            // passes focus to the real field.
            psswrdCreateAdminPassword.Focus();
        }

        private void psswrdCreateAdminPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // The hint comes back only when the field is left empty.
            if (0 == ((sender as System.Windows.Controls.PasswordBox).Password.Length))
            {
                txtCreateAdminPassword.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void txtConfirmAdminPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.TextBox).Visibility = System.Windows.Visibility.Hidden;
            psswrdConfirmAdminPassword.Focus();
        }

        private void psswrdConfirmAdminPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (0 == ((sender as System.Windows.Controls.PasswordBox).Password.Length))
            {
                txtConfirmAdminPassword.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
