using System;
using System.Windows;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for SetDateTime.xaml: the date and time to set in the panel.
    /// </summary>
    public partial class SetDateTime : Window
    {
        /// <summary>
        /// Stays false when the dialog is closed with Cancel, X or Escape.
        /// </summary>
        private bool blResult = false;

        private TimeSpan tmspnTime = TimeSpan.Zero;

        public SetDateTime()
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
            // A missing date or a time that is not a time of day keeps the dialog open.
            if ((null == dtpckrDate.SelectedDate) || !TimeSpan.TryParse(txtTime.Text, out tmspnTime) ||
                (TimeSpan.Zero > tmspnTime) || (TimeSpan.FromDays(1) <= tmspnTime))
            {
                txtTime.Focus();
                return;
            }

            blResult = true;
            Close();
        }

        private void bttnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks the date and time, starting at now, and whether the panel updates its clock from the
        /// cloud (starting at blCloudAutoUpdate).
        /// </summary>
        public static bool ShowSetDateTime(Window winOwner, bool blCloudAutoUpdate, out DateTime dttm, out bool blCloudAutoUpdateNew)
        {
            DateTime dttmNow = DateTime.Now;
            SetDateTime sdt = null;

            dttm = dttmNow;
            blCloudAutoUpdateNew = blCloudAutoUpdate;

            sdt = new SetDateTime();
            sdt.Owner = winOwner;
            sdt.lblTitle.Content = (Application.Current as App).FindStringResource("SetDateTime");
            sdt.dtpckrDate.SelectedDate = dttmNow.Date;
            sdt.txtTime.Text = dttmNow.ToString("HH:mm:ss");
            sdt.chckbxCloudAutoUpdate.IsChecked = blCloudAutoUpdate;

            sdt.ShowDialog();

            if (!sdt.blResult)
            {
                return (false);
            }

            dttm = sdt.dtpckrDate.SelectedDate.Value.Date + sdt.tmspnTime;
            blCloudAutoUpdateNew = (true == sdt.chckbxCloudAutoUpdate.IsChecked);

            return (true);
        }
    }
}
