using System.Windows;
using System.Windows.Input;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for CompareResult.xaml
    /// </summary>
    public partial class CompareResult : Window
    {
        public CompareResult()
        {
            InitializeComponent();
            // XAML bindings resolve against this window's own members.
            this.DataContext = this;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        /// <summary>
        /// DragMove is only valid while the left button is down, hence the button check.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MouseButton.Left == e.ChangedButton)
                this.DragMove();
        }

        private void bttnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// One grid row: a parameter entry and its value in the open account and in the other one. Each public
        /// property becomes a column when the grid generates columns automatically.
        /// </summary>
        public sealed class ParamResult
        {
            public string Parameter { get; set; }
            public string ThisAccount { get; set; }
            public string OtherAccount { get; set; }
        }
    }
}
