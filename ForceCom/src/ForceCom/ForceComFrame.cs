/*
 * Builds, rebuilds and parses framed messages between a master and a slave, and keeps per-session
 * state across calls. A frame starts with LF, then four hex digits of CRC, four hex digits of body
 * length, a double quote, optional encryption and transaction markers, a frame-type token, a
 * quote, a four-digit sequence number, the "R0L0#" panel-ID block, bracketed data and optional
 * extra data, a timestamp and a closing CR. Encrypted frames AES-encrypt everything after the
 * first '[' and prepend random padding ending in '|'. BuildFrame and ParseFrame share several
 * fields: wSequenceNumber (checked on reply), blAckEncrypted (sets how the next ACK is encrypted),
 * bPanelID and i64TimeStampCorrection. RebuildFrame refreshes the timestamp, CRC and length of an
 * already built frame.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Globalization;

using RGiesecke.DllExport;

namespace ForceCom {
    internal class ForceComFrame {
        /// <summary>
        /// The leading underscore is written literally and marks where the timestamp starts. The
        /// pattern is 20 characters long, and that many bytes are reserved and copied wherever a
        /// timestamp is written or read.
        /// </summary>
        const string TIMESTAMP_PATTERN = "_HH:mm:ss,MM-dd-yyyy";

        /// <summary>
        /// Tick constants use DateTime's 100-nanosecond unit, so one second is 10,000,000 ticks.
        /// </summary>
        public const Int64 ONESEC_IN100NANO = 10000000L;
        /// <summary>
        /// The 40 s negative and 60 s total windows together accept a peer timestamp from 40 s
        /// before to 20 s after the corrected reception time.
        /// </summary>
        public const Int64 TIMESTAMP_NEGATIVE_WIN = 40 * ONESEC_IN100NANO;
        public const Int64 TIMESTAMP_POSITIVE_WIN = 20 * ONESEC_IN100NANO;
        public const Int64 TIMESTAMP_WIN = 60 * ONESEC_IN100NANO;

        //sequence number counts from 1 to 9999 and then again from 1
        const UInt16 SEQUENCENUMBER_MIN = 1;
        /// <summary>
        /// The counter starts at the maximum, so the first increment in BuildFrame wraps it to 1.
        /// </summary>
        const UInt16 SEQUENCENUMBER_MAX = 9999;

        /// <summary>
        /// When true, BuildFrame advances the sequence number and ParseFrame checks it against
        /// replies. When false (slave), ParseFrame copies each received number instead.
        /// </summary>
        public Boolean blMaster = true;
        public Boolean blIncrementSequenceNumber = true;
        /// <summary>
        /// Updated by every built or parsed frame whose type is outside the ACK-like exception
        /// list. GetEncryptMode reads it so that an ACK uses the same encryption as the last such
        /// frame.
        /// </summary>
        public Boolean blAckEncrypted = true;
        public UInt16 wSequenceNumber = SEQUENCENUMBER_MAX;
        /// <summary>
        /// Eight binary bytes, sent as 16 hex characters after '#'. ParseFrame and ParseFrameHeader
        /// overwrite it from a received frame whose ID field is neither empty nor a lone '0'.
        /// </summary>
        public Byte[] bPanelID = new Byte[8];             //HEX 8 Byte ascii (16Byte)
        public Byte[] bAESKey = new Byte[16];
        private Byte[] bAESInitVector = new Byte[16];

        public Int64 i64TimeStampNegativeWindow = TIMESTAMP_NEGATIVE_WIN;
        public Int64 i64TimeStampPositiveWindow = TIMESTAMP_POSITIVE_WIN;
        public Int64 i64TimeStampWindow = TIMESTAMP_WIN;
        /// <summary>
        /// The initial value is the local UTC offset in ticks, so UtcNow plus this gives local
        /// time. For example, at UTC+1 it is 36,000,000,000. A NAK, or the CorrectTimeStamp
        /// attribute, replaces it with the peer's clock minus our UTC reception time.
        /// </summary>
        public Int64 i64TimeStampCorrection = DateTime.Now.Ticks - DateTime.UtcNow.Ticks;


        /// <summary>
        /// Flags that switch off CRC, encryption, sequence or timestamp checks, or force timestamp
        /// correction. Clear leaves them as they are, as it does the window fields.
        /// </summary>
        public FrameAttributes FrmAttrbts;


        public ForceComFrame() {
        }

        /// <summary>
        /// Returns session state to defaults: master mode, sequence number 9999, zeroed panel ID,
        /// key and init vector, and a correction equal to the local UTC offset.
        /// </summary>
        public void Clear() {
            blMaster = true;
            blIncrementSequenceNumber = true;
            blAckEncrypted = true;
            wSequenceNumber = SEQUENCENUMBER_MAX;
            Array.Clear(bPanelID, 0, bPanelID.Length);
            Array.Clear(bAESKey, 0, bAESKey.Length);
            Array.Clear(bAESInitVector, 0, bAESInitVector.Length);
            i64TimeStampCorrection = DateTime.Now.Ticks - DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// Takes a complete frame built by BuildFrame, decrypts it if needed, overwrites its
        /// timestamp with the current corrected time, and re-encrypts and re-encodes it. It then
        /// recomputes CRC and length and returns the new total length, or 0 on any failure. The
        /// sequence number and payload are kept.
        /// </summary>
        public UInt16 RebuildFrame(Byte[] bFrame) {
            ushort wFrameLength = 0;
            ushort wIndex = 0;
            ushort wLength = 0;
            ushort wTempEncryptIndex = 0;
            ushort wCRC = 0;

            EncryptMode encmd = EncryptMode.NotEncrypt;

            DateTime tmstmp = DateTime.UtcNow;

            //calc frameLength
            wIndex = 1;
            wIndex += 4;
            // Total length is 1 (LF) + 8 header digits + body length + 1 (CR). For example, a body
            // length of 0x0050 gives 10 + 80 = 90 bytes. The body length is counted from the quote
            // at index 9.
            wFrameLength = (ushort)(wIndex + 4 + 1 + wFrameLength.ToBinary(bFrame, wIndex, 4, NumberStyles.HexNumber));

            wIndex += 4;
            // Index 9 must hold the opening double quote, and the byte at the computed end must be
            // CR. A wrong length field is caught here.
            if ((0x22 != bFrame[wIndex]) || (0x0D != bFrame[wFrameLength - 1])) {
                //error detected
                return 0;
            }
            wIndex++;
            // '*' marks hex-encoded ciphertext and '%' marks binary ciphertext. The marker is
            // skipped so the search for '[' starts after it.
            switch (bFrame[wIndex]) {
                case 0x2A: encmd = EncryptMode.EncryptASCII; wIndex++; break;
                case 0x25: encmd = EncryptMode.EncryptBinary; wIndex++; break;
                default: encmd = EncryptMode.NotEncrypt; break;
            }

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'[', wIndex, wFrameLength - wIndex);
            // Array.IndexOf returns -1 when nothing is found, and casting that to ushort gives
            // 0xFFFF. That is the not-found test used throughout.
            if (0xFFFF == wIndex) {
                //error detected
                return 0;
            }
            wIndex++;
            wTempEncryptIndex = wIndex;

            if (EncryptMode.NotEncrypt != encmd) {
                if (EncryptMode.EncryptASCII == encmd) {
                    wLength = (ushort)(wFrameLength - wIndex - 1);

                    // Hex ciphertext needs an even, non-zero number of characters between '[' and
                    // the final CR.
                    if ((0 == wLength) || (0 != (wLength % 2))) {
                        //error detected
                        return 0;
                    }

                    wLength /= 2;
                    // Decodes the hex in place, so the first half of the region becomes binary.
                    // The frame then shrinks by that half. For example, 64 hex characters become
                    // 32 bytes and the end moves 32 bytes earlier.
                    Buffer.BlockCopy(bFrame.ToBinary(wIndex, (ushort)(wFrameLength - wIndex - 1)), 0, bFrame, wIndex, wLength);
                    wFrameLength -= wLength;
                }
                else {
                    wLength = (ushort)(wFrameLength - wIndex - 1);

                    if (0 == wLength) {
                        //error detected
                        return 0;
                    }

                    // Binary mode reverses the escaping applied after encryption. The returned
                    // unescaped length sets the new frame end, one byte for CR past the data.
                    wLength = ForceComData.RemoveReplaceFrame(bFrame, wIndex, bFrame, wIndex, wLength);

                    wFrameLength = (ushort)(wIndex + wLength + 1);
                }

                // Restores CR at the new end and zeroes the leftover tail, so later searches
                // cannot run into stale bytes.
                bFrame[wFrameLength - 1] = 0x0D;
                Array.Clear(bFrame, wFrameLength, bFrame.Length - wFrameLength);

                // AES works on 16-byte blocks, so any other ciphertext length means a corrupt
                // frame.
                if (0 != wLength % 16) {
                    //error detected
                    return 0;
                }

                // Decrypts in place (false selects decryption) with the session key and init
                // vector.
                ForceComData.AESCrypt(bFrame, wTempEncryptIndex, wLength, bAESKey, bAESInitVector, 16, false);

                // Skips the random padding. InsertPadData never puts '|' in the padding, so the
                // first '|' ends it.
                wIndex = (UInt16)Array.IndexOf(bFrame, (byte)'|', wIndex, wFrameLength - wIndex);
                if (0xFFFF == wIndex) {
                    //error detected
                    return 0;
                }
            }

            // The timestamp is located by its leading underscore and overwritten in place with the
            // same 20-character layout, so nothing after it moves.
            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'_', wIndex, wFrameLength - wIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return 0;
            }
            // Current UTC shifted by the stored correction, so the peer sees a time in its own
            // reference.
            tmstmp = tmstmp.AddTicks(i64TimeStampCorrection);
            Buffer.BlockCopy(tmstmp.ToASCII(ForceComFrame.TIMESTAMP_PATTERN), 0, bFrame, wIndex, ForceComFrame.TIMESTAMP_PATTERN.Length);

            wIndex += (ushort)ForceComFrame.TIMESTAMP_PATTERN.Length;

            if (EncryptMode.NotEncrypt != encmd) {
                // BuildFrame puts the timestamp at the very end of the encrypted plaintext, so
                // this span equals the decrypted length and stays a multiple of 16.
                wLength = (ushort)(wIndex - wTempEncryptIndex);
                ForceComData.AESCrypt(bFrame, wTempEncryptIndex, wLength, bAESKey, bAESInitVector, 16, true);
                if (EncryptMode.EncryptASCII == encmd) {
                    // Hex encoding doubles the ciphertext length, so the frame grows back. The end
                    // must stay inside the buffer to leave room for CR.
                    wIndex = (ushort)(wTempEncryptIndex + 2 * wLength);
                    if (wIndex >= bFrame.Length) {
                        //error detected
                        return 0;
                    }
                    Buffer.BlockCopy(bFrame.ToASCII(wTempEncryptIndex, wLength), 0, bFrame, wTempEncryptIndex, 2 * wLength);
                }
                else {
                    // Re-escapes binary ciphertext. A result of 0 is treated as failure.
                    wLength = ForceComData.ReplaceFrame(bFrame, wTempEncryptIndex, bFrame, wTempEncryptIndex, wLength);
                    if (0 == wLength) {
                        //error detected
                        return 0;
                    }
                    wIndex = (ushort)(wTempEncryptIndex + wLength);
                }
            }

            // Ensures one more byte is free for the closing CR.
            if (wIndex >= bFrame.Length) {
                //error detected
                return 0;
            }

            // Body length runs from the quote at index 9 up to, but not including, the CR. The CRC
            // covers the same span and both go back into the header as four uppercase hex digits.
            wLength = (ushort)(wIndex - 9);
            wCRC = ForceComData.CalcLCPCRC(bFrame, 9, wLength);
            Buffer.BlockCopy(wCRC.ToASCII("X4"), 0, bFrame, 1, 4);
            Buffer.BlockCopy(wLength.ToASCII("X4"), 0, bFrame, 5, 4);

            bFrame[wIndex] = 0x0D;
            wIndex++;

            return wIndex;
        }


        /// <summary>
        /// Assembles a frame of the given type into bFrame and returns its total length, or 0 if it
        /// fails or does not fit. The order is header, data, optional extra data and timestamp.
        /// Then come padding and encryption if the type needs it, and finally CRC and length, which
        /// are written back over the placeholders. It changes wSequenceNumber and blAckEncrypted as
        /// side effects.
        /// </summary>
        public UInt16 BuildFrame(FrameType FrmTp, Byte[] bData, Byte[] bXData, Byte[] bFrame, Boolean blIsTransactionData = false) {
            Int32 iCount = 0;
            ushort wFrameLength = 0;
            ushort wTempIndex = 0;
            ushort wCRCStartIndex = 0;

            ushort wLength = 0;
            ushort wCRC = 0;

            EncryptMode encmd = EncryptMode.NotEncrypt;

            DateTime tmstmp = DateTime.UtcNow;

            // A frame needs at least 94 bytes, and an EMPTY type cannot be encoded.
            if ((FrameType.EMPTY == FrmTp) || (null == bFrame) || (bFrame.Length < 94)) {
                return 0;
            }

            //start filling the frame with the header

            wFrameLength = 0;
            bFrame[wFrameLength] = 0x0A;
            wFrameLength++;

            // Eight '0' placeholders hold the CRC and length digits until the end, because both
            // depend on the finished body.
            for (iCount = 0; iCount < 8; iCount++) {
                bFrame[wFrameLength] = 0x30;
                wFrameLength++;
            }

            bFrame[wFrameLength] = 0x22;
            // CRC and body length are both measured from this quote.
            wCRCStartIndex = wFrameLength;
            wFrameLength++;

            //encryption-mode
            encmd = GetEncryptMode(FrmTp);
            // Only frames outside the ACK, NAK, DUH, SES_RES and SLAVE_KEY group record their
            // encryption. A later ACK then mirrors it. This runs before the IgnoreEncrypt
            // override, so the record reflects the type's normal mode.
            if ((FrameType.ACK != FrmTp) && (FrameType.NAK != FrmTp) && (FrameType.DUH != FrmTp) && (FrameType.SES_RES != FrmTp) && (FrameType.SLAVE_KEY != FrmTp)) {
                blAckEncrypted = (EncryptMode.NotEncrypt != encmd);
            }
            // IgnoreEncrypt forces a plain frame but leaves blAckEncrypted as just set.
            if (FrmAttrbts.HasFlag(FrameAttributes.IgnoreEncrypt)) {
                encmd = EncryptMode.NotEncrypt;
            }
            if (EncryptMode.NotEncrypt != encmd) {
                bFrame[wFrameLength] = ((EncryptMode.EncryptASCII == encmd) ? ((byte)0x2A) : ((byte)0x25));
                wFrameLength++;
            }

            // '#' before the type token marks transaction data. Both parsers skip it when present.
            if (blIsTransactionData) {
                bFrame[wFrameLength] = 0x23;
                wFrameLength++;
            }

            // ToASCIIToken returns the token bytes and reports their count through iCount, which
            // is why the loop counter is reused here.
            Buffer.BlockCopy(FrmTp.ToASCIIToken(ref iCount), 0, bFrame, wFrameLength, iCount);
            wFrameLength += (ushort)iCount;
            bFrame[wFrameLength] = 0x22;
            wFrameLength++;
            // Only a master that increments advances the number, wrapping 9999 to 1. Otherwise the
            // value from the last parsed frame is echoed. It is written as four decimal digits,
            // for example 0042.
            if (blMaster && blIncrementSequenceNumber) {
                wSequenceNumber = ((SEQUENCENUMBER_MAX == wSequenceNumber) ? SEQUENCENUMBER_MIN : ((ushort)(wSequenceNumber + 1)));
            }
            Buffer.BlockCopy(wSequenceNumber.ToASCII("D4"), 0, bFrame, wFrameLength, 4);
            wFrameLength += 4;
            // The fixed "R0L0#" block. The parsers look for 'R', 'L' and '#' in turn to find the
            // panel ID after it.
            bFrame[wFrameLength] = (byte)'R';
            wFrameLength++;
            bFrame[wFrameLength] = (byte)'0';
            wFrameLength++;
            bFrame[wFrameLength] = (byte)'L';
            wFrameLength++;
            bFrame[wFrameLength] = (byte)'0';
            wFrameLength++;
            bFrame[wFrameLength] = (byte)'#';
            wFrameLength++;

            // The eight panel-ID bytes become 16 hex characters.
            wLength = (ushort)(2 * bPanelID.Length);
            Buffer.BlockCopy(bPanelID.ToASCII(0, (ushort)bPanelID.Length), 0, bFrame, wFrameLength, wLength);
            wFrameLength += wLength;

            //start filling the frame with the payload

            bFrame[wFrameLength] = 0x5B;
            wFrameLength++;

            // Start of the region that is encrypted later. It begins right after '[' and reaches
            // to the end of the timestamp, so ']' and any extra-data brackets end up inside the
            // ciphertext.
            wTempIndex = wFrameLength;

            // Data is first transformed by ReplaceData. Plain frames also get ReplaceFrame
            // directly. Encrypted frames apply ReplaceFrame only to the binary ciphertext
            // afterwards. Each returns the new length, with 0 meaning failure.
            if ((null != bData) && (0 < bData.Length)) {
                wLength = ForceComData.ReplaceData(bData, 0, bFrame, wFrameLength, (ushort)bData.Length);
                if (0 == wLength) {
                    //error detected
                    return 0;
                }

                if ((EncryptMode.NotEncrypt == encmd)) {
                    wLength = ForceComData.ReplaceFrame(bFrame, wFrameLength, bFrame, wFrameLength, wLength);
                    if (0 == wLength) {
                        //error detected
                        return 0;
                    }
                }
                wFrameLength += wLength;
            }

            // Reserves room for ']', the 20-byte timestamp and the CR before committing to the
            // closing bracket.
            if ((wFrameLength + 1 + ForceComFrame.TIMESTAMP_PATTERN.Length + 1) >= bFrame.Length) {
                //there will be not enough place left to fit Timestamp-stuff and footer
                return 0;
            }
            bFrame[wFrameLength] = 0x5D;
            wFrameLength++;

            //start filling the frame with the X-payload

            if ((null != bXData) && (0 < bXData.Length)) {
                // The extra-data section is written only when non-empty, as a second bracketed
                // block using the same transformations as the data.
                bFrame[wFrameLength] = 0x5B;
                wFrameLength++;

                wLength = ForceComData.ReplaceData(bXData, 0, bFrame, wFrameLength, (ushort)bXData.Length);
                if (0 == wLength) {
                    //error detected
                    return 0;
                }

                if ((EncryptMode.NotEncrypt == encmd)) {
                    wLength = ForceComData.ReplaceFrame(bFrame, wFrameLength, bFrame, wFrameLength, wLength);
                    if (0 == wLength) {
                        //error detected
                        return 0;
                    }
                }

                wFrameLength += wLength;

                bFrame[wFrameLength] = 0x5D;
                wFrameLength++;
            }

            // Checks room for the timestamp plus CR. The extra-data block may have used up the
            // earlier reserve.
            if ((wFrameLength + TIMESTAMP_PATTERN.Length + 1) >= bFrame.Length) {
                //there will be not enough place left to fit Timestamp-stuff and footer
                return 0;
            }
            // The timestamp is written as UTC plus the stored correction.
            tmstmp = tmstmp.AddTicks(i64TimeStampCorrection);
            Buffer.BlockCopy(tmstmp.ToASCII(ForceComFrame.TIMESTAMP_PATTERN), 0, bFrame, wFrameLength, (Int32)ForceComFrame.TIMESTAMP_PATTERN.Length);

            wFrameLength += (ushort)ForceComFrame.TIMESTAMP_PATTERN.Length;

            if (EncryptMode.NotEncrypt != encmd) {
                //we are just going to encrypt all we have put into the frame since 
                //wTempIndex and Pad it for making it sure, we'll be encrypting
                //with a length which is multiple of encryption length.
                wFrameLength = InsertPadData(bFrame, wTempIndex, wFrameLength);
                // InsertPadData returns 0 when the padding would not fit. The second test keeps a
                // byte free for CR.
                if (0 == wFrameLength || wFrameLength >= bFrame.Length) {
                    return 0;
                }

                wLength = (ushort)(wFrameLength - wTempIndex);

                // Encrypts in place (true selects encryption) over a length that is now a multiple
                // of 16.
                ForceComData.AESCrypt(bFrame, wTempIndex, wLength, bAESKey, bAESInitVector, 16, true);
                // ASCII mode hex-encodes the ciphertext, doubling its length. For example, 48
                // bytes become 96 characters, and the end must stay below the buffer length.
                if (EncryptMode.EncryptASCII == encmd) {
                    wFrameLength = (ushort)(wTempIndex + 2 * wLength);
                    if (wFrameLength >= bFrame.Length) {
                        //error detected
                        return 0;
                    }
                    Buffer.BlockCopy(bFrame.ToASCII(wTempIndex, wLength), 0, bFrame, wTempIndex, (Int32)(2 * wLength));
                }
                else {
                    // Binary mode escapes the ciphertext in place. The escaped length sets the new
                    // end.
                    wLength = ForceComData.ReplaceFrame(bFrame, wTempIndex, bFrame, wTempIndex, wLength);
                    if (0 == wLength) {
                        //error detected
                        return 0;
                    }
                    wFrameLength = (ushort)(wTempIndex + wLength);
                }
            }

            //calculate CRC and length

            if (wFrameLength >= bFrame.Length) {
                //error detected
                return 0;
            }

            // Length counts from the quote at index 9 to the last body byte. The CRC covers the
            // same bytes and both overwrite the placeholders at indexes 1 to 8.
            wLength = (ushort)(wFrameLength - wCRCStartIndex);
            wCRC = ForceComData.CalcLCPCRC(bFrame, wCRCStartIndex, wLength);
            Buffer.BlockCopy(wCRC.ToASCII("X4"), 0, bFrame, 1, 4);
            Buffer.BlockCopy(wLength.ToASCII("X4"), 0, bFrame, 5, 4);

            // The returned length includes this CR.
            bFrame[wFrameLength] = 0x0D;
            wFrameLength++;

            return wFrameLength;
        }


        /// <summary>
        /// Lightweight parse of a frame's start that returns the frame type, stores the sequence
        /// number and updates bPanelID. It does not check CRC, body length, encryption or
        /// timestamp, and does not decrypt. It only needs the frame up to the '[' after the panel
        /// ID.
        /// </summary>
        public LastResult ParseFrameHeader(ref FrameType FrmTp, Byte[] bFrame) {
            ushort wIndex = 0;
            ushort wTempIndex = 0;
            UInt16 wLenId = 0;


            // Requires at least 39 bytes, a leading LF, two four-digit hex header fields, a quote
            // at index 9 and a second quote somewhere after it.
            if ((null == bFrame) || (bFrame.Length < 39) ||                    //Frame too short
                (0x0A != bFrame[0]) || (false == UInt16.TryParse(Encoding.ASCII.GetString(bFrame, 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out wLenId)) || (false == UInt16.TryParse(Encoding.ASCII.GetString(bFrame, 5, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out wLenId)) ||         //Invalid Header
                (0x22 != bFrame[9]) || (-1 == Array.IndexOf(bFrame, (byte)0x22, 10, bFrame.Length - 10))) {                             //Invalid Sequence-format
                return LastResult.InvalidFrame;
            }

            wTempIndex = 1;
            wTempIndex += 4;
            wTempIndex += 4;

            // Skips the quote and then any encryption marker ('*' or '%') and transaction marker
            // ('#'), in the order BuildFrame writes them.
            wTempIndex++;
            if ((0x2A == bFrame[wTempIndex]) || (0x25 == bFrame[wTempIndex])) {
                wTempIndex++;
            }

            if (0x23 == bFrame[wTempIndex]) {
                wTempIndex++;
            }

            // The type token runs up to the next quote. An unknown token parses as EMPTY and is
            // rejected.
            wIndex = (ushort)Array.IndexOf(bFrame, (byte)('\"'), wTempIndex, bFrame.Length - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }

            FrmTp = FrmTp.ParseASCIIToken(bFrame, wTempIndex, (ushort)(wIndex - wTempIndex));
            if (FrameType.EMPTY == FrmTp) {
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            // The sequence number is stored without any check, whatever the master or slave role.
            wSequenceNumber = wSequenceNumber.ToBinary(bFrame, wTempIndex, 4, NumberStyles.None);
            
            //after the sequence number look for 'R', then 'L' and then '#'
            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'R', wTempIndex, bFrame.Length - wTempIndex);
            if (0xFFFF == wIndex) {
                // R not found: error detected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'L', wTempIndex, bFrame.Length - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'#', wTempIndex, bFrame.Length - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            //Starts looking for [ after searching ID #
            wIndex = (ushort)Array.IndexOf(bFrame, (byte)('['), wTempIndex, bFrame.Length - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }

            // A panel ID is taken only when the field between '#' and '[' is non-empty and is not
            // a single '0'. Its hex is decoded into up to eight bytes, one per two characters.
            if ((wIndex != wTempIndex) && ((wIndex != (wTempIndex + 1)) || (0x30 != bFrame[wTempIndex]))) {
                if ((null == bPanelID) || (8 != bPanelID.Length)) {
                    bPanelID = new byte[8];
                }
                Array.Clear(bPanelID, 0, 8);
                Buffer.BlockCopy(bFrame.ToBinary(wTempIndex, (ushort)(wIndex - wTempIndex)), 0, bPanelID, 0, (ushort)((wIndex - wTempIndex) / 2));
            }

            wTempIndex = (ushort)(wIndex + 1);

            return LastResult.Success;
        }

        /// <summary>
        /// Fully validates and decodes a received frame of wFrameLength bytes. It checks layout,
        /// body length and CRC, then the type and its expected encryption, the sequence number and
        /// the panel ID, decrypting in place when needed. It then returns data, extra data and
        /// timestamp through the ref arrays, resized to fit. bFrame is modified. Session state
        /// (sequence number, blAckEncrypted, panel ID, timestamp correction) may change even when a
        /// later check fails.
        /// </summary>
        public LastResult ParseFrame(ref FrameType FrmTp, ref Byte[] bData, ref Byte[] bXData, ref Byte[] bTimeStamp, Byte[] bFrame, UInt16 wFrameLength) {
            UInt16 wIndex = 0;
            UInt16 wTempIndex = 0, wLength = 0;
            UInt16 wTempEncryptIndex = 0;
            UInt16 wCRC = 0;
            UInt16 wBodyLength = 0;
            UInt16 wDataLength = 0, wXDataLength = 0;
            DateTime dtnMsgReceived = DateTime.UtcNow;
            // Reception time is taken once at entry as UTC ticks and is used for the timestamp
            // window check or correction at the end.
            Int64 i64ReceptionTS = dtnMsgReceived.Ticks;
            Int64 i64MsgTS = 0;
            DateTime dt = DateTime.MinValue;
            EncryptMode encmd = EncryptMode.NotEncrypt;

            //start parsing the frame

            //check first that we are looking at a fully received frame
            if ((null == bFrame) || (bFrame.Length < wFrameLength) || (wFrameLength < 62) ||              //Frame too short
                (0x0A != bFrame[0]) || (0x0D != bFrame[wFrameLength - 1])) {                                         //Invalid beginning or end
                // Rejects anything shorter than 62 bytes or not bounded by LF and CR, which guards
                // the fixed-offset reads below.
                return LastResult.InvalidFrame;
            }

            //read crc and length
            wTempIndex = 1;
            // Reads the CRC and body length as four hex digits each.
            wCRC = wCRC.ToBinary(bFrame, wTempIndex, 4, NumberStyles.HexNumber);
            wTempIndex += 4;
            wBodyLength = wBodyLength.ToBinary(bFrame, wTempIndex, 4, NumberStyles.HexNumber);
            wTempIndex += 4;

            if (0x22 != bFrame[wTempIndex]) {
                //error detected
                return LastResult.InvalidFrame;
            }

            // The stated body length must match the received size exactly: 9 header bytes + body +
            // CR. For example, a body of 80 needs 90 bytes.
            if ((wTempIndex + wBodyLength + 1) != wFrameLength) {
                //error detected
                return LastResult.InvalidLength;
            }

            // The CRC covers the body from the quote at index 9, as in BuildFrame.
            if (!FrmAttrbts.HasFlag(FrameAttributes.IgnoreCRC)) {
                if (wCRC != ForceComData.CalcLCPCRC(bFrame, wTempIndex, wBodyLength)) {
                    //error detected
                    return LastResult.InvalidCRC;
                }
            }

            //continue with frame decoding...

            //encryption-mode
            wTempIndex++;
            // The marker byte sets how the payload is decoded, and it is skipped when present.
            switch (bFrame[wTempIndex]) {
                case 0x2A: encmd = EncryptMode.EncryptASCII; wTempIndex++; break;
                case 0x25: encmd = EncryptMode.EncryptBinary; wTempIndex++; break;
                default: encmd = EncryptMode.NotEncrypt; break;
            }

            // The transaction-data marker carries no information for parsing and is only skipped.
            if (0x23 == bFrame[wTempIndex]) {
                wTempIndex++;
            }

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)('\"'), wTempIndex, wFrameLength - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }

            FrmTp = FrmTp.ParseASCIIToken(bFrame, wTempIndex, (ushort)(wIndex - wTempIndex));
            // Same idea as in BuildFrame, except that a received DATA frame also leaves the ACK
            // encryption record unchanged.
            if ((FrameType.ACK != FrmTp) && (FrameType.NAK != FrmTp) && (FrameType.DUH != FrmTp) && (FrameType.SES_RES != FrmTp) && (FrameType.SLAVE_KEY != FrmTp) && (FrameType.DATA != FrmTp)) {
                blAckEncrypted = (EncryptMode.NotEncrypt != encmd);
            }
            
            // Each type has a fixed encryption mode from GetEncryptMode. A mismatch is rejected
            // unless IgnoreEncrypt is set.
            if ((FrameType.EMPTY == FrmTp) || (!FrmAttrbts.HasFlag(FrameAttributes.IgnoreEncrypt) && encmd != GetEncryptMode(FrmTp)))
            {
                //empty frame type or corresponding encryption mode expected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            // A master takes any number on CON_TER but otherwise demands the number it last sent.
            // wIndex is only used as the receiver for the conversion call. A slave copies the
            // number so its reply echoes it.
            if (blMaster) {
                if (FrameType.CON_TER == FrmTp) {
                    //accept any SeqNumber
                    wSequenceNumber = wSequenceNumber.ToBinary(bFrame, wTempIndex, 4, NumberStyles.None);
                }
                else {
                    //check correct SeqNumber in response packets
                    if (!FrmAttrbts.HasFlag(FrameAttributes.IgnoreSequence) && wSequenceNumber != wIndex.ToBinary(bFrame, wTempIndex, 4, NumberStyles.None)) {
                        //error detected
                        return LastResult.InvalidSequenceNumber;
                    }
                }
            }
            else {
                //copy SequenceNumber in Slave-Mode
                wSequenceNumber = wSequenceNumber.ToBinary(bFrame, wTempIndex, 4, NumberStyles.None);
            }

            // Finds 'R', 'L' and '#' in turn so the panel-ID field can be bounded.
            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'R', wTempIndex, wFrameLength - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'L', wTempIndex, wFrameLength - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)'#', wTempIndex, wFrameLength - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }
            wTempIndex = (ushort)(wIndex + 1);

            wIndex = (ushort)Array.IndexOf(bFrame, (byte)('['), wTempIndex, wFrameLength - wTempIndex);
            if (0xFFFF == wIndex) {
                //error detected
                return LastResult.InvalidFrame;
            }

            // Same panel-ID rule as ParseFrameHeader: an empty field or a lone '0' keeps the
            // stored ID.
            if ((wIndex != wTempIndex) && ((wIndex != (wTempIndex + 1)) || (0x30 != bFrame[wTempIndex]))) {
                if ((null == bPanelID) || (8 != bPanelID.Length)) {
                    bPanelID = new byte[8];
                }
                Array.Clear(bPanelID, 0, 8);
                Buffer.BlockCopy(bFrame.ToBinary(wTempIndex, (ushort)(wIndex - wTempIndex)), 0, bPanelID, 0, (ushort)((wIndex - wTempIndex) / 2));
            }

            wTempIndex = (ushort)(wIndex + 1);
            // Remembers where the ciphertext starts, because wTempIndex later moves past the
            // padding.
            wTempEncryptIndex = wTempIndex;

            //decrypt the payload
            if (EncryptMode.NotEncrypt != encmd) {
                if (EncryptMode.EncryptASCII == encmd) {
                    // Hex ciphertext is decoded in place, and the frame end moves earlier by half
                    // the hex length.
                    wLength = (ushort)(wFrameLength - wTempIndex - 1);

                    if ((0 == wLength) || (0 != (wLength % 2))) {
                        //error detected
                        return LastResult.InvalidFrame;
                    }

                    wLength /= 2;
                    Buffer.BlockCopy(bFrame.ToBinary(wTempIndex, (ushort)(wFrameLength - wTempIndex - 1)), 0, bFrame, wTempIndex, wLength);
                    wFrameLength -= wLength;
                }
                else {
                    wLength = (ushort)(wFrameLength - wTempIndex - 1);

                    if (0 == wLength) {
                        //error detected
                        return LastResult.InvalidFrame;
                    }

                    // Reverses the escaping of binary ciphertext. The result gives the byte count
                    // to decrypt.
                    wLength = ForceComData.RemoveReplaceFrame(bFrame, wTempIndex, bFrame, wTempIndex, wLength);

                    wFrameLength = (ushort)(wTempIndex + wLength + 1);
                }

                bFrame[wFrameLength - 1] = 0x0D;
                Array.Clear(bFrame, wFrameLength, bFrame.Length - wFrameLength);

                // Decryption needs whole 16-byte AES blocks.
                if (0 != wLength % 16) {
                    //error detected
                    return LastResult.InvalidFrame;
                }

                // Decrypts in place. The plaintext is padding, '|', data ']', optional '[' extra
                // data ']', and the timestamp.
                ForceComData.AESCrypt(bFrame, wTempEncryptIndex, wLength, bAESKey, bAESInitVector, 16, false);

                //skip the padding
                wIndex = (ushort)Array.IndexOf(bFrame, (byte)'|', wTempIndex, wFrameLength - wTempIndex);
                if (0xFFFF == wIndex) {
                    //error detected
                    return LastResult.InvalidFrame;
                }
                // Parsing resumes right after the padding terminator.
                wTempIndex = (ushort)(wIndex + 1);
            }

            // Data runs up to the first ']'. bData must already be an array when this block is
            // non-empty, because its length is compared and it is grown only if too small.
            wIndex = (ushort)Array.IndexOf(bFrame, (byte)']', wTempIndex, wFrameLength - wTempIndex);
            if (0xFFFF == wIndex) {
                return LastResult.InvalidFrame;
            }
            if (wIndex != wTempIndex) {
                wDataLength = (ushort)(wIndex - wTempIndex);
                if (wDataLength > bData.Length) {
                    Array.Resize(ref bData, wDataLength);
                }

                // Plain frames undo ReplaceFrame then ReplaceData. Encrypted frames were already
                // unescaped as a whole, so only ReplaceData is undone.
                if ((EncryptMode.NotEncrypt == encmd)) {
                    wDataLength = ForceComData.RemoveReplaceFrame(bData, 0, bFrame, wTempIndex, wDataLength);
                    wDataLength = ForceComData.RemoveReplaceData(bData, 0, bData, 0, wDataLength);
                }
                else {
                    wDataLength = ForceComData.RemoveReplaceData(bData, 0, bFrame, wTempIndex, wDataLength);
                }
                // Trims bData to exactly the decoded length.
                if (wDataLength != bData.Length) {
                    Array.Resize(ref bData, wDataLength);
                }
            }
            else {
                // An empty "[]" block yields a new zero-length array.
                wDataLength = 0;
                bData = new Byte[0];
            }

            wTempIndex = (ushort)(wIndex + 1);

            // A '[' right after ']' starts the optional extra-data block, decoded the same way.
            // Otherwise bXData becomes empty.
            if (bFrame[wTempIndex] != 0x5B) {
                wXDataLength = 0;
                bXData = new byte[0];
            } else {
                wTempIndex++;

                wIndex = (ushort)Array.IndexOf(bFrame, (byte)']', wTempIndex, wFrameLength - wTempIndex);
                if (0xFFFF == wIndex) {
                    return LastResult.InvalidFrame;
                }

                if (wIndex != wTempIndex) {
                    wXDataLength = (ushort)(wIndex - wTempIndex);
                    if (wXDataLength > bXData.Length) {
                        Array.Resize(ref bXData, wXDataLength);
                    }
                    if ((EncryptMode.NotEncrypt == encmd)) {
                        wXDataLength = ForceComData.RemoveReplaceFrame(bXData, 0, bFrame, wTempIndex, wXDataLength);
                        wXDataLength = ForceComData.RemoveReplaceData(bXData, 0, bXData, 0, wXDataLength);
                    }
                    else {
                        wXDataLength = ForceComData.RemoveReplaceData(bXData, 0, bFrame, wTempIndex, wXDataLength);
                    }
                    if (wXDataLength != bXData.Length) {
                        Array.Resize(ref bXData, wXDataLength);
                    }
                } else {
                    wXDataLength = 0;
                    bXData = new Byte[0];
                }

                wTempIndex = (ushort)(wIndex + 1);
            }

            // Extract the timestamp
            if ((EncryptMode.NotEncrypt != encmd)) {
                // Encrypted frames must carry a timestamp. Plain frames may omit it.
                if ((bFrame[wTempIndex] != '_')) {
                    return LastResult.InvalidFrame;
                }
            }
            // Without a timestamp, the current local time is formatted into bTimeStamp so the
            // caller always gets 20 bytes.
            bTimeStamp = new Byte[ForceComFrame.TIMESTAMP_PATTERN.Length];
            if (bFrame[wTempIndex] != '_') {
                Buffer.BlockCopy(DateTime.Now.ToASCII(ForceComFrame.TIMESTAMP_PATTERN), 0, bTimeStamp, 0, ForceComFrame.TIMESTAMP_PATTERN.Length);
            } else {
                i64ReceptionTS = dtnMsgReceived.Ticks;
                // Converts the 20 characters to a DateTime. A result of DateTime.MinValue is
                // treated as unreadable and rejected unless IgnoreTimeStamp is set.
                dt = dtnMsgReceived.ToBinary(bFrame, wTempIndex, ForceComFrame.TIMESTAMP_PATTERN);
                i64MsgTS = dt.Ticks;
                Buffer.BlockCopy(bFrame, wTempIndex, bTimeStamp, 0, (int)ForceComFrame.TIMESTAMP_PATTERN.Length);

                dt = DateTime.MinValue;
                // An unreadable timestamp fails here. NAK frames or the CorrectTimeStamp attribute
                // resync the correction. All other frames are range-checked.
                if (dt.Ticks == i64MsgTS) {
                    if (!FrmAttrbts.HasFlag(FrameAttributes.IgnoreTimeStamp)) {
                        return LastResult.InvalidFrame;
                    }
                } else if ((FrameType.NAK == FrmTp) || (FrmAttrbts.HasFlag(FrameAttributes.CorrectTimeStamp))) {
                    //for NAK packets, we use the Panel-Timestamp and correct our Time-Difference everytime, 
                    //therefore we are permanently synchronized with panel-time

                    i64TimeStampCorrection = i64MsgTS - i64ReceptionTS;
                } else {
                    // The check passes when the message time is within the total window starting
                    // 40 s before the corrected reception time. For example, with defaults, a time
                    // 30 s early passes and one 25 s late fails.
                    if (!FrmAttrbts.HasFlag(FrameAttributes.IgnoreTimeStamp)) {
                        //prepare reception timestamp for comparison with panel-timestamp
                        i64ReceptionTS += i64TimeStampCorrection;
                        //widen our Reception-TS-Window in order to respect minor inaccurarcies in CPU-time-synchronization
                        i64ReceptionTS -= i64TimeStampNegativeWindow;

                        if ((i64MsgTS < i64ReceptionTS) || (i64MsgTS - i64ReceptionTS > i64TimeStampWindow)) {
                            return LastResult.InvalidTimeStamp;
                        }
                    }
                }
            }

            return LastResult.Success;
        }

        /// <summary>
        /// Maps each frame type to its required encryption. NULL, ADM_CID and SIA_DCS use
        /// hex-encoded ciphertext. ACK follows blAckEncrypted. The listed session and transaction
        /// types use binary ciphertext. Every other type is sent in plain.
        /// </summary>
        private EncryptMode GetEncryptMode(FrameType FrmTp) {
            switch (FrmTp) {
                case FrameType.NULL:
                case FrameType.ADM_CID:
                case FrameType.SIA_DCS: return EncryptMode.EncryptASCII;

                case FrameType.ACK: return (blAckEncrypted ? EncryptMode.EncryptASCII : EncryptMode.NotEncrypt);

                case FrameType.STOP_SES:
                case FrameType.AUTHENT:
                case FrameType.OPERATION:
                case FrameType.DATA_REQ:
                case FrameType.DATA:
                case FrameType.TRANS_STRT:
                case FrameType.GET_NEXT:
                case FrameType.TRANS_END:
                case FrameType.TRANS_ABORT:
                case FrameType.KEYPAD:
                case FrameType.CALL_BACK: return EncryptMode.EncryptBinary;
            }

            return EncryptMode.NotEncrypt;
        }

        /// <summary>
        /// AES operates on 128 bit blocks, so the data to be encrypted is padded up to the next 16 byte boundary.
        /// The padding bytes are inserted in front of the data to be encrypted; the last padding byte is always '|',
        /// so that the recipient can skip the padding.
        /// </summary>
        private ushort InsertPadData(byte[] bFrame, ushort wEncryptIndex, ushort wIndex) {
            ushort wTempIndex = 0;
            int expectedlen = 0;
            byte[] randbytes = new byte[1];
            RNGCryptoServiceProvider rng = null;

            // Our goal here is to align the data so that (wIndex - wEncryptIndex) is divisible by 16. 
            // Find out how many bytes to add (where expectedlen must be between 1 and 16 (1,2,...,16))
            expectedlen = wIndex - wEncryptIndex;
            // Padding always adds 1 to 16 bytes. For example, a 37-byte span gives 37 % 16 = 5, so
            // 11 bytes are added to reach 48. A 32-byte span gets a full 16 bytes, so at least the
            // '|' terminator is always present.
            expectedlen %= 16;
            expectedlen = ((expectedlen == 0) ? 16 : (16 - expectedlen));

            // Fails with 0 when the padded end would reach the buffer length, keeping a byte free
            // for the closing CR.
            if (wIndex + expectedlen >= bFrame.Length) {
                //amount of padded data will not fit in buffer
                return 0;
            }

            // Move existing payload in the buffer further down, so as to make room for padding characters.
            Array.Copy(bFrame, wEncryptIndex, bFrame, wEncryptIndex + expectedlen, wIndex - wEncryptIndex);
            // The payload now sits after the padding, so the returned end is the old end plus the
            // pad count.
            wIndex += (ushort)expectedlen;

            // Fill in pad-bytes with random bytes, avoiding the frame delimiters.
            rng = new RNGCryptoServiceProvider();
            wTempIndex = wEncryptIndex;
            while (expectedlen > 1) {
                rng.GetBytes(randbytes);
                // Redraws any random byte equal to '[', ']' or '|', so after decryption the first
                // '|' found marks the end of the padding.
                while ((randbytes[0] == '[') || (randbytes[0] == ']') || (randbytes[0] == '|')) {
                    rng.GetBytes(randbytes);
                }
                bFrame[wTempIndex] = randbytes[0];
                --expectedlen;
                ++wTempIndex;
            }

            // Last characters to be set are always '|'
            bFrame[wTempIndex] = (byte)'|';

            // The returned index is the end of the padded plaintext, which is now a multiple of 16
            // bytes past wEncryptIndex.
            rng = null;
            randbytes = null;

            // Notify the caller about index at which the padded section ends.
            return wIndex;
        }
    }

}
