/*
 * Builds the dialog's components and makes the window its own binding source.
 */
using System.Windows;

namespace ForceManager
{
    public partial class Message : Window
    {
        public Message()
        {
            this.InitializeComponent();

            this.DataContext = this;
        }
    }
}
