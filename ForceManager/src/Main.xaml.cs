using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using ForceCom;
using ForceManagerAccount;
using ForceParameter;

namespace ForceManager
{
    /// <summary>
    /// Main window for ForceManager.
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// This value of i32ExportImportEncryptBlockSize define the encrypt/decrypt block size for file export/import.
        /// </summary>
        private const int i32ExportImportEncryptBlockSize = 16;
        /// <summary>
        /// This value of i32PasswordRetryNumber define the number of username/password retrys before being denied access.
        /// </summary>
        private const int i32PasswordRetryNumber = 3;
        /// <summary>
        /// This string define the account password as monitored by the application to detect when it is time to recode the account.
        /// A new account is created with this value as the account password unless defined otherwise in the settings card file.
        /// It is the install technician responsibility to verify/recode the password to its intended value before writing to the panel.
        /// </summary>
        private const string MONITOR_PASSWORD = "D70DB174-B2BB-4765-871C-1811BDA221E5";
        /// <summary>
        /// This value of ui16ForceComModemBufferSize is the maximum buffer size for I/O to the modem connection.
        /// </summary>
        private const ushort ui16ForceComModemBufferSize = 250;
        /// <summary>
        /// This value of ui16ForceComModemWaitTimeout define the maximum time to wait between successful receive before detection of disconnection.
        /// </summary>
        private const ushort ui16ForceComModemWaitTimeout = 20;
        /// <summary>
        /// This value of ui16ForceComNetBufferSize is the maximum buffer size for I/O to the Network connection.
        /// </summary>
        private const ushort ui16ForceComNetBufferSize = 1000;
        /// <summary>
        /// This value of ui16ForceComNetWaitTimeout define the maximum time to wait between successful receive before detection of disconnection.
        /// </summary>
        private const ushort ui16ForceComNetWaitTimeout = 120;
        /// <summary>
        /// This flag is set true when ForceManagerAccount is being changed in the Main window.
        /// </summary>
        public bool blInProgress = false;
        /// <summary>
        /// This flag is set true when ForceManagerAccount just run Close function in the Main window.
        /// </summary>
        public bool blCloseProgress = false;
        /// <summary>
        /// This flag is set true for UpdateView function has be run in the Main window.
        /// </summary>
        public bool blViewProgress = false;
        /// <summary>
        /// This flag is set true when the operation in progress need to be cancel.
        /// </summary>
        public bool blCancelOperation = false;
        /// <summary>
        /// This value indicate the current set of view that was updated in UpdateView function.
        /// 1: First/Last Name, Company, Installation Date, Alarm System Status => No connection required to panel or Cloud server.
        /// 2: Alarm System Log, Modem Log, Install Log => Read from panel, No Login is required.
        /// 3: Zones and Outputs definition => Read from panel, No Login is required.
        /// 4: Timers, Peripherals, Communications, General Alarm System => Read from panel, Login is required.
        /// 5: Cloud Address, Communication Configuration, Cloud Log => Read from panel, Login is required.
        /// 6: Cloud Paired, Mark Notes => Read from panel, Login is required.
        /// 7: Users Configuration => Read from panel, Master Login is required.
        /// 8: Cloud Status, Alarm System Status => Read from panel/cloud, No Login is required.
        /// </summary>
        private byte bViewProgress = 0;
        /// <summary>
        /// This value indicate the step inside each one of the set of views that was updated in UpdateView function.
        /// 0: Before update that do not need to connect to panel/cloud.
        /// 1: After connection.
        /// Higher value used when need to disconnect/login before update.
        /// </summary>
        private byte bViewProgressStep = 0;
        /// <summary>
        /// This value is the time UpdateView function started to update the views.
        /// It is used to define: (DateTime.Now - dttmViewProgressStart).TotalMilliseconds
        /// </summary>
        private DateTime dttmViewProgressStart = DateTime.MinValue;
        /// <summary>
        /// This value is the collection of the list of account to display in the window.
        /// It is cleared and recreated only when reading the account info list from the database.
        /// </summary>
        public ObservableCollection<AccountInfo> AccountInfoCollection;
        /// <summary>
        /// This value is the access channel number for the ForceCommunication.
        /// Since at this time we do not fully support multiple ForceCommunication, we have a fixed value.
        /// </summary>
        public uint ui32Chnnl = 0;
        /// <summary>
        /// This value is the structure for authentication of the master user of the ForceAlarmSystem.
        /// </summary>
        public AuthenticationInfo athntinf;
        /// <summary>
        /// This value is the size of the buffer to send/receive to the selected connection type.
        /// It depend on the connection type: Modem, Network, etc.
        /// </summary>
        private ushort ui16ForceComBufferSize = 0;
        /// <summary>
        /// This value is the compression mode for update ForceAlarmSystem per connection type.
        /// </summary>
        private CompressionMode cmprsmd;
        /// <summary>
        /// This value is the account display in the Account tab and in the View tab.
        /// Only one account can be loaded at a time.
        /// </summary>
        public ForceManagerAccount.Account AccntForceManager = null;
        /// <summary>
        /// This flag is set true when the value of AccntForceManager is changed.
        /// </summary>
        public bool blAccntForceManagerChanged = false;
        /// <summary>
        /// This value is the View object of the AccntForceManager value.
        /// Only one Account View object can exist at a time.
        /// This object is used to bind the data to the View tabs.
        /// </summary>
        public DataView AccntForceManagerDataView = null;
        /// <summary>
        /// This variable i32FilterSearchAccount value is cache of the value of the
        /// filter used to do a search of the account info list.
        /// </summary>
        public int i32FilterSearchAccount = 1;
        /// <summary>
        /// This variable i32FilterSearchAccountInfoList value is cache of the value of the
        /// filter used to do a search of the account info list.
        /// </summary>
        public int i32FilterSearchAccountInfoList = 1;
        /// <summary>
        /// This variable i32FilterLogView value is cache of the value of the
        /// filter used to display the logs, could be one of followings:
        /// All Alarm
        /// All Installation
        /// All Information
        /// All Warning
        /// </summary>
        public int i32FilterLogView = 1;
        /// <summary>
        /// This value is the link for the View tab to update the display.
        /// </summary>
        public AccountInfoView AccntInfView = new AccountInfoView();
        /// <summary>
        /// This value is the link for the 'General' tab to update the display.
        /// </summary>
        public SettingsView GeneralSttngsView = new SettingsView();
        /// <summary>
        /// This value is the link for the 'Local' tab to update the display.
        /// </summary>
        public LocalSettingsView LocalSttngsView = new LocalSettingsView();
        /// <summary>
        /// This value is the link for the Application log to display the record.
        /// </summary>
        public ObservableCollection<AppLogRecord> AppLogRecordList = new ObservableCollection<AppLogRecord>();

