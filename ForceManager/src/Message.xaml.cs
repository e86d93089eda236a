using System.Windows;
using System.Windows.Controls;

namespace ForceManager {
    /// <summary>
    /// Interaction logic for Message.xaml
    /// </summary>
    public partial class Message : Window
    {
    }
}
