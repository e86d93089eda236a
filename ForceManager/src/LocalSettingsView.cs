/*
 * Holds the local-machine settings for a settings dialog as bindable properties and reports each
 * real change through PropertyChanged, marking the dialog as modified. Set loads a LocalSettings
 * record into the view and fills blank or zero fields with built-in defaults. Get writes the
 * edited values back, stores empty strings for some values that equal their defaults, and switches
 * the UI language dictionary when the language changed. Equal compares view and record under the
 * same default rules, and Clear resets the fields to the defaults without reading a record.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace ForceManager
{
    /// <summary>
    /// object for View Local Settings
    /// </summary>
    public sealed class LocalSettingsView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// function for pass message to values changed
        /// </summary>
        /// <param name="strPropertyName"> name of property </param>
        private void NotifyPropertyChanged(String strPropertyName)
        {
            // Nothing happens without a subscriber: with no handler attached, changes neither
            // raise events nor set IsChanged, so the flag only tracks edits made while something
            // listens.
            if (null != PropertyChanged)
            {
                // Skipping IsChanged itself is what lets the flag be cleared: without it, setting
                // IsChanged to false would notify, and the notification would set it straight back
                // to true.
                if (!strPropertyName.Equals("IsChanged"))
                {
                    IsChanged = true;
                }

                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        /// <summary>
        /// flag for changing in dialog
        /// </summary>
        private bool blIsChanged = false;

        /// <summary>
        /// getter and setter for flag
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return blIsChanged;
            }
            set
            {
                if (value != blIsChanged)
                {
                    blIsChanged = value;
                    NotifyPropertyChanged("IsChanged");
                }
            }
        }

        /// <summary>
        /// account file for local machine
        /// </summary>
        private string strAccountFile = String.Empty;

        /// <summary>
        /// getter and setter
        /// </summary>
        public string AccountFile
        {
            get
            {
                return strAccountFile;
            }
            set
            {
                // As with every setter here, assigning the current value is ignored, so it neither
                // notifies nor marks IsChanged.
                if (value != strAccountFile)
                {
                    strAccountFile = value;
                    NotifyPropertyChanged("AccountFile");
                }
            }
        }

        /// <summary>
        /// language for hmi for local machine
        /// </summary>
        private string strLanguage = String.Empty;

        /// <summary>
        /// getter/setter
        /// </summary>
        public string Language
        {
            get
            {
                return strLanguage;
            }
            set
            {
                if (value != strLanguage)
                {
                    strLanguage = value;
                    NotifyPropertyChanged("Language");
                }
            }
        }

        /// <summary>
        /// settings local network for com port for local machine
        /// </summary>
        private string strLocalPortSettings = String.Empty;

        /// <summary>
        /// getter/setter
        /// </summary>
        public string LocalPortSettings
        {
            get
            {
                return strLocalPortSettings;
            }
            set
            {
                if (value != strLocalPortSettings)
                {
                    strLocalPortSettings = value;
                    NotifyPropertyChanged("LocalPortSettings");
                }
            }
        }

        /// <summary>
        /// modem name in system for local machine
        /// </summary>
        private string strModemName = String.Empty;

        /// <summary>
        /// getter and setter for modem name
        /// </summary>
        public string ModemName
        {
            get
            {
                return strModemName;
            }
            set
            {
                if (value != strModemName)
                {
                    strModemName = value;
                    NotifyPropertyChanged("ModemName");
                }
            }
        }

        /// <summary>
        /// settings remote network for com port for local machine
        /// </summary>
        private string strModemPortSettings = String.Empty;
        /// <summary>
        /// getter/setter
        /// </summary>
        public string ModemPortSettings
        {
            get
            {
                return strModemPortSettings;
            }
            set
            {
                if (value != strModemPortSettings)
                {
                    strModemPortSettings = value;
                    NotifyPropertyChanged("ModemPortSettings");
                }
            }
        }

        /// <summary>
        /// modem init in system for local machine
        /// </summary>
        private string strModemInit = String.Empty;

        /// <summary>
        /// getter and setter
        /// </summary>
        public string ModemInit
        {
            get
            {
                return strModemInit;
            }
            set
            {
                if (value != strModemInit)
                {
                    strModemInit = value;
                    NotifyPropertyChanged("ModemInit");
                }
            }
        }

        /// <summary>
        /// port for answer of remote machine
        /// </summary>
        private UInt16 ui16NetworkAnswerPort = 0;

        /// <summary>
        /// geter and setter for port to answer by network
        /// </summary>
        public UInt16 NetworkAnswerPort
        {
            get
            {
                return ui16NetworkAnswerPort;
            }
            set
            {
                if (value != ui16NetworkAnswerPort)
                {
                    ui16NetworkAnswerPort = value;
                    NotifyPropertyChanged("NetworkAnswerPort");
                }
            }
        }

        /// <summary>
        /// function for clear 
        /// </summary>
        public void Clear()
        {

            // Assigns through the properties, so each value that differs raises PropertyChanged
            // and, with a subscriber, sets IsChanged; the literals are the same ones Set uses for
            // blank record fields.
            AccountFile = "ForceManager.accnt";
            
            Language = "English";

            LocalPortSettings = "COM3,115200,None,8,One";

            ModemName = "CX93001-EIS_V0.2002-V92 Modem";

            ModemPortSettings = "COM4,300,None,8,One";

            ModemInit = "&K0S10=255B1+MS=B103,0,300,300,300,300";

            NetworkAnswerPort = LocalSettings.DefaultNetworkAnswerPort;
        }

        /// <summary>
        /// function for set
        /// </summary>
        /// <param name="lclsttngs"> current setting </param>
        public void Set(LocalSettings lclsttngs)
        {
            // Each null or empty string in the record is replaced by its built-in default, so the
            // view never shows a blank value for a field the record left unset.
            if (String.IsNullOrEmpty(lclsttngs.AccountFile))
            {
                AccountFile = "ForceManager.accnt";
            }
            else
            {
                AccountFile = lclsttngs.AccountFile;
            }

            if (String.IsNullOrEmpty(lclsttngs.Language))
            {
                Language = "English";
                
            }
            else
            {
                Language = lclsttngs.Language;
            }

            if (String.IsNullOrEmpty(lclsttngs.LocalPortSettings))
            {
                LocalPortSettings = "COM3,115200,None,8,One";
            }
            else
            {
                LocalPortSettings = lclsttngs.LocalPortSettings;
            }

            if (String.IsNullOrEmpty(lclsttngs.ModemName))
            {
                ModemName = "CX93001-EIS_V0.2002-V92 Modem";
            }
            else
            {
                ModemName = lclsttngs.ModemName;
            }

            if (String.IsNullOrEmpty(lclsttngs.ModemPortSettings))
            {
                ModemPortSettings = "COM4,300,None,8,One";
            }
            else
            {
                ModemPortSettings = lclsttngs.ModemPortSettings;
            }
            
            if (String.IsNullOrEmpty(lclsttngs.ModemInit))
            {
                ModemInit = "&K0S10=255B1+MS=B103,0,300,300,300,300";
            }
            else
            {
                ModemInit = lclsttngs.ModemInit;
            }

            // A stored port of 0 counts as unset and falls back to the shared default; any value
            // from 1 to 65535 is shown as stored.
            if (0 == lclsttngs.NetworkAnswerPort)
            {
                NetworkAnswerPort = LocalSettings.DefaultNetworkAnswerPort;
            }
            else
            {
                NetworkAnswerPort = lclsttngs.NetworkAnswerPort;
            }
        }

        /// <summary>
        /// function for get
        /// </summary>
        /// <param name="lclsttngs"> local </param>
        public void Get(ref LocalSettings lclsttngs)
        {
            String strLanguageFileName = String.Empty;

            // This reverses Set: an account file equal to ForceManager.accnt is stored as empty,
            // and a later Set turns that empty value back into the same name.
            if(!("ForceManager.accnt".Equals(AccountFile)))
            {
                lclsttngs.AccountFile = AccountFile;
            }
            else
            {
                lclsttngs.AccountFile = String.Empty;    
            }

            // The stored language must be non-null here. When English is kept as an empty string,
            // it never equals the view's English, so this branch runs and the English dictionary
            // is loaded again on such calls.
            if (!lclsttngs.Language.Equals(Language))
            {
                // The App turns the full language name into its short form, giving a file name of
                // the form ForceManager.<short>.xaml that is loaded from the application
                // directory.
                strLanguageFileName = "ForceManager."
                    + (Application.Current as App).LanguageFullToShort(Language)
                    + ".xaml";

                if ((0 < strLanguageFileName.Length)
                    && (Application.Current as App).LoadResourceDictionary(App.strAppDirectory + "\\" + strLanguageFileName,
                        App.ResourceType.AppUILanguage, null, App.strAppName))
                {
                    // The new language is stored only after its dictionary has loaded, with
                    // English stored as empty to match the default Set restores.
                    lclsttngs.Language = "English".Equals(Language) ? String.Empty : Language;
                }
                else
                {
                    // When the load fails, the view goes back to the stored language, so the
                    // dialog does not show a language whose resources are not active.
                    Language = lclsttngs.Language;

                    if ("English".Equals(Language))
                    {
                        lclsttngs.Language = String.Empty;
                    }
                }
            }

            // These three strings and the port are copied unchanged, so their defaults are stored
            // explicitly rather than as empty.
            lclsttngs.LocalPortSettings = LocalPortSettings;
            
            lclsttngs.ModemName = ModemName;

            lclsttngs.ModemPortSettings = ModemPortSettings;
            
            if ("&K0S10=255B1+MS=B103,0,300,300,300,300".Equals(ModemInit))
            {
                lclsttngs.ModemInit = String.Empty;
            }
            else
            {
                lclsttngs.ModemInit = ModemInit;
            }

            lclsttngs.NetworkAnswerPort = NetworkAnswerPort;
        }

        /// <summary>
        /// function for equal
        /// </summary>
        /// <param name="lclsttngs"> current settings </param>
        /// <returns> true - equal </returns>
        public bool Equal(LocalSettings lclsttngs)
        {
            // The stored strings must be non-null because Equals is called on them. An empty
            // stored AccountFile, Language or ModemInit matches only when the view holds the default,
            // mirroring Get.
            if (lclsttngs.LocalPortSettings.Equals(LocalPortSettings)
                && lclsttngs.ModemName.Equals(ModemName)
                && lclsttngs.ModemPortSettings.Equals(ModemPortSettings)
                && (lclsttngs.NetworkAnswerPort == NetworkAnswerPort)
                && ((String.IsNullOrEmpty(lclsttngs.Language) && "English".Equals(Language))
                    || (!String.IsNullOrEmpty(lclsttngs.Language) && lclsttngs.Language.Equals(Language)))
                && ((String.IsNullOrEmpty(lclsttngs.AccountFile) && "ForceManager.accnt".Equals(AccountFile)) 
                    || (!String.IsNullOrEmpty(lclsttngs.AccountFile) && lclsttngs.AccountFile.Equals(AccountFile)))
                && ((String.IsNullOrEmpty(lclsttngs.ModemInit) && "&K0S10=255B1+MS=B103,0,300,300,300,300".Equals(ModemInit)) 
                    || (!String.IsNullOrEmpty(lclsttngs.ModemInit) && lclsttngs.ModemInit.Equals(ModemInit))))
            {
                // Reached only when every field matches; for example, a record with an empty
                // Language equals a view showing English, while an empty LocalPortSettings never
                // matches the view's default port string.
                return true;
            }

            return false;
        }
    }
}
