/*
 * Reads, writes and validates the fixed 55-byte header at the start of the account file. The
 * header holds a 16-byte signature GUID at offset 0, a 4-byte version at offset 16, and a 16-byte
 * MD5 at offset 27 that covers every byte from offset 55 to the end of the file. Each operation
 * has a path overload that opens the file exclusively and a FileStream overload that does the
 * work, so callers holding one stream can chain calls. IsFileValid is the check the record classes
 * run before they touch the file, and it upgrades older files in place through Compatibility and
 * RemoveDeletedRecords. Any change after the header must be followed by WriteMD5, or the next
 * validity check fails.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;

namespace ForceManagerAccount
{
    /// <summary>
    /// Represents the header of the account file. 
    /// </summary>
    internal sealed class AccountFileHeader
    {
        /// <summary>
        /// Parsed with new Guid(string) and compared with the stored GUID. A file whose first 16
        /// bytes do not match is reported invalid and is never upgraded.
        /// </summary>
        private const string strSignature = "A5532818-178D-4D24-95B8-806BE0D67CC0";

        private const uint dwVersion0 = 0x01000000; // Initial version

        /// <summary>
        /// Signed files with a lower version are upgraded by Compatibility. IsFileValid accepts
        /// only this exact value.
        /// </summary>
        private const uint dwCurrentVersion = 0x01000001;

        private const int i32AlignmentSize = 12;

        /// <summary>
        /// Header length in bytes. It is also the offset where hashing starts and where the
        /// computer table begins; Computer.i32ComputerTableOffset has the same value.
        /// </summary>
        public const int i32RecordSize = 55;

        private const int i32UserAccessOffset = 20;

        /// <summary>
        /// The stored hash spans offsets 27 to 42, inside the header and so outside the hashed
        /// range, so writing it never changes the hash itself.
        /// </summary>
        private const int i32MD5Offset = 27;

        /// <summary>
        /// Serializes the data of an account file header into a byte array.
        /// </summary>
        public byte[] ToByteArray()
        {
            int i32Index = 0;
            // Only the signature and version are filled in. Every other header byte stays zero,
            // including the MD5 slot at offset 27, so writing this array clears the stored hash
            // until WriteMD5 runs again.
            byte[] bArr = new byte[i32RecordSize];

            Buffer.BlockCopy(gdSignature.ToByteArray(), 0, bArr, i32Index, 16);
            i32Index += 16;

            // The version goes at offset 16 in BitConverter's platform byte order, matching the
            // BitConverter.ToUInt32 read in FromByteArray.
            Buffer.BlockCopy(BitConverter.GetBytes(dwVersion), 0, bArr, i32Index, 4);

            return bArr;
        }

        /// <summary>
        /// Deserializes a given byte array into the data of the current instance starting from a specified index.
        /// </summary>
        public bool FromByteArray(byte[] bArr, int i32Index)
        {
            byte[] bByteData = new byte[16];

            // Rejects null, or a buffer with fewer than 55 bytes left after i32Index, so the reads
            // below stay inside the array. In that case the instance keeps its defaults.
            if (null == bArr || i32RecordSize > bArr.Length - i32Index)
            {
                return false;
            }

            Buffer.BlockCopy(bArr, i32Index, bByteData, 0, 16);

            // new Guid(byte[]) reverses the Guid.ToByteArray used when writing, so the signature
            // round-trips byte for byte.
            gdSignature = new Guid(bByteData);

            i32Index += 16;
            dwVersion = BitConverter.ToUInt32(bArr, i32Index);

            return true;
        }

        /// <summary>
        /// Determines whether an account file is legitimate.
        /// </summary>
        public static bool IsFileValid(string strFile)
        {
            try
            {
                // Opened read-write and unshared because validation may upgrade and rewrite an
                // older file.
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return IsFileValid(fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Determines whether an account file is legitimate.
        /// </summary>
        public static bool IsFileValid(FileStream fstrm)
        {
            byte[] bStoredMD5 = null;
            byte[] bComputedMD5 = null;
            AccountFileHeader flhdr = null;

            if (null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                // The header, the stored hash and a freshly computed hash are all taken before any
                // upgrade. MD5Hash reads from offset 55 to the end of the stream and leaves the
                // position at the end.
                flhdr = Read(fstrm);

                bStoredMD5 = ReadMD5(fstrm);
                bComputedMD5 = fstrm.MD5Hash(i32RecordSize);
            }
            catch
            {
                throw;
            }

            // Runs only for a file that carries the signature and has a lower version.
            // Compatibility sets flhdr.dwVersion to the current value on this same object, so the
            // version test on the return line passes after an upgrade. The hash test still
            // compares the values read before the upgrade.
            if (flhdr.dwVersion < dwCurrentVersion && flhdr.gdSignature.Equals(new Guid(strSignature)))
            {
                Compatibility(flhdr, fstrm);
            }

            // All three conditions must hold: the signature matches, the stored hash equals the
            // computed one, and the version is current. A file with a higher version is left
            // untouched and reported invalid.
            return flhdr.gdSignature.Equals(new Guid(strSignature)) && bStoredMD5.SequenceEqual(bComputedMD5) && flhdr.dwVersion == dwCurrentVersion;
        }

        /// <summary>
        /// Reads the data of the account file header from an account file.
        /// </summary>
        public static AccountFileHeader Read(string strFile)
        {
            try
            {
                // Read-only access is enough because this overload never writes.
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    return Read(fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the data of the account file header from an account file.
        /// </summary>
        public static AccountFileHeader Read(FileStream fstrm)
        {
            byte[] bArr = null;
            AccountFileHeader fileHeader = null;

            if (null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                fileHeader = new AccountFileHeader();
                bArr = new byte[AccountFileHeader.i32RecordSize];

                // Always reads from offset 0, whatever the stream's current position. The buffer
                // is always 55 bytes, so FromByteArray succeeds even on a shorter file; bytes the
                // file lacks simply stay zero.
                fstrm.Seek(0x00000000, SeekOrigin.Begin);
                fstrm.Read(bArr, 0x00000000, bArr.Length);

                fileHeader.FromByteArray(bArr, 0x00000000);
            }
            catch
            {
                fileHeader = null;

                throw;
            }
            finally
            {
                bArr = null;
                fstrm = null;
            }

            return fileHeader; 
        }

        /// <summary>
        /// Writes the data of the account file header to an account file.
        /// </summary>
        public static bool Write(AccountFileHeader flhdr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return Write(flhdr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the data of the account file header to an account file.
        /// </summary>
        public static bool Write(AccountFileHeader flhdr, FileStream fstrm)
        {
            if (null == flhdr || null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                fstrm.Seek(0x00000000, SeekOrigin.Begin);
                // Overwrites all 55 header bytes, which zeroes the stored hash at offset 27 until
                // WriteMD5 below rewrites it.
                fstrm.Write(flhdr.ToByteArray(), 0x00000000, AccountFileHeader.i32RecordSize);

                // A file shorter than 24727 bytes is extended with zero bytes. This makes the
                // computer table and the settings area exist at their fixed offsets, and in a new
                // file they read as empty because their IVs are all zero. Longer files are never
                // shortened here.
                if (24727 > fstrm.Length)
                {
                    fstrm.SetLength(24727);
                }

                // Must come last, so the hash covers the newly padded bytes and replaces the zeros
                // that ToByteArray wrote at offset 27.
                WriteMD5(fstrm);
            }
            catch
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Reads a 16-byte MD5 hash from the account file.
        /// </summary>
        public static byte[] ReadMD5(string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return ReadMD5(fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads a 16-byte MD5 hash from the account file.
        /// </summary>
        public static byte[] ReadMD5(FileStream fstrm)
        {
            byte[] bMD5 = null;

            if (null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                bMD5 = new byte[16];

                // Reads bytes 27 to 42 and leaves the stream at offset 43. If the file is shorter,
                // the unread tail of the array stays zero.
                fstrm.Seek(i32MD5Offset, SeekOrigin.Begin);
                fstrm.Read(bMD5, 0x00000000, bMD5.Length);
            }
            catch
            {
                throw;
            }

            return bMD5;
        }

        /// <summary>
        /// Computes a 16-byte MD5 hash of the account file after the header and writes it into the header.
        /// </summary>
        public static bool WriteMD5(string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return WriteMD5(fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Computes a 16-byte MD5 hash of the account file after the header and writes it into the header.
        /// </summary>
        public static bool WriteMD5(FileStream fstrm)
        {
            byte[] bMD5 = null;

            if (null == fstrm)
            {
                throw new ArgumentNullException();
            }

            try
            {
                // The hash is computed first and stored second. The hashed range starts at offset
                // 55, beyond the 16 bytes written at offset 27, so storing the hash does not
                // invalidate it.
                bMD5 = fstrm.MD5Hash(i32RecordSize);

                fstrm.Seek(i32MD5Offset, SeekOrigin.Begin);
                fstrm.Write(bMD5, 0x00000000, bMD5.Length);
            }
            catch
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Provides backward compatibility for older versions of account files.
        /// </summary>
        public static void Compatibility(AccountFileHeader flhdr, string strFile)
        {
            try
            {
                using (FileStream fstrm = File.Open(strFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Compatibility(flhdr, fstrm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Provides backward compatibility for older versions of account files.
        /// </summary>
        public static void Compatibility(AccountFileHeader flhdr, FileStream fstrm)
        {
            // Dispatches on the stored version. dwVersion0 has its cleared user records compacted
            // away, and the current version returns at once without writing. Any other version
            // matches no case and is only restamped with the current version and rewritten below.
            switch (flhdr.dwVersion)
            {
                case dwVersion0: // Initial version
                    RemoveDeletedRecords(fstrm);
                    break;

                case dwCurrentVersion: // Current version, no modification necessary.
                    return;
            }

            // Sets account file version as current.
            flhdr.dwVersion = dwCurrentVersion;

            // Updates settings of account file.
            Write(flhdr, fstrm);
        }

        /// <summary>
        /// Removes deleted user records in an account file and relocates remaining ones sequentially.
        /// </summary>
        private static void RemoveDeletedRecords(FileStream fstrm)
        {
            int i32Index = 0x00000000;
            int i32Offset = 0x00000000;
            int i32RecordCount = 0x00000000;
            int i32ShiftSize = 0x00000000;

            byte[] bArr = null;

            // Number of user guid bytes, the first 16 bytes of each user record, to verify whether if a user record has been deleted.
            const int i32GuidSize = 16;

            // Nothing to do when the file has no bytes beyond offset 24727, where the user records
            // begin.
            if (null == fstrm || 24727 >= fstrm.Length)
            {
                return;
            }

            // The whole file is loaded into memory, compacted there, and written back in one pass.
            bArr = new byte[fstrm.Length];

            fstrm.Seek(0x00000000, SeekOrigin.Begin);
            fstrm.Read(bArr, 0, bArr.Length);
            
            // Integer division counts only whole 501504-byte records. For example, a length of
            // 24727 + 2 × 501504 + 100 = 1027835 gives 2 records. The extra 100 bytes lie past the
            // new length computed below, so they are cut off when the file is rewritten.
            i32RecordCount = (bArr.Length - 24727) / 501504;

            // Return if record count equlas to 0x00000000.
            if (0x00000000 == i32RecordCount)
            {
                return;
            }

            for (i32Index = 0x00000000; i32Index < i32RecordCount; i32Index++)
            {
                // Record 0 starts at 24727, record 1 at 526231, and so on in steps of 501504.
                i32Offset = 24727 + i32Index * 501504;

                // Relocate the remaining encrypted user data.
                if (bArr.IsCleared(i32Offset, i32GuidSize)) 
                {
                    // Start of the record that follows the cleared one.
                    i32ShiftSize = i32Offset + 501504;

                    // Shift all the remaining encrypted user data after the deleted user record starting from the current index.
                    if (bArr.Length > i32ShiftSize)
                    {
                        // Everything from the next record to the end of the buffer moves down by
                        // one record, overwriting the cleared one. The last 501504 bytes keep a
                        // stale copy, but it lies beyond the new end once the count drops. When
                        // the cleared record is the last one, nothing is moved.
                        Array.Copy(bArr, i32ShiftSize, bArr, i32Offset, bArr.Length - i32ShiftSize);
                    }

                    // Decrementing both the count and the index makes the loop test the same
                    // offset again, which now holds the record shifted into it. With records A,
                    // cleared, cleared, D, the two cleared ones are removed in consecutive passes
                    // and D ends at index 1.
                    i32RecordCount--;

                    // Re-reads current index.
                    i32Index--;
                }
            }

            // Calculates the new end of file offset index.
            i32Index = 24727 + i32RecordCount * 501504;

            // The file is rewritten only when records were removed or a partial tail was trimmed;
            // otherwise the file and its hash stay as they were.
            if (fstrm.Length != i32Index)
            {
                // Resizes the array to remove the deleted user records after the shifting operation.
                Array.Resize<byte>(ref bArr, i32Index);

                // Resizes the tail of the account file to remove deleted user records after the shifting operation.
                fstrm.Seek(0x00000000, SeekOrigin.Begin);
                // SetLength truncates first, so no old data remains past the new end when the
                // compacted bytes are written from offset 0.
                fstrm.SetLength((long)i32Index);

                fstrm.Write(bArr, 0x00000000, i32Index);

                // The record bytes changed, so the hash is recomputed. Compatibility then writes
                // the header and hashes once more.
                WriteMD5(fstrm);
            }
        }

        /// <summary>
        /// Represents a guid that uniquely identifies the account file. 
        /// </summary>
        private Guid gdSignature = new Guid(strSignature);

        /// <summary>
        /// Represents a 32-bit unsigned integer that indicates the version of the account file.
        /// </summary>
        private uint dwVersion = 0x01000001;

        /// <summary>
        /// Represents a 16-byte MD5 hash of the account file.
        /// </summary>
        private byte[] bMD5 = new byte[16];
    }
}
