using System;
using System.Numerics;
using System.Security.Cryptography;

namespace ForceCom
{
    /// <summary>
    /// Provides the ForceCom protocol's data services: AES, the frame CRC, the escaping of frame and
    /// data delimiters, the Diffie-Hellman key exchange and the LZ compression of transactions.
    /// </summary>
    internal static class ForceComData
    {
        /// <summary>the size of the LZ window in bytes, an offset takes 12 bits</summary>
        private const Int32 LZ_WINDOW = 4096;
        /// <summary>the shortest LZ match</summary>
        private const Int32 LZ_MATCH_MIN = 3;
        /// <summary>the longest LZ match, a length takes 4 bits</summary>
        private const Int32 LZ_MATCH_MAX = LZ_MATCH_MIN + 15;
        /// <summary>the number of earlier positions tried for a match</summary>
        private const Int32 LZ_CHAIN_MAX = 64;

        /// <summary>the bases that decide a Miller-Rabin test for every 64 bit number</summary>
        private static readonly Int32[] i32PrimeBases = { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37 };

        /// <summary>
        /// Encrypts or decrypts a byte array of a specified size starting at a given byte index using AES with a given size of encryption key and initialization vector.
        /// </summary>
        /// <param name="i32BlockSize">The required size of a block in bytes.</param>
        public static void AESCrypt(byte[] bData, int i32Index, int i32Size, byte[] bKey, byte[] bInitVector, int i32BlockSize, bool blEncrypt)
        {
            AesManaged aesCipher = null;
            ICryptoTransform aesTransform = null;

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
                    aesCipher.BlockSize = 8 * i32BlockSize;

                    // Make sure the length of the vector is the same as the block size.
                    aesCipher.IV = bInitVector;

                    aesCipher.KeySize = bKey.Length * 8;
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

        /// <summary>
        /// Calculates the 16 bit frame check sequence of PPP's LCP (CRC-16, reflected polynomial 0x8408, initial value 0xFFFF, complemented).
        /// </summary>
        public static ushort CalcLCPCRC(byte[] bData, int i32Index, ushort wLength)
        {
            ushort wCRC = 0xFFFF;
            int i32Bit = 0;

            for (int i32Count = i32Index; i32Count < i32Index + wLength; i32Count++)
            {
                wCRC ^= bData[i32Count];
                for (i32Bit = 0; i32Bit < 8; i32Bit++)
                {
                    wCRC = (ushort)((0 != (wCRC & 1)) ? ((wCRC >> 1) ^ 0x8408) : (wCRC >> 1));
                }
            }

            return ((ushort)~wCRC);
        }

        /// <summary>
        /// Copies the data and escapes the data delimiters '[' and ']' and ESC itself, so that the data never ends its field early.
        /// </summary>
        /// <returns>The length written to the destination, 0 on error.</returns>
        public static ushort ReplaceData(byte[] bSource, int i32SourceIndex, byte[] bDestination, int i32DestinationIndex, ushort wLength)
        {
            return (Replace(bSource, i32SourceIndex, bDestination, i32DestinationIndex, wLength, (byte)FrameESC.DATA_START, (byte)FrameESC.DATA_START_REPLACE, (byte)FrameESC.DATA_STOP, (byte)FrameESC.DATA_STOP_REPLACE));
        }

        /// <summary>
        /// Copies the data and escapes the frame delimiters LF and CR and ESC itself, so that the data never ends the frame early.
        /// Source and destination may be the same place.
        /// </summary>
        /// <returns>The length written to the destination, 0 on error.</returns>
        public static ushort ReplaceFrame(byte[] bSource, int i32SourceIndex, byte[] bDestination, int i32DestinationIndex, ushort wLength)
        {
            return (Replace(bSource, i32SourceIndex, bDestination, i32DestinationIndex, wLength, (byte)FrameESC.FRAME_START, (byte)FrameESC.FRAME_START_REPLACE, (byte)FrameESC.FRAME_STOP, (byte)FrameESC.FRAME_STOP_REPLACE));
        }

        /// <summary>
        /// Undoes ReplaceData.
        /// </summary>
        /// <returns>The length written to the destination, 0 on error.</returns>
        public static ushort RemoveReplaceData(byte[] bDestination, int i32DestinationIndex, byte[] bSource, int i32SourceIndex, ushort wLength)
        {
            return (RemoveReplace(bDestination, i32DestinationIndex, bSource, i32SourceIndex, wLength, (byte)FrameESC.DATA_START, (byte)FrameESC.DATA_START_REPLACE, (byte)FrameESC.DATA_STOP, (byte)FrameESC.DATA_STOP_REPLACE));
        }

        /// <summary>
        /// Undoes ReplaceFrame. The destination may be the same place as the source.
        /// </summary>
        /// <returns>The length written to the destination, 0 on error.</returns>
        public static ushort RemoveReplaceFrame(byte[] bDestination, int i32DestinationIndex, byte[] bSource, int i32SourceIndex, ushort wLength)
        {
            return (RemoveReplace(bDestination, i32DestinationIndex, bSource, i32SourceIndex, wLength, (byte)FrameESC.FRAME_START, (byte)FrameESC.FRAME_START_REPLACE, (byte)FrameESC.FRAME_STOP, (byte)FrameESC.FRAME_STOP_REPLACE));
        }

        /// <summary>
        /// Writes ESC and a replacement for each of the two given bytes and for ESC.
        /// </summary>
        private static ushort Replace(byte[] bSource, int i32SourceIndex, byte[] bDestination, int i32DestinationIndex, ushort wLength, byte bFirst, byte bFirstReplace, byte bSecond, byte bSecondReplace)
        {
            byte bValue = 0;
            int i32Length = 0;
            // The source is read completely before the destination is written, for the in place call.
            byte[] bTemp = new byte[2 * wLength];

            if ((null == bSource) || (null == bDestination) || (0 == wLength) || (i32SourceIndex + wLength > bSource.Length))
            {
                return (0);
            }

            for (int i32Index = i32SourceIndex; i32Index < i32SourceIndex + wLength; i32Index++)
            {
                bValue = bSource[i32Index];
                if ((byte)FrameESC.ESC == bValue)
                {
                    bTemp[i32Length++] = (byte)FrameESC.ESC;
                    bTemp[i32Length++] = (byte)FrameESC.ESC_REPLACE;
                }
                else if (bFirst == bValue)
                {
                    bTemp[i32Length++] = (byte)FrameESC.ESC;
                    bTemp[i32Length++] = bFirstReplace;
                }
                else if (bSecond == bValue)
                {
                    bTemp[i32Length++] = (byte)FrameESC.ESC;
                    bTemp[i32Length++] = bSecondReplace;
                }
                else
                {
                    bTemp[i32Length++] = bValue;
                }
            }

            if ((i32Length > UInt16.MaxValue) || (i32DestinationIndex + i32Length > bDestination.Length))
            {
                return (0);
            }

            Buffer.BlockCopy(bTemp, 0, bDestination, i32DestinationIndex, i32Length);

            return ((ushort)i32Length);
        }

        /// <summary>
        /// Turns each ESC pair back into its byte. The output is never longer than the input, so it is written forward in place.
        /// </summary>
        private static ushort RemoveReplace(byte[] bDestination, int i32DestinationIndex, byte[] bSource, int i32SourceIndex, ushort wLength, byte bFirst, byte bFirstReplace, byte bSecond, byte bSecondReplace)
        {
            byte bValue = 0;
            int i32Length = 0;

            if ((null == bSource) || (null == bDestination) || (0 == wLength) || (i32SourceIndex + wLength > bSource.Length))
            {
                return (0);
            }

            for (int i32Index = i32SourceIndex; i32Index < i32SourceIndex + wLength; i32Index++)
            {
                bValue = bSource[i32Index];
                if ((byte)FrameESC.ESC == bValue)
                {
                    i32Index++;
                    if (i32Index == i32SourceIndex + wLength)
                    {
                        // an ESC at the end replaces nothing
                        return (0);
                    }

                    if ((byte)FrameESC.ESC_REPLACE == bSource[i32Index])
                    {
                        bValue = (byte)FrameESC.ESC;
                    }
                    else if (bFirstReplace == bSource[i32Index])
                    {
                        bValue = bFirst;
                    }
                    else if (bSecondReplace == bSource[i32Index])
                    {
                        bValue = bSecond;
                    }
                    else
                    {
                        return (0);
                    }
                }

                if (i32DestinationIndex + i32Length >= bDestination.Length)
                {
                    return (0);
                }
                bDestination[i32DestinationIndex + i32Length] = bValue;
                i32Length++;
            }

            return ((ushort)i32Length);
        }

        /// <summary>
        /// Calculates bResult = bBase ^ bExponent mod bModulus on little endian unsigned numbers; the result takes 8 bytes.
        /// An all-zero modulus is filled in with a random 64 bit prime, an all-zero base or exponent with random bytes.
        /// </summary>
        public static void DiffieHellmanKeyExchange(byte[] bBase, byte[] bModulus, byte[] bExponent, byte[] bResult)
        {
            byte[] bValue = null;

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                if (IsZero(bModulus))
                {
                    FillPrime(rng, bModulus);
                }
                while (IsZero(bBase))
                {
                    rng.GetBytes(bBase);
                }
                while (IsZero(bExponent))
                {
                    rng.GetBytes(bExponent);
                }
            }

            bValue = BigInteger.ModPow(ToBigInteger(bBase), ToBigInteger(bExponent), ToBigInteger(bModulus)).ToByteArray();

            Array.Clear(bResult, 0, 8);
            Buffer.BlockCopy(bValue, 0, bResult, 0, Math.Min(8, bValue.Length));
        }