        #region Operation configurations

        /// <summary>
        /// Constructor for the Main window.
        /// </summary>
        public Main()
        {
            // Initialize all graphic componments.
            InitializeComponent();
            DataContext = this;

            // The wait cursor covers the account list load from the database. It is reset right
            // after, so an exception in the load would leave it set.
            Mouse.OverrideCursor = Cursors.Wait;
            // Load Account information list from database.
            AccountInfoCollection = new
                ObservableCollection<AccountInfo>(Account.GetAccountInfoList((Application.Current as App).UserForceManager,
                (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()));
            lstAccountInfo.ItemsSource = AccountInfoCollection;
            Mouse.OverrideCursor = null;

            // Update the title string with application name and version.
            if (String.IsNullOrWhiteSpace(App.strAppRevision))
            {
                Title = App.strAppName + " " + App.strAppVersion;
            }
            else
            {
                Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision;
            }
            // The height is reduced by 26 once at start-up, after the title is set.
            Height -= 26;

            // Set the Title bar for User interface.
            lblTitle.Content = Title;

            // Initialize the account details tab -- AccountInfoView
            tbiAccountDetails.DataContext = AccntInfView;

            // Initialize the settings tab -- GeneralSttngsView and LocalSttngsView
            stckpnlGeneralSettings.DataContext = GeneralSttngsView;
            GeneralSttngsView.Set((Application.Current as App).SttngsForceManager);
            stckpnlLocalSettings.DataContext = LocalSttngsView;
            LocalSttngsView.Set((Application.Current as App).LocalSttngsForceManager);

            // Link the AppLogRecord.
            dgrdApplicationLog.ItemsSource = AppLogRecordList;

            // The data view is cleared at construction, so AccntForceManagerDataView starts out
            // null until an account is created or opened.
            ClearDataView();
            
            // Hide the tool buttons not in use.
            bttnDataBaseConversion.Visibility = System.Windows.Visibility.Hidden;
            bttnViewToExcel.Visibility = System.Windows.Visibility.Hidden;
            bttnExcelToView.Visibility = System.Windows.Visibility.Hidden;
        } // Public Main()

        /// <summary>
        /// Returns false only when the user cancels one of the prompts. The callers call Close()
        /// only on true, so this method must run before the window closes.
        /// </summary>
        private bool CloseMainWindow()
        {
            string strError = string.Empty;
            MessageBoxResult msgbxrslt = MessageBoxResult.None;

            if (null != AccntForceManager)
            {
                // Edits made in the view but not yet copied into the account are folded into the
                // changed flag. The flag is only ever OR-ed, so a change recorded earlier is never
                // cleared here.
                blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);

                if (blAccntForceManagerChanged)
                {
                    msgbxrslt = Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"),
                    (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" +
                    (Application.Current as App).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);
                }

                // msgbxrslt stays None when nothing changed, so the close goes ahead without a
                // prompt. Only an explicit Cancel aborts it.
                if (MessageBoxResult.Cancel == msgbxrslt) { return false; }

                // Any running view update is flagged to cancel and its progress state is reset
                // before the channel is disconnected. This way a pending step does not resume
                // against a closed channel.
                if (blInProgress)
                {
                    blCloseProgress = true;
                    blCancelOperation = true;
                    blInProgress = false;
                    blViewProgress = false;
                    bViewProgress = 0;
                    bViewProgressStep = 0;
                    dttmViewProgressStart = DateTime.MinValue;
                }

                // The channel is disconnected before the account is closed, and each error is
                // shown without stopping the sequence. The window still closes even if the
                // disconnect or the save fails.
                strError = DisconnectAndCloseChannel();

                if (0 < strError.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), strError, MessageBoxButton.OK);
                }

