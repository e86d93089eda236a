using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kinds of resource dictionary that LoadResourceDictionary merges; a newer one of a kind
        /// replaces the one loaded before it.
        /// </summary>
        public enum ResourceType
        {
            AppUILanguage = 0,
        }

        public static string strAppName = "ForceManager";

        public static string strAppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        /// <summary>
        /// Blank unless the assembly version carries a revision, so titles show "1.0.0" or "1.0.0-7".
        /// </summary>
        public static string strAppRevision = (0 < Assembly.GetExecutingAssembly().GetName().Version.Revision) ?
            Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString("d") : string.Empty;

        /// <summary>
        /// The program folder, where the settings, the account file and the language files are.
        /// </summary>
        public static string strAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// These are fields, not properties, because the windows pass them by ref to the views' Get.
        /// </summary>
        public ForceManagerAccount.User UserForceManager = null;

        public ForceManagerAccount.Settings SttngsForceManager = null;

        public LocalSettings LocalSttngsForceManager = null;

        private Dictionary<ResourceType, ResourceDictionary> dctnryResources = new Dictionary<ResourceType, ResourceDictionary>();

        /// <summary>
        /// Reads the local settings, loads the language and opens Signup on the first run (no account
        /// file yet) or Signin; each of them opens Main.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string strLanguage = string.Empty;

            LocalSttngsForceManager = LocalSettings.Read();

            // English is stored as empty.
            strLanguage = string.IsNullOrEmpty(LocalSttngsForceManager.Language) ? LocalSettings.DefaultLanguage : LocalSttngsForceManager.Language;
            if (!LoadResourceDictionary(strAppDirectory + "\\" + "ForceManager." + LanguageFullToShort(strLanguage) + ".xaml", ResourceType.AppUILanguage, null, strAppName)
                && !LocalSettings.DefaultLanguage.Equals(strLanguage))
            {
                LoadResourceDictionary(strAppDirectory + "\\" + "ForceManager." + LanguageFullToShort(LocalSettings.DefaultLanguage) + ".xaml", ResourceType.AppUILanguage, null, strAppName);
            }

            if (File.Exists(LocalSttngsForceManager.GetAccountFileName()))
            {
                new Signin().Show();
            }
            else
            {
                new Signup().Show();
            }

            // Until here a message box closing would have ended the program; from now on the program
            // ends when its last window closes.
            ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        /// <summary>
        /// The text of a string resource; a key with no string gives back the key itself, so exception
        /// text and enum names passed as keys are shown as they are.
        /// </summary>
        public string FindStringResource(string strKey)
        {
            string strResource = null;

            if (string.IsNullOrEmpty(strKey))
            {
                return (string.Empty);
            }

            strResource = TryFindResource(strKey) as string;

            return ((null == strResource) ? strKey : strResource);
        }

        /// <summary>
        /// Full language name (English or native) to the two letters of its ForceManager.??.xaml file;
        /// an unknown name is given back as it is, as LanguageShortToFull gives back unknown letters.
        /// </summary>
        public string LanguageFullToShort(string strLanguage)
        {
            switch (strLanguage)
            {
                case "English":
                    return ("en");
                case "Hebrew":
                case "עברית":
                    return ("he");
                case "Russian":
                case "Русский":
                    return ("ru");
                case "Spanish":
                case "Español":
                    return ("es");
                default:
                    return (strLanguage);
            }
        }

        /// <summary>
        /// The two letters of a ForceManager.??.xaml file to the language's full name; unknown letters
        /// are given back as they are.
        /// </summary>
        public string LanguageShortToFull(string strShort)
        {
            switch (strShort)
            {
                case "en":
                    return ("English");
                case "he":
                    return ("Hebrew");
                case "ru":
                    return ("Russian");
                case "es":
                    return ("Spanish");
                default:
                    return (strShort);
            }
        }

        /// <summary>
        /// Loads a ResourceDictionary file and merges it into the application resources in place of the
        /// one of the same type. On failure the loaded resources stay as they were, the error is shown
        /// with strTitle over winOwner (may be null) and false is returned.
        /// </summary>
        public bool LoadResourceDictionary(string strPath, ResourceType rsrctp, Window winOwner, string strTitle)
        {
            ResourceDictionary rsrcdctnry = null;
            ResourceDictionary rsrcdctnryOld = null;

            try
            {
                using (FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    rsrcdctnry = (ResourceDictionary)XamlReader.Load(fs);
                }
            }
            catch (Exception ex)
            {
                Message.ShowMessage(winOwner, strTitle, ex.Message, MessageBoxButton.OK);

                return (false);
            }

            if (dctnryResources.TryGetValue(rsrctp, out rsrcdctnryOld))
            {
                Resources.MergedDictionaries.Remove(rsrcdctnryOld);
            }
            Resources.MergedDictionaries.Add(rsrcdctnry);
            dctnryResources[rsrctp] = rsrcdctnry;

            return (true);
        }

        /// <summary>
        /// A TextBox whose Tag holds a hint shows the hint while empty: focus clears it...
        /// </summary>
        public void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if ((null != txt) && (null != txt.Tag) && txt.Text.Equals(txt.Tag.ToString()))
            {
                txt.Text = string.Empty;
            }
        }

        /// <summary>
        /// ...and leaving it empty puts the hint back.
        /// </summary>
        public void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if ((null != txt) && (null != txt.Tag) && (0 == txt.Text.Length))
            {
                txt.Text = txt.Tag.ToString();
            }
        }

        /// <summary>
        /// Remote and installer codes take digits only.
        /// </summary>
        public void Code_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                }
            }
        }
    }
}
