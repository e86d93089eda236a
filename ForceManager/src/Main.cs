/*
 * Handles the main window's buttons and option callbacks. These import an account from one of two
 * transfer file types; save, close, remove or save-as the open account in the account file; export
 * an account and mail it; convert between spreadsheet and view files; and start device read, write
 * and operation jobs. Most handlers follow one pattern: focus the selected main tab, mark the
 * clicked button as default while they work, and clear that mark before returning normally. They
 * share the open account AccntForceManager, the unsaved-edits flag blAccntForceManagerChanged,
 * AccountInfoCollection bound to lstAccountInfo, and the progress flags that Close and Remove
 * reset. After a successful write to the account file, the list is rebuilt from
 * Account.GetAccountInfoList so it shows what the file now holds. Work on background threads or
 * pool items reaches the window only through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using ForceManagerAccount;
using ForceParameter;
using String = System.String;

namespace ForceManager
{
    public partial class Main : Window
    {
        /// <summary>
        /// Lets the user pick a transfer file, asks for a password, and hands both to the importer
        /// that matches the chosen filter entry. A success message appears only when that importer
        /// returns true; this handler adds no message of its own on failure.
        /// </summary>
        private void bttnImport_Click(object sender, RoutedEventArgs e)
        {
            bool blSuccessfullyCompleted = false;
            string strOperation = (Application.Current as App).FindStringResource("Import");
            string strPassword = String.Empty;
            OpenFileDialog openFileDialog = null;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            openFileDialog = new OpenFileDialog();
            // The filter holds two description and pattern pairs, so the dialog reports
            // FilterIndex 1 for the acctrnsfr pair and 2 for the pcf pair.
            openFileDialog.Filter =
                (Application.Current as App).FindStringResource("ForceManagerFiles") + "|" + "*.acctrnsfr" + "|" +
                (Application.Current as App).FindStringResource("ForceManagerMobileFiles") + "|" + "*.pcf";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Title = App.strAppName + " " + strOperation;
            // A cancelled dialog or an empty file name ends the import before any password is
            // requested.
            if ((false == openFileDialog.ShowDialog(this)) || (0 == openFileDialog.FileName.Length)) { openFileDialog = null; bttn.IsDefault = false; return; }

            // An empty string back from PasswordRetry means no password was given, and nothing is
            // imported.
            strPassword = PasswordRetry(strOperation, String.Empty);
            if (0 == strPassword.Length) { bttn.IsDefault = false; return; }

            // FilterIndex is 1-based, matching the order of pairs in the filter above; any other
            // value counts as failure and shows no message.
            switch (openFileDialog.FilterIndex)
            {
                default:
                    { blSuccessfullyCompleted = false; } 
                    break;
                case 1:
                    { blSuccessfullyCompleted = ImportFromACCTRNSFR(strPassword, openFileDialog.FileName); }
                    break;
                case 2:
                    { blSuccessfullyCompleted = ImportFromPCF(strPassword, openFileDialog.FileName); }
                    break;
            }

            if (blSuccessfullyCompleted) { Message.ShowMessage(this, strOperation, (Application.Current as App).FindStringResource("SuccessfullyCompleted"), MessageBoxButton.OK); }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Does anything only when an account is open and blAccntForceManagerChanged is set; with
        /// no pending changes the click only toggles the default mark.
        /// </summary>
        private void bttnSave_Click(object sender, RoutedEventArgs e)
        {
            String strErrorMessage = String.Empty;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            if ((null != AccntForceManager) && (blAccntForceManagerChanged))
            {
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    // The account info is refreshed from the info view by ref, and the other views
                    // by ViewToData, before Account.Write. Write stores only what
                    // AccntForceManager holds at that moment, so edits still in the views would be
                    // lost if these steps came after it.
                    AccntInfView.Get(ref AccntForceManager.AccntInfo);

                    ViewToData();

                    Account.Write(AccntForceManager, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                }
                catch (Exception ex)
                {
                    // An exception from any of the three steps above ends up here, so the list
                    // refresh, the flag reset and the log entry below are skipped.
                    strErrorMessage = ex.Message;
                }
                if (strErrorMessage.Length == 0)
                {
                    AccountInfoCollection = new ObservableCollection<AccountInfo>(Account.GetAccountInfoList((Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()));
                    lstAccountInfo.ItemsSource = AccountInfoCollection;
                    // On failure the flag stays set, so a later Close or Remove still offers to
                    // save.
                    blAccntForceManagerChanged = false;
                    AppLogRecord.Write(new AppLogRecord()
                      {
                          Index = -1,
                          Timestamp = DateTime.Now,
                          UserName = (Application.Current as App).UserForceManager.strName,
                          Record = (Application.Current as App).FindStringResource("Save") + " " + AccntForceManager.AccntInfo.strFirstName + " " + AccntForceManager.AccntInfo.strLastName
                      });
                }
                else
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Save"), strErrorMessage, MessageBoxButton.OK);
                }

                Mouse.OverrideCursor = null;
            }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Closes the open account, asking first whether to save unsaved edits. Cancel leaves
        /// everything as it was. Yes saves through CloseAccount, and No closes without saving.
        /// </summary>
        private void bttnClose_Click(object sender, RoutedEventArgs e)
        {
            String strErrorMessage = String.Empty;
            Button bttn = (Button)sender;
            MessageBoxResult SaveChanges = MessageBoxResult.None;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            if (null != AccntForceManager)
            {
                // The OR keeps changes already flagged and adds edits that so far exist only in
                // the info view and differ from the stored account info.
                blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);
                if (blAccntForceManagerChanged)
                {
                    // SaveChanges stays None when nothing changed, and None passes false to
                    // CloseAccount below, just like answering No.
                    SaveChanges = Message.ShowMessage(this,
                        (Application.Current as App).FindStringResource("Close"),
                        (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" +
                        (Application.Current as App).FindStringResource("Saveit"),
                        MessageBoxButton.YesNoCancel);
                    if (MessageBoxResult.Cancel == SaveChanges) { bttn.IsDefault = false; return; }
                }

                // A running device operation is told to cancel and its progress display is reset
                // before the channel is disconnected, so nothing keeps reporting into a closed
                // account.
                if (this.blInProgress)
                {
                    this.blCloseProgress = true;
                    this.blCancelOperation = true;
                    this.blInProgress = false;
                    this.blViewProgress = false;
                    this.bViewProgress = 0;
                    this.bViewProgressStep = 0;
                    this.dttmViewProgressStart = DateTime.MinValue;
                }

                // Disconnect errors are only shown; the account is still closed after them.
                strErrorMessage = DisconnectAndCloseChannel();
                if (0 < strErrorMessage.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), strErrorMessage, MessageBoxButton.OK);
                }

                strErrorMessage = CloseAccount((MessageBoxResult.Yes == SaveChanges));
                if (0 < strErrorMessage.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), strErrorMessage, MessageBoxButton.OK);
                }
            }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Removes the selected list entry from the account file. If that entry is the open
        /// account, the same save, cancel, disconnect and close steps as Close run first.
        /// </summary>
        private void bttnRemove_Click(object sender, RoutedEventArgs e)
        {
            String strErrorMessage = String.Empty;
            Button bttn = (Button)sender;
            MessageBoxResult SaveChanges = MessageBoxResult.None;
            // A null selected item gives a null AccntInfo through the cast, and the click is
            // ignored before the button is touched.
            AccountInfo AccntInfo = (AccountInfo)lstAccountInfo.SelectedItem;
            if (null == AccntInfo) { return; }

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            // Entries are matched on i32Index, so removing any other entry leaves the open account
            // untouched.
            if ((null != AccntForceManager) && (AccntInfo.i32Index == AccntForceManager.AccntInfo.i32Index))
            {
                blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);
                if (blAccntForceManagerChanged)
                {
                    SaveChanges = Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" + (Application.Current as App).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);
                    if (MessageBoxResult.Cancel == SaveChanges) { bttn.IsDefault = false; return; }
                }

                if (this.blInProgress)
                {
                    this.blCloseProgress = true;
                    this.blCancelOperation = true;
                    this.blInProgress = false;
                    this.blViewProgress = false;
                    this.bViewProgress = 0;
                    this.bViewProgressStep = 0;
                    this.dttmViewProgressStart = DateTime.MinValue;
                }

                strErrorMessage = DisconnectAndCloseChannel();
                if (0 < strErrorMessage.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Remove"), strErrorMessage, MessageBoxButton.OK);
                }

                strErrorMessage = CloseAccount((MessageBoxResult.Yes == SaveChanges));
                if (0 < strErrorMessage.Length)
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Remove"), strErrorMessage, MessageBoxButton.OK);
                }

                // A failed save leaves the account open, so its edits are not lost.
                if (null != AccntForceManager) { bttn.IsDefault = false; return; }
            }

            // The removal goes ahead even when the disconnect or a close without saving reported an error.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                Account.Remove(AccntInfo.i32Index, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                // The selection is cleared before the ItemsSource is swapped, so no selection
                // refers to the removed entry.
                lstAccountInfo.SelectedIndex = -1;
                AccountInfoCollection = new ObservableCollection<AccountInfo>(Account.GetAccountInfoList((Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()));
                lstAccountInfo.ItemsSource = AccountInfoCollection;
            }
            catch (Exception exception)
            {
                // A failure in removal or in rereading the list is shown only after the wait
                // cursor is cleared.
                strErrorMessage = exception.Message;
            }

            Mouse.OverrideCursor = null;

            if (0 < strErrorMessage.Length)
            {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Remove"), strErrorMessage, MessageBoxButton.OK);
            }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Stores the open account under the index and names chosen in the SaveAs dialog, making it
        /// the current user's copy. Nothing happens if the dialog is not confirmed.
        /// </summary>
        private void bttnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            int i32Index = -1;
            String strErrorMessage = String.Empty;
            String strFirstName = String.Empty;
            String strLastName = String.Empty;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            if (SaveAs.ShowSaveAs(this, out i32Index, out strFirstName, out strLastName))
            {
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    // An index of -1 means the account has never been stored. Otherwise the old
                    // entry is first written back with i32CurrentUserIndex set to -1, so it no
                    // longer names the current user, before the account moves to the new index.
                    if (-1 != AccntForceManager.AccntInfo.i32Index)
                    {
                        AccntForceManager.AccntInfo.i32CurrentUserIndex = -1;
                        AccountInfo.Write(AccntForceManager.AccntInfo, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                    }

                    // The new index and names go into the account before the info view is copied
                    // in by Get. Setting the view's names first makes that copy carry them into
                    // AccntInfo.
                    AccntForceManager.AccntInfo.i32Index = i32Index;
                    AccntInfView.FirstName = strFirstName;
                    AccntInfView.LastName = strLastName;
                    AccntInfView.Get(ref AccntForceManager.AccntInfo);

                    AccntForceManager.AccntInfo.i32CurrentUserIndex = (Application.Current as App).UserForceManager.i32Index;
                    // The copy starts with no pair identifier, and bttnCloudIsEnabled runs right
                    // after so the cloud button reflects the cleared value.
                    AccntForceManager.AccntInfo.strPairIdentifier = String.Empty;
                    bttnCloudIsEnabled();
                    AccntForceManager.AccntInfo.dtAccessedDateTime = DateTime.Now;

                    // The remaining views are copied into the account last, just before the whole
                    // account is written under its new index.
                    ViewToData();

                    Account.Write(AccntForceManager, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                }
                catch (Exception ex)
                {
                    strErrorMessage = ex.Message;
                }
                if (strErrorMessage.Length == 0)
                {
                    AccountInfoCollection = new ObservableCollection<AccountInfo>(Account.GetAccountInfoList((Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()));
                    lstAccountInfo.ItemsSource = AccountInfoCollection;
                    // On success the changed flag is cleared and the save is logged with the new
                    // names; on failure the message is shown and the flag is left as it was.
                    blAccntForceManagerChanged = false;
                    AppLogRecord.Write(new AppLogRecord()
                      {
                          Index = -1,
                          Timestamp = DateTime.Now,
                          UserName = (Application.Current as App).UserForceManager.strName,
                          Record = (Application.Current as App).FindStringResource("SaveAs") + " " + AccntForceManager.AccntInfo.strFirstName + " " + AccntForceManager.AccntInfo.strLastName
                      });
                }
                else
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("SaveAs"), strErrorMessage, MessageBoxButton.OK);
                }

                Mouse.OverrideCursor = null;
            }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Exports the open account to a transfer file in the program directory and, if the export
        /// succeeds, mails that file to the address given in the Send dialog.
        /// </summary>
        private void bttnSendCurrent_Click(object sender, RoutedEventArgs e)
        {
            bool blSuccessfullyCompleted = false;
            String strErrorMessage = String.Empty;
            String strOperation = (Application.Current as App).FindStringResource("SendCurrent");
            String strTo = String.Empty;
            String strEMail = String.Empty;
            String strFileName = String.Empty;
            AccountTransferFileType afType = AccountTransferFileType.ForceManager;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            // The file name is first name plus last name with no separator, for example "Ann" and
            // "Lee" give AnnLee.acctrnsfr. When both names are blank or whitespace, a fixed base
            // name is used instead.
            if (String.IsNullOrWhiteSpace(AccntForceManager.AccntInfo.strFirstName) && String.IsNullOrWhiteSpace(AccntForceManager.AccntInfo.strLastName))
            {
                strFileName = App.strAppDirectory + "\\" + "ForceManagerAccount" + ".acctrnsfr";
            }
            else
            {
                strFileName = App.strAppDirectory + "\\" + AccntForceManager.AccntInfo.strFirstName + AccntForceManager.AccntInfo.strLastName + ".acctrnsfr";
            }
            if (Send.ShowSend(this, strOperation, out strTo, out strEMail, out afType))
            {
                switch (afType)
                {
                    case AccountTransferFileType.ForceManager:
                        { blSuccessfullyCompleted = ExportToACCTRNSFR(this.AccntForceManager, strTo, strFileName); }
                        break;
                    // For the mobile type only the extension changes, so AnnLee.acctrnsfr becomes
                    // AnnLee.pcf, and the mail step below is given that same path.
                    case AccountTransferFileType.ForceManagerMobile:
                        { strFileName = Path.ChangeExtension(strFileName, ".pcf"); blSuccessfullyCompleted = ExportToPCF(this.AccntForceManager, strTo, strFileName); }
                        break;
                    default :
                        { blSuccessfullyCompleted = false; break; }
                }

                // Mail is sent only after the export reports success; SendMailMessage checks again
                // that the file exists.
                if (blSuccessfullyCompleted) { SendMailMessage(strEMail, strFileName); }
            }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Works like Send Current, but exports the account selected in the list, read fresh from
        /// the account file, instead of the open one.
        /// </summary>
        private void bttnSendSelected_Click(object sender, RoutedEventArgs e)
        {
            bool blSuccessfullyCompleted = false;
            String strErrorMessage = String.Empty;
            String strOperation = (Application.Current as App).FindStringResource("SendSelected");
            String strTo = String.Empty;
            String strEMail = String.Empty;
            String strFileName = String.Empty;
            AccountTransferFileType afType = AccountTransferFileType.ForceManager;
            Account AccntSelected = null;
            Button bttn = (Button)sender;

            // With no list selection the click is ignored before the button is marked default.
            if (-1 == lstAccountInfo.SelectedIndex) { return; }

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            // The selected entry's i32Index picks the account to read; a null result ends the
            // handler without exporting.
            AccntSelected = Account.Read(((AccountInfo)lstAccountInfo.SelectedItem).i32Index, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
            if (AccntSelected == null) { bttn.IsDefault = false; return; }
            if (String.IsNullOrWhiteSpace(AccntSelected.AccntInfo.strFirstName) && String.IsNullOrWhiteSpace(AccntSelected.AccntInfo.strLastName))
            {
                strFileName = App.strAppDirectory + "\\" + "ForceManagerAccount" + ".acctrnsfr";
            }
            else
            {
                strFileName = App.strAppDirectory + "\\" + AccntSelected.AccntInfo.strFirstName + AccntSelected.AccntInfo.strLastName + ".acctrnsfr";
            }
            if (Send.ShowSend(this, strOperation, out strTo, out strEMail, out afType))
            {
                switch (afType)
                {
                    case AccountTransferFileType.ForceManager:
                        { blSuccessfullyCompleted = ExportToACCTRNSFR(AccntSelected, strTo, strFileName); }
                        break;
                    case AccountTransferFileType.ForceManagerMobile:
                        { strFileName = Path.ChangeExtension(strFileName, ".pcf"); blSuccessfullyCompleted = ExportToPCF(AccntSelected, strTo, strFileName); }
                        break;
                    default :
                        { blSuccessfullyCompleted = false; break; }
                }

                if (blSuccessfullyCompleted) { SendMailMessage(strEMail, strFileName); }
            }
            // The account read for this export is dropped, as only the exported file is needed
            // from here on.
            AccntSelected = null;

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Checks on the UI thread that the file exists, then mails it from a thread-pool item so
        /// the window stays responsive during the SMTP exchange. Success or failure is reported
        /// back to the user through the dispatcher.
        /// </summary>
        private void SendMailMessage(String strEMail, String strFileName)
        {
            if (!File.Exists(strFileName))
            {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Send"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return;
            }
            // Code inside this work item runs off the UI thread, so every message box in it goes
            // through Dispatcher.Invoke.
            ThreadPool.QueueUserWorkItem(new WaitCallback((object obj) =>
            {
                try
                {
                    using (MailMessage MsgMsg = new MailMessage())
                    {
                        MsgMsg.From = new MailAddress("noreply@mailer.example", App.strAppName);
                        MsgMsg.To.Add(strEMail);
                        MsgMsg.IsBodyHtml = true;
                        // The file is attached as generic binary data, and the content disposition
                        // below copies the file's creation, write and access times and its size in
                        // bytes.
                        Attachment AttchmntFile = new Attachment(strFileName, "application/octet-stream");
                        ContentDisposition disposition = AttchmntFile.ContentDisposition;
                        disposition.CreationDate = File.GetCreationTime(strFileName);
                        disposition.ModificationDate = File.GetLastWriteTime(strFileName);
                        disposition.ReadDate = File.GetLastAccessTime(strFileName);
                        disposition.Size = new FileInfo(strFileName).Length;
                        MsgMsg.Attachments.Add(AttchmntFile);
                        // The subject is the file name without directory or extension, for example
                        // AnnLee for AnnLee.pcf, and the log entry repeats it.
                        MsgMsg.Subject = Path.GetFileNameWithoutExtension(strFileName);
                        // The mail server comes from the program's configuration file (appSettings), these values as defaults.
                        using (SmtpClient ClntSmtp = new SmtpClient()
                        {
                            Host = System.Configuration.ConfigurationManager.AppSettings["SmtpHost"] ?? "smtp.012.net.il",
                            Port = Int32.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpPort"] ?? "25"),
                            EnableSsl = Boolean.Parse(System.Configuration.ConfigurationManager.AppSettings["SmtpEnableSsl"] ?? "true"),
                            DeliveryMethod = SmtpDeliveryMethod.Network,
                            UseDefaultCredentials = false,
                            Credentials = new NetworkCredential(System.Configuration.ConfigurationManager.AppSettings["SmtpUser"] ?? "SMTP_USER_PLACEHOLDER", System.Configuration.ConfigurationManager.AppSettings["SmtpPassword"] ?? "SMTP_PASSWORD_PLACEHOLDER"),
                            Timeout = 30000
                        })
                        {
                            // Send blocks this pool thread until it completes, throws, or reaches
                            // the 30000 ms timeout set above. Any exception skips the log entry
                            // and the delete.
                            ClntSmtp.Send(MsgMsg);
                        }

                        AppLogRecord.Write(new AppLogRecord()
                        {
                            Index = -1,
                            Timestamp = DateTime.Now,
                            UserName = (Application.Current as App).UserForceManager.strName,
                            Record = (Application.Current as App).FindStringResource("Send") + " " + MsgMsg.Subject + " to " + strEMail
                        });
                    }
                    // The delete runs after the MailMessage using block has ended; disposing the
                    // message disposes its attachment and releases the file. If sending fails, the
                    // file is not deleted.
                    File.Delete(strFileName);
                }
                catch (Exception e)
                {
                    // The exception is captured by the lambda and shown on the UI thread; return
                    // then skips the success message.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        Message.ShowMessage(this, (Application.Current as App).FindStringResource("Send"), e.Message, MessageBoxButton.OK);
                    })); //[End of Invoke]
                    return;
                }
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Send"), (Application.Current as App).FindStringResource("SuccessfullyCompleted"), MessageBoxButton.OK);
                })); //[End of Invoke]
            }));
        }

        #region DB.cs file
        private void bttnDataBaseConversion_Click(object sender, RoutedEventArgs e)
        {
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            bttn.IsDefault = false;
        }
        #endregion

        #region ExcelToView.cs file
        /// <summary>
        /// Converts a chosen xlsx workbook into a data view file through
        /// CreateDataViewFileFromXLSX, passing a fixed header string. A cancelled dialog returns
        /// without converting.
        /// </summary>
        private void bttnExcelToView_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OpenFileDlg = null;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            OpenFileDlg = new OpenFileDialog();
            OpenFileDlg.Filter = "Excel Files|*.xlsx";
            OpenFileDlg.CheckFileExists = true;
            OpenFileDlg.CheckPathExists = true;
            OpenFileDlg.Title = App.strAppName + " " + "Excel To View";
            if ((false == OpenFileDlg.ShowDialog(this)) || (0 == OpenFileDlg.FileName.Length)) { OpenFileDlg = null; bttn.IsDefault = false; return; }
            // The conversion runs on the UI thread, so the wait cursor is the only sign of
            // progress until it returns.
            Mouse.OverrideCursor = Cursors.Wait;
            CreateDataViewFileFromXLSX(OpenFileDlg.FileName, "Force 144 1.0.0   \nSource  xx \nHW 01 PK 01 IF 01");
            Mouse.OverrideCursor = null;
            bttn.IsDefault = false;
        }

        /// <summary>
        /// Converts a chosen view file into an xlsx workbook through CreateXLSXFileFromDataView,
        /// passing the same fixed header string used by bttnExcelToView_Click.
        /// </summary>
        private void bttnViewToExcel_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog OpenFileDlg = null;
            Button bttn = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            OpenFileDlg = new OpenFileDialog();
            OpenFileDlg.Filter = "View Files|*.view.xml";
            OpenFileDlg.CheckFileExists = true;
            OpenFileDlg.CheckPathExists = true;
            OpenFileDlg.Title = App.strAppName + " " + "View To Excel";
            if ((false == OpenFileDlg.ShowDialog(this)) || (0 == OpenFileDlg.FileName.Length)) { OpenFileDlg = null; bttn.IsDefault = false; return; }
            Mouse.OverrideCursor = Cursors.Wait;
            // Path.ChangeExtension replaces only the last extension, so Unit.view.xml becomes
            // Unit.view.xlsx next to the source file.
            CreateXLSXFileFromDataView(Path.ChangeExtension(OpenFileDlg.FileName, ".xlsx"), "Force 144 1.0.0   \nSource  xx \nHW 01 PK 01 IF 01", false);
            Mouse.OverrideCursor = null;
            bttn.IsDefault = false;
        }
        #endregion

        /// <summary>
        /// Opens the read or write options popup just under the clicked button. Clicks are ignored
        /// while an operation is in progress.
        /// </summary>
        private void ReadWrite_Click(object sender, RoutedEventArgs e)
        {
            bool blIsRead = true;
            int i32X = 0;
            int i32Y = 0;
            Point ptRdWrOptions = new Point();
            String strErrorMessage = String.Empty;
            Button bttn = (Button)sender;

            if ((null == bttn) || (this.blInProgress)) { return; }
            // The button's Tag picks the direction: the value "Read" opens the read options, and
            // any other value opens the write options.
            blIsRead = bttn.Tag.Equals("Read");
            ptRdWrOptions = (sender as ContentControl).PointToScreen(new Point(0.0, 0.0));
            // The popup is placed 14 px right of the button's left edge and 5 px below its bottom
            // edge. A button at screen point (200, 100) with height 30 puts it at (214, 135).
            i32X = 14 + Convert.ToInt32(ptRdWrOptions.X);
            i32Y = 5 + Convert.ToInt32(bttn.Height) + Convert.ToInt32(ptRdWrOptions.Y);
            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            ReadWriteOptions.ShowReadWriteOptions(this, i32X, i32Y, blIsRead);
            bttn.IsDefault = false;
        }

        /// <summary>
        /// Runs the chosen read or write job on a new thread, so the device exchange in
        /// ReadWriteWrapper does not block the window. ReadWriteWrapper's return value is used as
        /// success.
        /// </summary>
        public void ReadWriteOptionsSelected(bool blIsRead, int i32OptionsSelected)
        {
            #region Thread start
            new Thread(new ThreadStart(() =>
            {
            // A background thread does not keep the process alive if the window closes while a job
            // is running.
            Thread.CurrentThread.IsBackground = true;
            #region switch optoins
            switch (i32OptionsSelected)
            {
                case (int)ReadWriteOptions.Read.All:
                    if (blIsRead)
                    {
                        // Reading all runs configuration, then status, then log in that order,
                        // while writing all writes the configuration only.
                        ReadWriteWrapper("Read", "All", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(ReadConfig), new ReadWriteRoutine(ReadStatus), new ReadWriteRoutine(ReadLog) });
                    }
                    else
                    {
                        ReadWriteWrapper("Write", "All", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(WriteConfig) });
                    }
                    break;
                case (int)ReadWriteOptions.Read.Configuration:
                    if (blIsRead)
                    {
                        if (ReadWriteWrapper("Read", "Configuration", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(ReadConfig) }))
                        {
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                            {
                                // After a successful configuration read, if the config tabs show
                                // SystemStatus, Log or AccountDetails, the tab at index 1 is
                                // selected instead. Those headers are compared as literal strings.
                                String strected = (tbConfig.SelectedItem as TabItem).Header.ToString();
                                if (String.Equals("SystemStatus", strected) ||
                                    String.Equals("Log", strected) ||
                                    String.Equals("AccountDetails", strected))
                                {
                                    this.tbConfig.SelectedIndex = 1;
                                }
                            })); //[End of Invoke]
                        }
                    }
                    else
                    {
                        ReadWriteWrapper("Write", "Configuration", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(WriteConfig) });
                    }
                    break;
                case (int)ReadWriteOptions.Read.Status:
                    // The Status and Log cases show their tab only when the read succeeds, finding
                    // it by a header that matches the localized resource string.
                    if (ReadWriteWrapper("Read", "Status", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(ReadStatus) }))
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            String strSystemStatus = (Application.Current as App).FindStringResource("SystemStatus");
                            foreach (TabItem returnValue in tbConfig.Items)
                            {
                                // The static object Equals compares the resource string with the
                                // header object, so only a header that is an equal string matches.
                                if (Equals(strSystemStatus, returnValue.Header))
                                {
                                    this.tbConfig.SelectedItem = returnValue;
                                    break;
                                }
                            }
                        })); //[End of Invoke]
                    }
                    break;
                case (int)ReadWriteOptions.Read.Log:
                    if (ReadWriteWrapper("Read", "Log", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(ReadLog) }))
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            String strLog = (Application.Current as App).FindStringResource("Log");
                            foreach (TabItem returnValue in tbConfig.Items)
                            {
                                if (Equals(strLog, returnValue.Header))
                                {
                                    this.tbConfig.SelectedItem = returnValue;
                                    break;
                                }
                            }
                        })); //[End of Invoke]
                    }
                    break;
                case (int)ReadWriteOptions.Read.Selected:
                    if (blIsRead)
                    {
                        // For selected items the whole ReadWriteWrapper call runs on the UI thread
                        // through Invoke, and this thread waits until it returns.
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            ReadWriteWrapper("ReadSelected", "Configuration", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(ReadSelected) });
                        })); //[End of Invoke]
                    }
                    else
                    {
                        this.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            ReadWriteWrapper("WriteSelected", "Configuration", "InProgress", new ReadWriteRoutine[] { new ReadWriteRoutine(WriteSelected) });
                        })); //[End of Invoke]
                    }
                    break;
                default :
                    { break; }     
            }
            #endregion
            })).Start(); //[End of Thread start]
            #endregion
        }

        /// <summary>
        /// Opens the operation options popup at a fixed screen position of 780, 246, not relative
        /// to the button, unless an operation is already running.
        /// </summary>
        private void Operation_Click(object sender, RoutedEventArgs e)
        {
            Button bttn = (Button)sender;

            if ((null == bttn) || (this.blInProgress)) { return; }
            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault = true;
            OperationOptions.ShowOperationOptions(this, 780, 246);
            bttn.IsDefault = false;
        }

        /// <summary>
        /// Handles the choice made in the operation popup. Only SetDateTime is acted on; any other
        /// value does nothing.
        /// </summary>
        public void OperationOptionsSelected(int i32OperationSelected)
        {
            switch (i32OperationSelected)
            {
                case (int)Operations.SetDateTime:
                    {
                        // Both the open account and its data view are needed to read and set the
                        // parameter bit below; if either is missing, an internal error is shown.
                        if ((null == AccntForceManager) || 
                            (null == AccntForceManagerDataView))
                        {
                            Message.ShowMessage(this,
                            (Application.Current as App).FindStringResource("Operation"),
                            (Application.Current as App).FindStringResource("InternalError"),
                            MessageBoxButton.OK);
                            break;
                        }
                        // Bit 15 of the "System Bits 2" parameter is read as the text "True" or
                        // "False" and passed to the SetDateTime dialog as blCloudAutoUpdate.
                        ParamInfo piCloudAutoUpdate = AccntForceManager.PrmInfLst.GetParamInfo("System Bits 2");
                        CellMetadata cmCloudAutoUpdate = new CellMetadata()
                        {
                            Identifier = piCloudAutoUpdate.Identifier,
                            Order = piCloudAutoUpdate.Order,
                            BitNumber = 15
                        };
                        bool blCloudAutoUpdate = GetParamCellValue(piCloudAutoUpdate.Identifier, piCloudAutoUpdate.Order, 15).Equals("True");
                        if (SetDateTime.ShowSetDateTime(this, blCloudAutoUpdate, out DateTime dttm, out bool blCloudAutoUpdateNew))
                        {
                            // The bit is written back through SetCellsNewValue only when the
                            // dialog changed it, and this happens on the UI thread before the
                            // device write starts.
                            if (blCloudAutoUpdate != blCloudAutoUpdateNew)
                            {
                                SetCellsNewValue((blCloudAutoUpdateNew)?"True":"False", cmCloudAutoUpdate);
                            }
                            // The chosen date and time and the new bit value are captured for
                            // WriteDateTime, which OperationWraper runs on a background thread.
                            new Thread(new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                OperationWraper("Operation", "SetDateTime", "InProgress", new OperationRoutine(WriteDateTime), new object[] { dttm, blCloudAutoUpdateNew });
                            })).Start();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
