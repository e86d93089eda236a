/*
 * Keeps an editable copy of one account's contact details for data binding, and raises
 * PropertyChanged with a property's name whenever its value actually changes. Set loads the view
 * from an AccountInfo plus the custom field labels in Settings. Get writes the values back into an
 * AccountInfo, and Equal compares the two so a caller can tell whether the form was edited. The
 * install date is held as a DateTime but read and written as "dd/MM/yy" text, and Set, Get and
 * Equal all pass through that text, so a date loses its time of day on the way. Clear resets every
 * value and reads the default label text from the running App's string resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.ComponentModel;
using ForceManagerAccount;

namespace ForceManager
{
    /// <summary>
    /// Bindable copy of AccountInfo for the account form; the custom field labels come from
    /// Settings. Unlike the settings views it keeps no IsChanged flag, so changes are found through
    /// Equal.
    /// </summary>
    public sealed class AccountInfoView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property; with no subscribers the event field is
        /// null and nothing is raised. Bindings match on the name, so each string passed here must
        /// equal the public property name exactly.
        /// </summary>
        private void NotifyPropertyChanged(String strPropertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        /// <summary>
        /// Backing fields start as empty strings, so a view that is neither cleared nor set still
        /// shows blanks and hands Equal non-null values to compare.
        /// </summary>
        private string strFirstName = String.Empty;

        public string FirstName
        {
            get
            {
                return strFirstName;
            }
            set
            {
                // The != test is ordinal string equality, so reassigning identical text raises
                // nothing, while a change of case alone counts as a change; a null value differs
                // from an empty one and is stored as null.
                if (value != strFirstName)
                {
                    strFirstName = value;
                    NotifyPropertyChanged("FirstName");
                    // FullName has no setter and is built from both names, so each name change
                    // must also announce it or bound FullName displays go stale.
                    NotifyPropertyChanged("FullName");
                }
            }
        }

        private string strLastName = String.Empty;

        public string LastName
        {
            get
            {
                return strLastName;
            }
            set
            {
                if (value != strLastName)
                {
                    strLastName = value;
                    NotifyPropertyChanged("LastName");
                    NotifyPropertyChanged("FullName");
                }
            }
        }

        /// <summary>
        /// Computed on each read and never stored; Get, Set and Equal ignore it, so it serves only
        /// for display.
        /// </summary>
        public string FullName
        {
            get
            {
                // For example, "A" and "B" give "A B"; an empty last name leaves a trailing space,
                // as in "A ".
                String strResult = String.Format("{0} {1}", strFirstName, strLastName);

                return strResult;
            }
        }

        private string strCompany = String.Empty;

        public string Company
        {
            get
            {
                return strCompany;
            }
            set
            {
                if (value != strCompany)
                {
                    strCompany = value;
                    NotifyPropertyChanged("Company");
                }
            }
        }

        private string strAddress = String.Empty;

        public string Address
        {
            get
            {
                return strAddress;
            }
            set
            {
                if (value != strAddress)
                {
                    strAddress = value;
                    NotifyPropertyChanged("Address");
                }
            }
        }

        private string strCity = String.Empty;

        public string City
        {
            get
            {
                return strCity;
            }
            set
            {
                if (value != strCity)
                {
                    strCity = value;
                    NotifyPropertyChanged("City");
                }
            }
        }

        private string strState = String.Empty;
        
        public string State
        {
            get
            {
                return strState;
            }
            set
            {
                if (value != strState)
                {
                    strState = value;
                    NotifyPropertyChanged("State");
                }
            }
        }

        private string strCountry = String.Empty;
        public string Country
        {
            get
            {
                return strCountry;
            }
            set
            {
                if (value != strCountry)
                {
                    strCountry = value;
                    NotifyPropertyChanged("Country");
                }
            }
        }

        private string strPhone1 = String.Empty;
        public string Phone1
        {
            get
            {
                return strPhone1;
            }
            set
            {
                if (value != strPhone1)
                {
                    strPhone1 = value;
                    NotifyPropertyChanged("Phone1");
                }
            }
        }

        private string strPhone2 = String.Empty;
        public string Phone2
        {
            get
            {
                return strPhone2;
            }
            set
            {
                if (value != strPhone2)
                {
                    strPhone2 = value;
                    NotifyPropertyChanged("Phone2");
                }
            }
        }

        private string strPhone3 = String.Empty;
        public string Phone3
        {
            get
            {
                return strPhone3;
            }
            set
            {
                if (value != strPhone3)
                {
                    strPhone3 = value;
                    NotifyPropertyChanged("Phone3");
                }
            }
        }

        private string strRemotePhone = String.Empty;
        public string RemotePhone
        {
            get
            {
                return strRemotePhone;
            }
            set
            {
                if (value != strRemotePhone)
                {
                    strRemotePhone = value;
                    NotifyPropertyChanged("RemotePhone");
                }
            }
        }

        private string strEMail1 = String.Empty;
        public string EMail1
        {
            get
            {
                return strEMail1;
            }
            set
            {
                if (value != strEMail1)
                {
                    strEMail1 = value;
                    NotifyPropertyChanged("EMail1");
                }
            }
        }

        private string strEMail2 = String.Empty;
        public string EMail2
        {
            get
            {
                return strEMail2;
            }
            set
            {
                if (value != strEMail2)
                {
                    strEMail2 = value;
                    NotifyPropertyChanged("EMail2");
                }
            }
        }

        private string strType = String.Empty;
        public string Type
        {
            get
            {
                return strType;
            }
            set
            {
                if (value != strType)
                {
                    strType = value;
                    NotifyPropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Held as a DateTime but bound as text. Until the first assignment it is the moment the
        /// view was created, time of day included.
        /// </summary>
        private DateTime dtInstallDate = DateTime.Now;
        /// <summary>
        /// Bound as text, so both formatting and parsing depend on CultureInfo.CurrentCulture; a
        /// string produced under one culture is only certain to read back correctly under the same
        /// one.
        /// </summary>
        public string InstallDate
        {
            get
            {
                // "dd/MM/yy" drops the century and the time of day. The "/" is replaced by the
                // current culture's date separator, which matches the parse in the setter and in
                // Get.
                String strResult = dtInstallDate.ToString("dd/MM/yy");

                return strResult;
            }
            // When neither parse succeeds the stored date stays as it was and no event is raised,
            // so invalid text typed into a bound box does not reach the date.
            set
            {
                // The exact format is tried first, then anything the culture's general parser
                // accepts. A two-digit year is placed in a century by the culture's calendar. On
                // success the change is raised even if the date is the same.
                DateTime dtParsed;
                // For example, under a culture whose date separator is "/", "05/03/24" parses
                // exactly to day 5, month 3, with the century picked by the calendar. Text in
                // another layout, such as one with a four-digit year, can still pass through
                // TryParse, which reads day and month in the culture's own order.
                if(DateTime.TryParseExact(value, "dd/MM/yy", CultureInfo.CurrentCulture, DateTimeStyles.None, out dtParsed)
                    || DateTime.TryParse(value, out dtParsed))
                {
                    dtInstallDate = dtParsed;
                    NotifyPropertyChanged("InstallDate");
                }
            }
        }

        private string strCustomField1 = String.Empty;
        public string CustomField1
        {
            get
            {
                return strCustomField1;
            }
            set
            {
                if (value != strCustomField1)
                {
                    strCustomField1 = value;
                    NotifyPropertyChanged("CustomField1");
                }
            }
        }

        private string strCustomField2 = String.Empty;
        public string CustomField2
        {
            get
            {
                return strCustomField2;
            }
            set
            {
                if (value != strCustomField2)
                {
                    strCustomField2 = value;
                    NotifyPropertyChanged("CustomField2");
                }
            }
        }

        private string strCustomField3 = String.Empty;
        public string CustomField3
        {
            get
            {
                return strCustomField3;
            }
            set
            {
                if (value != strCustomField3)
                {
                    strCustomField3 = value;
                    NotifyPropertyChanged("CustomField3");
                }
            }
        }

        private string strNotes = String.Empty;
        public string Notes
        {
            get
            {
                return strNotes;
            }
            set
            {
                if (value != strNotes)
                {
                    strNotes = value;
                    NotifyPropertyChanged("Notes");
                }
            }
        }

        /// <summary>
        /// Labels shown beside the three custom values; Set takes them from Settings or from
        /// resources, and Get and Equal leave them out, so editing a label never makes the view
        /// differ from its AccountInfo.
        /// </summary>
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

        /// <summary>
        /// Each reset goes through its property setter, so bound controls are told only about
        /// values that actually change, plus FullName for each name that changes and InstallDate
        /// every time.
        /// </summary>
        public void Clear()
        {
            // Empties all text fields, sets the install date to today and sets the labels to the
            // current language's defaults.
            FirstName = String.Empty;

            LastName = String.Empty;
            
            Company = String.Empty;

            Address = String.Empty;

            City = String.Empty;

            State = String.Empty;

            Country = String.Empty;

            Phone1 = String.Empty;

            Phone2 = String.Empty;

            Phone3 = String.Empty;

            RemotePhone = String.Empty;

            EMail1 = String.Empty;

            EMail2 = String.Empty;

            Type = String.Empty;

            // Set through the text form, so the date becomes today with the time of day dropped.
            InstallDate = DateTime.Now.ToString("dd/MM/yy");

            // Application.Current must be an App; otherwise the as-cast yields null and this call
            // throws, so Clear and Set work only inside that application.
            CustomField1Name = (Application.Current as App).FindStringResource("CustomField1DefaultName");

            CustomField2Name = (Application.Current as App).FindStringResource("CustomField2DefaultName");

            CustomField3Name = (Application.Current as App).FindStringResource("CustomField3DefaultName");
            
            CustomField1 = String.Empty;

            CustomField2 = String.Empty;

            CustomField3 = String.Empty;

            Notes = String.Empty;
        }

        /// <summary>
        /// Both arguments must be non-null because their fields are read directly. As in Clear,
        /// values go through the setters, so only differing fields raise events; a null string in
        /// accntinf is stored as null.
        /// </summary>
        public void Set(AccountInfo accntinf, Settings sttngs)
        {
            // Contact fields are copied from AccountInfo; labels come from Settings and fall back
            // to the resource defaults when empty.
            FirstName = accntinf.strFirstName;

            LastName = accntinf.strLastName;

            Company = accntinf.strCompany;

            Address = accntinf.strAddress;

            City = accntinf.strCity;

            State = accntinf.strState;

            Country = accntinf.strCountry;

            Phone1 = accntinf.strPhone1;

            Phone2 = accntinf.strPhone2;

            Phone3 = accntinf.strPhone3;

            RemotePhone = accntinf.strRemotePhone;

            EMail1 = accntinf.strEMail1;

            EMail2 = accntinf.strEMail2;

            Type = accntinf.strType;

            // Goes through text, so the loaded date loses its time of day.
            InstallDate = accntinf.dtInstallDate.ToString("dd/MM/yy");

            // An empty or null label in Settings falls back to resource text, so a Settings label
            // of "" shows whatever App.FindStringResource returns for the key
            // CustomField1DefaultName.
            if (String.IsNullOrEmpty(sttngs.strCustomField1Name))
            {
                CustomField1Name = (Application.Current as App).FindStringResource("CustomField1DefaultName");
            }
            else
            {
                // A non-empty label is copied as it is, even when its text equals the resource
                // default.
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
           
            CustomField1 = accntinf.strCustomField1;

            CustomField2 = accntinf.strCustomField2;

            CustomField3 = accntinf.strCustomField3;

            Notes = accntinf.strNotes;
        }

        /// <summary>
        /// Values are copied as held, with no trimming or checks, so null text set through a
        /// binding reaches accntinf as null. The install date written here is parsed back from the
        /// displayed text, so its century comes from the current culture's calendar: a date loaded
        /// as 5 March 1924 shows as "05/03/24" and is written back in whatever century the calendar
        /// picks for 24.
        /// </summary>
        public void Get(ref AccountInfo accntinf)
        {
            // Labels are not written here; Set reads them from Settings.
            accntinf.strFirstName = FirstName;

            accntinf.strLastName = LastName;

            accntinf.strCompany = Company;

            accntinf.strAddress = Address;

            accntinf.strCity = City;

            accntinf.strState = State;

            accntinf.strCountry = Country;

            accntinf.strPhone1 = Phone1;

            accntinf.strPhone2 = Phone2;

            accntinf.strPhone3 = Phone3;

            accntinf.strRemotePhone = RemotePhone;

            accntinf.strEMail1 = EMail1;

            accntinf.strEMail2 = EMail2;

            accntinf.strType = Type;

            // This parses the getter's own output, so the format and culture here must stay
            // identical to the getter's. The saved date is at midnight.
            accntinf.dtInstallDate = DateTime.ParseExact(InstallDate, "dd/MM/yy", CultureInfo.CurrentCulture);

            accntinf.strCustomField1 = CustomField1;

            accntinf.strCustomField2 = CustomField2;

            accntinf.strCustomField3 = CustomField3;

            accntinf.strNotes = Notes;
        }

        /// <summary>
        /// Compares with case-sensitive ordinal String.Equals and stops at the first mismatch. The
        /// install date is compared as text, so a stored 5 March 2024 at 14:30 matches a view
        /// showing "05/03/24", and so does 5 March 1924, because the century is dropped. A null
        /// string in the view only makes the result false.
        /// </summary>
        public Boolean Equal(AccountInfo accntinf)
        {
            // Every string in accntinf must be non-null. The labels belong to Settings and are not
            // part of this comparison.
            if (accntinf.strFirstName.Equals(FirstName)
                && accntinf.strLastName.Equals(LastName)
                && accntinf.strCompany.Equals(Company)
                && accntinf.strAddress.Equals(Address)
                && accntinf.strCity.Equals(City)
                && accntinf.strState.Equals(State)
                && accntinf.strCountry.Equals(Country)
                && accntinf.strPhone1.Equals(Phone1)
                && accntinf.strPhone2.Equals(Phone2)
                && accntinf.strPhone3.Equals(Phone3)
                && accntinf.strRemotePhone.Equals(RemotePhone)
                && accntinf.strEMail1.Equals(EMail1)
                && accntinf.strEMail2.Equals(EMail2)
                && accntinf.strType.Equals(Type)
                && accntinf.dtInstallDate.ToString("dd/MM/yy").Equals(InstallDate)
                && accntinf.strCustomField1.Equals(CustomField1)
                && accntinf.strCustomField2.Equals(CustomField2)
                && accntinf.strCustomField3.Equals(CustomField3)
                && accntinf.strNotes.Equals(Notes))
            {
                return true;
            }
            return false;
        }
    }
}
