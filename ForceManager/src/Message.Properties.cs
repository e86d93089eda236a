using System.Windows;

namespace ForceManager
{
    public partial class Message : Window
    {
        /// <summary>
        /// Set while ShowMessage's dialog is open, blocking a second message.
        /// </summary>
        private static bool blShowMessage = false;
    }
}