        private static bool IsZero(byte[] bValue)
        {
            for (int i32Index = 0; i32Index < bValue.Length; i32Index++)
            {
                if (0 != bValue[i32Index])
                {
                    return (false);
                }
            }
            return (true);
        }

        private static BigInteger ToBigInteger(byte[] bValue)
        {
            byte[] bUnsigned = new byte[bValue.Length + 1];

            // the zero on top keeps the number positive
            Buffer.BlockCopy(bValue, 0, bUnsigned, 0, bValue.Length);
            return (new BigInteger(bUnsigned));
        }

        private static void FillPrime(RNGCryptoServiceProvider rng, byte[] bModulus)
        {
            UInt64 ui64Value = 0;

            do
            {
                rng.GetBytes(bModulus);
                // the top bit keeps the full size, the low bit makes it odd
                bModulus[bModulus.Length - 1] |= 0x80;
                bModulus[0] |= 0x01;
                ui64Value = BitConverter.ToUInt64(bModulus, 0);
                while (!IsPrime(ui64Value) && (ui64Value < UInt64.MaxValue - 1))
                {
                    ui64Value += 2;
                }
            }
            while (!IsPrime(ui64Value));

            Buffer.BlockCopy(BitConverter.GetBytes(ui64Value), 0, bModulus, 0, 8);
        }

