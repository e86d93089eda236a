/*
 * Runs the main window's panel buttons: firmware upload, the four connect buttons, disconnect,
 * account compare, cloud pair and unpair, and the export of an account to a password-protected
 * Excel workbook. Connect and firmware work runs on background threads, and those threads send
 * every UI change back through the window's Dispatcher. The connect worker and the UI thread share
 * the blInProgress, blCloseProgress, blCancelOperation and view-progress fields together with the
 * ui32Chnnl channel handle. Disconnect reaches a running connect attempt through those same flags.
 * The click handlers light their button by setting IsDefault on entry and clear it again on their
 * normal exit paths.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        #region // Methods
        /// <summary>
        /// Lets the user pick a firmware file, checks its size, reads it into memory and hands the
        /// bytes to WriteFirmwareWrapper on a background thread. The handler itself returns at
        /// once, and that thread clears the button's highlight when the write ends.
        /// </summary>
        private void bttnFirmwareUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // This title is used for the file dialog and for every message this handler shows.
            string strTitle = (Application.Current as App).FindStringResource("FirmwareUpgrade");
            string strMessage = string.Empty;
            byte[] bFrmwr = null;
            FileInfo fileInf = null;
            OpenFileDialog dlg = null;
            Button bttn = (Button)sender;

            // A null sender, or a click while a connect attempt is in progress, is ignored. A
            // sender that is not a Button makes the cast above throw instead.
            if ((null == bttn) || (true == blInProgress)) { return; }

            (tbMain.SelectedItem as System.Windows.Controls.TabItem).Focus();
            // IsDefault serves as the active-button highlight, and each early return below sets it
            // back to false.
            bttn.IsDefault = true;

            dlg = new OpenFileDialog();
            // The filter has two entries: firmware files with the .frmwr extension first, then all
            // files. The display text of each entry comes from the string resources.
            dlg.Filter = (Application.Current as App).FindStringResource("FirmwareFiles") + "|" + "*" + ".frmwr" + 
                            "|" + (Application.Current as App).FindStringResource("AllFiles") + "|*.*";
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Title = App.strAppName + " " + strTitle;
            // ShowDialog returns a nullable bool, so only an explicit false counts as a cancel
            // here. An empty file name also ends the handler.
            if ((false == dlg.ShowDialog(this)) || (0 == dlg.FileName.Length))
            {
                dlg = null;
                bttn.IsDefault = false;
                return;
            }

            // Validate firmware file
            fileInf = new FileInfo(dlg.FileName);
            // Rejects a missing file, an empty file and anything larger than 1048576 bytes (1
            // MiB), so at most 1 MiB is read into memory below.
            if ((false == fileInf.Exists) || (0 == fileInf.Length)
                || (1048576 < fileInf.Length)
            )
            {
                strMessage = (Application.Current as App).FindStringResource("InvalidFile");
                Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK);

                fileInf = null;
                bttn.IsDefault = false;
                return;
            }
            fileInf = null;

            try 
            {
                // A read failure does not escape the handler. Its exception text is kept in
                // strMessage and shown below.
                bFrmwr = File.ReadAllBytes(dlg.FileName);
            }
            catch (Exception ex) { strMessage = ex.Message; }
            finally { dlg = null; }

            // Display error message
            if (0 < strMessage.Length)
            {
                Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK);
                bttn.IsDefault = false;
                return;
            }

            // The write runs off the UI thread so the window stays responsive, and the lambda
            // captures the byte array.
            System.Threading.Thread thread = new System.Threading.Thread(() => 
            {
                // A background thread does not keep the process alive, so closing the application
                // does not wait for the write to finish.
                System.Threading.Thread.CurrentThread.IsBackground = true;

                // Write firmware
                WriteFirmwareWrapper(bFrmwr);

                // Revert button display style
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() => { bttn.IsDefault = false; }));
            });
            thread.Start();
        }

        /// <summary>
        /// Shared handler for the PSTN, Network, Cloud and Local buttons, where the button's Tag
        /// picks the channel. After the connect dialog is accepted, a background thread
        /// authenticates, polls the session until it ends and then disconnects. The handler itself
        /// returns as soon as that thread starts.
        /// </summary>
        private void bttnConnect_Click(object sender, RoutedEventArgs e)
        {
            #region // Declaration
            bool blDial = false;
            bool blUsePstnPassword = false;
            byte bChannelType = 0;
            byte bConnectMode = 0;
            string strMessage = string.Empty;
            string strTitle = string.Empty;
            string strGrdConnect = string.Empty;
            string strGrdConnectField = string.Empty;
            string strGrdConnectFieldValue = string.Empty;
            string strOperationName = string.Empty;
            string strRemoteAddress = string.Empty;
            string strPassword = string.Empty;
            string strSettings = string.Empty;
            string strInit = string.Empty;
            System.Threading.Thread thread = null;
            Button bttn = (Button)sender;
            #endregion

            if ((null == bttn) || (true == blInProgress)) { return; }

            (tbMain.SelectedItem as System.Windows.Controls.TabItem).Focus();
            // Same highlight as in the other handlers; it is cleared on each early return and at
            // the end.
            bttn.IsDefault = true;

            // Password
            strPassword = (((App.Current as App).SttngsForceManager.strInstallerCode.Trim() + " " + "1234")).Trim();
            // blUsePstnPassword is passed to Connect.ShowConnect, and the dialog's out parameter
            // then replaces strPassword.
            blUsePstnPassword = (0 < strPassword.Length);

            // Each case sets the dialog title, the grid to show, its one field and that field's
            // pre-filled value. It also sets the channel type, settings string and init string
            // that are later passed to Authentication.
            switch ((string)bttn.Tag)
            {
            case "PSTN":
                #region // PSTN
                strTitle = ((App.Current as App).FindStringResource("PSTN"));
                strGrdConnect = "grdConnectWaitConnect";
                strGrdConnectField = "PhoneNumber";
                strGrdConnectFieldValue = AccntInfView.RemotePhone;
                bChannelType = (byte)ForceCom.ChannelType.MODEM;
                strSettings = LocalSttngsView.ModemPortSettings;
                strInit = (Application.Current as App).LocalSttngsForceManager.ModemInit;
                // A modem channel cannot go on without saved port settings, so in that case the
                // dialog is never shown.
                if (string.IsNullOrEmpty(strSettings))
                {
                    strMessage = (Application.Current as App).FindStringResource("ModemPortIsNotSet");
                    Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK);
                    bttn.IsDefault = false;
                    return;
                }
                #endregion
                break;
            case "Network":
                #region // Network
                strTitle = ((App.Current as App).FindStringResource("Network"));
                strGrdConnect = "grdWaitConnect";
                strGrdConnectField = "NetworkAnswerPort";
                // An answer port of 0 means none is set and leaves the field empty. Any other port
                // is shown in plain decimal, so 5000 becomes "5000".
                strGrdConnectFieldValue = ((0 != LocalSttngsView.NetworkAnswerPort) ? LocalSttngsView.NetworkAnswerPort.ToString("D") : string.Empty);
                bChannelType = (byte)ForceCom.ChannelType.NET;
                strSettings = string.Empty;
                strInit = string.Empty;
                #endregion
                break;
            case "Cloud":
                #region // Cloud
                strTitle = ((App.Current as App).FindStringResource("Cloud"));
                strGrdConnect = "grdConnect";
                strGrdConnectField = "CloudAddress";
                strGrdConnectFieldValue = GeneralSttngsView.CloudAddress;
                bChannelType = (byte)ForceCom.ChannelType.CLOUD;
                // For the cloud channel, settings carry the string form of the cloud identifier
                // and init carries the account's pair identifier. bttnCloudPair_Click passes the
                // same two values to CreateChannel when it unpairs.
                strSettings = ((App.Current as App).SttngsForceManager.gdCloudIdentifier.ToString());
                strInit = (AccntForceManager.AccntInfo.strPairIdentifier);
                #endregion
                break;
            #region // Local
            case "Local":
                strTitle = ((App.Current as App).FindStringResource("Local"));
                strGrdConnect = "grdConnect";
                strGrdConnectField = "LocalPort";
                // Settings stay empty here and are replaced after the dialog with the port the
                // user chose.
                strGrdConnectFieldValue = LocalSttngsView.LocalPortSettings;
                bChannelType = (byte)ForceCom.ChannelType.COMM;
                strSettings = string.Empty;
                strInit = string.Empty;
                break;
            #endregion
            // An unmatched Tag leaves every value at its default, and the dialog is still shown
            // with an empty title.
            default:
                break;
            }

            // Display connect dialog
            if (true == Connect.ShowConnect(this, strTitle, strGrdConnect, strGrdConnectField, strGrdConnectFieldValue, blUsePstnPassword, out blDial, out strRemoteAddress, out strPassword))
            {
                #region // Display connect form
                // strRemoteAddress is the value the user left in the dialog's field: a phone
                // number for PSTN, the answer port for Network, the cloud address for Cloud and
                // the port for Local. Only PSTN accepts an empty value; the other three stop here
                // with a message.
                switch ((ForceCom.ChannelType)bChannelType)
                {
                case ForceCom.ChannelType.MODEM:
                    // PSTN connect
                    if (blDial)
                    {
                        // Builds a log line from localized words and the dialed number, such as
                        // the Connect and PSTN texts followed by " - 5551234".
                        strOperationName = ((App.Current as App).FindStringResource("Connect")) + " " + ((App.Current as App).FindStringResource("PSTN")) + " - " + strRemoteAddress;
                    }
                    // PSTN wait connect
                    else                
                    {
                        strOperationName = ((App.Current as App).FindStringResource("WaitConnect")) + " " + ((App.Current as App).FindStringResource("PSTN"));
                    }
                    break;
                case ForceCom.ChannelType.NET:
                    if (string.IsNullOrEmpty(strRemoteAddress))
                    {
                        strMessage = (Application.Current as App).FindStringResource("NetworkAnswerPortIsNotSet");
                        Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK);
                        bttn.IsDefault = false;
                        return;
                    }
                    strOperationName = ((App.Current as App).FindStringResource("WaitConnect")) + " " + ((App.Current as App).FindStringResource("Network"));
                    break;
                case ForceCom.ChannelType.CLOUD:
                    if (string.IsNullOrEmpty(strRemoteAddress))
                    {
                        strMessage = (Application.Current as App).FindStringResource("CloudAddressIsNotSet");
                        Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK);
                        bttn.IsDefault = false;
                        return;
                    }
                    strOperationName = ((App.Current as App).FindStringResource("Connect")) + " " + ((App.Current as App).FindStringResource("Cloud"));
                    break;
                case ForceCom.ChannelType.COMM:
                    if (string.IsNullOrEmpty(strRemoteAddress))
                    {
                        strMessage = (Application.Current as App).FindStringResource("LocalPortIsNotSet");
                        Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK);
                        bttn.IsDefault = false;
                        return;
                    }
                    // From here on, the settings passed to Authentication for a local channel are
                    // the port name, for example "COM3".
                    strSettings = strRemoteAddress; // Overwrite settings with the connection port
                    strOperationName = ((App.Current as App).FindStringResource("Connect")) + " " + ((App.Current as App).FindStringResource("Local"));
                    break;
                }
                #endregion

                // The attempt is logged before any connection is tried, so cancelled and failed
                // attempts still appear in the application log.
                AppLogRecord.Write(new AppLogRecord { Index =-1, Timestamp = DateTime.Now, UserName = (Application.Current as App).UserForceManager.strName, Record = strOperationName });

                // A blank dialog password falls back to the remote code, the installer code and a
                // fixed code joined by spaces. Trimming removes the leading space when the remote
                // code is empty.
                if (string.IsNullOrWhiteSpace(strPassword))
                {
                    // Use default authentication password
                    strPassword = (((App.Current as App).SttngsForceManager.strRemoteCode.Trim() + " " + ((App.Current as App).SttngsForceManager.strInstallerCode.Trim())
                        + " " + "1234")).Trim();
                }

                // Display operation message
                strMessage = string.Format("{0}: {1}", (Application.Current as App).FindStringResource(strGrdConnectField), strRemoteAddress);
                // Connect mode 0 (ORIGIN) when a Connect button was chosen (PSTN dials, cloud and
                // local connect) and 1 (ANSWER) for Wait Connect (PSTN, network).
                bConnectMode = (byte)(blDial ? ForceCom.ConnectMode.ORIGIN : ForceCom.ConnectMode.ANSWER);

                #region // Thread
                // This worker owns the whole connection lifetime: it shows progress,
                // authenticates, then either reports a failure or waits for the session to end
                // before disconnecting.
                thread = new System.Threading.Thread(() =>
                {
                    string strError = string.Empty;
                    System.Threading.Thread.CurrentThread.IsBackground = true;

                    // These flags are shared with the progress display and bttnDisconnect_Click.
                    // While blInProgress is set, the firmware, connect and cloud pair handlers
                    // ignore clicks.
                    blCloseProgress = false;
                    blCancelOperation = false;
                    blInProgress = true;

                    // Dispatcher.Invoke runs the call on the UI thread and waits for it to return
                    // before Authentication starts.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() => { Progress.ShowProgress(this, strTitle, strMessage, 
                        (Application.Current as App).FindStringResource("InProgress")); }));
                    try // Authentication
                    {
                        // A non-empty result counts as failure and is used below as a resource
                        // key. An exception becomes its message text instead.
                        strError = Authentication(bChannelType, strSettings, strInit, strRemoteAddress, strPassword, bConnectMode);
                    }
                    catch (Exception ex) { strError = ex.Message; }
                    finally
                    {
                        // The finally block signals the progress display to close and clears all
                        // view-progress state, whether Authentication succeeds, fails or throws.
                        blCloseProgress = true;
                        blInProgress = false;
                        blViewProgress = false;
                        bViewProgress = 0;
                        bViewProgressStep = 0;
                        dttmViewProgressStart = DateTime.MinValue;
                    }

                    // Success needs both a non-zero ui32Chnnl and an empty error string. Either
                    // condition on its own sends the worker down the abort path.
                    if ((0 == ui32Chnnl) || (0 < strError.Length))
                    {
                        // Abort connection
                        if (false == string.Equals(strError, "CancelOperation"))
                        {
                            // The string "CancelOperation" is skipped without a message. Any other
                            // error text, including an exception message, is passed to
                            // FindStringResource as a key.
                            strMessage = (Application.Current as App).FindStringResource(strError);
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() => { Message.ShowMessage(this, strTitle, strMessage, MessageBoxButton.OK); }));
                        }

                        // A channel that was opened before the failure is still disconnected and
                        // closed.
                        if (0 != ui32Chnnl) { DisconnectAndCloseChannel(); }
                        return;
                    }
                    
                    // Connection established
                    #region // Connection active
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(() => 
                    { 
                        // Runs on the UI thread. Firmware upgrade is enabled for every channel
                        // type except the modem.
                        tggleConnectionStatus.IsChecked = true;
                        bttnFirmwareUpgrade.IsEnabled = ((int)ForceCom.ChannelType.MODEM != bChannelType);
                    }));
                    AppLogRecord.Write(new AppLogRecord { Index =-1, Timestamp = DateTime.Now, UserName = (Application.Current as App).UserForceManager.strName, 
                        Record = ((App.Current as App).FindStringResource("SessionEstablished")) + ": " + athntinf.strSystemName + " - " + ForceParameter.VersionLine.ToDisplay(athntinf.strSystemVersion) });
                    // Polls once a second until the session is no longer active or ui32Chnnl
                    // becomes 0.
                    while ((0 != ui32Chnnl) && (ForceCom.ForceComManager.IsChannelInSession(ui32Chnnl)))
                    {
                        System.Threading.Thread.Sleep(1000);
                    }

                    // If the handle is still set when polling stops, the worker disconnects and
                    // closes the channel itself.
                    if (0 != ui32Chnnl) { DisconnectAndCloseChannel(); }
                    #endregion
                });
                thread.Start();
                #endregion
            }
            // Runs right after the worker starts or after the dialog is cancelled, so the
            // highlight does not last for the whole connection.
            bttn.IsDefault = false;
        }

        /// <summary>
        /// The four connect buttons share one handler, and their Tag values choose the channel.
        /// </summary>
        private void bttnPSTN_Click(object sender, RoutedEventArgs e)
        {
            bttnConnect_Click(sender, e);
        }

        private void bttnNetwork_Click(object sender, RoutedEventArgs e)
        {
            bttnConnect_Click(sender, e);
        }

        private void bttnCloud_Click(object sender, RoutedEventArgs e)
        {
            bttnConnect_Click(sender, e);
        }

        private void bttnLocal_Click(object sender, RoutedEventArgs e)
        {
            bttnConnect_Click(sender, e);
        }

        private void bttnSanityCheck_Click(object sender, RoutedEventArgs e)
        {
            Button bttn = (Button)sender;
            (tbMain.SelectedItem as System.Windows.Controls.TabItem).Focus();

            bttn.IsDefault = true;
            bttn.IsDefault = false;
        }

        /// <summary>
        /// Lets the user choose a stored account by index and compares every parameter value of the
        /// open account with it. The differences are shown in a grid sized to the main window.
        /// </summary>
        private void bttnCompare_Click(object sender, RoutedEventArgs e)
        {
            int iIndx = -1;
            string strError = string.Empty;
            Button bttn = (Button)sender;
            (tbMain.SelectedItem as System.Windows.Controls.TabItem).Focus();

            bttn.IsDefault = true;
            // The other account is read from the account file by the chosen index for the current
            // user. A null result is reported as an invalid file.
            if (true == Compare.ShowCompare(this, out iIndx))
            {
                CompareResult cmprrslt = null;
                ForceManagerAccount.Account accntOther = null;
                // With no differences the list stays empty, and the result window still opens with
                // an empty grid.
                System.Collections.Generic.List<CompareResult.ParamResult> lstParamResult = new System.Collections.Generic.List<CompareResult.ParamResult>();

                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    accntOther = ForceManagerAccount.Account.Read(iIndx, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                    if (null == accntOther)
                    {
                        strError = (Application.Current as App).FindStringResource("InvalidFile");
                    }
                    else
                    {
                        // Every entry of every parameter whose value differs from the open account's
                        ViewToData();
                        // Only the open account's parameters are walked, so a parameter that
                        // exists only in the other account is never listed.
                        foreach (ForceParameter.AccountParameter accntprm in AccntForceManager.ParamList)
                        {
                            ForceParameter.ParamInfo prminf = AccntForceManager.PrmInfLst.GetParamInfo(accntprm.Identifier);
                            ForceParameter.AccountParameter accntprmOther = accntOther.GetAccountParameter(accntprm.Identifier);

                            // A parameter with Order above 1 has that many entries, numbered from
                            // 1, while Order 0 or 1 gives a single pass. For example, Order 3
                            // compares entries 1, 2 and 3 and labels differences "Name 1", "Name
                            // 2" and "Name 3". A parameter without ParamInfo is skipped because
                            // the loop condition fails at once.
                            for (int i = 1; (null != prminf) && (i <= Math.Max(1, (int)prminf.Order)); i++)
                            {
                                // Each account's value is turned into text using the code page of
                                // its own version line, and the comparison is made on that text.
                                string strValue = accntprm.ToString((byte)i, prminf, ForceParameter.VersionLine.CodePage(AccntForceManager.AccntInfo.strVersionLine), null);
                                // A parameter missing from the other account compares as an empty
                                // string, so any non-empty value in the open account is listed.
                                string strOtherValue = (null == accntprmOther) ? string.Empty : accntprmOther.ToString((byte)i, prminf, ForceParameter.VersionLine.CodePage(accntOther.AccntInfo.strVersionLine), null);

                                if (!string.Equals(strValue, strOtherValue))
                                {
                                    lstParamResult.Add(new CompareResult.ParamResult() { Parameter = (1 < prminf.Order) ? (prminf.Name + " " + i) : prminf.Name, ThisAccount = strValue, OtherAccount = strOtherValue });
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The error is kept and shown after the wait cursor is cleared, and the result
                    // window is not opened.
                    strError = exc.Message;
                }
                Mouse.OverrideCursor = null;

                if (0 < strError.Length) { Message.ShowMessage(this, (Application.Current as App).FindStringResource("Compare"), strError, MessageBoxButton.OK); }
                else
                {
                    // Shown over the main window, the two accounts' values side by side
                    cmprrslt = new CompareResult() { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner, Width = ActualWidth, Height = ActualHeight };
                    // Grid columns are generated from ParamResult's properties, and each header is
                    // looked up as a resource key by property name, such as ThisAccount.
                    cmprrslt.grdCompareAccount.AutoGeneratingColumn += (s, ev) => ev.Column.Header = (Application.Current as App).FindStringResource(ev.PropertyName);
                    cmprrslt.grdCompareAccount.ItemsSource = lstParamResult;
                    // ShowDialog blocks until the result window closes, so the button highlight
                    // below is cleared only then.
                    cmprrslt.ShowDialog();
                }
            }
            bttn.IsDefault = false;
        }

        /// <summary>
        /// When the open account has no pair identifier this pairs it with the cloud; otherwise it
        /// unpairs it. Either way it saves the resulting identifier, reports the channel's last
        /// result and refreshes the cloud buttons.
        /// </summary>
        private void bttnCloudPair_Click(object sender, RoutedEventArgs e)
        {
            #region // Declaration
            byte bStatus = 0;
            // This local hides the window's ui32Chnnl field. The temporary pair channel therefore
            // never touches the connection handle, and the guard below reads the field through
            // this.
            uint ui32Chnnl = 0;
            uint ui32Pin = 0;
            string strPassword = string.Empty;
            string strError = string.Empty;
            string strTitle = string.Empty;
            ForceCom.LastResult eError = ForceCom.LastResult.None;
            Button bttn = (Button)sender;
            #endregion

            // Nothing is done while a connection is open or in progress, while no account or data
            // view is loaded, or while no cloud address is set.
            if ((null == bttn) || (0 < this.ui32Chnnl) || (true == blInProgress) 
                || ((null == AccntForceManager) || (null == AccntForceManagerDataView)) || (string.IsNullOrEmpty(GeneralSttngsView.CloudAddress))
            )
            { return; }

            (tbMain.SelectedItem as System.Windows.Controls.TabItem).Focus();
            bttn.IsDefault = true;

            if (string.IsNullOrEmpty(AccntForceManager.AccntInfo.strPairIdentifier))
            {
                #region // Pair
                strTitle = (Application.Current as App).FindStringResource("CloudPairTitle");

                strPassword = PasswordRetry(strTitle, (Application.Current as App).FindStringResource("EnterPairCode"));
                // An empty code from PasswordRetry ends the handler without creating a channel.
                if (0 == strPassword.Length) { bttn.IsDefault = false; return; }

                Mouse.OverrideCursor = Cursors.Wait;

                // Create cloud channel
                ui32Chnnl = ForceCom.ForceComManager.CreateChannel((byte)ForceCom.ChannelType.CLOUD, ((App.Current as App).SttngsForceManager.gdCloudIdentifier.ToString()), ("Code:" + strPassword));
                if (0 == ui32Chnnl)
                {
                    Mouse.OverrideCursor = null;
                    bttn.IsDefault = false;
                    Message.ShowMessage(this, strTitle, (Application.Current as App).FindStringResource("FailedCreateChannel"), MessageBoxButton.OK);
                    return;
                }
                // Pair and get the pair identifier.
                AccntForceManager.AccntInfo.strPairIdentifier = ForceCom.ForceComManager.Pair(ui32Chnnl, GeneralSttngsView.CloudAddress);

                #endregion
            }
            else
            {
                #region // Unpair
                Mouse.OverrideCursor = Cursors.Wait;
                strTitle = (Application.Current as App).FindStringResource("CloudUnPairTitle");

                // Create cloud channel
                ui32Chnnl = ForceCom.ForceComManager.CreateChannel((byte)ForceCom.ChannelType.CLOUD, ((App.Current as App).SttngsForceManager.gdCloudIdentifier.ToString()), AccntForceManager.AccntInfo.strPairIdentifier);
                if (0 == ui32Chnnl)
                {
                    Mouse.OverrideCursor = null;
                    bttn.IsDefault = false;
                    Message.ShowMessage(this, strTitle, (Application.Current as App).FindStringResource("FailedCreateChannel"), MessageBoxButton.OK);
                    return;
                }
                // Unpair from the cloud server.
                ForceCom.ForceComManager.UnPair(ui32Chnnl, GeneralSttngsView.CloudAddress);

                // Remove pair identifier.
                AccntForceManager.AccntInfo.strPairIdentifier = string.Empty;
                #endregion
            }

            // Save pair identifier.
            WritePairIdentifier(AccntForceManager.AccntInfo.strPairIdentifier);

            // The last result is fetched by channel handle, so it has to be read before
            // CloseChannel releases that handle.
            ForceCom.ForceComManager.GetLastResult(ui32Chnnl, ref bStatus, ref strError, ref ui32Pin);
            ForceCom.ForceComManager.CloseChannel(ui32Chnnl);
            // Status codes outside the LastResult enum are ignored silently, and an aborted
            // transaction never shows a message.
            if (Enum.IsDefined(typeof(ForceCom.LastResult), bStatus))
            {
                eError = (ForceCom.LastResult)bStatus;
                if (ForceCom.LastResult.TransactionAborted != eError)
                {
                    if (string.IsNullOrWhiteSpace(strError))
                    {
                        // Status values from Error through ConnectionRequest all map to the
                        // single "Error" resource; any other status uses its enum name as the
                        // resource key.
                        if ((ForceCom.LastResult.Error <= eError) && (ForceCom.LastResult.ConnectionRequest >= eError)) { strError = "Error"; }
                        else { strError = eError.ToString(); }
                    }
                    // strError is either the channel's own text or the key chosen above, and it is
                    // looked up as a resource key in both cases.
                    Message.ShowMessage(this, strTitle, (Application.Current as App).FindStringResource(strError), MessageBoxButton.OK);
                }
            }

            // Refreshes the Cloud and pair buttons from the possibly changed identifier before the
            // cursor is restored.
            bttnCloudIsEnabled();
            Mouse.OverrideCursor = null;
            bttn.IsDefault = false;
        }

        /// <summary>
        /// Syncs the cloud buttons with the open account. Without a pair identifier, Cloud is
        /// disabled and the pair button offers pairing; with one, Cloud is enabled and it offers
        /// unpairing. It returns whether Cloud is enabled, or false when either button does not
        /// exist yet.
        /// </summary>
        private bool bttnCloudIsEnabled()
        {
            if ((null == bttnCloud) || (null == bttnCloudPair)) { return false; }

            if ((null == AccntForceManager) || (string.IsNullOrEmpty(AccntForceManager.AccntInfo.strPairIdentifier)))
            {
                bttnCloud.IsEnabled = false;
                bttnCloudPair.Content = ((App.Current as App).FindStringResource("CloudPair"));
                bttnCloudPair.Tag = ("CloudPair");
            }
            else
            {
                bttnCloud.IsEnabled = true;
                bttnCloudPair.Content = ((App.Current as App).FindStringResource("CloudUnPair"));
                bttnCloudPair.Tag = ("CloudUnPair");
            }
            return bttnCloud.IsEnabled;
        }

        /// <summary>
        /// Stops a running connect attempt by raising blCancelOperation and blCloseProgress and
        /// clearing the progress state, then disconnects. A non-empty result from
        /// DisconnectAndCloseChannel is a resource key for the message shown.
        /// </summary>
        private void bttnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            #region // Declaration
            string strMessage = string.Empty;
            Button button = (Button)sender;
            #endregion

            (tbMain.SelectedItem as System.Windows.Controls.TabItem).Focus();
            button.IsDefault = true;

            // These are the same flags the connect worker sets, and clearing blInProgress lets the
            // other panel buttons respond again at once.
            if (true == blInProgress)
            {
                blCloseProgress = true;
                blCancelOperation = true;
                blInProgress = false;
                blViewProgress = false;
                bViewProgress = 0;
                bViewProgressStep = 0;
                dttmViewProgressStart = DateTime.MinValue;
            }

            #region // Disconnect
            // Called even when nothing is in progress, so it also ends an established session.
            strMessage = DisconnectAndCloseChannel();
            #endregion

            button.IsDefault = false;
            if (0 < strMessage.Length)
            {
                strMessage = ((App.Current as App).FindStringResource(strMessage));
                Message.ShowMessage(this, ((App.Current as App).FindStringResource("Disconnect")), strMessage, MessageBoxButton.OK);
            }
        }
        #endregion

        #region // Helper Methods
        /// <summary>
        /// Writes one account to a password-protected .xlsx file with an account info sheet, one
        /// sheet per page of the version line's data view, and a Log sheet. It returns false when
        /// the account is null, its view cannot be loaded or filled, the password or file name is
        /// empty, or writing throws. Only the last three of these show a message box.
        /// </summary>
        private bool ExportToXLSX(ForceManagerAccount.Account accnt, string strPassword, string strFileName)
        {
            int r = 0;
            int c = 0;
            int p = 0;
            int t = 0;
            int h = 0;
            DataView dtvw = null;
            PageView pgvw = null;
            TableView tabVw = null;
            LogTableView logtabVw = null;
            // A form of its own for the exported account, so the open account's form is left as it is.
            AccountInfoView AccntInfView = new AccountInfoView();
            RowView rowVw = null;
            OfficeOpenXml.ExcelPackage excpkg = null;
            OfficeOpenXml.ExcelWorksheet excwrksht = null;

            if (null == accnt) { return false; }

            // Configure the code page for this version line.
            ForceParameter.VersionLine.CodePage(accnt.AccntInfo.strVersionLine);

            // Set fills the local form from the account info and the application settings, and its
            // properties supply the text cells below.
            AccntInfView.Set(accnt.AccntInfo, ((App.Current as App).SttngsForceManager));
            dtvw = ReadDataView(accnt.AccntInfo.strVersionLine); // Load data view for this version line
            // The data view has to load and fill before anything is written, and a failure here
            // returns false without a message.
            if ((null == dtvw) || (false == DataToView(accnt, dtvw))) { return false; }

            // The password and file name are checked only after the view is loaded.
            if (0 == strPassword.Length)
            {
                // Display message
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            if (0 == strFileName.Length)
            {
                // Display message
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            // The wait cursor is cleared on both the success path and the exception path below.
            Mouse.OverrideCursor = Cursors.Wait;

            try 
            {
                // Erase the old file if it exists.
                if (File.Exists(strFileName)) { File.Delete(strFileName); }
                // Deleting any old file first makes the package start from an empty workbook
                // instead of opening the existing file. The using block disposes the package after
                // saving.
                using (excpkg = new OfficeOpenXml.ExcelPackage(new FileInfo(strFileName))) 
                {
                    // Create the worksheet.
                    excwrksht = excpkg.Workbook.Worksheets.Add((Application.Current as App).FindStringResource("AccountInfo"));

                    // Account info captions
                    excwrksht.Cells[1, 1].Value = (Application.Current as App).FindStringResource("SystemVersion");
                    excwrksht.Cells[1, 3].Value = (Application.Current as App).FindStringResource("Version");
                    excwrksht.Cells[2, 1].Value = (Application.Current as App).FindStringResource("FirstName");
                    excwrksht.Cells[2, 3].Value = (Application.Current as App).FindStringResource("LastName");
                    excwrksht.Cells[3, 1].Value = (Application.Current as App).FindStringResource("Company");
                    excwrksht.Cells[3, 3].Value = (Application.Current as App).FindStringResource("Type");
                    excwrksht.Cells[4, 1].Value = (Application.Current as App).FindStringResource("Address");
                    excwrksht.Cells[4, 3].Value = (Application.Current as App).FindStringResource("City");
                    excwrksht.Cells[5, 1].Value = (Application.Current as App).FindStringResource("State");
                    excwrksht.Cells[5, 3].Value = (Application.Current as App).FindStringResource("Country");
                    excwrksht.Cells[6, 1].Value = (Application.Current as App).FindStringResource("Phone1");
                    excwrksht.Cells[6, 3].Value = (Application.Current as App).FindStringResource("Phone2");
                    excwrksht.Cells[7, 1].Value = (Application.Current as App).FindStringResource("Phone3");
                    excwrksht.Cells[7, 3].Value = (Application.Current as App).FindStringResource("RemotePhone");
                    excwrksht.Cells[8, 1].Value = (Application.Current as App).FindStringResource("EMail1");
                    excwrksht.Cells[8, 3].Value = (Application.Current as App).FindStringResource("EMail2");
                    // Each custom field caption uses the name from settings when one is set, and
                    // otherwise the default resource text.
                    if (string.IsNullOrEmpty((Application.Current as App).SttngsForceManager.strCustomField1Name)) { excwrksht.Cells[9, 1].Value = (Application.Current as App).FindStringResource("CustomField1DefaultName"); }
                    else { excwrksht.Cells[9, 1].Value = (Application.Current as App).SttngsForceManager.strCustomField1Name; }
                    if (string.IsNullOrEmpty((Application.Current as App).SttngsForceManager.strCustomField2Name)) { excwrksht.Cells[9, 3].Value = (Application.Current as App).FindStringResource("CustomField2DefaultName"); }
                    else { excwrksht.Cells[9, 3].Value = (Application.Current as App).SttngsForceManager.strCustomField2Name; }
                    if (string.IsNullOrEmpty((Application.Current as App).SttngsForceManager.strCustomField3Name)) { excwrksht.Cells[10, 1].Value = (Application.Current as App).FindStringResource("CustomField3DefaultName"); }
                    else { excwrksht.Cells[10, 1].Value = (Application.Current as App).SttngsForceManager.strCustomField3Name; }
                    excwrksht.Cells[10, 3].Value = (Application.Current as App).FindStringResource("InstallDate");
                    excwrksht.Cells[11, 1].Value = (Application.Current as App).FindStringResource("Notes");
                    // Account info data
                    excwrksht.Cells[1, 2].Value = accnt.AccntInfo.strVersionLine;
                    // Cell D1 holds this application's version, with "-" and the revision appended
                    // when a revision is set.
                    if (string.IsNullOrWhiteSpace(App.strAppRevision)) { excwrksht.Cells[1, 4].Value = App.strAppVersion; }
                    else { excwrksht.Cells[1, 4].Value = App.strAppVersion + "-" + App.strAppRevision; }
                    excwrksht.Cells[2, 2].Value = AccntInfView.FirstName;
                    excwrksht.Cells[2, 4].Value = AccntInfView.LastName;
                    excwrksht.Cells[3, 2].Value = AccntInfView.Company;
                    excwrksht.Cells[3, 4].Value = AccntInfView.Type;
                    excwrksht.Cells[4, 2].Value = AccntInfView.Address;
                    excwrksht.Cells[4, 4].Value = AccntInfView.City;
                    excwrksht.Cells[5, 2].Value = AccntInfView.State;
                    excwrksht.Cells[5, 4].Value = AccntInfView.Country;
                    excwrksht.Cells[6, 2].Value = AccntInfView.Phone1;
                    excwrksht.Cells[6, 4].Value = AccntInfView.Phone2;
                    excwrksht.Cells[7, 2].Value = AccntInfView.Phone3;
                    excwrksht.Cells[7, 4].Value = AccntInfView.RemotePhone;
                    excwrksht.Cells[8, 2].Value = AccntInfView.EMail1;
                    excwrksht.Cells[8, 4].Value = AccntInfView.EMail2;
                    excwrksht.Cells[9, 2].Value = AccntInfView.CustomField1;
                    excwrksht.Cells[9, 4].Value = AccntInfView.CustomField2;
                    excwrksht.Cells[10, 2].Value = AccntInfView.CustomField3;
                    // The install date is written as text in day/month/two-digit-year form.
                    excwrksht.Cells[10, 4].Value = accnt.AccntInfo.dtInstallDate.ToString("dd/MM/yy");
                    excwrksht.Cells[11, 2].Value = AccntInfView.Notes;

                    // Each page view becomes its own sheet, named by the localized page title.
                    for (p = 0; p < dtvw.PageViewList.Count; p++) // Page view list
                    {
                        pgvw = dtvw.PageViewList[p];
                        excwrksht = excpkg.Workbook.Worksheets.Add((Application.Current as App).FindStringResource(pgvw.Title));

                        // Within a sheet, each table takes a title row, a header row, one row per
                        // data row and then a blank row. For example, a table with 2 data rows
                        // starting at row 1 uses rows 1 to 4, leaves row 5 blank, and the next
                        // table's title goes in row 6.
                        r = 1; c = 1;
                        for (t = 0; t < pgvw.TableViewList.Count; t++) // Table view list
                        {
                            tabVw = pgvw.TableViewList[t];
                            excwrksht.Cells[r, c].Value = (Application.Current as App).FindStringResource(tabVw.Title);
                            r++; c = 1;
                            for (h = 1; h <= tabVw.ColHeaderList.Count; h++)
                            {
                                // Excel cells are 1-based while the lists are 0-based, which is
                                // why the header and cell indexes start at 1 and the lists are
                                // read at h - 1.
                                excwrksht.Cells[r, h].Value = tabVw.ColHeaderList[h - 1].HeaderDefaultValueToView();
                            }
                            r++;
                            for (int rw = 0; rw < tabVw.RowViewList.Count; rw++)
                            {
                                rowVw = tabVw.RowViewList[rw];
                                for (h = 1; h <= rowVw.CellValueList.Count; h++)
                                {
                                    excwrksht.Cells[r, h].Value = rowVw.CellValueList[h - 1];
                                }
                                r++;
                            }
                            r++; c = 1; // New line before new table view
                        }
                    }

                    // All log tables go one after another into column 1 of this sheet, one record
                    // per row, with no gap between tables.
                    excwrksht = excpkg.Workbook.Worksheets.Add("Log");
                    r = 1;
                    c = 1;
                    for (t = 0; t < dtvw.LogTableViewList.Count; t++) // Log table view list
                    {
                        logtabVw = dtvw.LogTableViewList[t];
                        for (int rw = 0; rw < logtabVw.LogRecordViewList.Count; rw++)
                        {
                            // Double tabs become four spaces in the cell text.
                            excwrksht.Cells[r, c].Value = logtabVw.LogRecordViewList[rw].Record.Replace("\t\t", "    ");
                            r++;
                        }
                    }

                    // Password
                    excpkg.Encryption.Password = strPassword;
                    // Save the package.
                    excpkg.Save();

                    // This entry is logged only after Save returns, inside the using block.
                    AppLogRecord.Write(new AppLogRecord { Index =-1, Timestamp = DateTime.Now, UserName = (Application.Current as App).UserForceManager.strName, Record = ((App.Current as App).FindStringResource("Export")) + " " + AccntInfView.FirstName + " " + accnt.AccntInfo.strLastName });
                }
            }
            catch (Exception e) 
            {
                // Any exception, from deleting the old file through saving, is shown with its
                // message and returns false.
                Mouse.OverrideCursor = null;
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), e.Message, MessageBoxButton.OK);
                return false;
            }
            Mouse.OverrideCursor = null;
            return true;
        }
        #endregion
    }
}
