using System.Windows;

namespace ForceManager
{
    public partial class Message : Window
    {
    }
}