        /// <summary>
        /// Miller-Rabin with the bases that are enough for every 64 bit number.
        /// </summary>
        private static bool IsPrime(UInt64 ui64Value)
        {
            BigInteger biValue = ui64Value;
            BigInteger biOdd = ui64Value - 1;
            BigInteger biTest = 0;
            int i32Shift = 0;
            int i32Count = 0;

            if (ui64Value < 2)
            {
                return (false);
            }
            foreach (int i32Base in i32PrimeBases)
            {
                if (0 == ui64Value % (UInt64)i32Base)
                {
                    return (ui64Value == (UInt64)i32Base);
                }
            }

            while (biOdd.IsEven)
            {
                biOdd >>= 1;
                i32Shift++;
            }

            foreach (int i32Base in i32PrimeBases)
            {
                biTest = BigInteger.ModPow(i32Base, biOdd, biValue);
                if (biTest.IsOne || (biTest == biValue - 1))
                {
                    continue;
                }
                for (i32Count = 1; i32Count < i32Shift; i32Count++)
                {
                    biTest = BigInteger.ModPow(biTest, 2, biValue);
                    if (biTest == biValue - 1)
                    {
                        break;
                    }
                }
                if (i32Count == i32Shift)
                {
                    return (false);
                }
            }

            return (true);
        }

