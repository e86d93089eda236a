/*
 * Stores an application log as a text file in the application directory with one encrypted line
 * per record. Each record is written as its text form (index, timestamp, user name and text,
 * separated by four spaces), encrypted with the key from the user manager, and stored as Base64.
 * Reading reverses this: it decodes and decrypts each line, then parses it with FromString. Write
 * gives each new record the last stored index plus one, so indexes rise in file order.
 */
using ForceManagerAccount;

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ForceManager
{
    public sealed class AppLogRecord
    {
        public int                      Index       { get; set; }
        public DateTime                 Timestamp   { get; set; }
        public string                   Record      { get; set; }
        public string                   UserName    { get; set; }

        public AppLogRecord()
        {
            Index = 0;
            Timestamp = DateTime.Now;
            UserName = string.Empty;
            Record = string.Empty;
        }

        /// <summary>
        /// When parsing stops early, the properties it has not reached keep their default values,
        /// because the return value of FromString is not checked here.
        /// </summary>
        public AppLogRecord(string strAppLogRecord)
        {
            FromString(strAppLogRecord);
        }

        override public string ToString()
        {
            // The timestamp always uses the invariant 17-character pattern that FromString reads
            // back by fixed width.
            return string.Format("{0}    {1}    {2}    {3}", Index.ToString(), Timestamp.ToString("dd/MM/yy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), UserName, Record);
        }

        public bool FromString(string strAppLogRecord)
        {
            int     i32Index = 0;
            int     i32TempIndex = 0;
            int     i32SplittersLen = 0;
            DateTime dtTimestamp = DateTime.Now;
            string  strTimestampFormat = "dd/MM/yy HH:mm:ss";

            i32SplittersLen = 4;
            // The shortest line accepted is 31 characters. That covers a one-digit index, two
            // separators, the 17-character timestamp and a little more, though the later checks
            // also need a non-empty user name.
            if (14 + strTimestampFormat.Length > strAppLogRecord.Length)
                return false;

            i32TempIndex = strAppLogRecord.IndexOf("    ");
            if (-1 == i32TempIndex || !int.TryParse(strAppLogRecord.Substring(0, i32TempIndex), out i32Index))
                return false;

            Index = i32Index;
            i32TempIndex += i32SplittersLen;

            // The timestamp is read as a fixed-width 17-character slice right after the first
            // separator, in the invariant form ToString writes.
            if (!DateTime.TryParseExact(strAppLogRecord.Substring(i32TempIndex, strTimestampFormat.Length), strTimestampFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtTimestamp))
                return false;

            Timestamp = dtTimestamp;
            // The position moves past the timestamp and the second separator. For example, with
            // "7" and its separator the timestamp starts at 5, so the user name starts at 5 + 17 +
            // 4 = 26.
            i32TempIndex += (i32SplittersLen + strTimestampFormat.Length);

            i32Index = strAppLogRecord.IndexOf("    ", i32TempIndex);
            // The user name must be non-empty, so the next separator has to lie after the start
            // position. The record text is whatever follows, separators included.
            if (i32TempIndex >= strAppLogRecord.Length || -1 == i32Index || i32Index <= i32TempIndex)
                return false;

            UserName = strAppLogRecord.Substring(i32TempIndex, i32Index - i32TempIndex);
            i32TempIndex = i32Index + i32SplittersLen;

            Record = strAppLogRecord.Substring(i32TempIndex);

            return true;
        }

        public static int ReadAll(ICollection<AppLogRecord> AppLogRecordList)
        {
            string          strAppLogRecordFile = App.strAppDirectory + @"\" + "ForceManager.log";
            byte[]          byEncryptionKey = (Application.Current as App).UserForceManager.GetEncryptionKey();

            AppLogRecordList.Clear();

            if (!File.Exists(strAppLogRecordFile))
                return 0;

            try
            {
                // If any line fails to decode, decrypt or parse, the exception ends the loop and
                // the list is emptied, so callers get either every record or none.
                foreach (string strEncryptedLine in File.ReadLines(strAppLogRecordFile))
                    AppLogRecordList.Add(new AppLogRecord(AppLogRecord.DecryptLine(strEncryptedLine)));
            }
            catch
            {
                AppLogRecordList.Clear();
                return -1;
            }

            return AppLogRecordList.Count;
        }

        public static AppLogRecord Read(int i32Index = -1)
        {
            string          strRecord = string.Empty;
            string          strAppLogRecordFile = App.strAppDirectory + @"\" + "ForceManager.log";
            AppLogRecord    alrResult = null;

            if (!File.Exists(strAppLogRecordFile))
                return null;

            try
            {
                alrResult = new AppLogRecord();

                // With -1 the last line is used. On an existing but empty file, Last throws, and
                // the exception reaches the caller.
                if (-1 == i32Index)
                    strRecord = AppLogRecord.DecryptLine(File.ReadLines(strAppLogRecordFile).Last());
                else
                {
                    // The prefix includes the separator, so asking for 1 does not match a line
                    // starting with "12    ". If no line matches, the bare prefix is shorter than
                    // 31 characters and FromString rejects it, so null is returned.
                    strRecord = i32Index.ToString() + "    ";
                    foreach (string strEncryptedLine in File.ReadLines(strAppLogRecordFile))
                    {
                        string strDecryptedLine = AppLogRecord.DecryptLine(strEncryptedLine);
                        if (strDecryptedLine.StartsWith(strRecord))
                        {
                            strRecord = strDecryptedLine;
                            break;
                        }
                    }
                }

                if (!alrResult.FromString(strRecord))
                    return null;
            }
            catch
            {
                throw;
            }

            return alrResult;
        }

        public static bool Write(AppLogRecord alr)
        {
            string                      strAppLogRecordFile = App.strAppDirectory + @"\" + "ForceManager.log";
            AppLogRecord                alrPreviousRecord = null;
            string[]                    strRecord = null;

            if (null == alr)
                return false;

            try
            {
                if (File.Exists(strAppLogRecordFile))
                    alrPreviousRecord = new AppLogRecord(AppLogRecord.DecryptLine(File.ReadLines(strAppLogRecordFile).Last()));
                else
                    alrPreviousRecord = new AppLogRecord();

                // The caller's record gets its index overwritten. With no file, the previous index
                // is 0, so the first record becomes 1.
                alr.Index       = alrPreviousRecord.Index + 1;
                strRecord       = new string[] { AppLogRecord.EncryptLine(alr.ToString()) };

                File.AppendAllLines(strAppLogRecordFile, strRecord);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private static string EncryptLine(string strLine)
        {
            int     i32TempVal = 0;
            byte[]  byArrayToEncrypt = null;
            string  strTempLine = string.Empty;
            byte[]  byEncriptionKey = (Application.Current as App).UserForceManager.GetEncryptionKey();
            byte[]  byInitVector = new byte[16];

            // One to sixteen spaces are always added, to a multiple of 16 characters. For example,
            // 40 characters get 8 spaces and become 48, while 32 get 16 and also become 48. In
            // UTF-16 that is 96 bytes, a whole number of 16-byte blocks.
            i32TempVal = 16 - (strLine.Length % 16);
            if (16 != i32TempVal)
                strTempLine = strLine + new string(' ', i32TempVal);
            else
                strTempLine = strLine + new string(' ', 16);

            byArrayToEncrypt = Encoding.Unicode.GetBytes(strTempLine);
            ForceManagerData.AESCrypt(byArrayToEncrypt, 0, byArrayToEncrypt.Length, byEncriptionKey, byInitVector, 16, true);

            return Convert.ToBase64String(byArrayToEncrypt);
        }

        private static string DecryptLine(string strLine)
        {
            string strTempLine = string.Empty;
            byte[] byEncriptionKey = (Application.Current as App).UserForceManager.GetEncryptionKey();
            byte[] byInitVector = new byte[16];
            byte[] byDecryptedInput = null;

            byDecryptedInput = Convert.FromBase64String(strLine);
            ForceManagerData.AESCrypt(byDecryptedInput, 0, byDecryptedInput.Length, byEncriptionKey, byInitVector, 16, false);

            // Trim removes the padding, and with it any leading or trailing whitespace that the
            // record itself had.
            return Encoding.Unicode.GetString(byDecryptedInput).Trim();
        }
    }
}
