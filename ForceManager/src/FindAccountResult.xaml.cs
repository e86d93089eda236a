/*
 * Shows account search results in a grid and lets the user close the window with Escape or the
 * close button, or drag it with the left mouse button. The constructor sets the grid's ItemsSource
 * to AccountResultList itself, so rows that callers add to or remove from that collection show up
 * without rebinding.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for FindAccountResult.xaml
    /// </summary>
    public partial class FindAccountResult : Window
    {
        /// <summary>
        /// WPF binding paths resolve properties, not fields, so this collection reaches the grid by
        /// direct assignment in the constructor.
        /// </summary>
        public ObservableCollection<AccountResult> AccountResultList = new ObservableCollection<AccountResult>();

        public FindAccountResult()
        {
            InitializeComponent();
            DataContext = this;
            grdFindAccountResult.ItemsSource = AccountResultList;
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
                Close();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                DragMove();
        }

        private void bttnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public sealed class AccountResult
        {
            public AccountResult()
            {
                Name = string.Empty;
                City = string.Empty;
                // This holds the literal text of a markup extension as a plain string, not a
                // resolved colour or brush.
                Color = "{StaticResource WhiteGrayColor}";
                // Date and Time record when the row was created: a two-digit day, month and year,
                // and 24-hour hours and minutes taken from the TimeOfDay span.
                Date = DateTime.Now.Date.ToString("dd/MM/yy");
                Time = DateTime.Now.TimeOfDay.ToString(@"hh\:mm");
            }
            public string Name { get; set; }
            public string City { get; set; }
            public string Date { get; set; }
            public string Time { get; set; }
            public string Color { get; set; }
        }
    }
}
