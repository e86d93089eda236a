using System.Windows;
using System.Windows.Input;

using ForceManagerAccount;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Compare.xaml: picks the account to compare with.
    /// </summary>
    public partial class Compare : Window
    {
        /// <summary>
        /// Stays false when the dialog is closed with Cancel, X or Escape.
        /// </summary>
        private bool blResult = false;

        public Compare()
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
            // Nothing chosen keeps the dialog open.
            if (null == lstAccountInfo.SelectedItem)
            {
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
        /// Lists the owner's accounts and gives back the file index of the chosen one.
        /// </summary>
        public static bool ShowCompare(Window winOwner, out int i32Index)
        {
            Compare cmpr = null;

            i32Index = -1;

            cmpr = new Compare();
            cmpr.Owner = winOwner;
            cmpr.lblTitle.Content = (Application.Current as App).FindStringResource("Compare");
            if (winOwner is Main)
            {
                cmpr.lstAccountInfo.ItemsSource = (winOwner as Main).AccountInfoCollection;
            }

            cmpr.ShowDialog();

            if (!cmpr.blResult)
            {
                return (false);
            }

            i32Index = (cmpr.lstAccountInfo.SelectedItem as AccountInfo).i32Index;

            return (true);
        }
    }
}
