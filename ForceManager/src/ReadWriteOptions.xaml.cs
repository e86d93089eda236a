/*
 * A popup list for choosing what to read or write, created in read or write mode, that reports the
 * choice to the owning Main window as a Read enum index. Read mode lists all five entries in enum
 * order. Write mode lists only Configuration and Selected, and Window_Deactivated maps their
 * positions onto the enum values. It closes on deactivation, which selecting an item or pressing
 * Escape causes by moving focus to the owner.
 */
namespace ForceManager {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for ReadWriteOptions.xaml
    /// </summary>
    public partial class ReadWriteOptions : Window {

        /// <summary>
        /// The indices Window_Deactivated reports: the read list's order. A write reports
        /// Configuration or Selected.
        /// </summary>
        public enum Read {
            All = 0,
            Configuration = 1,
            Status = 2,
            Log = 3,
            Selected = 4,
        }

        /// <summary>
        /// Defaults to read mode, which the parameterless constructor keeps.
        /// </summary>
        private bool IsRead = true;

        public ReadWriteOptions() {
            InitializeComponent();
            this.DataContext = this;
        }

        public ReadWriteOptions(bool blIsRead) {
            // Set before InitializeComponent, because the list's Initialized handler runs while
            // the XAML loads and reads this flag to choose the entries.
            this.IsRead = blIsRead;

            InitializeComponent();
            this.DataContext = this;
        }

        private void Window_Deactivated(object sender, EventArgs e) {
            int i32Index;
            
            if (this.IsRead) {
                i32Index = this.lstReadWriteOptions.SelectedIndex;
            } else {
                // Configuration / Selected
                switch (this.lstReadWriteOptions.SelectedIndex) {
                    case 0:
                        // Configuration (Read)
                        i32Index = 1;
                        break;

                    case 1:
                        // Selected (Write)
                        i32Index = 4;
                        break;

                    default:
                        i32Index = -1;
                        break;
                }
            }

            ((Window)this.Owner).Activate();

            this.Close();

            (this.Owner as Main).ReadWriteOptionsSelected(this.IsRead, i32Index);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                this.Owner.Focus();
            }
        }

        private void lstReadWriteOptions_Initialized(object sender, EventArgs e) {
            if (this.IsRead) {
                this.lstReadWriteOptions.Items.Add((Application.Current as App).FindStringResource("All"));
            }

            this.lstReadWriteOptions.Items.Add((Application.Current as App).FindStringResource("Configuration"));

            if (this.IsRead) {
                this.lstReadWriteOptions.Items.Add((Application.Current as App).FindStringResource("Status"));
                this.lstReadWriteOptions.Items.Add((Application.Current as App).FindStringResource("Log"));
            }

            // Selected is always added last, so it sits at index 4 in read mode and at index 1 in
            // write mode.
            this.lstReadWriteOptions.Items.Add((Application.Current as App).FindStringResource("Selected"));
        }

        private void lstReadWriteOptions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.Owner.Focus();
        }

        public static void ShowReadWriteOptions(Window winOwner, int i32Left, int i32Top, bool blIsRead) {
            ReadWriteOptions readWriteOptions = null;
            readWriteOptions = new ReadWriteOptions(blIsRead);
            readWriteOptions.Owner = winOwner;
            readWriteOptions.Left = i32Left;
            readWriteOptions.Top = i32Top;

            readWriteOptions.Show();

            return;
        }
    }
}
