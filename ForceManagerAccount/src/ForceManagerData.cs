/*
 * Wraps AesManaged to encrypt or decrypt a slice of a byte array in place, using AES in CBC mode
 * with no padding. Computer and Settings use it for their records. Without padding the slice must
 * be a whole number of blocks and the output has the same length, so the ciphertext can replace
 * the plaintext both in the array and in the file.
 */
using System;
using System.Security.Cryptography;

namespace ForceManagerAccount
{
    /// <summary>
    /// Provides ForceManager data services for the account file.
    /// </summary>
    internal static class ForceManagerData
    {
        /// <summary>
        /// Encrypts or decrypts a byte array of a specified size starting at a given byte index using AES with a given size of encryption key and initialization vector.
        /// </summary>
        /// <param name="i32BlockSize">The required size of a block in bytes.</param>
        public static void AESCrypt(byte[] bData, int i32Index, int i32Size, byte[] bKey, byte[] bInitVector, int i32BlockSize, bool blEncrypt)
        {
            AesManaged aesCipher = null;
            ICryptoTransform aesTransform = null;

            // Every bad argument is reported as ArgumentNullException, whether it is null, empty,
            // out of range, or a size that is not a multiple of the block size. Callers pass 256
            // or 448 bytes, which are 16 or 28 blocks of 16.
            if (null == bData || null == bKey || null == bInitVector || 0 == i32Size || i32Index + i32Size > bData.Length || 0 == bKey.Length || 0 == bInitVector.Length || 0 == i32BlockSize || 0 != i32Size % i32BlockSize)
            {
                throw new ArgumentNullException();
            }

            using (aesCipher = new AesManaged())
            {
                try
                {
                    aesCipher.Mode = CipherMode.CBC;
                    aesCipher.Padding = PaddingMode.None;
                    // The block size is given in bytes and converted to bits. Callers pass 16,
                    // giving the 128 bits AES uses.
                    aesCipher.BlockSize = 8 * i32BlockSize;

                    // Make sure the length of the vector is the same as the block size.
                    aesCipher.IV = bInitVector;

                    aesCipher.KeySize = bKey.Length * 8;
                    // KeySize is derived from the key length, so 32 bytes give 256 bits. If a
                    // setter throws, for example on a key length AES does not support or an IV
                    // length that does not match the block size, the error surfaces as
                    // ArgumentOutOfRangeException.
                    aesCipher.Key = bKey;
                }
                catch
                {
                    aesCipher = null;
                    throw new ArgumentOutOfRangeException();
                }

                if (blEncrypt)
                {
                    aesTransform = aesCipher.CreateEncryptor();
                }
                else
                {
                    aesTransform = aesCipher.CreateDecryptor();
                }

                // Transforms the data in place within the same array.
                aesTransform.TransformBlock(bData, i32Index, i32Size, bData, i32Index);

                aesTransform = null;
            }
            aesCipher = null;
        }
    }
}