        /// <summary>
        /// Compresses dwLength bytes at dwIndex with LZ77 (LZSS): a flag byte leads each group of eight items, a set bit
        /// (lowest first) marks a literal byte, a clear bit a match of two bytes: the distance - 1 in 12 bits (low byte first,
        /// then the high 4 bits in the top of the second byte) and the length - 3 in the low 4 bits.
        /// The buffer is replaced by a new array that holds the compressed data at dwIndex, so the caller's data stays as it was.
        /// </summary>
        /// <returns>The compressed length, 0 on error.</returns>
        public static uint LZCompress(ref byte[] bBuffer, uint dwIndex, uint dwLength)
        {
            int i32Source = 0;
            int i32End = 0;
            int i32Output = 0;
            int i32Flag = 0;
            int i32Item = 8;
            int i32BestLength = 0;
            int i32BestDistance = 0;
            int i32Length = 0;
            int i32Candidate = 0;
            int i32Chain = 0;
            int[] i32Head = new int[LZ_WINDOW];
            int[] i32Previous = null;
            byte[] bOutput = null;

            if ((null == bBuffer) || (0 == dwLength) || (dwIndex + dwLength > bBuffer.Length))
            {
                return (0);
            }

            i32Source = (int)dwIndex;
            i32End = (int)(dwIndex + dwLength);
            i32Previous = new int[dwLength];
            for (int i32Count = 0; i32Count < i32Head.Length; i32Count++)
            {
                i32Head[i32Count] = -1;
            }
            // at worst every byte is a literal, and every eighth item adds a flag byte
            bOutput = new byte[dwIndex + dwLength + (dwLength + 7) / 8];
            Buffer.BlockCopy(bBuffer, 0, bOutput, 0, (int)dwIndex);
            i32Output = (int)dwIndex;

            while (i32Source < i32End)
            {
                if (8 == i32Item)
                {
                    i32Flag = i32Output++;
                    bOutput[i32Flag] = 0;
                    i32Item = 0;
                }

                // look for the longest match among the earlier positions with the same three bytes
                i32BestLength = 0;
                i32BestDistance = 0;
                if (i32Source + LZ_MATCH_MIN <= i32End)
                {
                    i32Candidate = i32Head[LZHash(bBuffer, i32Source)];
                    for (i32Chain = 0; (i32Candidate >= 0) && (i32Source - i32Candidate <= LZ_WINDOW) && (i32Chain < LZ_CHAIN_MAX); i32Chain++)
                    {
                        for (i32Length = 0; (i32Length < LZ_MATCH_MAX) && (i32Source + i32Length < i32End) && (bBuffer[i32Candidate + i32Length] == bBuffer[i32Source + i32Length]); i32Length++)
                        {
                        }
                        if (i32Length > i32BestLength)
                        {
                            i32BestLength = i32Length;
                            i32BestDistance = i32Source - i32Candidate;
                        }
                        i32Candidate = i32Previous[i32Candidate - (int)dwIndex];
                    }
                }

                if (i32BestLength >= LZ_MATCH_MIN)
                {
                    bOutput[i32Output++] = (byte)((i32BestDistance - 1) & 0xFF);
                    bOutput[i32Output++] = (byte)((((i32BestDistance - 1) >> 4) & 0xF0) | (i32BestLength - LZ_MATCH_MIN));
                }
                else
                {
                    i32BestLength = 1;
                    bOutput[i32Flag] |= (byte)(1 << i32Item);
                    bOutput[i32Output++] = bBuffer[i32Source];
                }
                i32Item++;

                for (; 0 < i32BestLength; i32BestLength--, i32Source++)
                {
                    if (i32Source + LZ_MATCH_MIN <= i32End)
                    {
                        i32Previous[i32Source - (int)dwIndex] = i32Head[LZHash(bBuffer, i32Source)];
                        i32Head[LZHash(bBuffer, i32Source)] = i32Source;
                    }
                }
            }

            Array.Resize(ref bOutput, i32Output);
            bBuffer = bOutput;

            return ((uint)(i32Output - (int)dwIndex));
        }

