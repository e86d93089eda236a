using System;
using System.IO;
using System.Linq;
using ForceManagerAccount;
using ForceParameter;
using Xunit;

namespace ForceManagerAccount.Tests
{
    /// <summary>
    /// The account file, called as ForceManager's Signup, Signin and Main call them.
    /// Each test works on its own account file in its own temporary folder.
    /// </summary>
    public sealed class AccountFileTests : IDisposable
    {
        private const string strPassword = "Secret#1";
        private const string strVersionLine = "FORCE___________V1______010100EN";
        private const int i32SlotSize = 501504;
        private const int i32AccountTableOffset = 24727;

        private readonly string strFolder;
        private readonly string strFile;

        public AccountFileTests()
        {
            strFolder = Path.Combine(Path.GetTempPath(), "ForceManagerAccount.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            strFile = Path.Combine(strFolder, "ForceManager.acc");
        }

        public void Dispose()
        {
            Directory.Delete(strFolder, true);
        }

        /// <summary>As signup.xaml.cs: the admin at index 0, every permission, then SetAdminPassword and SetAccess.</summary>
        private User SignUp()
        {
            User usr = new User() { i32Index = 0, dwPermissions = uint.MaxValue, strName = "Admin" };

            Assert.True(usr.SetAdminPassword(string.Empty, strPassword, strFile));
            Assert.True(usr.SetAccess(strFile));
            return usr;
        }

        private Account NewAccount(string strFirstName, string strLastName)
        {
            Account accnt = new Account(strVersionLine);

            accnt.AccntInfo.strFirstName = strFirstName;
            accnt.AccntInfo.strLastName = strLastName;
            return accnt;
        }

        private static ParamInfo FindText(Account accnt, bool blIndexed)
        {
            return accnt.PrmInfLst.PrmInfoList.First(x => ParameterType.Text == x.Type && 8 <= x.Length && (1 < x.Order) == blIndexed);
        }

        private static byte[] Record(ushort wIdentifier, byte bOrder, string strValue)
        {
            byte[] bValue = System.Text.Encoding.ASCII.GetBytes(strValue + "\0");
            byte[] bHeader = (0 == bOrder)
                ? new byte[] { (byte)wIdentifier, (byte)(wIdentifier >> 8), (byte)bValue.Length }
                : new byte[] { (byte)wIdentifier, (byte)((wIdentifier | 0x8000) >> 8), (byte)bValue.Length, bOrder };

            return bHeader.Concat(bValue).ToArray();
        }

        [Fact]
        public void SignUp_CreatesFileWithAdminAndDefaultSettings()
        {
            User usr = SignUp();
            Settings sttngs = Settings.Read(usr, strFile);

            Assert.Equal(i32AccountTableOffset, new FileInfo(strFile).Length);
            Assert.NotNull(sttngs);
            Assert.Equal(string.Empty, sttngs.strRemoteCode);
            Assert.Equal(string.Empty, sttngs.strCloudAddress);
            Assert.NotEqual(-1, usr.i32CurrentComputerIndex);
        }

        [Fact]
        public void SignIn_RightPasswordGivesAdmin_WrongGivesNoUser()
        {
            SignUp();

            User usr = User.Read(strPassword, strFile);
            Assert.Equal(0, usr.i32Index);
            Assert.Equal("Admin", usr.strName);
            Assert.Equal(-1, User.Read("wrong", strFile).i32Index);

            Assert.True(Computer.IsRegistered(usr, strFile));
            Assert.True(Computer.Register(usr, strFile));
            Assert.True(usr.SetAccess(strFile));
        }

        [Fact]
        public void Settings_WriteThenRead_GivesThemBack()
        {
            User usr = SignUp();
            Settings sttngs = new Settings()
            {
                strRemoteCode = "5678",
                strInstallerCode = "9012",
                strCloudAddress = "127.0.0.1",
                strCustomField1Name = "Zone",
                strCustomField3Name = "Route"
            };

            Assert.True(Settings.Write(sttngs, usr, strFile));
            Settings read = Settings.Read(User.Read(strPassword, strFile), strFile);

            Assert.Equal("5678", read.strRemoteCode);
            Assert.Equal("9012", read.strInstallerCode);
            Assert.Equal("127.0.0.1", read.strCloudAddress);
            Assert.Equal("Zone", read.strCustomField1Name);
            Assert.Equal("Route", read.strCustomField3Name);
            Assert.Equal(sttngs.gdCloudIdentifier, read.gdCloudIdentifier);
        }

        [Fact]
        public void Accounts_WriteListReadRemove()
        {
            User usr = SignUp();
            Account accnt1 = NewAccount("Ann", "Lee");
            Account accnt2 = NewAccount("Bob", "Ray");
            ParamInfo prminf = FindText(accnt1, false);

            Assert.Equal(accnt1.PrmInfLst.PrmInfoList.Count, accnt1.ParamList.Count);
            accnt1.AccntInfo.strCity = "Haifa";
            // longer than its 32-character slot: cut, not spilled into City
            accnt1.AccntInfo.strAddress = "12 Long Street, Industrial Zone North, Block 4";
            Assert.True(accnt1.GetAccountParameter(prminf.Identifier).FromString("Shop 7", 1, prminf, 1252, null));
            accnt1.LogList.Add("Alarm zone 1");
            accnt1.LogList.Add("Disarm user 2");

            Assert.True(Account.Write(accnt1, usr, strFile));
            Assert.True(Account.Write(accnt2, usr, strFile));
            Assert.Equal(0, accnt1.AccntInfo.i32Index);
            Assert.Equal(1, accnt2.AccntInfo.i32Index);
            Assert.Equal(i32AccountTableOffset + 2 * i32SlotSize, new FileInfo(strFile).Length);
            Assert.Equal(new[] { "Ann", "Bob" }, Account.GetAccountInfoList(usr, strFile).Select(x => x.strFirstName));

            Account read = Account.Read(0, usr, strFile);
            Assert.Equal("Lee", read.AccntInfo.strLastName);
            Assert.Equal("Haifa", read.AccntInfo.strCity);
            Assert.Equal("12 Long Street, Industrial Zone ", read.AccntInfo.strAddress);
            Assert.Equal(strVersionLine, read.AccntInfo.strVersionLine);
            Assert.Equal("Shop 7", read.GetAccountParameter(prminf.Identifier).ToString(1, prminf, 1252, null));
            Assert.Equal(new[] { "Alarm zone 1", "Disarm user 2" }, read.LogList);

            Assert.True(Account.Remove(0, usr, strFile));
            Assert.Null(Account.Read(0, usr, strFile));
            Assert.Equal(new[] { "Bob" }, Account.GetAccountInfoList(usr, strFile).Select(x => x.strFirstName));

            // A new account takes the cleared slot again.
            Account accnt3 = NewAccount("Cy", "Dee");
            Assert.True(Account.Write(accnt3, usr, strFile));
            Assert.Equal(0, accnt3.AccntInfo.i32Index);
        }

        // Phone numbers and codes end at an F nibble: typed values read back as typed, a new account's as empty.
        [Fact]
        public void PhoneNumbersAndCodes_ReadBackAsTyped_EmptyWhenNew()
        {
            Account accnt = NewAccount("Ann", "Lee");
            ParamInfo piPhone = accnt.PrmInfLst.PrmInfoList.First(x => ParameterType.PhoneNumber == x.Type);
            ParamInfo piCode = accnt.PrmInfLst.GetParamInfo(Parameter.UserCodesParamName);
            AccountParameter apPhone = accnt.GetAccountParameter(piPhone.Identifier);
            AccountParameter apCode = accnt.GetAccountParameter(piCode.Identifier);

            Assert.Equal(string.Empty, apPhone.ToString(1, piPhone, 1252, null));
            Assert.Equal(string.Empty, apCode.ToString(2, piCode, 1252, null));

            Assert.True(apPhone.FromString("0312345678", 1, piPhone, 1252, null));
            Assert.True(apCode.FromString("1234", 2, piCode, 1252, null));
            Assert.Equal("0312345678", apPhone.ToString(1, piPhone, 1252, null));
            Assert.Equal("1234", apCode.ToString(2, piCode, 1252, null));
        }

        [Fact]
        public void PanelData_RecordsFillAndUpdateTheList()
        {
            Account accnt = new Account(strVersionLine);
            AuthenticationInfo athntinf = new AuthenticationInfo();
            ParamInfo prminf1 = FindText(accnt, false);
            ParamInfo prminf2 = FindText(accnt, true);
            byte[] bRecord = Record(prminf1.Identifier, 0, "Alpha")
                .Concat(Record(prminf2.Identifier, 2, "Z2"))
                .Concat(new byte[] { (byte)prminf2.Identifier, (byte)((prminf2.Identifier | 0x8000) >> 8), 254, 3 })
                .ToArray();

            string str = Account.AccntParamListFromForceComRecord(bRecord, accnt.PrmInfLst, athntinf, out var list);
            Assert.Equal(string.Empty, str);
            Assert.Equal(accnt.PrmInfLst.PrmInfoList.Count, list.Count);
            accnt.ParamList = list;
            Assert.Equal("Alpha", accnt.GetAccountParameter(prminf1.Identifier).ToString(1, prminf1, 1252, null));
            Assert.Equal("Z2", accnt.GetAccountParameter(prminf2.Identifier).ToString(2, prminf2, 1252, null));
            Assert.Equal(string.Empty, accnt.GetAccountParameter(prminf2.Identifier).ToString(3, prminf2, 1252, null));

            Assert.Equal(string.Empty, Account.AccntParamDataFromForceComRecord(accnt.ParamList, Record(prminf1.Identifier, 0, "Beta"), accnt.PrmInfLst, athntinf));
            Assert.Equal("Beta", accnt.GetAccountParameter(prminf1.Identifier).ToString(1, prminf1, 1252, null));
            Assert.Equal("Z2", accnt.GetAccountParameter(prminf2.Identifier).ToString(2, prminf2, 1252, null));

            Assert.Equal("InternalError", Account.AccntParamListFromForceComRecord(new byte[0], accnt.PrmInfLst, athntinf, out list));
            Assert.Null(list);
            Assert.Equal("InvalidRecord", Account.AccntParamListFromForceComRecord(bRecord.Take(6).ToArray(), accnt.PrmInfLst, athntinf, out list));
            Assert.Null(list);
        }

        [Fact]
        public void Access_OwnComputerClearsStaleLocks_OtherComputerRefused()
        {
            User usr = SignUp();
            Account accnt = NewAccount("Ann", "Lee");

            accnt.AccntInfo.i32CurrentUserIndex = usr.i32Index;
            Assert.True(Account.Write(accnt, usr, strFile));

            usr = User.Read(strPassword, strFile);
            Assert.True(usr.SetAccess(strFile));
            Assert.Equal(-1, Account.GetAccountInfoList(usr, strFile).Single().i32CurrentUserIndex);

            usr.i32CurrentComputerIndex = 7;
            Assert.True(User.Write(usr, strFile));
            Assert.False(User.Read(strPassword, strFile).SetAccess(strFile));
        }

        [Fact]
        public void File_WithBadMD5OrSignature_IsRefused()
        {
            User usr = SignUp();
            Assert.True(Account.Write(NewAccount("Ann", "Lee"), usr, strFile));

            foreach (int i32Offset in new[] { 1000, 0 })
            {
                byte[] bArr = File.ReadAllBytes(strFile);

                bArr[i32Offset] ^= 0x55;
                File.WriteAllBytes(strFile, bArr);

                Assert.Null(User.Read(strPassword, strFile));
                Assert.Empty(Account.GetAccountInfoList(usr, strFile));
                Assert.Null(Account.Read(0, usr, strFile));

                bArr[i32Offset] ^= 0x55;
                File.WriteAllBytes(strFile, bArr);
            }

            // a file that is not an account file is refused and left as it was
            string strOther = Path.Combine(strFolder, "Other.bin");
            File.WriteAllBytes(strOther, new byte[4096]);
            Assert.Null(User.Read(strPassword, strOther));
            Assert.Equal(new byte[4096], File.ReadAllBytes(strOther));
        }

        [Fact]
        public void File_OfOlderVersion_IsUpgradedWithoutItsClearedSlots()
        {
            User usr = SignUp();
            Assert.True(Account.Write(NewAccount("Ann", "Lee"), usr, strFile));
            Assert.True(Account.Write(NewAccount("Bob", "Ray"), usr, strFile));
            Assert.True(Account.Write(NewAccount("Cy", "Dee"), usr, strFile));
            Assert.True(Account.Remove(1, usr, strFile));

            // Version 0x01000000 at offset 16, and the MD5 of the rest as that version wrote it.
            using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite))
            {
                fstrm.Seek(16, SeekOrigin.Begin);
                fstrm.Write(BitConverter.GetBytes(0x01000000u), 0, 4);
                AccountFileHeader.WriteMD5(fstrm);
            }

            usr = User.Read(strPassword, strFile);

            Assert.Equal(0, usr.i32Index);
            Assert.Equal(0x01000001u, BitConverter.ToUInt32(File.ReadAllBytes(strFile), 16));
            Assert.Equal(i32AccountTableOffset + 2 * i32SlotSize, new FileInfo(strFile).Length);
            Assert.Equal(new[] { "Ann", "Cy" }, Account.GetAccountInfoList(usr, strFile).Select(x => x.strFirstName));
            Assert.Equal("Dee", Account.Read(1, usr, strFile).AccntInfo.strLastName);
        }

        [Fact]
        public void AdminPasswordChange_RekeysEveryAccount()
        {
            User usr = SignUp();
            Assert.True(Account.Write(NewAccount("Ann", "Lee"), usr, strFile));
            Assert.True(Account.Write(NewAccount("Bob", "Ray"), usr, strFile));

            Assert.True(usr.SetAdminPassword(strPassword, "Other#2", strFile));

            usr = User.Read("Other#2", strFile);
            Assert.Equal(0, usr.i32Index);
            Assert.Equal(new[] { "Lee", "Ray" }, Enumerable.Range(0, 2).Select(i => Account.Read(i, usr, strFile).AccntInfo.strLastName));
        }
    }
}
