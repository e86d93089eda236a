/*
 * Converts between binary values and their ASCII text forms inside byte buffers: byte arrays to
 * and from hex-digit text, numbers and dates to and from formatted ASCII, and FrameType values to
 * and from text tokens. The parsers read a slice at a given index; the scalar ones ignore the
 * value they extend and return 0, DateTime.MinValue or FrameType.EMPTY on any failure, so a failed
 * parse looks like a real zero.
 */
using System;
using System.Text;
using System.Globalization;

namespace ForceCom
{
    internal static class ForceComDataExtension
    {
        /// <summary>
        /// Reads wLength hex characters from wIndex, two per output byte; an odd wLength drops the
        /// last character, so "1A2" with length 3 gives the single byte 0x1A. Unlike the scalar
        /// parsers, bad digits or an out-of-range slice throw here.
        /// </summary>
        public static Byte[] ToBinary(this Byte[] bASCII, UInt16 wIndex, UInt16 wLength)
        {
            int i;
            int j;
            Byte[]
                bReturn = new Byte[wLength / 2];
            i = 0;
            j = wIndex;
            while (i < bReturn.Length)
            {
                bReturn[i] = Byte.Parse(Encoding.ASCII.GetString(bASCII, j, 2), NumberStyles.HexNumber);
                i++;
                // Each output byte consumes two input characters.
                j += 2;
            }
            return bReturn;
        }

        /// <summary>
        /// BitConverter yields text like "1A-2B"; stripping dashes gives "1A2B", so the result
        /// holds 2 × wLength uppercase hex digits, the inverse of the array ToBinary.
        /// </summary>
        public static Byte[] ToASCII(this Byte[] bArr, UInt16 wIndex, UInt16 wLength)
        {
            StringBuilder
                strBuildr = new StringBuilder();
            strBuildr.Append(BitConverter.ToString(bArr, wIndex, wLength));
            strBuildr.Replace("-", String.Empty);
            return Encoding.ASCII.GetBytes(strBuildr.ToString());
        }

        /// <summary>
        /// Same hex text as the array ToASCII, returned as a string instead of ASCII bytes.
        /// </summary>
        public static String BinToString(this Byte[] bArr, UInt16 wIndex, UInt16 wLength)
        {
            StringBuilder
                strBuildr = new StringBuilder();
            strBuildr.Append(BitConverter.ToString(bArr, wIndex, wLength));
            strBuildr.Replace("-", String.Empty);
            return strBuildr.ToString();
        }

        /// <summary>
        /// Any exception, including a slice past the buffer end, becomes 0.
        /// </summary>
        public static Byte ToBinary(this Byte b, Byte[] bASCII, UInt16 wIndex, UInt16 wLength, NumberStyles nmbrstyle)
        {
            try { return Byte.Parse(Encoding.ASCII.GetString(bASCII, wIndex, wLength), nmbrstyle); }
            catch { return 0; }
        }

        public static Byte[] ToASCII(this Byte b, String strFormat)
        {
            return Encoding.ASCII.GetBytes(b.ToString(strFormat));
        }

        public static UInt16 ToBinary(this UInt16 w, Byte[] bASCII, UInt16 wIndex, UInt16 wLength, NumberStyles nmbrstyle)
        {
            try { return UInt16.Parse(Encoding.ASCII.GetString(bASCII, wIndex, wLength), nmbrstyle); }
            catch { return 0; }
        }

        public static Byte[] ToASCII(this UInt16 w, String strFormat)
        {
            return Encoding.ASCII.GetBytes(w.ToString(strFormat));
        }

        public static UInt32 ToBinary(this UInt32 dw, Byte[] bASCII, UInt16 wIndex, UInt16 wLength, NumberStyles nmbrstyle)
        {
            try { return UInt32.Parse(Encoding.ASCII.GetString(bASCII, wIndex, wLength), nmbrstyle); }
            catch { return 0; }
        }

        public static Byte[] ToASCII(this UInt32 dw, String strFormat)
        {
            return Encoding.ASCII.GetBytes(dw.ToString(strFormat));
        }

        public static Byte[] ToASCII(this DateTime dttm, String strFormat)
        {
            return Encoding.ASCII.GetBytes(dttm.ToString(strFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads exactly strFormat.Length characters, so the format must produce fixed-width text;
        /// "yyMMdd" reads six.
        /// </summary>
        public static DateTime ToBinary(this DateTime dttm, Byte[] bASCII, UInt16 wIndex, String strFormat)
        {
            try { return DateTime.ParseExact(Encoding.ASCII.GetString(bASCII, wIndex, strFormat.Length), strFormat, CultureInfo.InvariantCulture); }
            catch { return DateTime.MinValue; }
        }

        /// <summary>
        /// Enum names use '_' where tokens use '-'; for EMPTY it returns null and leaves iLength
        /// untouched.
        /// </summary>
        public static Byte[] ToASCIIToken(this FrameType FrmTp, ref Int32 iLength)
        {
            StringBuilder
                stbldr = new StringBuilder();

            if (FrmTp == FrameType.EMPTY)
                return null;

            stbldr.Append(FrmTp);
            stbldr.Replace("_", "-");
            iLength = stbldr.Length;

            return Encoding.ASCII.GetBytes(stbldr.ToString());
        }

        public static FrameType ParseASCIIToken(this FrameType FrmTp, Byte[] bASCIIToken, UInt16 wIndex, UInt16 wLength)
        {
            StringBuilder
                stbldr = new StringBuilder();

            stbldr.Append(Encoding.ASCII.GetString(bASCIIToken, wIndex, wLength));
            stbldr.Replace("-", "_");

            // Unknown tokens map to EMPTY instead of throwing.
            try { return (FrameType)Enum.Parse(typeof(FrameType), stbldr.ToString()); }
            catch { return FrameType.EMPTY; }
        }
    }
}
