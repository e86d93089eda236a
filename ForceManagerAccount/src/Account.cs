using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using ForceParameter;

namespace ForceManagerAccount
{
    /// <summary>
    /// Represents a customer account of the account file: its details, its parameters and its log.
    /// </summary>
    public sealed class Account
    {
        public AccountInfo AccntInfo;

        public List<AccountParameter> ParamList;

        [XmlIgnore]
        public ParamInfoList PrmInfLst;

        public List<string> LogList;

        private const int i32AccountTableOffset = 24727;

        private const int i32SlotSize = 501504;

        /// <summary>
        /// The parameter list and the log follow the 16-byte key and the AccountInfo record of a slot.
        /// </summary>
        private const int i32DataOffset = 16 + AccountInfo.i32RecordSize;

        /// <summary>
        /// Size of the encrypted parameter list and log; with its 16-byte vector it fills the slot to its end.
        /// </summary>
        private const int i32DataSize = i32SlotSize - i32DataOffset - 16;

        private const int i32LogOffset = (int)DataSize.AccountParamList;

        private const int i32LogLineSize = 160;

        private const int i32LogLineCount = (int)DataSize.AccountLog / i32LogLineSize;

        private const int i32LogCountOffset = i32LogOffset + (int)DataSize.AccountLog;

        private const string strParamFile = "ForceParam.xml";

