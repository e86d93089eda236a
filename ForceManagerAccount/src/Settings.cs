/*
 * Holds the account-wide settings record and stores it encrypted at offset 13655, directly after
 * the 50-slot computer table (55 + 50 × 272). On disk the record is a 16-byte IV followed by 448
 * bytes encrypted with the user's key through AES-CBC. An all-zero IV, as in a freshly padded
 * file, means the record was never written, and Read then returns defaults. Strings are stored as
 * fixed-width UTF-16 fields, truncated on write and read back up to the first zero unit. Read and
 * Write both validate the file first, and Write refreshes the header MD5 afterwards.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace ForceManagerAccount
{
    /// <summary>
    /// Represents the settings of the account file.
    /// </summary>
    public sealed class Settings
    {
        public string strRemoteCode = string.Empty;

        public string strInstallerCode = string.Empty;

        /// <summary>
        /// Every new instance gets a fresh random GUID. A Settings built here or read from a file
        /// with no record therefore has a different identifier each time until one is written.
        /// </summary>
        public Guid gdCloudIdentifier = Guid.NewGuid();

        public string strCloudAddress = string.Empty;

        public string strCustomField1Name = string.Empty;

        public string strCustomField2Name = string.Empty;

        public string strCustomField3Name = string.Empty;

        /// <summary>
        /// Stored as 8 bytes at record offset 64; its bits are not interpreted here.
        /// </summary>
        public ulong qwGeneralOptions;

        /// <summary>
        /// The 55-byte header plus 50 computer slots of 16 + 256 bytes gives 55 + 13600 = 13655.
        /// The IV and record end at 13655 + 16 + 448 = 14119, below the 24727 bytes that
        /// AccountFileHeader.Write pads the file to.
        /// </summary>
        public const int i32SettingsOffset = 13655;

        private const int i32AlignmentSize = 8;

        /// <summary>
        /// 448 bytes are 28 AES blocks. The fields use 440 of them (32, 32, 8, 16, 256, 32, 32 and
        /// 32), and the last 8 stay zero.
        /// </summary>
        public const int i32RecordSize = 448;

        public const string DefaultCode = "1234";

        public const string DefaultCloudAddress = "application.cloud-service.example";

        /// <summary>
        /// Serializes the data of an account setting record into a byte array.
        /// </summary>
        public byte[] ToByteArray()
        {
            int i32Index = 0x00000000;
            // The buffer starts zeroed, so unused field bytes and the 8 trailing bytes read as
            // zero. Each string copy is capped at its field width; a 20-character remote code
            // keeps only its first 16 characters in the 32-byte field. A string that fills its
            // field exactly is stored without a terminator.
            byte[] bArr = new byte[i32RecordSize];

            // A Unicode (UTF-16) character typically uses 2 bytes and is therefor the offset value is multiplied by 2.
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strRemoteCode), 0x00000000, bArr, i32Index, Math.Min(strRemoteCode.Length * 2, 32)); 

            i32Index += 32;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strInstallerCode), 0x00000000, bArr, i32Index, Math.Min(strInstallerCode.Length * 2, 32));

            i32Index += 32;
            // General options sit at offset 64 and the cloud GUID at offset 72, matching the reads
            // in FromByteArray.
            Buffer.BlockCopy(BitConverter.GetBytes(qwGeneralOptions), 0x00000000, bArr, i32Index, 8);

            i32Index += 8;
            Buffer.BlockCopy(gdCloudIdentifier.ToByteArray(), 0x00000000, bArr, i32Index, 16);

            i32Index += 16;
            // The 256-byte field holds at most 128 characters; a longer address is cut there.
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCloudAddress), 0x00000000, bArr, i32Index, Math.Min(strCloudAddress.Length * 2, 256));

            i32Index += 256;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCustomField1Name), 0x00000000, bArr, i32Index, Math.Min(strCustomField1Name.Length * 2, 32));

            i32Index += 32;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCustomField2Name), 0x00000000, bArr, i32Index, Math.Min(strCustomField2Name.Length * 2, 32));

            i32Index += 32;
            Buffer.BlockCopy(Encoding.Unicode.GetBytes(strCustomField3Name), 0x00000000, bArr, i32Index, Math.Min(strCustomField3Name.Length * 2, 32));

            return bArr;
        }

        /// <summary>
        /// Deserializes the data of the current instance to a byte array starting from a specified index.
        /// </summary>
        public bool FromByteArray(byte[] bArr, int i32Index)
        {
            byte[] bByteData = new byte[16];

            // If fewer than 448 bytes remain after i32Index, returns false and leaves the instance
            // unchanged.
            if (null == bArr || i32RecordSize > bArr.Length - i32Index)
            {
                return false;
            }

            strRemoteCode = bArr.ToUnicodeString(i32Index, 32);

            i32Index += 32;
            strInstallerCode = bArr.ToUnicodeString(i32Index, 32);

            i32Index += 32;
            qwGeneralOptions = BitConverter.ToUInt64(bArr, i32Index);

            i32Index += 8;

            Buffer.BlockCopy(bArr, i32Index, bByteData, 0x00000000, 16);

            // new Guid(byte[]) reverses Guid.ToByteArray, so the identifier round-trips.
            gdCloudIdentifier = new Guid(bByteData);

            i32Index += 16;
            strCloudAddress = bArr.ToUnicodeString(i32Index, 256);

            i32Index += 256;
            strCustomField1Name = bArr.ToUnicodeString(i32Index, 32);

            i32Index += 32;
            strCustomField2Name = bArr.ToUnicodeString(i32Index, 32);

            i32Index += 32;
            strCustomField3Name = bArr.ToUnicodeString(i32Index, 32);

            return true;
        }

        /// <summary>
        /// Reads the data of a setting record from an account file.
        /// </summary>
        public static Settings Read(User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return Read(usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the data of a setting record from an account file.
        /// </summary>
        public static Settings Read(User usr, FileStream fstrm)
        {
            byte[] bArr = null;
            byte[] bIV = null;
            byte[] bKey = null;
            Settings sttngs = null;

            if (null == usr || null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                // An invalid file returns null. A valid file whose IV is all zero returns a
                // default instance instead.
                if (false == AccountFileHeader.IsFileValid(fstrm))
                {
                    return null;
                }

                sttngs = new Settings();
                bIV = new byte[16];

                // IsFileValid moved the stream, so the offset is sought explicitly. The record is
                // read right after its IV.
                fstrm.Seek(Settings.i32SettingsOffset, SeekOrigin.Begin);
                fstrm.Read(bIV, 0x00000000, bIV.Length);

                if (false == bIV.IsCleared(0x00000000, bIV.Length))
                {
                    bArr = new byte[Settings.i32RecordSize];
                    bKey = usr.GetEncryptionKey();

                    fstrm.Read(bArr, 0x00000000, bArr.Length);

                    ForceManagerData.AESCrypt(bArr, 0x00000000, bArr.Length, bKey, bIV, 16, false);

                    // The buffer is exactly 448 bytes from index 0, so this call cannot fail.
                    sttngs.FromByteArray(bArr, 0x00000000);
                }
            }
            catch
            {
                sttngs = null;

                throw;
            }
            finally
            {
                bArr = null;
                bIV = null;
                bKey = null;
            }

            return sttngs;
        }

        /// <summary>
        /// Writes the data of a setting record to an account file.
        /// </summary>
        public static bool Write(Settings sttngs, User usr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return Write(sttngs, usr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the data of a setting record to an account file.
        /// </summary>
        public static bool Write(Settings sttngs, User usr, FileStream fstrm)
        {
            byte[] bArr = null;
            byte[] bIV = null;
            byte[] bKey = null;

            if (null == sttngs || null == usr || null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (false == AccountFileHeader.IsFileValid(fstrm))
                {
                    return false;
                }

                bIV = new byte[16];

                // Produces cryptographically strong random bytes as an initialization vector to prevent the regeneration of the same cyphertext from the same plaintext and encryption key.
                ForceManagerDataExtension.FillRandomNonZero(bIV);

                // The IV goes to disk before encryption. The stream position then sits at 13671,
                // where the encrypted record is written next.
                fstrm.Seek(Settings.i32SettingsOffset, SeekOrigin.Begin);
                fstrm.Write(bIV, 0x00000000, bIV.Length);

                // Loads user cryptographic key for encryption.
                bKey = usr.GetEncryptionKey();

                // Encrypts bArr array where bArr array still physically points to the same memory location after the method returns.
                bArr = sttngs.ToByteArray();

                // The 448 bytes are encrypted in place as 28 blocks with the fresh IV, keeping the
                // ciphertext the same length as the record.
                ForceManagerData.AESCrypt(bArr, 0x00000000, bArr.Length, bKey, bIV, 16, true);

                fstrm.Write(bArr, 0x00000000, bArr.Length);

                // The settings area lies in the hashed range, so the stored MD5 must be refreshed,
                // or the next IsFileValid fails.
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
    }
}
