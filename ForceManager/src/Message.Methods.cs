/*
 * Drives one dialog that serves either as a message box or as a password prompt. ShowMessage and
 * ShowEnterPassword build a Message, choose which border and which of four button grids is
 * visible, and block in ShowDialog. Button and key handlers write msgbxrslt before closing, and
 * the static method returns it once ShowDialog comes back. In password mode a hint text box
 * overlays the password box and steps aside when it gets focus or a key is pressed.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ForceManager
{
    public partial class Message : Window
    {
        /// <summary>
        /// Stays None unless a handler sets it, so Escape or any close no handler marks returns
        /// None.
        /// </summary>
        private MessageBoxResult msgbxrslt = MessageBoxResult.None;

        /// <summary>
        /// Left-button presses anywhere on the window drag it.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(MouseButton.Left == e.ChangedButton) {
                this.DragMove();
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            char[] cArry = new char[1];

            if(Key.Escape == e.Key) {
                this.msgbxrslt = MessageBoxResult.None;
                this.Close();
            }

            // Only password mode goes on, and typing already aimed at the password box is left to
            // it.
            if(Visibility.Hidden == this.brdrEnterPassword.Visibility) {
                return;
            }
            if(this.psswrdEnterPassword.IsFocused) {
                return;
            }

            // A keystroke elsewhere hides the hint and moves focus to the password box, seeding it
            // with the typed digit or letter so that key is not lost.
            this.txtEnterPassword.Visibility = Visibility.Hidden;
            this.psswrdEnterPassword.Focus();

            if ((Key.D0 <= e.Key && Key.D9 >= e.Key) || (Key.NumPad0 <= e.Key && Key.NumPad9 >= e.Key) || (Key.A <= e.Key && Key.Z >= e.Key)) {
                if(Key.NumPad0 <= e.Key && Key.NumPad9 >= e.Key) {
                    // Numpad keys map to the matching top-row key, whose virtual key code is the
                    // ASCII digit; NumPad7 becomes D7, giving '7'.
                    cArry[0] = (char)(KeyInterop.VirtualKeyFromKey(Key.D0 + (e.Key - Key.NumPad0)));
                } else {
                    // Letter virtual key codes are upper-case ASCII, so letters are lowered unless
                    // exactly one of Shift and Caps Lock is active.
                    cArry[0] = (char)(KeyInterop.VirtualKeyFromKey(e.Key));
                    if(Key.A <= e.Key && Key.Z >= e.Key && Keyboard.IsKeyToggled(Key.CapsLock) == (ModifierKeys.Shift == (Keyboard.Modifiers & ModifierKeys.Shift))) {
                        cArry[0] = char.ToLowerInvariant(cArry[0]);
                    }
                }
                // Replaces whatever the box held with this one character.
                this.psswrdEnterPassword.Password = new String(cArry);
                // PasswordBox has no public Select, so the non-public one is called by reflection
                // with start 1 and length 0, leaving no text selected.
                this.psswrdEnterPassword.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this.psswrdEnterPassword, new object[] { 0x01, 0X00 });
            }
        }

        /// <summary>
        /// The close button gives the negative answer of the visible button set: OK for OK, No for
        /// Yes/No, Cancel where a Cancel button exists.
        /// </summary>
        private void bttnClose_Click(object sender, RoutedEventArgs e)
        {
            if(Visibility.Visible == this.grdButtonStyleOk.Visibility) {
                this.msgbxrslt = MessageBoxResult.OK;
            }
            if(Visibility.Visible == this.grdButtonStyleYesNo.Visibility) {
                this.msgbxrslt = MessageBoxResult.No;
            }
            if(Visibility.Visible == this.grdButtonStyleOkCancel.Visibility || Visibility.Visible == this.grdButtonStyleYesNoCancel.Visibility) {
                this.msgbxrslt = MessageBoxResult.Cancel;
            }

            this.Close();
        }

        /// <summary>
        /// Each answer has two buttons, suffixed 1 and 2; an unknown name keeps the earlier result
        /// and still closes.
        /// </summary>
        private void bttn_Click(object sender, RoutedEventArgs e)
        {
            switch((sender as Button).Name) {
                case "bttnOk1":
                case "bttnOk2":
                    this.msgbxrslt = MessageBoxResult.OK;
                    break;
                case "bttnCancel1":
                case "bttnCancel2":
                    this.msgbxrslt = MessageBoxResult.Cancel;
                    break;
                case "bttnYes1":
                case "bttnYes2":
                    this.msgbxrslt = MessageBoxResult.Yes;
                    break;
                case "bttnNo1":
                case "bttnNo2":
                    this.msgbxrslt = MessageBoxResult.No;
                    break;
            }

            this.Close();
        }

        /// <summary>
        /// The hint text box gives focus away as soon as it gets it.
        /// </summary>
        private void EnterPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Visibility = Visibility.Hidden;
            this.psswrdEnterPassword.Focus();
        }
        private void EnterPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // The hint returns only over an empty password.
            if(0 == ((sender as PasswordBox).Password.Length)) {
                this.txtEnterPassword.Visibility = Visibility.Visible;
            }
        }

        public static MessageBoxResult ShowMessage(Window winOwner, string strTitle, string strMessage, MessageBoxButton msgbxbttn)
        {
            int i32 = 0;
            StringBuilder sb = null;
            Message msg = null;

            // Returns None without showing anything while another message is open or when there is
            // no text.
            if(blShowMessage || string.IsNullOrEmpty(strMessage)) {
                return(MessageBoxResult.None);
            }
            blShowMessage = true;
            // Clears any cursor override so the dialog shows the normal pointer.
            Mouse.OverrideCursor = null;

            msg = new Message();

            msg.Owner = winOwner;

            msg.lblTitle.Content = strTitle;
            msg.brdrMessage.Visibility = (Visibility.Visible);
            msg.brdrEnterPassword.Visibility = (Visibility.Hidden);

            // Short or already multi-line text is used as is; otherwise it is cut into
            // 58-character lines, so 130 characters become lines of 58, 58 and 14.
            if(58 >= strMessage.Length || -1 != strMessage.IndexOf(Environment.NewLine)) {
                msg.lblMessage.Content = strMessage;
            } else {
                sb = new StringBuilder();
                i32 = 0;
                while(sb.Length < strMessage.Length) {
                    if(58 >= (strMessage.Length - i32)) {
                        sb.Append(strMessage.Substring(i32, strMessage.Length - i32));

                        break;
                    } else {
                        sb.Append(strMessage.Substring(i32, 58));
                        i32 += 58;
                    }
                    sb.Append(Environment.NewLine);
                }

                msg.lblMessage.Content = sb.ToString();
            }

            msg.grdButtonStyleOk.Visibility = Visibility.Hidden;
            msg.grdButtonStyleOkCancel.Visibility = Visibility.Hidden;
            msg.grdButtonStyleYesNo.Visibility = Visibility.Hidden;
            msg.grdButtonStyleYesNoCancel.Visibility = Visibility.Hidden;
            switch(msgbxbttn) {
                case MessageBoxButton.OK:
                    msg.grdButtonStyleOk.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.OKCancel:
                    msg.grdButtonStyleOkCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    msg.grdButtonStyleYesNo.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    msg.grdButtonStyleYesNoCancel.Visibility = Visibility.Visible;
                    break;
            }

            // Blocks until a handler closes the window; the guard is released only then.
            msg.ShowDialog();

            blShowMessage = false;

            return(msg.msgbxrslt);
        }

        public static MessageBoxResult ShowEnterPassword(Window winOwner, string strTitle, string strText, out string strPassword)
        {
            Message msg = null;

            msg = new Message();

            msg.Owner = winOwner;

            msg.lblTitle.Content = strTitle;
            // Null or empty text keeps the text box's existing text.
            if(false == string.IsNullOrEmpty(strText)) {
                msg.txtEnterPassword.Text = strText;
            }
            msg.brdrMessage.Visibility = Visibility.Hidden;
            msg.brdrEnterPassword.Visibility = Visibility.Visible;

            msg.grdButtonStyleOk.Visibility = Visibility.Hidden;
            // The prompt offers OK and Cancel, and the entered password is handed back whatever
            // the answer, even on Cancel or Escape.
            msg.grdButtonStyleOkCancel.Visibility = Visibility.Visible;
            msg.grdButtonStyleYesNo.Visibility = Visibility.Hidden;
            msg.grdButtonStyleYesNoCancel.Visibility = Visibility.Hidden;

            msg.ShowDialog();

            strPassword = msg.psswrdEnterPassword.Password;

            return(msg.msgbxrslt);
        }
    }
}