        /// <summary>
        /// Creates an empty account with the parameter descriptions of the program folder.
        /// </summary>
        public Account()
        {
            AccntInfo = new AccountInfo();
            ParamList = new List<AccountParameter>();
            LogList = new List<string>();
            PrmInfLst = ParamInfoList.Read(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), strParamFile));
        }

        /// <summary>
        /// Creates a new account of a panel version with one default entry per parameter.
        /// </summary>
        public Account(string strVersionLine) : this()
        {
            AccntInfo.strVersionLine = strVersionLine;

            ResetAccntParamListData(ref ParamList, PrmInfLst);
        }

        /// <summary>
        /// Returns the entry of a parameter held in the list, null if there is none.
        /// </summary>
        public AccountParameter GetAccountParameter(ushort wIdentifier)
        {
            return ParamList.Find(accntprm => accntprm.Identifier == wIdentifier);
        }

        /// <summary>
        /// Replaces the entry with the same identifier, or adds it.
        /// </summary>
        public void SetAccountParameter(AccountParameter accntprm)
        {
            int i32Index = ParamList.FindIndex(x => x.Identifier == accntprm.Identifier);

            if (-1 == i32Index)
            {
                ParamList.Add(accntprm);
            }
            else
            {
                ParamList[i32Index] = accntprm;
            }
        }

        /// <summary>
        /// Returns the number of account slots in an account file, used or cleared.
        /// </summary>
        public static int GetAccountNumber(FileStream fstrm)
        {
            if (null == fstrm)
            {
                throw new ArgumentNullException();
            }

            if (i32AccountTableOffset > fstrm.Length)
            {
                return 0;
            }

            return (int)((fstrm.Length - i32AccountTableOffset) / i32SlotSize);
        }

        /// <summary>
        /// Reads the details of every account of an account file; an empty list if the file can't be read.
        /// </summary>
        public static List<AccountInfo> GetAccountInfoList(User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return GetAccountInfoList(usr, fstrm);
                }
            }
            catch
            {
                return new List<AccountInfo>();
            }
        }

        /// <summary>
        /// Reads the details of every account of an account file, skipping cleared slots.
        /// </summary>
        public static List<AccountInfo> GetAccountInfoList(User usr, FileStream fstrm)
        {
            int i32Index = 0x00000000;
            int i32Count = 0x00000000;
            AccountInfo accntinf = null;
            List<AccountInfo> list = new List<AccountInfo>();

            if (null == usr || null == fstrm)
            {
                throw new ArgumentNullException();
            }

            if (false == AccountFileHeader.IsFileValid(fstrm))
            {
                return list;
            }

            i32Count = GetAccountNumber(fstrm);

            for (i32Index = 0x00000000; i32Index < i32Count; i32Index++)
            {
                accntinf = AccountInfo.Read(i32Index, usr, fstrm);

                if (null != accntinf)
                {
                    list.Add(accntinf);
                }
            }

            return list;
        }

        /// <summary>
        /// Reads an account from an account file; null on failure.
        /// </summary>
        public static Account Read(int i32AccntIndex, User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return Read(i32AccntIndex, usr, fstrm);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads an account from an account file; null if its slot is cleared or the file is not valid.
        /// </summary>
        public static Account Read(int i32AccntIndex, User usr, FileStream fstrm)
        {
            byte[] bArr = null;
            byte[] bIV = null;
            byte[] bKey = null;
            AccountInfo accntinf = null;
            Account accnt = null;

            try
            {
                // Checks the index, the file and the header, and reads the details of the account.
                accntinf = AccountInfo.Read(i32AccntIndex, usr, fstrm);

                if (null == accntinf)
                {
                    return null;
                }

                accnt = new Account(accntinf.strVersionLine);
                accnt.AccntInfo = accntinf;

                bIV = new byte[16];

                fstrm.Seek(i32AccountTableOffset + (long)i32AccntIndex * i32SlotSize + i32DataOffset, SeekOrigin.Begin);
                fstrm.Read(bIV, 0x00000000, bIV.Length);

                // A slot that only AccountInfo wrote holds no parameters and no log yet.
                if (false == bIV.IsCleared(0x00000000, bIV.Length))
                {
                    bArr = new byte[i32DataSize];
                    bKey = usr.GetEncryptionKey();

                    fstrm.Read(bArr, 0x00000000, bArr.Length);

                    ForceManagerData.AESCrypt(bArr, 0x00000000, bArr.Length, bKey, bIV, 16, false);

                    accnt.DataFromByteArray(bArr);
                }
            }
            catch
            {
                accnt = null;

                throw;
            }
            finally
            {
                bArr = null;
                bIV = null;
                bKey = null;
            }

            return accnt;
        }

        /// <summary>
        /// Writes an account to an account file.
        /// </summary>
        public static bool Write(Account accnt, User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return Write(accnt, usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes an account to an account file; a new account (index -1) takes the first cleared slot or a new one
        /// at the end of the file, and its index is written back into it.
        /// </summary>
        public static bool Write(Account accnt, User usr, FileStream fstrm)
        {
            int i32Index = 0x00000000;
            int i32Count = 0x00000000;
            byte[] bArr = null;
            byte[] bIV = null;
            byte[] bKey = null;

            if (null == accnt || null == accnt.AccntInfo || null == usr || null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (false == AccountFileHeader.IsFileValid(fstrm))
                {
                    return false;
                }

                // Serialized first, so that a list too long for its slot leaves the file untouched.
                bArr = accnt.DataToByteArray();
                bIV = new byte[16];

                if ((int)AccountIndex.NotExist == accnt.AccntInfo.i32Index)
                {
                    i32Count = GetAccountNumber(fstrm);

                    for (i32Index = 0x00000000; i32Index < i32Count; i32Index++)
                    {
                        fstrm.Seek(i32AccountTableOffset + (long)i32Index * i32SlotSize, SeekOrigin.Begin);
                        fstrm.Read(bIV, 0x00000000, bIV.Length);

                        if (true == bIV.IsCleared(0x00000000, bIV.Length))
                        {
                            break;
                        }
                    }

                    if ((int)AccountIndex.MaxValue < i32Index)
                    {
                        return false;
                    }

                    accnt.AccntInfo.i32Index = i32Index;
                }

                if (false == AccountInfo.Write(accnt.AccntInfo, usr, fstrm))
                {
                    return false;
                }

                // Produces cryptographically strong random bytes as an initialization vector, as for every other record.
                ForceManagerDataExtension.FillRandomNonZero(bIV);

                bKey = usr.GetEncryptionKey();

                ForceManagerData.AESCrypt(bArr, 0x00000000, bArr.Length, bKey, bIV, 16, true);

                // The vector and the encrypted parameters and log fill the slot to its full length.
                fstrm.Seek(i32AccountTableOffset + (long)accnt.AccntInfo.i32Index * i32SlotSize + i32DataOffset, SeekOrigin.Begin);
                fstrm.Write(bIV, 0x00000000, bIV.Length);
                fstrm.Write(bArr, 0x00000000, bArr.Length);

                AccountFileHeader.WriteMD5(fstrm);
            }
            catch
            {
                throw;
            }
            finally
            {
                bArr = null;
                bIV = null;
                bKey = null;
            }

            return true;
        }

        /// <summary>
        /// Clears the slot of an account in an account file.
        /// </summary>
        public static bool Remove(int i32AccntIndex, User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // Only a slot that holds an account of this file, readable by the user, is cleared.
                    if (null == AccountInfo.Read(i32AccntIndex, usr, fstrm))
                    {
                        return false;
                    }

                    fstrm.Seek(i32AccountTableOffset + (long)i32AccntIndex * i32SlotSize, SeekOrigin.Begin);
                    fstrm.Write(new byte[i32SlotSize], 0x00000000, i32SlotSize);

                    AccountFileHeader.WriteMD5(fstrm);
                }
            }
            catch
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Replaces a parameter list with one entry per parameter description, its value cleared.
        /// </summary>
        public static void ResetAccntParamListData(ref List<AccountParameter> lstAccntParam, ParamInfoList prminflst)
        {
            if (null == prminflst)
            {
                throw new ArgumentNullException();
            }

            lstAccntParam = new List<AccountParameter>();

            foreach (ParamInfo prminf in prminflst.PrmInfoList)
            {
                byte[] bData = new byte[prminf.Length * Math.Max(1, (int)prminf.Order)];

                // Phone numbers and BCD numbers (codes) end at an F nibble: their empty value is 0xFF.
                if (ParameterType.PhoneNumber == prminf.Type || ParameterType.BCDNumber == prminf.Type)
                {
                    bData = Enumerable.Repeat((byte)0xFF, bData.Length).ToArray();
                }

                lstAccntParam.Add(new AccountParameter() { Identifier = prminf.Identifier, Data = bData });
            }
        }

        /// <summary>
        /// Builds a parameter list from the records read from a panel; returns an empty string, or the key of the error.
        /// </summary>
        public static string AccntParamListFromForceComRecord(byte[] bRecord, ParamInfoList prminflst, AuthenticationInfo athntinf, out List<AccountParameter> lstAccntParam)
        {
            string str = string.Empty;
            List<AccountParameter> list = null;

            lstAccntParam = null;

            if (null == bRecord || 0 == bRecord.Length || null == prminflst)
            {
                return "InternalError";
            }

            ResetAccntParamListData(ref list, prminflst);

            str = AccntParamDataFromForceComRecord(list, bRecord, prminflst, athntinf);

            if (0 == str.Length)
            {
                lstAccntParam = list;
            }

            return str;
        }

        /// <summary>
        /// Updates the entries of a parameter list with the records read from a panel; returns an empty string, or the
        /// key of the error. Each record is: identifier (bit 15 set when an order follows), length, order, value.
        /// </summary>
        public static string AccntParamDataFromForceComRecord(List<AccountParameter> lstAccntParam, byte[] bRecord, ParamInfoList prminflst, AuthenticationInfo athntinf)
        {
            int i32Index = 0x00000000;
            int i32Offset = 0x00000000;
            ushort wIdentifier = 0x0000;
            byte bLength = 0x00;
            byte bOrder = 0x00;
            byte[] bData = null;
            ParamInfo prminf = null;
            AccountParameter accntprm = null;

            if (null == lstAccntParam || null == bRecord || 0 == bRecord.Length || null == prminflst)
            {
                return "InternalError";
            }

            while (i32Index < bRecord.Length)
            {
                if (i32Index + Parameter.wRecordOrderOffset > bRecord.Length)
                {
                    return "InvalidRecord";
                }

                wIdentifier = BitConverter.ToUInt16(bRecord, i32Index + Parameter.wRecordIdentifierOffset);
                bLength = bRecord[i32Index + Parameter.wRecordLengthOffset];
                bOrder = 1;

                if (Parameter.RecordOrderMask == (wIdentifier & Parameter.RecordOrderMask))
                {
                    if (i32Index + Parameter.wRecordValueOffset > bRecord.Length)
                    {
                        return "InvalidRecord";
                    }

                    bOrder = bRecord[i32Index + Parameter.wRecordOrderOffset];
                    i32Index += Parameter.wRecordValueOffset;
                }
                else
                {
                    i32Index += Parameter.wRecordOrderOffset;
                }

                // A reserved record (empty, access denied, not supported or without order) carries no value.
                if ((byte)ParameterLength.Empty == bLength || (byte)ParameterLength.AccessDenied == bLength || (byte)ParameterLength.NotSupported == bLength || (byte)ParameterOrder.NotExist == bOrder)
                {
                    continue;
                }

                prminf = prminflst.GetParamInfo((ushort)(wIdentifier & (Parameter.AreaMask | Parameter.RecordIdentifierMask)));

                if (null == prminf || Math.Max(1, (int)prminf.Order) < bOrder || prminf.Length < bLength || i32Index + bLength > bRecord.Length)
                {
                    return "InvalidRecord";
                }

                accntprm = lstAccntParam.Find(x => x.Identifier == prminf.Identifier);

                if (null == accntprm)
                {
                    accntprm = new AccountParameter() { Identifier = prminf.Identifier };
                    lstAccntParam.Add(accntprm);
                }

                i32Offset = (bOrder - 1) * prminf.Length;

                if (null == accntprm.Data || accntprm.Data.Length < i32Offset + prminf.Length)
                {
                    bData = accntprm.Data ?? new byte[0];
                    Array.Resize(ref bData, prminf.Length * Math.Max(1, (int)prminf.Order));
                    accntprm.Data = bData;
                }

                Array.Clear(accntprm.Data, i32Offset, prminf.Length);
                Buffer.BlockCopy(bRecord, i32Index, accntprm.Data, i32Offset, bLength);

                i32Index += bLength;
            }

            return string.Empty;
        }

        /// <summary>
        /// Serializes the parameter list and the log into the plain data that follows the AccountInfo record:
        /// [identifier, size, value] entries ended by identifier 0, then the log lines, then the number of log lines.
        /// </summary>
        private byte[] DataToByteArray()
        {
            int i32Index = 0x00000000;
            int i32Count = 0x00000000;
            string strLine = string.Empty;
            byte[] bArr = new byte[i32DataSize];

            foreach (AccountParameter accntprm in ParamList)
            {
                if ((ushort)ParameterIdentifier.NotExist == accntprm.Identifier || null == accntprm.Data)
                {
                    continue;
                }

                if (i32Index + 4 + accntprm.Data.Length > i32LogOffset)
                {
                    throw new ArgumentOutOfRangeException();
                }

                Buffer.BlockCopy(BitConverter.GetBytes(accntprm.Identifier), 0x00000000, bArr, i32Index, 2);
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)accntprm.Data.Length), 0x00000000, bArr, i32Index + 2, 2);
                Buffer.BlockCopy(accntprm.Data, 0x00000000, bArr, i32Index + 4, accntprm.Data.Length);

                i32Index += 4 + accntprm.Data.Length;
            }

            // A line keeps its first 80 characters.
            i32Count = Math.Min(LogList.Count, i32LogLineCount);

            for (i32Index = 0x00000000; i32Index < i32Count; i32Index++)
            {
                strLine = LogList[i32Index] ?? string.Empty;
                strLine = strLine.Substring(0, Math.Min(strLine.Length, i32LogLineSize / 2));

                Buffer.BlockCopy(Encoding.Unicode.GetBytes(strLine), 0x00000000, bArr, i32LogOffset + i32Index * i32LogLineSize, strLine.Length * 2);
            }

            Buffer.BlockCopy(BitConverter.GetBytes(i32Count), 0x00000000, bArr, i32LogCountOffset, 4);

            return bArr;
        }

        /// <summary>
        /// Deserializes the parameter list and the log from the plain data that follows the AccountInfo record.
        /// </summary>
        private void DataFromByteArray(byte[] bArr)
        {
            int i32Index = 0x00000000;
            int i32Count = 0x00000000;
            int i32Size = 0x00000000;
            ushort wIdentifier = 0x0000;
            AccountParameter accntprm = null;

            while (i32Index + 4 <= i32LogOffset)
            {
                wIdentifier = BitConverter.ToUInt16(bArr, i32Index);
                i32Size = BitConverter.ToUInt16(bArr, i32Index + 2);

                if ((ushort)ParameterIdentifier.NotExist == wIdentifier || i32Index + 4 + i32Size > i32LogOffset)
                {
                    break;
                }

                accntprm = new AccountParameter() { Identifier = wIdentifier, Data = new byte[i32Size] };
                Buffer.BlockCopy(bArr, i32Index + 4, accntprm.Data, 0x00000000, i32Size);

                SetAccountParameter(accntprm);

                i32Index += 4 + i32Size;
            }

            LogList.Clear();

            i32Count = Math.Min(BitConverter.ToInt32(bArr, i32LogCountOffset), i32LogLineCount);

            for (i32Index = 0x00000000; i32Index < i32Count; i32Index++)
            {
                LogList.Add(bArr.ToUnicodeString(i32LogOffset + i32Index * i32LogLineSize, i32LogLineSize));
            }
        }
    }
}
