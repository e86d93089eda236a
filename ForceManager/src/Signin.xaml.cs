/*
 * Signs a user in from a password. The window reads the user from the account file, checks the
 * password, registers this computer if needed and claims the user's access. Only after those steps
 * succeed does it read that user's settings. On success it stores the user and settings on the
 * App, logs the sign-in, opens Main and closes. Keys typed outside the password box are forwarded
 * into it. A counter limits failed attempts before the window closes.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Signin.xaml
    /// </summary>
    public partial class Signin : Window
    {
        /// <summary>
        /// Exposed for XAML bindings through the DataContext set in the constructor.
        /// </summary>
        public string strForceManager
        {
            get { return App.strAppName; }
        }

        /// <summary>
        /// Produces the localized "Version" word, a space and the version, and adds "-revision"
        /// only when the revision is not blank. For example, version 2.1 with revision 3 gives
        /// "&lt;Version&gt; 2.1-3".
        /// </summary>
        public string strForceManagerVersion
        {
            get { return string.IsNullOrWhiteSpace(App.strAppRevision) ?
                (Application.Current as App).FindStringResource("Version") + " " + App.strAppVersion :
                (Application.Current as App).FindStringResource("Version") + " " + App.strAppVersion + "-" + App.strAppRevision; }
        }

        public Signin()
        {
            this.InitializeComponent();

            DataContext = this;
            // The title uses the same version format, without the localized prefix.
            if (string.IsNullOrWhiteSpace(App.strAppRevision))
            { Title = App.strAppName + " " + App.strAppVersion; }
            else
            { Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision; }
        }

        /// <summary>
        /// Attempts allowed. Each failure decrements the counter before comparing, so it goes 5 to
        /// 0 and the fifth failure closes the window.
        /// </summary>
        int i32InvalidPasswordCounter = 5;

        /// <summary>
        /// While the password box lacks focus, the first digit or letter typed becomes the box's
        /// entire content and focus moves there.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            char[] characters = new char[1];

            if (Key.Escape == e.Key)
            { Close(); }

            // Once focused, the password box handles typing itself; continuing would overwrite it.
            if (psswrdEnterPassword.IsFocused)
            { return; }

            txtEnterPassword.Visibility = System.Windows.Visibility.Hidden;
            psswrdEnterPassword.Focus();
            if ((Key.D0 <= e.Key && Key.D9 >= e.Key) ||
                (Key.NumPad0 <= e.Key && Key.NumPad9 >= e.Key) ||
                (Key.A <= e.Key && Key.Z >= e.Key))
            {
                // A numpad key is shifted to the matching main-row key, e.g. NumPad7 becomes D0 +
                // 7 = D7. The virtual-key codes for digits and letters equal the ASCII codes of
                // '0'–'9' and 'A'–'Z'.
                if (Key.NumPad0 <= e.Key && Key.NumPad9 >= e.Key)
                { characters[0] = (char)KeyInterop.VirtualKeyFromKey(Key.D0 + (e.Key - Key.NumPad0)); }
                else
                {
                    // For letters this yields the uppercase character.
                    characters[0] = (char)KeyInterop.VirtualKeyFromKey(e.Key);
                    // Letters are lowercase unless exactly one of Shift and Caps Lock is active.
                    if ((Key.A <= e.Key && Key.Z >= e.Key) && (((Keyboard.Modifiers & ModifierKeys.Shift) != 0) == Keyboard.IsKeyToggled(Key.CapsLock)))
                    { characters[0] = char.ToLowerInvariant(characters[0]); }
                }
                // Replaces any earlier content with the single character.
                psswrdEnterPassword.Password = new string(characters);
                // Calls PasswordBox's non-public Select(start 1, length 0) by reflection to place
                // the caret after that character, so later keys append.
                psswrdEnterPassword.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(psswrdEnterPassword, new object[] { 1, 0 });
            }
        }

        private void bttnClose_Click(object sender, RoutedEventArgs e)
        { Close(); }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseButton.Left == e.ChangedButton)
            { DragMove(); }
        }

        /// <summary>
        /// Each check runs only while strMessage is still empty, so the first failure's text is the
        /// one shown.
        /// </summary>
        private void bttnSignin_Click(object sender, RoutedEventArgs e)
        {
            string strMessage = string.Empty;
            ForceManagerAccount.User user = null;
            ForceManagerAccount.Settings settings = null;

            // An empty password counts as a failed attempt, like any other failure.
            if (0 == psswrdEnterPassword.Password.Length)
            {
                strMessage = (Application.Current as App).FindStringResource("InvalidPassword") + "\r\n" + (Application.Current as App).FindStringResource("PleaseTryAgain");
                if ((MessageBoxResult.OK != Message.ShowMessage(this, (Application.Current as App).FindStringResource("Signin"), strMessage, MessageBoxButton.OKCancel)) || 0 == (--i32InvalidPasswordCounter))
                { Close(); }
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                user = ForceManagerAccount.User.Read(psswrdEnterPassword.Password, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());

                // Because the later checks require an empty message, a null user is never
                // dereferenced.
                if (null == user)
                { strMessage = (Application.Current as App).FindStringResource("InvalidFile"); }

                // An index of -1 is treated as a wrong password.
                if ((0 == strMessage.Length) && (-1 == user.i32Index))
                { strMessage = (Application.Current as App).FindStringResource("InvalidPassword") + "\r\n" + (Application.Current as App).FindStringResource("PleaseTryAgain"); }

                // An unregistered computer is registered on the spot; only a failed registration
                // asks for the admin password.
                if ((0 == strMessage.Length) && (!ForceManagerAccount.Computer.IsRegistered(user, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName())))
                {
                    if (!ForceManagerAccount.Computer.Register(user, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()))
                    { strMessage = (Application.Current as App).FindStringResource("NotRegisteredComputer") + "\r\n" + (Application.Current as App).FindStringResource("PleaseEnterAdminPassword"); }
                }

                // SetAccess returning false means the user is reported as in use on another
                // computer.
                if ((0 == strMessage.Length) && (!user.SetAccess((Application.Current as App).LocalSttngsForceManager.GetAccountFileName())))
                { strMessage = (Application.Current as App).FindStringResource("UserInUseOnAnotherComputer"); }
            }
            catch (System.Exception ex)
            { strMessage = ex.Message; }
            // Resetting after the try restores the cursor whether or not an exception occurred.
            Mouse.OverrideCursor = null;
            if (0 < strMessage.Length)
            {
                // Cancel, or using up the last attempt, closes the window; otherwise the return
                // leaves it open to retry.
                if ((MessageBoxResult.OK != Message.ShowMessage(this, (Application.Current as App).FindStringResource("Signin"), strMessage, MessageBoxButton.OKCancel)) || 0 == (--i32InvalidPasswordCounter))
                { Close(); }
                return;
            }

            // A settings failure shows an OK-only message and then reaches Close below without
            // opening Main.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            { settings = ForceManagerAccount.Settings.Read(user, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()); }
            catch (System.Exception ex)
            { strMessage = ex.Message; }
            Mouse.OverrideCursor = null;
            if (0 < strMessage.Length)
            { Message.ShowMessage(this, (Application.Current as App).FindStringResource("Signin"), strMessage, MessageBoxButton.OK); }
            else
            {
                (Application.Current as App).SttngsForceManager = settings;
                (Application.Current as App).UserForceManager = user;
                AppLogRecord.Write(new AppLogRecord()
                {
                    Index = -1,
                    Timestamp = System.DateTime.Now,
                    UserName = user.strName,
                    Record = (Application.Current as App).FindStringResource("Signin")
                });
                // Main becomes the application's main window and is shown before this window
                // closes.
                Application.Current.MainWindow = new Main();
                Application.Current.MainWindow.Show();
            }
            Close();
        }

        /// <summary>
        /// The text box is a placeholder; it hides itself and passes focus to the real password
        /// box.
        /// </summary>
        private void txtEnterPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Visibility = System.Windows.Visibility.Hidden;
            psswrdEnterPassword.Focus();
        }

        /// <summary>
        /// The placeholder returns only when the user leaves the password box empty.
        /// </summary>
        private void psswrdEnterPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (0 == (sender as PasswordBox).Password.Length)
            { txtEnterPassword.Visibility = System.Windows.Visibility.Visible; }
        }
    }
}
