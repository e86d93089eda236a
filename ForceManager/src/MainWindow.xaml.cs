/*
 * Shows the main window and, on the Go button, swaps the window's merged resource dictionaries to
 * match the "Language" string resource. A language name, in English or in its own script, picks a
 * XAML file that XamlReader parses into a ResourceDictionary. That dictionary replaces any earlier
 * one. Spanish, or any load failure, leaves the list empty.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();

            // Binding paths in the XAML resolve against this window's own properties.
            DataContext = this;
        }

        private void bttnGo_Click(object sender, RoutedEventArgs e)
        {
            string strFileName = string.Empty;

            // Any unlisted language name falls through to the default branch and loads the English
            // file.
            switch ((Application.Current as App).FindStringResource("Language"))
            {
                case "English":
                default:
                    strFileName = "ForceManager.en.xaml";
                    break;
                case "Hebrew":
                case "עברית":
                    strFileName = "ForceManager.he.xaml";
                    break;
                case "Russian":
                case "Русский":
                    strFileName = "ForceManager.ru.xaml";
                    break;
                case "Spanish":
                case "Español":
                    // Spanish loads no file; clearing removes any language dictionary merged
                    // earlier.
                    Resources.MergedDictionaries.Clear();
                    return;
            }

            try
            {
                // The bare file name is resolved against the process's current directory.
                using (FileStream fileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    ResourceDictionary languageResource = (ResourceDictionary)XamlReader.Load(fileStream);
                    // Clearing before adding keeps at most one language dictionary merged, so
                    // earlier keys cannot shadow the new ones.
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(languageResource);
                }
            }
            catch (System.Exception ex)
            {
                // A missing or unparsable file also removes the previously merged language before
                // the warning is shown.
                Resources.MergedDictionaries.Clear();
                MessageBox.Show(ex.Message, "ForceManager", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