        /// <summary>
        /// Decompresses dwLength bytes at dwIndex that LZCompress made. The result is written in place from dwIndex; only a
        /// buffer too small for it is replaced by a larger array.
        /// </summary>
        /// <returns>The decompressed length, 0 on error.</returns>
        public static uint LZDecompress(ref byte[] bBuffer, uint dwIndex, uint dwLength)
        {
            int i32Source = 0;
            int i32End = 0;
            int i32Flag = 0;
            int i32Item = 0;
            int i32Distance = 0;
            int i32Length = 0;
            byte[] bOutput = null;
            int i32Output = 0;

            if ((null == bBuffer) || (0 == dwLength) || (dwIndex + dwLength > bBuffer.Length))
            {
                return (0);
            }

            i32Source = (int)dwIndex;
            i32End = (int)(dwIndex + dwLength);
            bOutput = new byte[Math.Max(16, 4 * dwLength)];

            while (i32Source < i32End)
            {
                if (0 == i32Item)
                {
                    i32Flag = bBuffer[i32Source++];
                    i32Item = 8;
                    continue;
                }
                i32Item--;

                if (0 != (i32Flag & 1))
                {
                    if (i32Output == bOutput.Length)
                    {
                        Array.Resize(ref bOutput, 2 * bOutput.Length);
                    }
                    bOutput[i32Output++] = bBuffer[i32Source++];
                }
                else
                {
                    if (i32Source + 2 > i32End)
                    {
                        return (0);
                    }
                    i32Distance = 1 + (bBuffer[i32Source] | ((bBuffer[i32Source + 1] & 0xF0) << 4));
                    i32Length = LZ_MATCH_MIN + (bBuffer[i32Source + 1] & 0x0F);
                    i32Source += 2;
                    if (i32Distance > i32Output)
                    {
                        return (0);
                    }
                    if (i32Output + i32Length > bOutput.Length)
                    {
                        Array.Resize(ref bOutput, 2 * bOutput.Length);
                    }
                    // byte by byte, as a match may overlap the bytes it makes
                    for (; 0 < i32Length; i32Length--, i32Output++)
                    {
                        bOutput[i32Output] = bOutput[i32Output - i32Distance];
                    }
                }
                i32Flag >>= 1;
            }

            if (dwIndex + i32Output > bBuffer.Length)
            {
                Array.Resize(ref bBuffer, (int)dwIndex + i32Output);
            }
            Buffer.BlockCopy(bOutput, 0, bBuffer, (int)dwIndex, i32Output);

            return ((uint)i32Output);
        }

        private static int LZHash(byte[] bBuffer, int i32Index)
        {
            return (((bBuffer[i32Index] << 4) ^ (bBuffer[i32Index + 1] << 2) ^ bBuffer[i32Index + 2]) & (LZ_WINDOW - 1));
        }
    }
}
