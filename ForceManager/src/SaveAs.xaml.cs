using System.Windows;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for SaveAs.xaml: the names of the copy of the open account.
    /// </summary>
    public partial class SaveAs : Window
    {
        /// <summary>
        /// Stays false when the dialog is closed with Cancel, X or Escape.
        /// </summary>
        private bool blResult = false;

        public SaveAs()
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
        /// Asks the first and last name of the copy, starting from the names in the owner's account
        /// form. The index is always -1: the copy is a new account and Account.Write gives it a free
        /// slot.
        /// </summary>
        public static bool ShowSaveAs(Window winOwner, out int i32Index, out string strFirstName, out string strLastName)
        {
            SaveAs sa = null;

            i32Index = -1;
            strFirstName = string.Empty;
            strLastName = string.Empty;

            sa = new SaveAs();
            sa.Owner = winOwner;
            sa.lblTitle.Content = (Application.Current as App).FindStringResource("SaveAs");
            if (winOwner is Main)
            {
                sa.txtFirstName.Text = (winOwner as Main).AccntInfView.FirstName;
                sa.txtLastName.Text = (winOwner as Main).AccntInfView.LastName;
            }
            sa.txtFirstName.Focus();

            sa.ShowDialog();

            if (!sa.blResult)
            {
                return (false);
            }

            strFirstName = sa.txtFirstName.Text.Trim();
            strLastName = sa.txtLastName.Text.Trim();

            return (true);
        }
    }
}
