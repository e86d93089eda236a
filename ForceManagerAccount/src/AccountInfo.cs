/*
 * Holds one account's contact record and moves it between memory and a numbered slot in an account
 * file. ToByteArray and FromByteArray map the fields to and from a 206560-byte block, using fixed
 * offsets, UTF-16 text cut to each field's width, and 8-byte binary dates. Read and Write find
 * slot i32Index in the file and check the file header. They then decrypt or encrypt the block with
 * the user's key and a 16-byte vector stored just before it. The password overloads load the User
 * first, the path overloads open the file exclusively, and all of them end in the stream
 * overloads, which do the work.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

namespace ForceManagerAccount
{
    public sealed class AccountInfo
    {

        #region internal class fields

        const int              i32AlignmentSize = 14;

        #endregion

        #region public class fields

        /// <summary>
        /// Size of the buffer ToByteArray returns and FromByteArray expects. The fields use only
        /// the first 1626 bytes, and the rest stays zero.
        /// </summary>
        public const int       i32RecordSize = 206560;


        /// <summary>
        /// Slot number within the file, 0 to 9999. It is not part of the binary record, so Read
        /// sets it from its argument, and Write needs it set beforehand because the default -1
        /// makes Write throw.
        /// </summary>
        [XmlIgnore]
        public int             i32Index = -1;          //  Zero based, set to -1 as record doesn't actually exist in file even if one is physically created in the file
        /// <summary>
        /// Stored in a 102-byte field, so at most 51 characters survive ToByteArray.
        /// </summary>
        public string          strVersionLine;
        public string          strFirstName;
        public string          strLastName;
        public string          strCompany;
        public string          strAddress;
        public string          strCity;
        public string          strState;
        public string          strCountry;
        public string          strPhone1;
        public string          strPhone2;
        public string          strPhone3;
        public string          strEMail1;
        public string          strEMail2;
        public string          strType;
        /// <summary>
        /// Defaults to the local time when the object is built. It is stored with
        /// DateTime.ToBinary, which keeps the Kind along with the ticks.
        /// </summary>
        public DateTime        dtInstallDate = DateTime.Now;
        public string          strCustomField1;
        public string          strCustomField2;
        public string          strCustomField3;
        /// <summary>
        /// Stored in a 256-byte field, so at most 128 characters survive ToByteArray.
        /// </summary>
        public string          strNotes;
        public string          strRemotePhone;
        public DateTime        dtAccessedDateTime =  DateTime.Now;
        /// <summary>
        /// XML serialization skips this and i32CurrentUserIndex, but both are still written to the
        /// binary record, at offsets 1462 and 1622.
        /// </summary>
        [XmlIgnore]
        public string          strPairIdentifier;
        [XmlIgnore]
        public int             i32CurrentUserIndex = -1;

        #endregion

        #region constructors


        /// <summary>
        /// Sets every string to empty because ToByteArray reads each one's Length and would throw
        /// on null.
        /// </summary>
        public AccountInfo()
        {
            strVersionLine = String.Empty;
            strFirstName = String.Empty;
            strLastName = String.Empty;
            strCompany = String.Empty;
            strAddress = String.Empty;
            strCity = String.Empty;
            strState = String.Empty;
            strCountry = String.Empty;
            strPhone1 = String.Empty;
            strPhone2 = String.Empty;
            strPhone3 = String.Empty;
            strEMail1 = String.Empty;
            strEMail2 = String.Empty;
            strType = String.Empty;
            strCustomField1 = String.Empty;
            strCustomField2 = String.Empty;
            strCustomField3 = String.Empty;
            strNotes = String.Empty;
            strRemotePhone = String.Empty;
            strPairIdentifier = String.Empty;
        }

        /// <summary>
        /// Copies every field, including the XML-ignored index, pair identifier and user index. The
        /// string fields end up referring to the same string instances as the source.
        /// </summary>
        public AccountInfo(AccountInfo ai)
        {
            this.i32Index = ai.i32Index;
            this.strVersionLine = ai.strVersionLine;
            this.strFirstName = ai.strFirstName;
            this.strLastName = ai.strLastName;
            this.strCompany = ai.strCompany;
            this.strAddress = ai.strAddress;
            this.strCity = ai.strCity;
            this.strState = ai.strState;
            this.strCountry = ai.strCountry;
            this.strPhone1 = ai.strPhone1;
            this.strPhone2 = ai.strPhone2;
            this.strPhone3 = ai.strPhone3;
            this.strEMail1 = ai.strEMail1;
            this.strEMail2 = ai.strEMail2;
            this.strType = ai.strType;
            this.dtInstallDate = ai.dtInstallDate;
            this.strCustomField1 = ai.strCustomField1;
            this.strCustomField2 = ai.strCustomField2;
            this.strCustomField3 = ai.strCustomField3;
            this.strNotes = ai.strNotes;
            this.strRemotePhone = ai.strRemotePhone;
            this.dtAccessedDateTime = ai.dtAccessedDateTime;
            this.strPairIdentifier = ai.strPairIdentifier;
            this.i32CurrentUserIndex = ai.i32CurrentUserIndex;
        }
        #endregion

        #region public class methods

        /// <summary>
        /// Writes the fields back to back at fixed offsets. Each string is UTF-16 little-endian, so
        /// Length * 2 is its byte count, and Math.Min cuts it to the field width. Shorter text
        /// leaves the rest of its field zero. For example, "Ann" fills 6 of its 64 bytes, while a
        /// 40-character name needs 80 bytes and keeps only its first 32 characters.
        /// </summary>
        public byte[] ToByteArray()
        {
            int                i = 0;
            byte[]             bArr = new byte[i32RecordSize];

            //  offset  0, size    102
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strVersionLine), 0, bArr, i, Math.Min(strVersionLine.Length * 2, 102));
            // i advances by the full field width whether or not the text filled it, which keeps
            // every later offset fixed.
            i += 102;
            //  offset 102, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strFirstName), 0, bArr, i, Math.Min(strFirstName.Length * 2, 64));
            i += 64;
            //  offset 166, size    64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strLastName), 0, bArr, i, Math.Min(strLastName.Length * 2, 64));
            i += 64;
            //  offset 230, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCompany), 0, bArr, i, Math.Min(strCompany.Length * 2, 64));
            i += 64;
            //  offset 294, size    64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strAddress), 0, bArr, i, Math.Min(strAddress.Length * 2, 64));
            i += 64;
            //  offset 358, size    64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCity), 0, bArr, i, Math.Min(strCity.Length * 2, 64));
            i += 64;
            //  offset 422, size    64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strState), 0, bArr, i, Math.Min(strState.Length * 2, 64));
            i += 64;
            //  offset 486, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCountry), 0, bArr, i, Math.Min(strCountry.Length * 2, 64));
            i += 64;
            //  offset 550, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strPhone1), 0, bArr, i, Math.Min(strPhone1.Length * 2, 64));
            i += 64;
            //  offset 614, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strPhone2), 0, bArr, i, Math.Min(strPhone2.Length * 2, 64));
            i += 64;
            //  offset 678, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strPhone3), 0, bArr, i, Math.Min(strPhone3.Length * 2, 64));
            i += 64;
            //  offset 742, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strEMail1), 0, bArr, i, Math.Min(strEMail1.Length * 2, 64));
            i += 64;
            //  offset 806, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strEMail2), 0, bArr, i, Math.Min(strEMail2.Length * 2, 64));
            i += 64;
            //  offset 870, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strType), 0, bArr, i, Math.Min(strType.Length * 2, 64));
            i += 64;
            //  offset 934, size      8
            Buffer.BlockCopy(BitConverter.GetBytes(dtInstallDate.ToBinary()), 0, bArr, i, 8);
            // BitConverter uses the machine's byte order for this 8-byte value, so a reader must
            // use the same order to get the date back.
            i += 8;
            //  offset 942, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCustomField1), 0, bArr, i, Math.Min(strCustomField1.Length * 2, 64));
            i += 64;
            //  offset 1006, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCustomField2), 0, bArr, i, Math.Min(strCustomField2.Length * 2, 64));
            i += 64;
            //  offset 1070, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCustomField3), 0, bArr, i, Math.Min(strCustomField3.Length * 2, 64));
            i += 64;
            //  offset 1134, size    256
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strNotes), 0, bArr, i, Math.Min(strNotes.Length * 2, 256));
            i += 256;
            //  offset 1390, size     64
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strRemotePhone), 0, bArr, i, Math.Min(strRemotePhone.Length * 2, 64));
            i += 64;
            //  offset 1454, size      8
            Buffer.BlockCopy(BitConverter.GetBytes(dtAccessedDateTime.ToBinary()), 0, bArr, i, 8);
            i += 8;
            //  offset 1462, size    160
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strPairIdentifier), 0, bArr, i, Math.Min(strPairIdentifier.Length * 2, 160));
            // 160 bytes hold at most 80 characters of the pair identifier.
            i += 160;
            //  offset 1622, size      4
            Buffer.BlockCopy(BitConverter.GetBytes(i32CurrentUserIndex), 0, bArr, i, 4);
            //  total size 1626

            return bArr;
        }

        /// <summary>
        /// Parses a block laid out by ToByteArray, starting at position i32Index of bArr. It
        /// returns false and leaves all fields unchanged when bArr is null or fewer than
        /// i32RecordSize bytes remain from that position; for a 206560-byte array only start 0
        /// passes. The parameter hides the i32Index field, so this method advances only the local
        /// and never sets the record's slot number.
        /// </summary>
        public bool FromByteArray(byte[] bArr, int i32Index)
        {
            if (bArr == null || i32RecordSize > bArr.Length - i32Index)
            {
                return false;
            }
            // Widths and order here must match ToByteArray exactly. Changing one side alone shifts
            // every later field.
            strVersionLine = bArr.ToUnicodeString(i32Index, 102);
            i32Index += 102;
            strFirstName = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strLastName = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strCompany = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strAddress = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strCity = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strState = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strCountry = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strPhone1 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strPhone2 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strPhone3 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strEMail1 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strEMail2 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strType = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            // FromBinary restores the Kind that ToBinary saved.
            dtInstallDate = DateTime.FromBinary(BitConverter.ToInt64(bArr, i32Index));
            i32Index += 8;
            strCustomField1 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strCustomField2 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strCustomField3 = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            strNotes = bArr.ToUnicodeString(i32Index, 256);
            i32Index += 256;
            strRemotePhone = bArr.ToUnicodeString(i32Index, 64);
            i32Index += 64;
            dtAccessedDateTime = DateTime.FromBinary(BitConverter.ToInt64(bArr, i32Index));
            i32Index += 8;
            strPairIdentifier = bArr.ToUnicodeString(i32Index, 160);
            i32Index += 160;
            i32CurrentUserIndex = BitConverter.ToInt32(bArr, i32Index);

            return true;
        }

        /// <summary>
        /// Loads the User from the file with the password, then reads through the path overload.
        /// </summary>
        public static AccountInfo Read(int i32AccntIndex, string strUserPassword, string strFile)
        {
            return AccountInfo.Read(i32AccntIndex, User.Read(strUserPassword, strFile), strFile);
        }

        internal static AccountInfo Read(int            i32AccntIndex, 
                                         User           usr,
                                         string         strFile)
        {
            // The file is opened with FileShare.None, so the open fails while another handle holds
            // it. Any failure, including that one and the ArgumentOutOfRangeException raised for a
            // bad index or a short file, comes back as null.
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read,
                                                             FileShare.None))
                {
                    return AccountInfo.Read(i32AccntIndex, usr, fstrm);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works on a stream that is already open and moves its position. A null usr or fstrm, an
        /// index outside 0..9999, or a file too short for the slot raises
        /// ArgumentOutOfRangeException. An invalid header returns null before any slot bytes are
        /// read.
        /// </summary>
        internal static AccountInfo Read(int            i32AccntIndex, 
                                         User           usr,
                                         FileStream     fstrm)
        {
            byte[]             bArr = null, bKey = null, bIV = null;
            AccountInfo        ai = null;

            // The index must be in 0..9999. The file must be at least 24727 + (index + 1) * 501504
            // bytes long; for index 0 that is 526231 bytes.
            if (0 > i32AccntIndex || 9999 < i32AccntIndex  || 
                null == usr       || null == fstrm         ||
                fstrm.Length < 24727 + (i32AccntIndex + 1) * 501504)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (false == AccountFileHeader.IsFileValid(fstrm))
            {
                return null;
            }
            try
            {
                bIV = new byte[16];
                // Each slot starts with a 16-byte per-record initialisation vector, immediately followed by the
                // encrypted record. For index 2 the slot begins at 24727 + 2 * 501504 = 1027735.
                fstrm.Seek(24727 + i32AccntIndex * 501504, 
                           SeekOrigin.Begin);
                fstrm.Read(bIV, 0, bIV.Length);
                // A slot whose 16-byte vector is cleared is treated as holding no record, so the
                // method returns null without reading further.
                if (false == bIV.IsCleared(0, bIV.Length))
                {
                    bArr = new byte[i32RecordSize];
                    // This read relies on the stream position left by the vector read just above, so
                    // the two reads must stay in this order.
                    fstrm.Read(bArr, 0, bArr.Length);
                    // The block is decrypted in place with the user's key and this slot's vector,
                    // so FromByteArray then parses plain bytes.
                    bKey = usr.GetEncryptionKey();
                    ForceManagerData.AESCrypt(bArr, 0 , bArr.Length, bKey, bIV, 16, false);
                    ai = new AccountInfo();
                    ai.FromByteArray(bArr, 0);
                    // FromByteArray does not set the slot number, so it is copied from the
                    // argument here.
                    ai.i32Index = i32AccntIndex;
                }
            }
            catch
            {
                // Exceptions reach the caller after ai is cleared. The finally block then drops
                // the buffer, key and vector references.
                ai = null;
                throw;
            }
            finally
            {
                bArr = null;
                bKey = null;
                bIV = null;
            }
            return ai;
        }

        /// <summary>
        /// Loads the User with the password, then writes through the path overload.
        /// </summary>
        public static bool Write(AccountInfo accntinfo, string strUserPassword, string strFile)
        {
            return AccountInfo.Write(accntinfo, 
                                     User.Read(strUserPassword, 
                                               strFile),
                                     strFile);
        }

        internal static bool Write(AccountInfo  accntinfo,
                                   User         usr,
                                   string       strFile)
        {
            // Unlike Read, this path lets exceptions from opening or writing reach the caller, and
            // the catch only rethrows. The file is opened read-write with FileShare.None.
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, 
                                                             FileAccess.ReadWrite,
                                                             FileShare.None))
                {
                    return AccountInfo.Write(accntinfo, usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Needs accntinfo.i32Index in 0..9999, so a newly built record with the default -1 is
        /// rejected until its index is set. Returns false without writing when the header check
        /// fails, and true once the slot and header are written.
        /// </summary>
        internal static bool Write(AccountInfo  accntinfo, 
                                   User         usr,
                                   FileStream   fstrm)
        {
            byte[]             bArr = null, bKey = null, bIV = null;

            if (null        == accntinfo                ||
                null        == usr                      || null == fstrm   ||
                0           >  accntinfo.i32Index       ||
                9999        < accntinfo.i32Index)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                if (false == AccountFileHeader.IsFileValid(fstrm))
                {
                    return false;
                }
                bIV = new byte[16];
                // A fresh non-zero vector is drawn on every write, so rewriting the same record
                // changes both the stored vector and the ciphertext.
                ForceManagerDataExtension.FillRandomNonZero(bIV);
                // Read skips any slot whose vector is cleared, so a non-zero vector keeps a
                // written slot from reading back as empty.
                fstrm.Seek(24727 + accntinfo.i32Index * 
                           501504, SeekOrigin.Begin);
                // The vector is written first and the record after it, so the record lands right
                // after its 16-byte vector at the stream position the vector write leaves.
                fstrm.Write(bIV, 0, bIV.Length);
                bKey = usr.GetEncryptionKey();
                bArr = accntinfo.ToByteArray();
                // The plain block is encrypted in place with the user's key and the new vector, so
                // the bytes written match what Read decrypts using the stored vector.
                ForceManagerData.AESCrypt(bArr, 0 , bArr.Length, bKey, bIV, 16, true);
                fstrm.Write(bArr, 0, bArr.Length);
                // The header update runs last, after both the vector and the record are in the
                // stream.
                AccountFileHeader.WriteMD5(fstrm);
            }
            catch
            {
                throw;
            }
            finally
            {
                bArr = null;
                bKey = null;
                bIV = null;
            }
            return true;
        }

        #endregion

  }
}
