using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace ForceManagerAccount
{
    public sealed class User
    {
        private string strAdminPassword = String.Empty;
        public int i32Index = (int)UserIndex.NotExist;
        public string strName = String.Empty;
        private string strPassword = String.Empty;
        public uint dwPermissions;
        public int i32CurrentComputerIndex = (int)ComputerIndex.NotExist;

        public const int i32UserTableOffset = 14119;
        public const int i32RecordSize = (int)DataSize.Name * 2 +
            (int)DataSize.Password * 2 + (int)DataSize.Permission + (int)DataSize.Index + i32AlignmentSize;
        private const int i32AlignmentSize = 8;
        public const int i32AuthenticationSize = 64;
        private const string strMarker = "__ForceManager__";

        #region Byte Array Conversion Routine

        public byte[] AuthenticationToByteArray()
        {
            int i32Temp = (int)ByteOffset.Zero;
            byte[] bArr = new byte[(int)User.i32AuthenticationSize];
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(User.strMarker), (int)ByteOffset.Zero, bArr,
                i32Temp, User.strMarker.Length * 2);
            i32Temp += User.strMarker.Length * 2;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(this.strAdminPassword), (int)ByteOffset.Zero,
                bArr, i32Temp, this.strAdminPassword.Length * 2);

            return bArr;
        }

        public bool AuthenticationFromByteArray(byte[] bArr, int i32Index)
        {
            if (bArr == null || User.i32AuthenticationSize > bArr.Length - i32Index ||
                !String.Equals(User.strMarker, Encoding.Unicode.GetString(bArr, (int)i32Index,
                User.strMarker.Length * 2)))
            {
                return false;
            }

            i32Index += User.strMarker.Length * 2;
            this.strAdminPassword = bArr.ToUnicodeString((int)i32Index,
                (int)DataSize.Password * 2);

            return true;
        }

        public byte[] ToByteArray()
        {
            int i32Temp = (int)ByteOffset.Zero;
            byte[] bArr = new byte[(int)User.i32RecordSize];
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(this.strName), (int)ByteOffset.Zero, bArr,
                i32Temp, this.strName.Length * 2);
            i32Temp += (int)User.i32AuthenticationSize;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(this.strPassword), (int)ByteOffset.Zero,
                bArr, i32Temp, this.strPassword.Length * 2);
            i32Temp += (int)DataSize.Password * 2;
            Buffer.BlockCopy(BitConverter.GetBytes(this.dwPermissions), (int)ByteOffset.Zero,
                bArr, i32Temp, (int)DataSize.Permission);
            i32Temp += (int)DataSize.Permission;
            Buffer.BlockCopy(BitConverter.GetBytes(this.i32CurrentComputerIndex), (int)ByteOffset.Zero,
                bArr, i32Temp, (int)DataSize.Index);

            return bArr;
        }

        public bool FromByteArray(byte[] bArr, int i32Index)
        {
            if (bArr == null || User.i32RecordSize > bArr.Length - i32Index)
            {
                return false;
            }

            this.strName = bArr.ToUnicodeString((int)i32Index, (int)User.i32AuthenticationSize);
            i32Index += (int)User.i32AuthenticationSize;
            this.strPassword = bArr.ToUnicodeString((int)i32Index, (int)DataSize.Password * 2);
            i32Index += (int)DataSize.Password * 2;
            this.dwPermissions = BitConverter.ToUInt32(bArr, (int)i32Index);
            i32Index += (int)DataSize.Permission;
            this.i32CurrentComputerIndex = BitConverter.ToInt32(bArr, (int)i32Index);

            return true;
        }

        #endregion

        public bool SetPassword(string strOldPassword, string strNewPassword, string strFile)
        {
            if ((int)UserIndex.MinValue > this.i32Index || (int)UserIndex.MaxValue < this.i32Index ||
                String.IsNullOrEmpty(strNewPassword) || !String.Equals(this.strPassword, strOldPassword) ||
                String.Equals(this.strPassword, strNewPassword))
            {
                return false;
            }

            this.strPassword = strNewPassword;

            return User.Write(this, strFile);
        }

        public bool SetAdminPassword(string strOldAdminPassword, string strNewAdminPassword,
            string strFile)
        {
            if (this.i32Index != (int)UserIndex.Admin || this.dwPermissions != (uint)UserPermissions.Admin ||
                String.IsNullOrEmpty(strNewAdminPassword) || String.Equals(this.strAdminPassword,
                strNewAdminPassword) || !String.Equals(this.strAdminPassword, strOldAdminPassword) ||
                !String.Equals(this.strPassword, strOldAdminPassword))
            {
                return false;
            }

            this.strAdminPassword = strNewAdminPassword;

            return User.Write(this, strFile);
        }

        public byte[] GetEncryptionKey()
        {
            if ((int)UserIndex.NotExist == this.i32Index)
            {
                return null;
            }

            return this.strAdminPassword.MD5Hash();
        }

        public bool SetAccess(string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite,
                    FileShare.None))
                {
                    return this.SetAccess(fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        public bool SetAccess(System.IO.FileStream fstrm)
        {
            int i32ComputerIndex;
            List<AccountInfo> list;

            if (fstrm == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                i32ComputerIndex = Computer.GetRegisteredIndex(this, fstrm);

                if ((int)ComputerIndex.NotExist == this.i32CurrentComputerIndex)
                {
                    this.i32CurrentComputerIndex = i32ComputerIndex;

                    return User.Write(this, fstrm);
                }

                if (i32ComputerIndex != this.i32CurrentComputerIndex)
                {
                    return false;
                }

                if (0 < Account.GetAccountNumber(fstrm))
                {
                    list = Account.GetAccountInfoList(this, fstrm);

                    if (list == null)
                    {
                        return true;
                    }

                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].i32CurrentUserIndex == this.i32Index)
                        {
                            list[i].i32CurrentUserIndex = (int)UserIndex.NotExist;
                            AccountInfo.Write(list[i], this, fstrm);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return true;
        }

        public bool ResetAccess(string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite,
                    FileShare.None))
                {
                    return this.ResetAccess(fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        public bool ResetAccess(FileStream fstrm)
        {
            if (fstrm == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                this.i32CurrentComputerIndex = (int)ComputerIndex.NotExist;

                return User.Write(this, fstrm);
            }
            catch
            {
                throw;
            }
        }

        public static bool ResetAllUserAccess(User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite,
                    FileShare.None))
                {
                    return User.ResetAllUserAccess(usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        public static bool ResetAllUserAccess(User usr, FileStream fstrm)
        {
            int i;
            byte[] bArr1 = null, bArr2 = null, bArr3 = null;
            User usrTemp = null;
            List<AccountInfo> list = null;

            if (fstrm == null || !AccountFileHeader.IsFileValid(fstrm) ||
                (int)UserIndex.Admin != usr.i32Index)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                bArr1 = new byte[(int)User.i32RecordSize];
                bArr2 = new byte[(int)DataSize.EncryptionBlock];
                bArr3 = usr.strAdminPassword.MD5Hash();
                usrTemp = new User();
                usrTemp.strAdminPassword = usr.strAdminPassword;

                for (i = (int)UserIndex.MinValue; i <= (int)UserIndex.MaxValue; i++)
                {
                    fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                        User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);

                    fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                    if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                    {
                        continue;
                    }

                    fstrm.Seek((int)User.i32AuthenticationSize, SeekOrigin.Current);
                    fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                    if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                    {
                        fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                            User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);
                        fstrm.Write(bArr2, (int)ByteOffset.Zero, bArr2.Length);
                        AccountFileHeader.WriteMD5(fstrm);

                        continue;
                    }

                    fstrm.Read(bArr1, (int)ByteOffset.Zero, bArr1.Length);
                    ForceManagerData.AESCrypt(bArr1, (int)ByteOffset.Zero, bArr1.Length, bArr3, bArr2,
                        (int)DataSize.EncryptionBlock, false);
                    usrTemp.FromByteArray(bArr1, (int)ByteOffset.Zero);
                    usrTemp.i32Index = i;

                    if ((int)ComputerIndex.NotExist != usrTemp.i32CurrentComputerIndex)
                    {
                        usrTemp.i32CurrentComputerIndex = (int)ComputerIndex.NotExist;
                        User.Write(usrTemp, fstrm);
                    }
                }

                list = Account.GetAccountInfoList(usr, fstrm);

                if (list == null || list.Count == 0)
                {
                    return true;
                }

                for (i = 0; i < list.Count; i++)
                {
                    if ((int)UserIndex.NotExist != list[i].i32CurrentUserIndex)
                    {
                        list[i].i32CurrentUserIndex = (int)UserIndex.NotExist;
                        AccountInfo.Write(list[i], usr, fstrm);
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                bArr1 = null;
                bArr2 = null;
                bArr3 = null;
                usrTemp = null;
                list = null;
            }

            return true;
        }

        public static User Read(string strUserPassword, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite,
                    FileShare.None))
                {
                    return User.Read(strUserPassword, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        public static User Read(string strUserPassword, FileStream fstrm)
        {
            int i;
            byte[] bArr1 = null, bArr2 = null, bArr3 = null;
            User usr = null;

            if (fstrm == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (!AccountFileHeader.IsFileValid(fstrm))
                {
                    return null;
                }

                usr = new User();
                bArr1 = new byte[(int)User.i32AuthenticationSize];
                bArr2 = new byte[(int)DataSize.EncryptionBlock];
                bArr3 = strUserPassword.MD5Hash();

                for (i = (int)UserIndex.Admin; i <= (int)UserIndex.MaxValue; i++)
                {
                    fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                        User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);

                    fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                    if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                    {
                        continue;
                    }

                    fstrm.Read(bArr1, (int)ByteOffset.Zero, bArr1.Length);
                    ForceManagerData.AESCrypt(bArr1, (int)ByteOffset.Zero, bArr1.Length, bArr3, bArr2,
                        (int)DataSize.EncryptionBlock, false);

                    if (usr.AuthenticationFromByteArray(bArr1, (int)ByteOffset.Zero))
                    {
                        fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                        if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                        {
                            fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                                User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);
                            fstrm.Write(bArr2, (int)ByteOffset.Zero, bArr2.Length);
                            AccountFileHeader.WriteMD5(fstrm);

                            break;
                        }

                        bArr3 = usr.strAdminPassword.MD5Hash();
                        bArr1 = new byte[(int)User.i32RecordSize];

                        fstrm.Read(bArr1, (int)ByteOffset.Zero, bArr1.Length);
                        ForceManagerData.AESCrypt(bArr1, (int)ByteOffset.Zero, bArr1.Length, bArr3, bArr2,
                            (int)DataSize.EncryptionBlock, false);
                        usr.FromByteArray(bArr1, (int)ByteOffset.Zero);
                        usr.i32Index = i;

                        break;
                    }
                }
            }
            catch
            {
                usr = null;
                throw;
            }
            finally
            {
                bArr1 = null;
                bArr2 = null;
                bArr3 = null;
            }

            return usr;
        }

        public static bool Write(User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.OpenOrCreate, FileAccess.ReadWrite,
                    FileShare.None))
                {
                    return User.Write(usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        public static bool Write(User usr, FileStream fstrm)
        {
            int i, j;
            string strTemp = String.Empty;
            byte[] bArr1 = null, bArr2 = null, bArr3 = null;
            User usrTemp = null;
            Account act = null;

            if (usr == null || fstrm == null || (0L == fstrm.Length &&
                (int)UserIndex.Admin != usr.i32Index))
            {
                throw new ArgumentOutOfRangeException();
            }

            if ((int)UserIndex.Admin == usr.i32Index)
            {
                if (0L == fstrm.Length)
                {
                    usr.strPassword = usr.strAdminPassword;

                    try
                    {
                        AccountFileHeader.Write(new AccountFileHeader(), fstrm);
                        Computer.Write(Computer.GetCurrentComputer(), usr, fstrm);
                        Settings.Write(new Settings(), usr, fstrm);
                    }
                    catch
                    {
                        throw;
                    }
                }
                else if (!String.Equals(usr.strPassword, usr.strAdminPassword))
                {
                    strTemp = usr.strPassword;
                    usr.strPassword = usr.strAdminPassword; // Reset Password as Administrator      
                }
            }

            try
            {
                bArr2 = new byte[(int)DataSize.EncryptionBlock];

                if ((int)UserIndex.NotExist == usr.i32Index)
                {
                    for (i = (int)UserIndex.MinValue; i <= (int)UserIndex.MaxValue; i++)
                    {
                        fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                            User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);

                        fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                        if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                        {
                            usr.i32Index = i;

                            break;
                        }
                    }

                    if ((int)UserIndex.NotExist == usr.i32Index)
                    {
                        return false;
                    }
                }

                // Encrypt user authentication.
                bArr2.FillRandomNonZero();
                bArr1 = usr.AuthenticationToByteArray();
                bArr3 = usr.strPassword.MD5Hash();
                ForceManagerData.AESCrypt(bArr1, (int)ByteOffset.Zero, bArr1.Length, bArr3, bArr2,
                    (int)DataSize.EncryptionBlock, true);
                fstrm.Seek((int)(User.i32UserTableOffset + usr.i32Index * ((int)DataSize.EncryptionBlock * 2 +
                        User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);
                fstrm.Write(bArr2, (int)ByteOffset.Zero, bArr2.Length);
                fstrm.Write(bArr1, (int)ByteOffset.Zero, bArr1.Length);

                // Encrypt user data.
                bArr2.FillRandomNonZero();
                bArr1 = usr.ToByteArray();
                bArr3 = usr.strAdminPassword.MD5Hash();
                ForceManagerData.AESCrypt(bArr1, (int)ByteOffset.Zero, bArr1.Length, bArr3, bArr2,
                    (int)DataSize.EncryptionBlock, true);
                fstrm.Write(bArr2, (int)ByteOffset.Zero, bArr2.Length);
                fstrm.Write(bArr1, (int)ByteOffset.Zero, bArr1.Length);

                if (strTemp.Length != 0) // rewrite all data with new Administrator password
                {
                    usrTemp = new User();
                    usrTemp.strAdminPassword = usr.strAdminPassword;
                    bArr1 = new byte[User.i32RecordSize];

                    for (i = (int)UserIndex.MinValue; i <= (int)UserIndex.MaxValue; i++)
                    {
                        fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                            User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);

                        fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                        if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                        {
                            continue;
                        }

                        fstrm.Seek((int)User.i32AuthenticationSize, SeekOrigin.Current);
                        fstrm.Read(bArr2, (int)ByteOffset.Zero, bArr2.Length);

                        if (bArr2.IsCleared((int)ByteOffset.Zero, bArr2.Length))
                        {
                            fstrm.Seek((int)(User.i32UserTableOffset + i * ((int)DataSize.EncryptionBlock * 2 +
                                User.i32AuthenticationSize + User.i32RecordSize)), SeekOrigin.Begin);
                            fstrm.Write(bArr2, (int)ByteOffset.Zero, bArr2.Length);
                            continue;
                        }

                        fstrm.Read(bArr1, (int)ByteOffset.Zero, bArr1.Length);
                        bArr3 = strTemp.MD5Hash(); // decrypt with the old password first
                        ForceManagerData.AESCrypt(bArr1, (int)ByteOffset.Zero, User.i32RecordSize, bArr3,
                            bArr2, (int)DataSize.EncryptionBlock, false);
                        usrTemp.FromByteArray(bArr1, (int)ByteOffset.Zero);
                        usrTemp.i32Index = i;
                        User.Write(usrTemp, fstrm);
                    }

                    usrTemp.i32Index = (int)UserIndex.Admin;
                    usrTemp.strAdminPassword = strTemp;
                    usrTemp.strName = usr.strName;
                    usrTemp.strPassword = strTemp;
                    usrTemp.dwPermissions = (uint)UserPermissions.Admin;

                    AccountFileHeader.WriteMD5(fstrm); // the accounts are read through the header check

                    i = Account.GetAccountNumber(fstrm); // account file number

                    for (j = 0; j < i; j++)
                    {
                        act = Account.Read(j, usrTemp, fstrm); // read with the old password

                        if (act != null && (int)AccountIndex.NotExist != act.AccntInfo.i32Index)
                        {
                            Account.Write(act, usr, fstrm);
                        }
                    }
                }

                AccountFileHeader.WriteMD5(fstrm);
            }
            catch
            {
                throw;
            }
            finally
            {
                bArr1 = null;
                bArr2 = null;
                bArr3 = null;
                usrTemp = null;
                act = null;
            }

            return true;
        }
    }

    public enum AccountIndex
    {
        NotExist = -1,
        MinValue = 0,
        MaxValue = 9999
    }

    public delegate string[] CompletionRoutine(int i32);

    public enum ComputerIndex
    {
        NotExist = -1,
        MinValue = 0,
        MaxValue = 49
    }

    enum ByteOffset
    {
        Zero = 0
    }

    enum DataSize
    {
        UserAccess = 7,
        MD5 = 16,
        GUID = 16,
        EncryptionKey = 16,
        EncryptionBlock = 16,
        InitVector = 16,
        AccountFileVersion = 4,
        Permission = 4,
        Index = 4,
        MachineName = 16,
        BIOSSerialNumber = 64,
        ProcessorId = 16,
        VolumeSerialNumber = 11,
        MACAddress = 17,
        Name = 32,
        Password = 16,
        VersionLine = 51,
        PanelID = 16,
        RemoteCode = 16,
        InstallerCode = 16,
        QWord = 8,
        GeneralOptions = 8,
        CommSettings = 34,
        Word = 2,
        NetworkPort = 2,
        ModemSettings = 34,
        ModemInit = 90,
        Boolean = 1,
        DateTime = 8,
        NetworkAddress = 128,
        LocalSettings = 34,
        PhoneNumber = 32,
        CustomFieldName = 16,
        PairIdentifier = 80,
        AccountField = 32,
        AccountNotes = 128,
        AccountParamList = 65536,
        AccountLog = 163840,
        AccountImage = 204800
    }

    public enum UserIndex
    {
        NotExist = -1,
        Admin = 0,
        MinValue = 1,
        MaxValue = 50
    }

    [Flags]
    enum UserPermissions : uint
    {
        None = 0,
        Read = 1,
        Write = 2,
        Operation = 4,
        Full = 0x7FFFFFFF,
        Admin = 0xFFFFFFFF
    }
}
