/*
 * Moves accounts in and out of two password-encrypted file formats and opens, locks and closes the
 * account being edited in the main window. ACCTRNSFR files hold the whole account as XML; PCF
 * files hold a JSON object with the contact fields and the parameters flagged Config. Both are
 * padded by hand to whole cipher blocks and AES-CBC encrypted in place, so export and import must
 * keep the same key, IV and padding settings. Opening claims the account by writing the current
 * user's index into its stored info, and closing clears that index. The list handlers always close
 * the open account before opening the selected one.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ForceManager {
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window {
        /// <summary>
        /// Exports to ACCTRNSFR
        /// </summary>
        /// <param name="accnt">Account to be exported</param>
        /// <param name="strPassword">Password for encryption</param>
        /// <param name="strFileName">File to export to</param>
        /// <returns>true or false if export fails</returns>
        private bool ExportToACCTRNSFR(ForceManagerAccount.Account accnt, string strPassword, string strFileName) {
            int i32Tmp = 0;
            byte[] bBuffer = null;
            System.Xml.Serialization.XmlSerializer xmlSerializer = null;
            MemoryStream ms = null;
            System.Security.Cryptography.AesManaged aesManaged = null;
            System.Security.Cryptography.ICryptoTransform encryptor = null;

            if (accnt == null) { return false; }
            if (strPassword.Length == 0) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            if (strFileName.Length == 0) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            // The wait cursor is reset only on the success path below; each failure return leaves
            // it as it is.
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                xmlSerializer = new System.Xml.Serialization.XmlSerializer(accnt.GetType());
                using (ms = new MemoryStream()) {
                    xmlSerializer.Serialize(ms, accnt);
                    bBuffer = ms.ToArray();
                    // TransformBlock adds no padding and needs whole blocks, so the length is
                    // rounded up with zero bytes. With a 16-byte block, 1000 bytes of XML give
                    // 1000 % 16 = 8, so the buffer grows by 16 - 8 to 1008.
                    i32Tmp = bBuffer.Length % i32ExportImportEncryptBlockSize;
                    if (i32Tmp != 0) {
                        Array.Resize<byte>(ref bBuffer, bBuffer.Length + i32ExportImportEncryptBlockSize - i32Tmp);
                    }
                }
                using (aesManaged = new System.Security.Cryptography.AesManaged()) {
                    aesManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aesManaged.Padding = System.Security.Cryptography.PaddingMode.None;
                    aesManaged.BlockSize = 128;
                    // An all-zero IV the length of one block; ImportFromACCTRNSFR must build the
                    // same IV to decrypt.
                    aesManaged.IV = new byte[i32ExportImportEncryptBlockSize];
                    aesManaged.KeySize = 128;
                    // The key comes from the string overload of MD5Hash, while PCF uses the byte
                    // overload on UTF-8 bytes; import must match the overload its format uses.
                    aesManaged.Key = ForceManagerAccount.ForceManagerDataExtension.MD5Hash(strPassword);
                    encryptor = aesManaged.CreateEncryptor();
                    // Encrypts in place, so bBuffer holds the ciphertext from here on; this relies
                    // on its length being a whole number of blocks.
                    encryptor.TransformBlock(bBuffer, 0, bBuffer.Length, bBuffer, 0);
                }
                File.WriteAllBytes(strFileName, bBuffer);
            } catch (Exception exc) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), exc.Message, MessageBoxButton.OK);
                return false;
            }
            Mouse.OverrideCursor = null;
            return true;
        }
        /// <summary>
        /// Exports to PCF
        /// </summary>
        /// <param name="accnt">Account to be exported</param>
        /// <param name="strPassword">Password for encryption</param>
        /// <param name="strFileName">File to export to</param>
        /// <returns>true or false if export fails</returns>
        private bool ExportToPCF(ForceManagerAccount.Account accnt, string strPassword, string strFileName) {
            byte y = 0;
            ushort u16Page = 1252;
            int x = 0;
            string str = string.Empty;
            byte[] bBuffer = null;
            System.Security.Cryptography.AesManaged aesManaged = null;
            System.Security.Cryptography.ICryptoTransform encryptor = null;
            PCFObject pcfObject = null;
            ForceParameter.ParamInfo paramInfo = null;

            if (accnt == null) { return false; }
            if (strPassword.Length == 0) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            if (strFileName.Length == 0) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                pcfObject = new PCFObject();
                // The code page comes from the account's version line and is passed to every
                // parameter's ToString below, so text values are encoded for that panel version;
                // the initial 1252 is always overwritten before use.
                u16Page = (ushort)ForceParameter.VersionLine.CodePage(accnt.AccntInfo.strVersionLine);
                // account info
                pcfObject.AccountInfo.FirstName = accnt.AccntInfo.strFirstName;
                pcfObject.AccountInfo.LastName = accnt.AccntInfo.strLastName;
                pcfObject.AccountInfo.Company = accnt.AccntInfo.strCompany;
                pcfObject.AccountInfo.Address = accnt.AccntInfo.strAddress;
                pcfObject.AccountInfo.City = accnt.AccntInfo.strCity;
                pcfObject.AccountInfo.State = accnt.AccntInfo.strState;
                pcfObject.AccountInfo.Country = accnt.AccntInfo.strCountry;
                pcfObject.AccountInfo.Phone1 = accnt.AccntInfo.strPhone1;
                pcfObject.AccountInfo.Phone2 = accnt.AccntInfo.strPhone2;
                pcfObject.AccountInfo.Phone3 = accnt.AccntInfo.strPhone3;
                pcfObject.AccountInfo.Email1 = accnt.AccntInfo.strEMail1;
                pcfObject.AccountInfo.Email2 = accnt.AccntInfo.strEMail2;
                pcfObject.AccountInfo.Type = accnt.AccntInfo.strType;
                pcfObject.AccountInfo.CustomField1 = accnt.AccntInfo.strCustomField1;
                pcfObject.AccountInfo.CustomField2 = accnt.AccntInfo.strCustomField2;
                pcfObject.AccountInfo.CustomField3 = accnt.AccntInfo.strCustomField3;
                pcfObject.AccountInfo.Notes = accnt.AccntInfo.strNotes;
                pcfObject.AccountInfo.RemotePhone = accnt.AccntInfo.strRemotePhone;
                // panel version, others are exported as required
                paramInfo = accnt.PrmInfLst.GetParamInfo("Panel Version");
                pcfObject.Parameters.Add(new PanelConfigParameter {
                    i = paramInfo.Identifier,
                    o = paramInfo.Order,
                    v = ForceParameter.VersionLine.ToDisplay(accnt.AccntInfo.strVersionLine)
                });
                for (x = 0; x < accnt.ParamList.Count; x++) {
                    paramInfo = accnt.PrmInfLst.GetParamInfo(accnt.ParamList[x].Identifier);
                    // Parameters without a ParamInfo or without the Config attribute are not
                    // written.
                    if (paramInfo != null && paramInfo.Attributes.HasFlag(ForceParameter.ParameterAttributes.Config)) {
                        // Each parameter is written once per order from 1 up to paramInfo.Order,
                        // each entry holding the identifier, the order and that order's string
                        // value.
                        for (y = 1; y <= paramInfo.Order; y++) {
                            // some parameters must have unused fields with initialized data
                            str = accnt.ParamList[x].ToString(y, paramInfo, u16Page, null);
                            if (ForceParameter.ParameterType.BitField == paramInfo.Type || ForceParameter.ParameterType.BitArray == paramInfo.Type) {
                                if (string.IsNullOrWhiteSpace(str)) {
                                    // A blank bit field or bit array is written as all zeros, one
                                    // character per bit: a parameter of Length 2 gives sixteen '0'
                                    // characters.
                                    str = new string('0', paramInfo.Length * 8);
                                }
                            }
                            pcfObject.Parameters.Add(new PanelConfigParameter {
                                i = paramInfo.Identifier,
                                o = y,
                                v = str
                            });
                        }
                    }
                }
                bBuffer = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(pcfObject));
                // Same rounding as the ACCTRNSFR export: the JSON bytes are zero-padded up to a
                // multiple of the block size, because TransformBlock needs whole blocks.
                x = bBuffer.Length % i32ExportImportEncryptBlockSize;
                if (x != 0) {
                    Array.Resize<byte>(ref bBuffer, bBuffer.Length + i32ExportImportEncryptBlockSize - x);
                }
                using (aesManaged = new System.Security.Cryptography.AesManaged()) {
                    aesManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aesManaged.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                    aesManaged.BlockSize = 128;
                    // The fixed IV must match the one used by ImportFromPCF byte for byte.
                    aesManaged.IV = Convert.FromBase64String("GNlgpFffODyOkbmSJooleQ==");
                    aesManaged.KeySize = 128;
                    // Unlike ACCTRNSFR, the key is hashed from the password's UTF-8 bytes.
                    aesManaged.Key = ForceManagerAccount.ForceManagerDataExtension.MD5Hash(System.Text.Encoding.UTF8.GetBytes(strPassword));
                    encryptor = aesManaged.CreateEncryptor();
                    encryptor.TransformBlock(bBuffer, 0, bBuffer.Length, bBuffer, 0);
                }
                File.WriteAllBytes(strFileName, bBuffer);
            } catch (Exception exc) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Export"), exc.Message, MessageBoxButton.OK);
                return false;
            }
            Mouse.OverrideCursor = null;
            return true;
        }
        /// <summary>
        /// Imports from ACCTRNSFR
        /// </summary>
        /// <param name="strPassword">Password for encryption</param>
        /// <param name="strFileName">File to import from</param>
        /// <returns>true or false if import fails</returns>
        private bool ImportFromACCTRNSFR(string strPassword, string strFileName) {
            int i32Length = 0;
            byte[] bBuffer = null;
            ForceManagerAccount.Account accnt = null;
            System.Xml.Serialization.XmlSerializer xmlSerializer = null;
            MemoryStream ms = null;
            System.Security.Cryptography.AesManaged aesManaged = null;
            System.Security.Cryptography.ICryptoTransform decryptor = null;

            if (strPassword.Length == 0) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            // The file must exist; an empty name or missing file is rejected before the wait
            // cursor is set.
            if (strFileName.Length == 0 || (false == File.Exists(strFileName))) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                bBuffer = File.ReadAllBytes(strFileName);
                using (aesManaged = new System.Security.Cryptography.AesManaged()) {
                    aesManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aesManaged.Padding = System.Security.Cryptography.PaddingMode.None;
                    aesManaged.BlockSize = 128;
                    // The IV and key are built exactly as in ExportToACCTRNSFR; any difference
                    // gives garbage XML and the second catch below.
                    aesManaged.IV = new byte[i32ExportImportEncryptBlockSize];
                    aesManaged.KeySize = 128;
                    aesManaged.Key = ForceManagerAccount.ForceManagerDataExtension.MD5Hash(strPassword);
                    decryptor = aesManaged.CreateDecryptor();
                    // A file whose length is not a whole number of blocks, including an empty
                    // file, makes TransformBlock throw and lands in the catch as an invalid file.
                    decryptor.TransformBlock(bBuffer, 0, bBuffer.Length, bBuffer, 0);
                }
            } catch {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            // The export pads the XML with zero bytes up to the cipher block; they are not XML.
            i32Length = bBuffer.Length;
            // Trims trailing zero bytes: a 1008-byte buffer ending in 8 zeros is read as 1000
            // bytes. Stops at zero length, so an all-zero buffer gives an empty stream and a
            // deserialization failure.
            while ((0 < i32Length) && (0 == bBuffer[i32Length - 1])) { i32Length--; }
            try {
                xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ForceManagerAccount.Account));
                using (ms = new MemoryStream(bBuffer, 0, i32Length)) {
                    accnt = (ForceManagerAccount.Account)xmlSerializer.Deserialize(ms);
                }
            } catch {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            // The account is written to the store before its info is added to the visible list, so
            // the list never shows an account that failed to save. A write failure here is not
            // caught by this method.
            ForceManagerAccount.Account.Write(accnt, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
            AccountInfoCollection.Add(accnt.AccntInfo);
            AppLogRecord.Write(new AppLogRecord {
                Index = -1,
                Timestamp = DateTime.Now,
                UserName = (Application.Current as App).UserForceManager.strName,
                Record = (Application.Current as App).FindStringResource("Import") + " " + accnt.AccntInfo.strFirstName + " " + accnt.AccntInfo.strLastName
            });
            Mouse.OverrideCursor = null;
            return true;
        }
        /// <summary>
        /// Imports from PCF
        /// </summary>
        /// <param name="strPassword">Password for encryption</param>
        /// <param name="strFileName">File to import from</param>
        /// <returns>true or false if import fails</returns>
        private bool ImportFromPCF(string strPassword, string strFileName) {
            ushort u16Page = 1252;
            int x = 0;
            byte[] bBuffer = null;
            ForceManagerAccount.Account accnt = null;
            System.Security.Cryptography.AesManaged aesManaged = null;
            System.Security.Cryptography.ICryptoTransform decryptor = null;
            PCFObject pcfObject = null;
            ForceParameter.ParamInfo paramInfo = null;
            ForceParameter.AccountParameter accntParam = null;

            if (strPassword.Length == 0) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            if (strFileName.Length == 0 || (false == File.Exists(strFileName))) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            // decrypt
            try {
                bBuffer = File.ReadAllBytes(strFileName);
                using (aesManaged = new System.Security.Cryptography.AesManaged()) {
                    aesManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aesManaged.Padding = System.Security.Cryptography.PaddingMode.Zeros;
                    aesManaged.BlockSize = 128;
                    aesManaged.IV = Convert.FromBase64String("GNlgpFffODyOkbmSJooleQ==");
                    aesManaged.KeySize = 128;
                    aesManaged.Key = ForceManagerAccount.ForceManagerDataExtension.MD5Hash(System.Text.Encoding.UTF8.GetBytes(strPassword));
                    decryptor = aesManaged.CreateDecryptor();
                    // Decryption mirrors ExportToPCF: same mode, fixed IV and UTF-8 hashed key.
                    // The whole decrypted buffer, padding included, is handed to the JSON reader.
                    decryptor.TransformBlock(bBuffer, 0, bBuffer.Length, bBuffer, 0);
                }
            } catch {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                return false;
            }
            // create the account
            try {
                accnt = new ForceManagerAccount.Account();
                // The new account's parameter table supplies the Panel Version identifier, used to
                // find that entry in the file.
                paramInfo = accnt.PrmInfLst.GetParamInfo("Panel Version");
                pcfObject = Newtonsoft.Json.JsonConvert.DeserializeObject<PCFObject>(System.Text.Encoding.UTF8.GetString(bBuffer));
                for (x = 0; x < pcfObject.Parameters.Count; x++) {
                    // The first entry whose identifier matches supplies the version line; when
                    // none matches, the line keeps the new account's default and the validity
                    // check below decides.
                    if (paramInfo.Identifier == pcfObject.Parameters[x].i) {
                        accnt.AccntInfo.strVersionLine = ForceParameter.VersionLine.FromDisplay(pcfObject.Parameters[x].v);
                        break;
                    }
                }
                // An unrecognised version line rejects the whole file as invalid before any
                // parameter is loaded.
                if (false == ForceParameter.VersionLine.IsValid(accnt.AccntInfo.strVersionLine)) {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
                    return false;
                }
                // The parameter list is reset once the version line is known and before any value
                // from the file is applied, so imported values overwrite the reset defaults and
                // not the reverse.
                ForceManagerAccount.Account.ResetAccntParamListData(ref accnt.ParamList, accnt.PrmInfLst);
                u16Page = (ushort)ForceParameter.VersionLine.CodePage(accnt.AccntInfo.strVersionLine);
                // account info
                if (string.IsNullOrWhiteSpace(pcfObject.AccountInfo.FirstName) && string.IsNullOrWhiteSpace(pcfObject.AccountInfo.LastName)) {
                    if (false == string.IsNullOrWhiteSpace(pcfObject.Name)) {
                        accnt.AccntInfo.strFirstName = pcfObject.Name;
                    }
                } else {
                    if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.FirstName)) {
                        accnt.AccntInfo.strFirstName = pcfObject.AccountInfo.FirstName;
                    }
                    if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.LastName)) {
                        accnt.AccntInfo.strLastName = pcfObject.AccountInfo.LastName;
                    }
                }
                // Blank or whitespace-only fields in the file are never copied, so the new
                // account's defaults are kept for them.
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Company)) {
                    accnt.AccntInfo.strCompany = pcfObject.AccountInfo.Company;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Address)) {
                    accnt.AccntInfo.strAddress = pcfObject.AccountInfo.Address;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.City)) {
                    accnt.AccntInfo.strCity = pcfObject.AccountInfo.City;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.State)) {
                    accnt.AccntInfo.strState = pcfObject.AccountInfo.State;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Country)) {
                    accnt.AccntInfo.strCountry = pcfObject.AccountInfo.Country;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Phone1)) {
                    accnt.AccntInfo.strPhone1 = pcfObject.AccountInfo.Phone1;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Phone2)) {
                    accnt.AccntInfo.strPhone2 = pcfObject.AccountInfo.Phone2;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Phone3)) {
                    accnt.AccntInfo.strPhone3 = pcfObject.AccountInfo.Phone3;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Email1)) {
                    accnt.AccntInfo.strEMail1 = pcfObject.AccountInfo.Email1;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Email2)) {
                    accnt.AccntInfo.strEMail2 = pcfObject.AccountInfo.Email2;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Type)) {
                    accnt.AccntInfo.strType = pcfObject.AccountInfo.Type;
                }
                // The install date is always set to the time of import, not read from the file.
                accnt.AccntInfo.dtInstallDate = DateTime.Now;
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.CustomField1)) {
                    accnt.AccntInfo.strCustomField1 = pcfObject.AccountInfo.CustomField1;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.CustomField2)) {
                    accnt.AccntInfo.strCustomField2 = pcfObject.AccountInfo.CustomField2;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.CustomField3)) {
                    accnt.AccntInfo.strCustomField3 = pcfObject.AccountInfo.CustomField3;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.Notes)) {
                    accnt.AccntInfo.strNotes = pcfObject.AccountInfo.Notes;
                }
                if (false == string.IsNullOrWhiteSpace(pcfObject.AccountInfo.RemotePhone)) {
                    accnt.AccntInfo.strRemotePhone = pcfObject.AccountInfo.RemotePhone;
                }
                // parameters
                for (x = 0; x < pcfObject.Parameters.Count; x++) {
                    // Entries with a zero identifier, a zero order or a null value are skipped;
                    // the value string may still be empty.
                    if (pcfObject.Parameters[x].i != 0 && pcfObject.Parameters[x].o != 0 && pcfObject.Parameters[x].v != null) {
                        paramInfo = accnt.PrmInfLst.GetParamInfo(pcfObject.Parameters[x].i);
                        accntParam = accnt.GetAccountParameter(pcfObject.Parameters[x].i);
                        // Only identifiers this account knows, that have an account parameter and
                        // that are flagged Config are applied, matching what ExportToPCF writes.
                        // Each value goes to the order given in the entry, decoded with the
                        // version's code page, and the parameter is stored back.
                        if (paramInfo != null && accntParam != null && paramInfo.Attributes.HasFlag(ForceParameter.ParameterAttributes.Config)) {
                            accntParam.FromString(pcfObject.Parameters[x].v, pcfObject.Parameters[x].o, paramInfo, u16Page, null);
                            accnt.SetAccountParameter(accntParam);
                        }
                    }
                }
            } catch {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Import"), (Application.Current as App).FindStringResource("InvalidPassword"), MessageBoxButton.OK);
                return false;
            }
            ForceManagerAccount.Account.Write(accnt, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
            AccountInfoCollection.Add(accnt.AccntInfo);
            AppLogRecord.Write(new AppLogRecord {
                Index = -1,
                Timestamp = DateTime.Now,
                UserName = (Application.Current as App).UserForceManager.strName,
                Record = (Application.Current as App).FindStringResource("Import") + " " + accnt.AccntInfo.strFirstName + " " + accnt.AccntInfo.strLastName
            });
            Mouse.OverrideCursor = null;
            return true;
        }
        /// <summary>
        /// Retry password
        /// </summary>
        /// <param name="strTitle">Title text</param>
        /// <param name="strText">Text to display</param>
        /// <returns>Password</returns>
        private string PasswordRetry(string strTitle, string strText) {
            for (int x = 0; x < i32PasswordRetryNumber; x++) {
                if (MessageBoxResult.OK != Message.ShowEnterPassword(this, strTitle, strText, out string strPassword)) {
                    return string.Empty;
                }
                // An empty entry shows an OK/Cancel prompt; OK loops for another try, anything
                // else returns empty at once.
                if (0 != strPassword.Length) {
                    return strPassword;
                } else if (MessageBoxResult.OK != Message.ShowMessage(this, strTitle, (Application.Current as App).FindStringResource("InvalidPassword") + "\r\n" + (Application.Current as App).FindStringResource("PleaseTryAgain"), MessageBoxButton.OKCancel)) {
                    return string.Empty;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Tab selection changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameters</param>
        private void tbMain_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Ignored while the tab control holds fewer than five items.
            if (5 > tbMain.Items.Count) { return; }
            // SelectionChanged bubbles up from selectors inside the tabs, such as list boxes; only
            // changes raised by the tab control itself update the toggles.
            if (sender != e.Source) {
                e.Handled = false; return;
            }
            tgglGeneralSettings.IsChecked = tbiSettings.IsSelected;
            tgglApplicationLog.IsChecked = tbiTools.IsSelected;
        }
        /// <summary>
        /// Opens an account
        /// </summary>
        /// <returns>Message, empty if successful</returns>
        private string OpenAccount() {
            string strMsg = string.Empty;
            if (-1 == lstAccountInfo.SelectedIndex) {
                return string.Empty;
            }
            Mouse.OverrideCursor = Cursors.Wait;
            try {
                // The account is read by the index stored in the selected list item's AccountInfo.
                AccntForceManager = ForceManagerAccount.Account.Read((lstAccountInfo.SelectedItem as ForceManagerAccount.AccountInfo).i32Index, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                if (null == AccntForceManager) {
                    strMsg = (Application.Current as App).FindStringResource("InvalidFile");
                } else {
                    InitDataView();
                }
            } catch (Exception exc) {
                strMsg = exc.Message;
            }
            // An empty message here means the read succeeded, so AccntForceManager is known to be
            // non-null.
            if (0 == strMsg.Length) {
                // A current-user index other than -1 means the account is claimed, and it is left
                // untouched and unopened.
                if (-1 != AccntForceManager.AccntInfo.i32CurrentUserIndex) {
                    strMsg = (Application.Current as App).FindStringResource("AccountOpenedByAnotherUser");
                    AccntForceManager = null;
                } else {
                    // The claim and access time are saved only through AccountInfo.Write, so the
                    // rest of the stored account is not rewritten on open. The list item gets the
                    // same access time so the list shows it without a reload.
                    AccntForceManager.AccntInfo.i32CurrentUserIndex = (Application.Current as App).UserForceManager.i32Index;
                    AccntForceManager.AccntInfo.dtAccessedDateTime = DateTime.Now;
                    (lstAccountInfo.SelectedItem as ForceManagerAccount.AccountInfo).dtAccessedDateTime = AccntForceManager.AccntInfo.dtAccessedDateTime; lstAccountInfo.Items.Refresh();
                    try {
                        ForceManagerAccount.AccountInfo.Write(AccntForceManager.AccntInfo, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                    } catch (Exception exc) {
                        // If the claim cannot be saved, the account is not opened.
                        strMsg = exc.Message;
                        AccntForceManager = null;
                    }
                }
            }
            Mouse.OverrideCursor = null;
            if (0 == strMsg.Length) {
                AppLogRecord.Write(new AppLogRecord {
                    Index = -1,
                    Timestamp = DateTime.Now,
                    UserName = (Application.Current as App).UserForceManager.strName,
                    Record = (Application.Current as App).FindStringResource("OpenAccount") + " " + AccntForceManager.AccntInfo.strFirstName + " " + AccntForceManager.AccntInfo.strLastName
                });
                // Clearing the selection after a successful open keeps a later double click or
                // Return from acting on the same item.
                lstAccountInfo.SelectedIndex = -1;
                if (string.IsNullOrWhiteSpace(App.strAppRevision)) {
                    this.Title = App.strAppName + " " + App.strAppVersion + " - " + ForceParameter.VersionLine.ToDisplay(AccntForceManager.AccntInfo.strVersionLine);
                } else {
                    this.Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision + " - " + ForceParameter.VersionLine.ToDisplay(AccntForceManager.AccntInfo.strVersionLine);
                }
                lblTitle.Content = this.Title;
                tbiAlarmSystem.IsEnabled = true;
                tbiAlarmSystem.IsSelected = true;
                this.bttnCloudIsEnabled();
            }
            return strMsg;
        }
        /// <summary>
        /// Closes an account
        /// </summary>
        /// <param name="blSave">Indicates to save or not</param>
        /// <returns>Message, empty if successful</returns>
        private string CloseAccount(bool blSave) {
            string strMsg = string.Empty;
            // Nothing is open, or no view has been built, so there is nothing to close.
            if (null == AccntForceManager || null == AccntInfView) return string.Empty;
            if (blSave) {
                Mouse.OverrideCursor = Cursors.Wait;
                try {
                    // The account-info view and the parameter views are copied into the account
                    // before it is written, and the claim is cleared so the saved copy is free for
                    // others.
                    AccntInfView.Get(ref AccntForceManager.AccntInfo);
                    ViewToData();
                    AccntForceManager.AccntInfo.i32CurrentUserIndex = -1;
                    ForceManagerAccount.Account.Write(AccntForceManager, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                } catch (Exception exc) {
                    strMsg = exc.Message;
                    // On a failed save the claim is put back in memory, so the still-open account
                    // keeps matching its stored info.
                    AccntForceManager.AccntInfo.i32CurrentUserIndex = (Application.Current as App).UserForceManager.i32Index;
                }
                if (0 == strMsg.Length) {
                    // The account list is reloaded from the store so it reflects the saved info.
                    AccountInfoCollection = new ObservableCollection<ForceManagerAccount.AccountInfo>(ForceManagerAccount.Account.GetAccountInfoList((Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName()));
                    lstAccountInfo.ItemsSource = AccountInfoCollection;
                    blAccntForceManagerChanged = false;
                    AppLogRecord.Write(new AppLogRecord {
                        Index = -1,
                        Timestamp = DateTime.Now,
                        UserName = (Application.Current as App).UserForceManager.strName,
                        Record = (Application.Current as App).FindStringResource("Save") + " " + AccntForceManager.AccntInfo.strFirstName + " " + AccntForceManager.AccntInfo.strLastName
                    });
                }
                Mouse.OverrideCursor = null;
                if (0 != strMsg.Length) {
                    return strMsg;
                }
            } else {
                // Without saving, edits are dropped by reloading the stored info and only the
                // claim is cleared and written back. Accounts with index -1 skip this. A failure
                // here is reported but the account is still closed.
                if (-1 != AccntForceManager.AccntInfo.i32Index) {
                    try {
                        AccntForceManager.AccntInfo = ForceManagerAccount.AccountInfo.Read(AccntForceManager.AccntInfo.i32Index, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                        AccntForceManager.AccntInfo.i32CurrentUserIndex = -1;
                        ForceManagerAccount.AccountInfo.Write(AccntForceManager.AccntInfo, (Application.Current as App).UserForceManager, (Application.Current as App).LocalSttngsForceManager.GetAccountFileName());
                    } catch (Exception exc) {
                        strMsg = exc.Message;
                    }
                }
            }
            // From here the account is closed whatever happened above in the no-save branch:
            // title, Cloud button, alarm-system tab and data views all return to the no-account
            // state.
            AccntForceManager = null;
            blAccntForceManagerChanged = false;
            if (string.IsNullOrWhiteSpace(App.strAppRevision)) {
                this.Title = App.strAppName + " " + App.strAppVersion;
            } else {
                this.Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision;
            }
            lblTitle.Content = this.Title;
            bttnCloudIsEnabled();
            tbiAlarmSystem.IsEnabled = false;
            // The alarm-system tab is disabled, so if it was showing, the accounts tab is selected
            // instead.
            if (tbiAlarmSystem.IsSelected) {
                tbiAccounts.IsSelected = true;
            }
            ClearDataView();
            return strMsg;
        }
        /// <summary>
        /// Mouse double click event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameters</param>
        private void lstAccountInfo_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            string strMsg = string.Empty;
            MessageBoxResult msgBoxRes = MessageBoxResult.None;
            ListBoxItem lstBxItm = null;

            if (-1 == lstAccountInfo.SelectedIndex) {
                return;
            }
            lstBxItm = lstAccountInfo.ItemContainerGenerator.ContainerFromIndex(lstAccountInfo.SelectedIndex) as ListBoxItem;
            // The selected item must be under the mouse, so a double click on empty space or the
            // scroll bar does not open the previously selected account.
            if (null == lstBxItm || false == lstBxItm.IsMouseOver) {
                return;
            }
            if (null != AccntForceManager) {
                // Changes already flagged are kept and differences between the view and the stored
                // info are added.
                blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);
                if (blAccntForceManagerChanged) {
                    // Yes saves, No discards and Cancel keeps the current account open. With no
                    // changes the result stays None, so CloseAccount is called without saving.
                    msgBoxRes = Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" + (Application.Current as App).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);
                    if (MessageBoxResult.Cancel == msgBoxRes) {
                        return;
                    }
                }
                if (blInProgress) {
                    // A running operation is cancelled by setting these flags and resetting the
                    // progress state before the channel is closed.
                    this.blCloseProgress = true; this.blCancelOperation = true; this.blInProgress = false;
                    this.blViewProgress = false; this.bViewProgress = 0; this.bViewProgressStep = 0; this.dttmViewProgressStart = DateTime.MinValue;
                }
                // A disconnect error is shown but does not stop the close.
                strMsg = DisconnectAndCloseChannel();
                if (0 != strMsg.Length) {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strMsg, MessageBoxButton.OK);
                }
                strMsg = CloseAccount(MessageBoxResult.Yes == msgBoxRes);
                if (0 != strMsg.Length) {
                    Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strMsg, MessageBoxButton.OK);
                }
                // The account is still open only when saving failed; the new one is then not
                // opened.
                if (null != AccntForceManager) {
                    return;
                }
            }
            strMsg = OpenAccount();
            if (0 != strMsg.Length) {
                Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strMsg, MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Key down event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Parameters</param>
        void lstAccountInfo_KeyDown(object sender, KeyEventArgs e) {
            string strMsg = string.Empty;
            MessageBoxResult msgBoxRes = MessageBoxResult.None;

            switch (e.Key) {
                case Key.Return:
                    if (null != AccntForceManager) {
                        blAccntForceManagerChanged |= !AccntInfView.Equal(AccntForceManager.AccntInfo);
                        if (blAccntForceManagerChanged) {
                            msgBoxRes = Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), (Application.Current as App).FindStringResource("AccountNotSaved") + "\r\n" + (Application.Current as App).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);
                            if (MessageBoxResult.Cancel == msgBoxRes) {
                                return;
                            }
                        }
                        if (blInProgress) {
                            this.blCloseProgress = true; this.blCancelOperation = true; this.blInProgress = false;
                            this.blViewProgress = false; this.bViewProgress = 0; this.bViewProgressStep = 0; this.dttmViewProgressStart = DateTime.MinValue;
                        }
                        strMsg = DisconnectAndCloseChannel();
                        if (0 != strMsg.Length) {
                            Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), strMsg, MessageBoxButton.OK);
                        }
                        strMsg = CloseAccount(MessageBoxResult.Yes == msgBoxRes);
                        if (0 != strMsg.Length) {
                            Message.ShowMessage(this, (Application.Current as App).FindStringResource("Close"), strMsg, MessageBoxButton.OK);
                        }
                        if (null != AccntForceManager) {
                            return;
                        }
                    }
                    // No selection check is needed here, because OpenAccount returns an empty
                    // message when nothing is selected.
                    strMsg = OpenAccount();
                    if (0 != strMsg.Length) {
                        Message.ShowMessage(this, (Application.Current as App).FindStringResource("Open"), strMsg, MessageBoxButton.OK);
                    }
                    break;
                case Key.Escape:
                    lstAccountInfo.SelectedIndex = -1;
                    break;
            }
        }
    }
}
