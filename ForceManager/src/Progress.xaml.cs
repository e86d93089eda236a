/*
 * A modeless progress window for a long operation run by the owning Main window, coordinated
 * through two flags: Main's blCloseProgress asks it to close, and the window's own blCancel
 * requests cancellation. ShowProgress starts a background thread that polls both flags every 100
 * ms and refreshes the progress text from Main about once a second. When it stops, it closes the
 * window on the UI thread and, if cancel was asked, calls Main's CancelOperation.
 */
namespace ForceManager {
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class Progress : Window {

        /// <summary>
        /// Public; the button handlers set it on the UI thread and the polling thread reads it.
        /// </summary>
        public bool blCancel = false;

        public Progress() {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Resets the owner's close flag as the window closes, so the next ShowProgress call is not
        /// skipped.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            (this.Owner as Main).blCloseProgress = false;
        }

        /// <summary>
        /// Escape hides the window without setting blCancel, so the operation is not cancelled.
        /// The polling thread still closes it when the owner raises blCloseProgress.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                this.Hide();
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                this.DragMove();
            }
        }

        private void bttnClose_Click(object sender, RoutedEventArgs e) {
            this.blCancel = true;
        }

        private void bttnCancel_Click(object sender, RoutedEventArgs e) {
            this.blCancel = true;
        }

        public static void ShowProgress(Window winOwner, string strTitle, string strMessage, string strStatus) {
            Progress wnd = null;

            // If the owner asked to close before any window exists, the request is consumed here
            // and nothing is shown.
            if ((winOwner as Main).blCloseProgress) {
                (winOwner as Main).blCloseProgress = false;
                return;
            }

            wnd = new Progress();
            wnd.Owner = winOwner;

            if (strTitle.Length > 0) {
                wnd.lblTitle.Content = strTitle;
            }

            if (strMessage.Length > 0) {
                wnd.lblMessage.Content = strMessage;
            }

            if (strStatus.Length > 0) {
                wnd.lblStatus.Content = strStatus;
            }

            wnd.lblProgress.Content = string.Empty;

            new Thread(new ThreadStart(delegate {
                int i32Idx = 0;
                Thread.CurrentThread.IsBackground = true;
                string strProgress = string.Empty;
                string strCurrent = string.Empty;

                while ((!((winOwner as Main).blCloseProgress || wnd.blCancel))) {
                    Thread.Sleep(100);

                    // Flags are checked every 100 ms but progress is fetched only on every tenth
                    // pass, about once a second, and the label is updated only when the text
                    // changed.
                    if (++i32Idx == 10) {
                        i32Idx = 0;
                        strProgress = (winOwner as Main).GetProgress();

                        if (!string.Equals(strProgress, strCurrent)) {
                            // Invoke waits for the UI thread, so strCurrent is already updated
                            // before the next comparison.
                            wnd.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new ThreadStart(delegate {
                                    strCurrent = strProgress;
                                    wnd.lblProgress.Content = strCurrent;
                                })
                            );
                        }
                    }
                }

                wnd.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new ThreadStart(delegate {
                        winOwner.Activate();
                        wnd.Close();
                    })
                );

                // Cancellation is passed on only after the window has closed, and it runs on this
                // background thread.
                if (wnd.blCancel) {
                    (winOwner as Main).CancelOperation();
                }
            })).Start();

            wnd.Show();

            return;
        }
    }
}
