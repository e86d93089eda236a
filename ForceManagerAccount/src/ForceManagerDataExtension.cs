/*
 * Extension helpers shared by the account-file classes. They convert between code pages, read
 * zero-terminated UTF-16 fields out of fixed-width record buffers, and test byte ranges for all
 * zeros, which is how empty slots and cleared records are recognised. They also fill IVs with
 * non-zero random bytes and compute MD5 over strings, byte arrays or the tail of a stream.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace ForceManagerAccount
{
    /// <summary>
    /// Represents extension methods for ForceManager data.
    /// </summary>
    internal static class ForceManagerDataExtension
    {
        /// <summary>
        /// Converts a Unicode character string to an ANSI byte array with a given code page.
        /// </summary>
        /// <param name="i32CodePage">Code page value.</param>
        /// <returns>ANSI byte array.</returns>
        public static byte[] UTF16ToANSI(this string strUTF16, int i32CodePage)
        {
            // Encoding.GetEncoding throws for a code page the platform does not provide.
            return Encoding.GetEncoding(i32CodePage).GetBytes(strUTF16);
        }

        /// <summary>
        /// Converts a ANSI byte array to a Unicode character string with a given code page.
        /// </summary>
        /// <param name="i32CodePage">Code page value.</param>
        /// <returns>Unicode character string.</returns>
        public static string ANSIToUTF16(this byte[] bANSI, int i32CodePage)
        {
            return Encoding.GetEncoding(i32CodePage).GetString(bANSI);
        }

        /// <summary>
        /// Converts a byte array to a Null-Terminated Unicode character string.
        /// </summary>
        /// <param name="i32Index">Starting index of the read operation.</param>
        /// <param name="i32Size">Number of bytes to read in the byte array.</param>
        /// <returns>Null-Terminated Unicode character string if there is a null character within required bytes; otherwise, entire Unicode character string.</returns>
        public static string ToUnicodeString(this byte[] bArr, int i32Index, int i32Size)
        {
            ushort[] u16Arr = null;
            int i32NullIndex = -1;

            // An out-of-range request returns an empty string instead of throwing. Callers must
            // pass even sizes, because the copy into i32Size / 2 code units needs an even byte
            // count.
            if (null == bArr || i32Index + i32Size > bArr.Length)
            {
                return string.Empty;
            }

            u16Arr = new ushort[i32Size / 2];

            Buffer.BlockCopy(bArr, i32Index, u16Arr, 0, i32Size);

            // A zero code unit is two zero bytes, so the search finds the terminator whatever byte
            // order the copy uses. For example, a 32-byte field holding AB followed by zeros gives
            // units 0x41, 0x42, 0 and so on; the terminator is at unit 2, so 4 bytes are decoded
            // into AB.
            i32NullIndex = Array.IndexOf(u16Arr, (ushort)0x0000, 0, u16Arr.Length);

            u16Arr = null;

            // Converts the unit index to a byte count. With no terminator the whole field is
            // decoded, as for a 16-character name that fills all 32 bytes.
            i32NullIndex = -1 == i32NullIndex ? i32Size : i32NullIndex * 2;

            return Encoding.Unicode.GetString(bArr, i32Index, i32NullIndex);
        }

        /// <summary>
        /// Determines whether the values are zero at a specified offset with a given length.
        /// </summary>
        public static bool IsCleared(this byte[] bArr, int i32Index, int i32Size)
        {
            int i32Count = 0;

            // Returns false when the range runs past the array, so such a range never counts as
            // cleared. A zero-length range counts as cleared.
            if (null == bArr || i32Index + i32Size > bArr.Length)
            {
                return false;
            }

            i32Count = i32Index + i32Size;

            // Stops if a non-zero byte is reached.
            for (; i32Index < i32Count && 0 == bArr[i32Index]; i32Index++);

            // Returns whether all bytes are zero.
            return (i32Index == i32Count);
        }

        /// <summary>
        /// Fills an array with cryptographically strong non-zero random values.
        /// </summary>
        public static void FillRandomNonZero(this byte[] bArr)
        {
            using (RNGCryptoServiceProvider rngSecure = new RNGCryptoServiceProvider())
            {
                // GetNonZeroBytes leaves no zero byte, so an IV filled here can never pass
                // IsCleared and be taken for an empty slot.
                rngSecure.GetNonZeroBytes(bArr);
            }
        }

        /// <summary>
        /// Computes the MD5 hash value for a given Unicode character string.
        /// </summary>
        public static byte[] MD5Hash(this string str)
        {
            using (MD5Cng md5Managed = new MD5Cng())
            {
                // Hashes the UTF-16LE bytes of the string, so the same text encoded another way
                // gives a different hash.
                return md5Managed.ComputeHash(Encoding.Unicode.GetBytes(str));
            }
        }

        /// <summary>
        /// Computes the MD5 hash value for a given byte array.
        /// </summary>
        public static byte[] MD5Hash(this byte[] bArr)
        {
            using (MD5Cng md5Managed = new MD5Cng())
            {
                return md5Managed.ComputeHash(bArr);
            }
        }

        /// <summary>
        /// Computes the MD5 hash value for a given file stream starting at a specified index.
        /// </summary>
        public static byte[] MD5Hash(this Stream strm, int i32Offset)
        {
            using (MD5Cng md5Managed = new MD5Cng())
            {
                // Seeks first, then hashes everything from i32Offset to the end of the stream,
                // leaving the position at the end. AccountFileHeader passes 55, so the header,
                // including the stored hash, is excluded.
                strm.Seek(i32Offset, SeekOrigin.Begin);
                return md5Managed.ComputeHash(strm);
            }
        }
    }
}
