/*
 * A small popup list, placed by the caller, that offers operation choices and reports the picked
 * index back to the owning Main window. It closes itself as soon as it loses activation. Picking
 * an item or pressing Escape moves focus to the owner, which causes that deactivation, so each of
 * these paths ends in one report.
 */
namespace ForceManager {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for OperationOptions.xaml
    /// </summary>
    public partial class OperationOptions : Window {

        public OperationOptions() {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Window_Deactivated(object sender, EventArgs e) {
            // The index is read before Close, so the choice is captured even though the window
            // goes away; with nothing selected it is -1.
            int i32Index = this.lstOperationOptions.SelectedIndex;

            ((Window)this.Owner).Activate();

            this.Close();

            (this.Owner as Main).OperationOptionsSelected(i32Index);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                this.Owner.Focus();
            }
        }

        private void lstOperationOptions_Initialized(object sender, EventArgs e) {
            // The list holds the single SetDateTime entry, so index 0 is the only real selection.
            this.lstOperationOptions.Items.Add((Application.Current as App).FindStringResource("SetDateTime"));
        }

        private void lstOperationOptions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.Owner.Focus();
        }

        public static void ShowOperationOptions(Window winOwner, int i32Left, int i32Top) {
            OperationOptions operationOptions = null;
            operationOptions = new OperationOptions();
            operationOptions.Owner = winOwner;
            operationOptions.Left = i32Left;
            operationOptions.Top = i32Top;

            operationOptions.Show();

            return;
        }
    }
}
