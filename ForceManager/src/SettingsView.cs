/*
 * Holds the account-level settings edited in a dialog as bindable properties, each raising
 * PropertyChanged and marking IsChanged when its value really changes. Set fills the view from a
 * Settings record and substitutes defaults for a blank cloud address and blank custom field names.
 * Get writes the view back, storing empty strings wherever one of those values equals its default,
 * and Equal compares view and record under the same rule. The custom field defaults come from
 * App.FindStringResource at each call, while the cloud address default is a fixed literal in
 * Clear, Set and Get.
 */
using System;
using System.Windows;
using System.ComponentModel;
using ForceManagerAccount;

namespace ForceManager
{
    public sealed class SettingsView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same rule as in the local settings view: with no subscriber nothing is raised and
        /// IsChanged is left alone, and skipping IsChanged itself keeps a reset to false from being
        /// undone.
        /// </summary>
        private void NotifyPropertyChanged(String strPropertyName)
        {
            if (null != PropertyChanged)
            {
                if(!strPropertyName.Equals("IsChanged"))
                {
                    IsChanged = true;
                }

                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        private bool blIsChanged = false;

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

        private string strRemoteCode = String.Empty;

        public string RemoteCode
        {
            get
            {
                return strRemoteCode;
            }
            set
            {
                if (value != strRemoteCode)
                {
                    strRemoteCode = value;
                    NotifyPropertyChanged("RemoteCode");
                }
            }
        }

        private string strInstallerCode = String.Empty;

        public string InstallerCode
        {
            get
            {
                return strInstallerCode;
            }
            set
            {
                if (value != strInstallerCode)
                {
                    strInstallerCode = value;
                    NotifyPropertyChanged("InstallerCode");
                }
            }
        }

        /// <summary>
        /// Each new view starts with a fresh random identifier until Set or Clear replaces it; both
        /// write this field directly, so those changes raise no PropertyChanged and leave IsChanged
        /// as it was.
        /// </summary>
        private Guid gdCloudIdentifier = Guid.NewGuid();

        public Guid CloudIdentifier
        {
            get
            {
                return gdCloudIdentifier;
            }
            set
            {
                if (value != gdCloudIdentifier)
                {
                    gdCloudIdentifier = value;
                    NotifyPropertyChanged("CloudIdentifier");
                }
            }
        }

        private string strCloudAddress = String.Empty;

        public string CloudAddress
        {
            get
            {
                return strCloudAddress;
            }
            set
            {
                if (value != strCloudAddress)
                {
                    strCloudAddress = value;
                    NotifyPropertyChanged("CloudAddress");
                }
            }
        }

        private string strCustomField1Name = String.Empty;

        public string CustomField1Name
        {
            get
            {
                return strCustomField1Name;
            }
            set
            {
                if (value != strCustomField1Name)
                {
                    strCustomField1Name = value;
                    NotifyPropertyChanged("CustomField1Name");
                }
            }
        }

        private string strCustomField2Name = String.Empty;

        public string CustomField2Name
        {
            get
            {
                return strCustomField2Name;
            }
            set
            {
                if (value != strCustomField2Name)
                {
                    strCustomField2Name = value;
                    NotifyPropertyChanged("CustomField2Name");
                }
            }
        }

        private string strCustomField3Name = String.Empty;
        public string CustomField3Name
        {
            get
            {
                return strCustomField3Name;
            }
            set
            {
                if (value != strCustomField3Name)
                {
                    strCustomField3Name = value;
                    NotifyPropertyChanged("CustomField3Name");
                }
            }
        }

        public void Clear()
        {
            // The codes are cleared to empty, and Get later stores them as empty strings.
            RemoteCode = String.Empty;

            InstallerCode = String.Empty;

            // A new random identifier replaces the old one on every Clear.
            gdCloudIdentifier = Guid.NewGuid();

            CloudAddress = "application.alarmcloud.example";

            CustomField1Name = (Application.Current as App).FindStringResource("CustomField1DefaultName");

            CustomField2Name = (Application.Current as App).FindStringResource("CustomField2DefaultName");

            CustomField3Name = (Application.Current as App).FindStringResource("CustomField3DefaultName");
        }

        /// <summary>
        /// The two codes are copied without a null check, so a null code in the record reaches the
        /// property as null; only the cloud address and the field names get defaults.
        /// </summary>
        public void Set(Settings sttngs)
        {
            RemoteCode = sttngs.strRemoteCode;

            InstallerCode = sttngs.strInstallerCode;

            gdCloudIdentifier = sttngs.gdCloudIdentifier;

            if (String.IsNullOrEmpty(sttngs.strCloudAddress))
            {
                CloudAddress = "application.alarmcloud.example";
            }
            else
            {
                CloudAddress = sttngs.strCloudAddress;
            }

            // The default name is looked up in the App's string resources at call time, so the
            // view shows whatever that lookup returns then.
            if (String.IsNullOrEmpty(sttngs.strCustomField1Name))
            {
                CustomField1Name = (Application.Current as App).FindStringResource("CustomField1DefaultName");
            }
            else
            {
                CustomField1Name = sttngs.strCustomField1Name;
            }

            if (String.IsNullOrEmpty(sttngs.strCustomField2Name))
            {
                CustomField2Name = (Application.Current as App).FindStringResource("CustomField2DefaultName");
            }
            else
            {
                CustomField2Name = sttngs.strCustomField2Name;
            }

            if (String.IsNullOrEmpty(sttngs.strCustomField3Name))
            {
                CustomField3Name = (Application.Current as App).FindStringResource("CustomField3DefaultName");
            }
            else
            {
                CustomField3Name = sttngs.strCustomField3Name;
            }
        }

        /// <summary>
        /// Get writes no identifier, so the identifier only moves from the record into the view,
        /// through Set.
        /// </summary>
        public void Get(ref Settings sttngs)
        {
            String strDefaultName = String.Empty;

            // Both codes are copied as they are, with no default mapping.
            sttngs.strRemoteCode = RemoteCode;

            sttngs.strInstallerCode = InstallerCode;

            // The default is compared by value, so a cloud address edited back to the default
            // literal is stored as empty and restored by Set later.
            strDefaultName = "application.alarmcloud.example"; 
            
            if (strDefaultName.Equals(CloudAddress))
            {
                sttngs.strCloudAddress = String.Empty;
            }
            else
            {
                sttngs.strCloudAddress = CloudAddress;
            }

            // The resource default is fetched again for each field; if the lookup now returns a
            // different string than it did during Set, a name that was the old default no longer
            // matches and is stored as given.
            strDefaultName = (Application.Current as App).FindStringResource("CustomField1DefaultName");

            if (strDefaultName.Equals(CustomField1Name))
            {
                sttngs.strCustomField1Name = String.Empty;
            }
            else
            {
                sttngs.strCustomField1Name = CustomField1Name;
            }

            strDefaultName = (Application.Current as App).FindStringResource("CustomField2DefaultName");
            
            if(strDefaultName.Equals(CustomField2Name))
            {
                sttngs.strCustomField2Name = String.Empty;
            }
            else
            {
                sttngs.strCustomField2Name = CustomField2Name;
            }

            strDefaultName = (Application.Current as App).FindStringResource("CustomField3DefaultName");
            
            if(strDefaultName.Equals(CustomField3Name))
            {
                sttngs.strCustomField3Name = String.Empty;
            }
            else
            {
                sttngs.strCustomField3Name = CustomField3Name;
            }
        }

        /// <summary>
        /// Both codes must be non-null in the record, since Equals is called on them; the
        /// identifier takes no part in the comparison.
        /// </summary>
        public Boolean Equal(Settings sttngs)
        {
            // An empty stored value matches a view value equal to its default. For the cloud
            // address that default is the DefaultCloudAddress string resource, and for each custom
            // field it is the matching default-name resource. For example, an empty
            // strCustomField2Name matches when CustomField2Name equals the CustomField2DefaultName
            // resource.
            if (sttngs.strRemoteCode.Equals(RemoteCode)
                && sttngs.strRemoteCode.Equals(RemoteCode)
                && sttngs.strInstallerCode.Equals(InstallerCode)
                && ((String.IsNullOrEmpty(sttngs.strCloudAddress) 
                    && (Application.Current as App).FindStringResource("DefaultCloudAddress").Equals(CloudAddress))
                    || (!String.IsNullOrEmpty(sttngs.strCloudAddress) && sttngs.strCloudAddress.Equals(CloudAddress))) 
                && ((String.IsNullOrEmpty(sttngs.strCustomField1Name) 
                    && (Application.Current as App).FindStringResource("CustomField1DefaultName").Equals(CustomField1Name))
                    || (!String.IsNullOrEmpty(sttngs.strCustomField1Name) && sttngs.strCustomField1Name.Equals(CustomField1Name)))
                && ((String.IsNullOrEmpty(sttngs.strCustomField2Name) 
                    && (Application.Current as App).FindStringResource("CustomField2DefaultName").Equals(CustomField2Name))
                    || (!String.IsNullOrEmpty(sttngs.strCustomField2Name) && sttngs.strCustomField2Name.Equals(CustomField2Name)))
                && ((String.IsNullOrEmpty(sttngs.strCustomField3Name) 
                    && (Application.Current as App).FindStringResource("CustomField3DefaultName").Equals(CustomField3Name))
                    || (!String.IsNullOrEmpty(sttngs.strCustomField3Name) && sttngs.strCustomField3Name.Equals(CustomField3Name))))
            {
                return true;
            }

            return false;
        }
    }
}