                // The account is saved only when the user answered Yes. No, or no prompt at all,
                // closes it without saving.
                strError = CloseAccount(MessageBoxResult.Yes == msgbxrslt);

                if (0 < strError.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), strError, MessageBoxButton.OK);
                }
            }

            // The settings prompt comes after the account has been closed. Cancelling here
            // therefore returns false with the account already closed.
            if (GeneralSttngsView.IsChanged || LocalSttngsView.IsChanged)
            {
                msgbxrslt = Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"),
                    (Application.Current as App).FindStringResource("SettingsChanged") + "\r\n" +
                    (Application.Current as App).FindStringResource("ApplyChanges"),  MessageBoxButton.YesNoCancel);

                if (MessageBoxResult.Cancel == msgbxrslt) { return false; }

                if (MessageBoxResult.Yes == msgbxrslt)
                {
                    if (GeneralSttngsView.IsChanged)
                    {
                        // General settings are saved into the account database file and local
                        // settings into their own file. Each changed flag is cleared only after
                        // its own write.
                        GeneralSttngsView.Get(ref (Application.Current as App).SttngsForceManager);
                        ForceManagerAccount.Settings.Write((Application.Current as App).SttngsForceManager, (Application.Current as App).UserForceManager,
                            (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                        GeneralSttngsView.IsChanged = false;
                    }
                    if (LocalSttngsView.IsChanged)
                    {
                        LocalSttngsView.Get(ref (Application.Current as App).LocalSttngsForceManager);
                        LocalSettings.Write((Application.Current as App).LocalSttngsForceManager);
                        LocalSttngsView.IsChanged = false;
                    }
                }
            }

            // Index -1 is passed for the new log record. The close is logged whether or not
            // anything was saved.
            AppLogRecord.Write(new AppLogRecord() { Index = -1, Timestamp = DateTime.Now,
                UserName = (Application.Current as App).UserForceManager.strName, Record = (Application.Current as App).FindStringResource("Close") });

            return true;
        }

        /// <summary>
        /// Update the tool tips description for version with version of database and view.
        /// </summary>
        public void VersionToolTips()
        {
            string strVersion = string.Empty;
            StringBuilder stbldrBuilder = new StringBuilder();

            // Get Excel Text version.
            strVersion = (Application.Current as App).FindStringResource("ExcelTextVersion");

            // Append text only if available.
            if (!String.IsNullOrWhiteSpace(strVersion))
            {
                stbldrBuilder.Append((Application.Current as App).FindStringResource("Language"));
                stbldrBuilder.Append(": ");
                stbldrBuilder.Append(strVersion);
            }

            // Get DBF version.
            strVersion = ParamInfoList.Read(App.strAppDirectory + "\\" + "ForceParam.xml").DBF;

            // Append text only if available.
            if (!String.IsNullOrWhiteSpace(strVersion))
            {
                // Each section starts on a new line only if text is already present, so the
                // tooltip has no leading blank line when earlier parts are missing.
                if (0 < stbldrBuilder.Length) { stbldrBuilder.Append("\n"); }
                stbldrBuilder.Append("DBF: ");
                stbldrBuilder.Append(strVersion);
            }

            // Get View version.
            if ((null != AccntForceManagerDataView) && (!String.IsNullOrWhiteSpace(AccntForceManagerDataView.View)))
            {
                // Append text only if available.
                if (0 < stbldrBuilder.Length) { stbldrBuilder.Append("\n"); }
                stbldrBuilder.Append("View: ");
                stbldrBuilder.Append(AccntForceManagerDataView.View);
            }

            // Set the string with too tips text.
            lblTitle.ToolTip = stbldrBuilder.ToString();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (Key.F4 == e.Key)
            {
                // Alt+F4 arrives as Key.System with the real key in SystemKey. The close still
                // goes through CloseMainWindow so the save prompts run.
                if (((Key.LeftAlt == e.SystemKey) || (Key.RightAlt == e.SystemKey)) && CloseMainWindow())
                {
                    Close();
                }
            }
        }

        private void bttnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        #endregion Operation configurations

        private void bttnExit_Click(object sender, RoutedEventArgs e)
        {
            if (CloseMainWindow())
            {
                Close();
            }
        }

        #region Search filter and search

        private void bttnSearchFilter_Click(object sender, RoutedEventArgs e)
        {
            int i32X, i32Y;
            int i32Index;
            Point ptPoint;
            Button bttnSender = (Button)sender;
            string[] strItem = null;
            FilterType fltrtp = FilterType.None;

            // Select the index and filter based on the current selected tab.
            // Launch the filter selection window.
            ptPoint = (sender as ContentControl).PointToScreen(new Point(0, 0));
            i32X = Convert.ToInt32(ptPoint.X);
            // The filter popup is placed just below the button: its screen X, and its screen Y
            // plus the button height.
            i32Y = Convert.ToInt32(bttnSender.Height) + Convert.ToInt32(ptPoint.Y);

            if (tbiAccounts.IsSelected)
            {
                // The item order must match the bit positions decoded in FilterOptionsSelected,
                // with "All" at bit 0.
                strItem = new[] {
                    (Application.Current as App).FindStringResource("All"), (Application.Current as App).FindStringResource("Name"),
                    (Application.Current as App).FindStringResource("Company"), (Application.Current as App).FindStringResource("Address"),
                    (Application.Current as App).FindStringResource("PhoneNumber") };

                i32Index = i32FilterSearchAccountInfoList;
                fltrtp = FilterType.SearchAccountInfoList;
            }
            else
            {
                strItem = new[] {
                    (Application.Current as App).FindStringResource("All"), (Application.Current as App).FindStringResource("Configuration"),
                    (Application.Current as App).FindStringResource("Log"), (Application.Current as App).FindStringResource("Status") };

                i32Index = i32FilterSearchAccount;
                fltrtp = FilterType.SearchAccount;
            }

            // The choice comes back through FilterOptionsSelected, not as a return value.
            FilterOptions.ShowFilterOptions(this, fltrtp, i32X, i32Y, strItem, i32Index);
        }

        public void FilterOptionsSelected(FilterType fltrtp, int i32OptionsSelected)
        {
            switch (fltrtp)
            {
                case FilterType.SearchAccountInfoList:
                    // Bit 0 of the selection is the "All" option, which is the first entry in the
                    // list built in bttnSearchFilter_Click. When it is set the button shows the
                    // "off" picture, and any other combination shows the "on" picture.
                    if (0 != (i32OptionsSelected & 1))
                    {
                        // The inverse of the button picture to show what is the next action.
                        bttnSearchFilter.Content = "SearchFilterOff.png";
                    }
                    else
                    {
                        // The inverse of the button picture to show what is the next action.
                        bttnSearchFilter.Content = "SearchFilterOn.png";
                    }
                    i32FilterSearchAccountInfoList = i32OptionsSelected;
                    break;

                case FilterType.SearchAccount:
                    if (0 != (i32OptionsSelected & 1))
                    {
                        // The inverse of the button picture to show what is the next action.
                        bttnSearchFilter.Content = "SearchFilterOff.png";
                    }
                    else
                    {
                        // The inverse of the button picture to show what is the next action.
                        bttnSearchFilter.Content = "SearchFilterOn.png";
                    }
                    i32FilterSearchAccount = i32OptionsSelected;
                    break;

                case FilterType.LogView:
                    i32FilterLogView = i32OptionsSelected;
                    // This loop reads AccntForceManagerDataView without a null check, so a LogView
                    // selection assumes an account and its data view are loaded.
                    foreach (LogTableView ltlvView in AccntForceManagerDataView.LogTableViewList)
                    {
                        // Bit 0 of the selection means "all": the filter becomes (uint)-1, every
                        // bit set. Otherwise the remaining bits shift down by one into the
                        // LogViewFilter value, so a selection of 6 (binary 110) gives filter 3
                        // (binary 11).
                        ltlvView.Filter = (LogViewFilter)(uint)((0 != (i32FilterLogView & 1)) ? -1 : (i32FilterLogView >> 1));
                    }
                    break;
            }
        }

        private void bttnSearch_Click(object sender, RoutedEventArgs e)
        {
            string strText = txtSearch.Text.Trim();
            string strError = string.Empty;
            bool blAccountInfoList = tbiAccounts.IsSelected;
            int i32Filter = blAccountInfoList ? i32FilterSearchAccountInfoList : i32FilterSearchAccount;
            FindAccountResult fndaccntrslt = null;
            Account accnt = null;
            System.Collections.Generic.List<FindAccountResult.AccountResult> lstAccountResult = new System.Collections.Generic.List<FindAccountResult.AccountResult>();

            // Bit 0 of the filter is "All"; bit i is the i-th scope of the list in bttnSearchFilter_Click.
            bool Holds(int i32Scope, System.Collections.Generic.IEnumerable<string> strValues)
            {
                return ((0 != (i32Filter & 1)) || (0 != (i32Filter & (1 << i32Scope)))) && strValues.Any(str => (null != str) && (-1 < str.IndexOf(strText, StringComparison.OrdinalIgnoreCase)));
            }

            // The values of the account's configuration parameters, or of its status ones
            System.Collections.Generic.IEnumerable<string> Values(bool blConfig)
            {
                foreach (AccountParameter accntprm in accnt.ParamList)
                {
                    ParamInfo prminf = accnt.PrmInfLst.GetParamInfo(accntprm.Identifier);

                    for (int i = 1; (null != prminf) && (blConfig == prminf.Attributes.HasFlag(ParameterAttributes.Config)) && (i <= Math.Max(1, (int)prminf.Order)); i++)
                    {
                        yield return accntprm.ToString((byte)i, prminf, VersionLine.CodePage(accnt.AccntInfo.strVersionLine), null);
                    }
                }
            }

            // The box shows its hint (its Tag) while it is empty.
            if ((0 == strText.Length) || string.Equals(strText, txtSearch.Tag as string))
            {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Search"), (Application.Current as App).FindStringResource("SearchTextIsEmpty"), MessageBoxButton.OK);
                return;
            }

            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                foreach (AccountInfo accntinf in AccountInfoCollection)
                {
                    if (blAccountInfoList)
                    {
                        if (!Holds(1, new[] { accntinf.strFirstName, accntinf.strLastName }) && !Holds(2, new[] { accntinf.strCompany })
                            && !Holds(3, new[] { accntinf.strAddress, accntinf.strCity, accntinf.strState, accntinf.strCountry })
                            && !Holds(4, new[] { accntinf.strPhone1, accntinf.strPhone2, accntinf.strPhone3, accntinf.strRemotePhone }))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        accnt = Account.Read(accntinf.i32Index, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                        if ((null == accnt) || (!Holds(1, Values(true)) && !Holds(2, accnt.LogList) && !Holds(3, Values(false))))
                        {
                            continue;
                        }
                    }
                    lstAccountResult.Add(new FindAccountResult.AccountResult() { Name = accntinf.strFirstName + " " + accntinf.strLastName, City = accntinf.strCity });
                }
            }
            catch (Exception exc)
            {
                strError = exc.Message;
            }
            Mouse.OverrideCursor = null;

            if ((0 == strError.Length) && (0 == lstAccountResult.Count))
            {
                strError = (Application.Current as App).FindStringResource("NothingFound");
            }
            if (0 < strError.Length)
            {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Search"), strError, MessageBoxButton.OK);
                return;
            }

            fndaccntrslt = new FindAccountResult() { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner, Width = ActualWidth, Height = ActualHeight };
            lstAccountResult.ForEach(fndaccntrslt.AccountResultList.Add);
            fndaccntrslt.ShowDialog();
        }

        #endregion Search filter and search

        private void tgglAccountListView_Checked(object sender, RoutedEventArgs e)
        {
            lstAccountInfo.Style = (Style)(FindResource("ListAccountInfoStyle"));
            lstAccountInfo.ItemContainerStyle = (Style)(FindResource("ListAccountInfoItemStyle"));
        }

        private void tgglAccountListView_Unchecked(object sender, RoutedEventArgs e)
        {
            lstAccountInfo.Style = (Style)(FindResource("TilesAccountInfoStyle"));
            lstAccountInfo.ItemContainerStyle = (Style)(FindResource("TilesAccountInfoItemStyle"));
        }

        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            (Application.Current as App).txt_GotFocus(sender, e);
        }

        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            (Application.Current as App).txt_LostFocus(sender, e);
        }

        private void bttnNew_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder stbldrVersionLine = null;
            string strError = string.Empty;
            string strVersionLine = string.Empty;
            Button bttnSender = (Button)sender;
            MessageBoxResult msgbxrslt = MessageBoxResult.None;

            // Set the selected tab to give the focus to the window and trap keystrokes.
            (tbMain.SelectedItem as TabItem).Focus();
            // The focus above will prevent the default button here as default button.
            bttnSender.IsDefault = true;

            if (null != AccntForceManager)
            {
                blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);

                if (blAccntForceManagerChanged)
                {
                    msgbxrslt = Message.ShowMessage(this, (Application.Current as App).FindStringResource("New"),
                        (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" +
                        (Application.Current as App).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);

                    if (MessageBoxResult.Cancel == msgbxrslt)
                    {
                        // IsDefault is set to true at the start of the handler, and every exit
                        // path resets it to false.
                        bttnSender.IsDefault = false;
                        return;
                    }
                }

                if (blInProgress)
                {
                    blCloseProgress = true;
                    blCancelOperation = true;
                    blInProgress = false;
                    blViewProgress = false;
                    bViewProgress = 0;
                    bViewProgressStep = 0;
                    dttmViewProgressStart = DateTime.MinValue;
                }

                strError = DisconnectAndCloseChannel();

                if (0 < strError.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("New"), strError, MessageBoxButton.OK);
                }

                strError = CloseAccount(MessageBoxResult.Yes == msgbxrslt);

                if (0 < strError.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("New"), strError, MessageBoxButton.OK);
                }

                // A failed save leaves the account open, so its edits are not lost.
                if (null != AccntForceManager)
                {
                    bttnSender.IsDefault = false;
                    return;
                }
            }

            // Set a default and standard configuration, verify also that Cancel is not selected.
            if (New.ShowNew(this, out strVersionLine) && !String.IsNullOrEmpty(strVersionLine))
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // The language setting gives the version line its language code (characters 30 and 31).
                stbldrVersionLine = new StringBuilder(strVersionLine);

                switch ((Application.Current as App).LocalSttngsForceManager.Language)
                {
                    case "English":
                    default:
                        // Characters 30 and 31 of the encryption string take a two-letter language
                        // code. The string from New.ShowNew must therefore be at least 32
                        // characters long, or the indexer throws. Any language not listed falls to
                        // the default and gets "EN".
                        stbldrVersionLine[30] = 'E';
                        stbldrVersionLine[31] = 'N';
                        break;

                    case "Hebrew":
                        stbldrVersionLine[30] = 'H';
                        stbldrVersionLine[31] = 'E';
                        break;

                    // Both the English name and the native name of each language map to the same
                    // code, so either form of the Language setting produces the same file
                    // encryption.
                    case "עברית":
                        stbldrVersionLine[30] = 'H';
                        stbldrVersionLine[31] = 'E';
                        break;

                    case "Russian":
                        stbldrVersionLine[30] = 'R';
                        stbldrVersionLine[31] = 'U';
                        break;

                    case "Русский":
                        stbldrVersionLine[30] = 'R';
                        stbldrVersionLine[31] = 'U';
                        break;

                    case "Spanish":
                        stbldrVersionLine[30] = 'E';
                        stbldrVersionLine[31] = 'S';
                        break;

                    case "Español":
                        stbldrVersionLine[30] = 'E';
                        stbldrVersionLine[31] = 'S';
                        break;
                }

                // The patched string is used for the title bar as well as for the account, so the
                // title shows the language code as it was stored.
                strVersionLine = stbldrVersionLine.ToString();

                // Set a new account with the encryption value so we can set all its fields to default value.
                AccntForceManager = new Account(ForceParameter.VersionLine.FromDisplay(strVersionLine));

                InitDataView();

                // Remember the current user index.
                AccntForceManager.AccntInfo.i32CurrentUserIndex = (Application.Current as App).UserForceManager.i32Index;

                // Force the save of the new encryption string.
                blAccntForceManagerChanged = true;

                // Update the title string with new account encryption.
                if (String.IsNullOrWhiteSpace(App.strAppRevision))
                {
                    Title = App.strAppName + " " + App.strAppVersion + " - " + strVersionLine;
                }
                else
                {
                    Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision + " - " + strVersionLine;
                }
                // Set the Title bar for User interface.
                lblTitle.Content = Title;

                // Enable tab alarm system.
                tbiAlarmSystem.IsEnabled = true;
                // Move to the Alarm System tab.
                tbiAlarmSystem.IsSelected = true;

                Mouse.OverrideCursor = null;
            }
            bttnSender.IsDefault = false;
        }

        private void bttnOpen_Click(object sender, RoutedEventArgs e)
        {
            string strError = string.Empty;
            MessageBoxResult msgbxrslt = MessageBoxResult.None;
            Button bttnSender = (Button)sender;

            // Set the selected tab to give the focus to the window and trap keystrokes.
            (tbMain.SelectedItem as TabItem).Focus();
            // The focus above will prevent the default button here as default button.
            bttnSender.IsDefault = true;

            if (null != AccntForceManager)
            {
                blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);

                if (blAccntForceManagerChanged)
                {
                    msgbxrslt = Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"),
                        (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" +
                        (Application.Current as App).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);

                    if (MessageBoxResult.Cancel == msgbxrslt)
                    {
                        bttnSender.IsDefault = false;
                        return;
                    }
                }

                if (blInProgress)
                {
                    blCloseProgress = true;
                    blCancelOperation = true;
                    blInProgress = false;
                    blViewProgress = false;
                    bViewProgress = 0;
                    bViewProgressStep = 0;
                    dttmViewProgressStart = DateTime.MinValue;
                }

                strError = DisconnectAndCloseChannel();

                if (0 < strError.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strError, MessageBoxButton.OK);
                }

                strError = CloseAccount(MessageBoxResult.Yes == msgbxrslt);

                if (0 < strError.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strError, MessageBoxButton.OK);
                }

                // A failed save leaves the account open, so its edits are not lost.
                if (null != AccntForceManager)
                {
                    bttnSender.IsDefault = false;
                    return;
                }
            }

            // Select from a list of Accounts in the database and load results in AccntForceManager.
            strError = OpenAccount();

            if (0 < strError.Length)
            {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strError, MessageBoxButton.OK);
            }
            bttnSender.IsDefault = false;
        }

        /// <summary>
        /// This function export current account into a .PCF, .XLSX or .ACCTRNSFR file, selected by the user.
        /// </summary>
        /// <param name="sender">
        /// This value is the pointer to the Button object that send the event.
        /// </param>
        /// <param name="e">
        /// This value is the pointer to the Routed even information, in this case we do not use it.
        /// </param>
        private void bttnExportCurrent_Click(object sender, RoutedEventArgs e)
        {
            bool blResult = false;
            string strAction = (Application.Current as App).FindStringResource("ExportCurrent");
            string strEncrptn = string.Empty;
            SaveFileDialog sfdlg = null;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;

            // Verify password.
            strEncrptn = PasswordRetry(strAction, string.Empty);

            // Check button state since the Cancel button will clear the string.
            if (0 == strEncrptn.Length)
            {
                bttn.IsDefault = false;
                return;
            }

            // Configure save file dialog box
            sfdlg = new SaveFileDialog();
            sfdlg.Filter = (Application.Current as App).FindStringResource("ExcelFiles") + "|" + "*.xlsx" + "|" +
                (Application.Current as App).FindStringResource("ForceManagerFiles") + "|" + "*.acctrnsfr" + "|" +
                (Application.Current as App).FindStringResource("ForceManagerMobileFiles") + "|" + "*.pcf";
            sfdlg.CheckFileExists = false;
            sfdlg.CheckPathExists = true;
            // The file name defaults to the account's first and last name. Trim drops the space
            // when either one is empty.
            sfdlg.FileName = (AccntForceManager.AccntInfo.strFirstName + " " + AccntForceManager.AccntInfo.strLastName).Trim();
            sfdlg.Title = App.strAppName + " " + strAction;

            // Show save file dialog box
            if (((false == sfdlg.ShowDialog(this)) || (0 == sfdlg.FileName.Length)))
            {
                sfdlg = null;
                bttn.IsDefault = false;
                return;
            }

            // Prior to export, copy the values of the View, if View changed.
            blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);

            AccntInfView.Get(ref AccntForceManager.AccntInfo);
            ViewToData();

            // Save document
            switch (sfdlg.FilterIndex)
            {
                default:
                    blResult = false;
                    break;
                case 1:
                    blResult = ExportToXLSX(AccntForceManager, strEncrptn, sfdlg.FileName);
                    break;
                case 2:
                    blResult = ExportToACCTRNSFR(AccntForceManager, strEncrptn, sfdlg.FileName);
                    break;
                case 3:
                    blResult = ExportToPCF(AccntForceManager, strEncrptn, sfdlg.FileName);
                    break;
            }

            if (blResult)
            {
                // Success is reported only on a true result. Failures are left to the export
                // methods themselves.
                Message.ShowMessage(this, strAction, (Application.Current as App).FindStringResource("SuccessfullyCompleted"), MessageBoxButton.OK);
            }
            bttn.IsDefault = false;
        }

        /// <summary>
        /// This function export selected account into from database to a .PCF, .XLSX or .ACCTRNSFR file, selected by the user.
        /// </summary>
        /// <param name="sender">
        /// This value is the pointer to the Button object that send the event.
        /// </param>
        /// <param name="e">
        /// This value is the pointer to the Routed even information, in this case we do not use it.
        /// </param>
        private void bttnExportSelected_Click(object sender, RoutedEventArgs e)
        {
            bool blResult = false;
            string strAction = (Application.Current as App).FindStringResource("ExportSelected");
            string strEncrptn = string.Empty;
            SaveFileDialog sfdlg = null;
            Button bttn = (Button)sender;

            // Without a selected account, nothing is done, not even the password check.
            if (-1 == lstAccountInfo.SelectedIndex) { return; }

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;

            // Verify password.
            strEncrptn = PasswordRetry(strAction, string.Empty);

            // Check button state since the Cancel button will clear the string.
            if (0 == strEncrptn.Length)
            {
                bttn.IsDefault = false;
                return;
            }

            // Configure save file dialog box
            sfdlg = new SaveFileDialog();
            sfdlg.Filter = (Application.Current as App).FindStringResource("ExcelFiles") + "|" + "*.xlsx" + "|" +
                (Application.Current as App).FindStringResource("ForceManagerFiles") + "|" + "*.acctrnsfr" + "|" +
                (Application.Current as App).FindStringResource("ForceManagerMobileFiles") + "|" + "*.pcf";
            sfdlg.CheckFileExists = false;
            sfdlg.CheckPathExists = true;
            sfdlg.FileName = ((lstAccountInfo.SelectedItem as AccountInfo).strFirstName + " " + (lstAccountInfo.SelectedItem as AccountInfo).strLastName).Trim();
            sfdlg.Title = App.strAppName + " " + strAction;

            // Show save file dialog box
            if (((false == sfdlg.ShowDialog(this)) || (0 == sfdlg.FileName.Length)))
            {
                sfdlg = null;
                bttn.IsDefault = false;
                return;
            }

            // Save document
            switch (sfdlg.FilterIndex)
            {
                default:
                    blResult = false;
                    break;
                case 1:
                    blResult = ExportToXLSX(Account.Read((lstAccountInfo.SelectedItem as AccountInfo).i32Index, (Application.Current as App).UserForceManager,
                        (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()), strEncrptn, sfdlg.FileName);
                    break;
                case 2:
                    blResult = ExportToACCTRNSFR(Account.Read((lstAccountInfo.SelectedItem as AccountInfo).i32Index, (Application.Current as App).UserForceManager,
                        (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()), strEncrptn, sfdlg.FileName);
                    break;
                case 3:
                    blResult = ExportToPCF(Account.Read((lstAccountInfo.SelectedItem as AccountInfo).i32Index, (Application.Current as App).UserForceManager,
                        (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()), strEncrptn, sfdlg.FileName);
                    break;
            }

            if (blResult)
            {
                Message.ShowMessage(this, strAction, (Application.Current as App).FindStringResource("SuccessfullyCompleted"), MessageBoxButton.OK);
            }
            bttn.IsDefault = false;
        }
    } // Main Window.
} // Namespace.
