namespace ForceParameter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Class Parameter.
    /// </summary>
    public static class Parameter
    {
        /// <summary>
        /// The area mask
        /// </summary>
        public const UInt16 AreaMask = 6144;

        /// <summary>
        /// The not area mask
        /// </summary>
        public const UInt16 NotAreaMask = 59391;

        /// <summary>
        /// The parameter area mask
        /// </summary>
        public const UInt16 ParamAreaMask = 0;

        /// <summary>
        /// The variable area mask
        /// </summary>
        public const UInt16 VarAreaMask = 2048;

        /// <summary>
        /// The record bit mask
        /// </summary>
        public const UInt16 RecordBitMask = 16384;

        /// <summary>
        /// The record not bit mask
        /// </summary>
        public const UInt16 RecordNotBitMask = 49151;

        /// <summary>
        /// The record order mask
        /// </summary>
        public const UInt16 RecordOrderMask = 32768;

        /// <summary>
        /// The record not order mask
        /// </summary>
        public const UInt16 RecordNotOrderMask = 32767;

        /// <summary>
        /// The record identifier mask
        /// </summary>
        public const UInt16 RecordIdentifierMask = 1023;

        /// <summary>
        /// The w record request size
        /// </summary>
        public const UInt16 wRecordRequestSize = Parameter.wOperationSize;

        /// <summary>
        /// The w record write size
        /// </summary>
        public const UInt16 wRecordWriteSize = Parameter.wOperationSize;

        /// <summary>
        /// The w record parameter header size
        /// </summary>
        public const UInt16 wRecordParamHeaderSize = (sizeof(UInt16) + sizeof(Byte) + sizeof(Byte));

        /// <summary>
        /// The w operation size
        /// </summary>
        public const UInt16 wOperationSize = (sizeof(UInt16) + sizeof(Byte) + sizeof(Byte) + 4);

        /// <summary>
        /// The w record identifier offset
        /// </summary>
        public const UInt16 wRecordIdentifierOffset = 0;

        /// <summary>
        /// The w record length offset
        /// </summary>
        public const UInt16 wRecordLengthOffset = sizeof(UInt16);

        /// <summary>
        /// The w record order offset
        /// </summary>
        public const UInt16 wRecordOrderOffset = wRecordLengthOffset + sizeof(Byte);

        /// <summary>
        /// The w record value offset
        /// </summary>
        public const UInt16 wRecordValueOffset = wRecordOrderOffset + sizeof(Byte);

        /// <summary>
        /// The maximum parameter number
        /// </summary>
        public const int MaxParamNumber = 1023;

        /// <summary>
        /// The name constants are plain text values, and spacing inside them, such as the doubled
        /// spaces in the auto-test and partition-account names, is part of each value.
        /// </summary>
        public const string AuthenticationTypeParamName = "Authentication Type";

        public const string SystemTimeParamName = "System Time";

        public const string SystemDateParamName = "System Date";

        public const string SystemYearParamName = "System Year";

        public const string SystemNameParamName = "System Name";

        public const string UserNamesParamName = "User Names";

        public const string PanelVersionParamName = "Panel Version";

        public const string ZonesPartitionsParamName = "Zones Partitions";

        public const string UserPartitionsParamName = "User Partitions Bits";

        public const string EthernetEncryptionKeyParamName = "Ethernet Encryption Key";

        public const string GPRSIPEncryptionKeyParamName = "GPRS-IP Encryption Key";

        public const string PartitionNamesParamName = "Partition Names";

        public const string PartitionKeyParamName = "Partition Kyes";

        public const string NumberOfInstalledZonesParamName = "Number of Installed Zones";

        public const string RemoteParametersPermissionsParamName = "Remote Parameters Permissions";

        public const string RemoteBITsPermissionsParamName = "Remote BITs Permissions";

        public const string ZoneNamesParamName = "Zone Names";

        public const string ZoneStatusParamName = "Zones Status";

        public const string SystemBits2ParamName = "System Bits 2";

        public const string UserCodesParamName = "User Codes";

        public const string WirelessKeyfobESNParamName = "Wireless Keyfob ESN";

        public const string WirelessZoneRSSIParamName = "Wireless Zone RSSI";

        public const string ZoneBypassByUserParamName = "Zone Bypass By User";

        public const string OutputTypeStatusParamName = "Output Type Status";

        public const string FaultsNamesParamName = "Faults Names";

        public const string UserLogParamName = "User Log";

        public const string CMSNameParamName = "Channel N Name";

        public const string FirstCellularCMSAddressParamName = "GPRS Link URL/ IP Address 1";

        public const string FirstCellularCMSPortParamName = "GPRS Link Port Number 1";

        public const string SecondCellularCMSAddressParamName = "GPRS Link URL/ IP Address 2";

        public const string SecondCellularCMSPortParamName = "GPRS Link Port Number 2";

        public const string FirstEthernetCMSAddressParamName = "Ethernet Link URL/ IP Address 1";

        public const string FirstEthernetCMSPortParamName = "Ethernet Link Port Number 1";

        public const string SecondEthernetCMSAddressParamName = "Ethernet Link URL/ IP Address 2";

        public const string SecondEthernetCMSPortParamName = "Ethernet Link Port Number 2";

        public const string CellularIdleIntervalMinParamName = "GPRS Server Monitoring Interval Minutes";

        public const string CellularIdleIntervalSecParamName = "GPRS Server Monitoring Interval Seconds";

        public const string EthernetIdleIntervalMinParamName = "Ethernet Server Monitoring Interval Minutes";

        public const string EthernetIdleIntervalSecParamName = "Ethernet Server Monitoring Interval Seconds";

        public const string CellularAutoTestIntervalParamName = "GPRS  Auto Test Report Interval";

        public const string EthernetAutoTestIntervalParamName = "Ethernet  Auto Test Report Interval";

        public const string EthernetPartition1AccountParamName = "Channel  Partition1 Accounts Network Ip";

        public const string CellularPartition1AccountParamName = "Channel  Partition1 Accounts GPRS";

        public const string MasterUploadCodeParamName = "Master Upload Code";

        public const string ChannelUploadCodeParamName = "Channel Upload Code";

        /// <summary>
        /// Datas to string.
        /// </summary>
        /// <param name="bData">The b data.</param>
        /// <param name="i32Index">Index of the i32.</param>
        /// <param name="bPrmLength">Length of the b PRM.</param>
        /// <param name="PrmType">Type of the PRM.</param>
        /// <param name="wCodePage">The w code page.</param>
        /// <param name="SelectorList">The selector list.</param>
        /// <returns>System.String.</returns>
        public static String DataToString(Byte[] bData, int i32Index, Byte bPrmLength, ParameterType PrmType, UInt16 wCodePage, String[] SelectorList)
        {
            // Decodes bPrmLength bytes starting at i32Index into display text for PrmType. Null
            // means the input or field cannot be shown and String.Empty means an empty field;
            // every other case builds strParam and reaches the single return at the end. The
            // scratch buffers are declared once here, and each branch uses only the ones it needs.
            Byte bSelector = Byte.MinValue;
            int i32TempIndex = 0;
            string strParam = String.Empty;
            Byte[] bTemp = null;
            char[] chTemp = null;
            UInt16[] usTemp = null;
            UInt32[] uiTemp = null;
            StringBuilder strbTemp = null;

            // Rejects a null buffer, a negative offset, a field running past the buffer end, a
            // code page not defined in TextCodePage, and the lengths 255 and 254; for example,
            // i32Index 10 with bPrmLength 4 needs a bData.Length of at least 14.
            if (null == bData || (0 > i32Index) || (bData.Length < (i32Index + bPrmLength)) || ! Enum.IsDefined(typeof(TextCodePage), wCodePage) ||
                (byte.MaxValue == bPrmLength) || (byte.MaxValue - 1 == bPrmLength))
            {
                return null;
            }

            // A zero-length field is empty for every type, so the type switch never sees length 0.
            if (0 == bPrmLength)
            {
                return String.Empty;
            }

            switch (PrmType)
            {
                // Special fields have no string form here, so callers get null.
                case ParameterType.Special:
                    return null;

                case ParameterType.DecNumber:
                    // A field wider than 8 bytes cannot fit the 64-bit value used below.
                    if (sizeof(UInt64) < bPrmLength)
                    {
                        return null;
                    }

                    // The field is copied into a zeroed 8-byte buffer, so a shorter field reads as
                    // the low bytes of a UInt64 in BitConverter's byte order; on little-endian
                    // hosts the bytes 0x34 0x12 give 4660.
                    bTemp = new Byte[sizeof(UInt64)];
                    Buffer.BlockCopy(bData, i32Index, bTemp, 0, bPrmLength);
                    strParam = BitConverter.ToUInt64(bTemp, 0).ToString("D");
                    break;

                case ParameterType.HexNumber:
                    if (sizeof(UInt64) < bPrmLength)
                    {
                        return null;
                    }

                    bTemp = new Byte[sizeof(UInt64)];
                    Buffer.BlockCopy(bData, i32Index, bTemp, 0, bPrmLength);
                    // This is the same conversion as the decimal case, printed in uppercase hex
                    // without padding, so 0x34 0x12 gives "1234" and 0x0A 0x00 gives "A".
                    strParam = BitConverter.ToUInt64(bTemp, 0).ToString("X");
                    break;

                case ParameterType.ESN:
                    if (sizeof(UInt64) < bPrmLength)
                    {
                        return null;
                    }

                    bTemp = new Byte[sizeof(UInt64)];
                    Buffer.BlockCopy(bData, i32Index, bTemp, 0, bPrmLength);
                    // The format string becomes X04 for 2 bytes or X08 for 4, padding to two hex
                    // digits per byte, so 0x0A 0x00 gives "000A" rather than "A".
                    strParam = BitConverter.ToUInt64(bTemp, 0).ToString("X0" + (2 * bPrmLength).ToString());
                    break;

                case ParameterType.BCDNumber:
                    strbTemp = new StringBuilder();
                    // BitConverter.ToString yields uppercase hex pairs joined by dashes, one digit
                    // per nibble, for example "12-3F".
                    strbTemp.Append(BitConverter.ToString(bData, i32Index, bPrmLength));
                    //// support FAAA as F0000
                    strbTemp.Replace("-", String.Empty);
                    // Every nibble from A to E is folded into F, so any of them ends the number at
                    // the cut below.
                    strbTemp.Replace("A", "F");
                    strbTemp.Replace("B", "F");
                    strbTemp.Replace("C", "F");
                    strbTemp.Replace("D", "F");
                    strbTemp.Replace("E", "F");
                    strbTemp.Replace("F", "F");
                    strParam = strbTemp.ToString();
                    strbTemp = null;
                    // Digits stop at the first F nibble: 0x12 0x3F gives "123", and a field whose
                    // first nibble is A to F gives an empty string.
                    i32TempIndex = strParam.IndexOf("F");

                    if (-1 < i32TempIndex)
                    {
                        strParam = strParam.Remove(i32TempIndex);
                    }
                    break;
                //// 567756577F - FF57665765FF  - FF5765566F
                //  \0           \0P         \0P
                case ParameterType.PhoneNumber:
                    strbTemp = new StringBuilder();
                    // Each nibble is a dial character: A becomes P, B becomes +, C becomes # and D
                    // becomes *, while E is folded into F, which ends the number; 0x12 0xAB 0xCF
                    // gives "12P+#".
                    strbTemp.Append(BitConverter.ToString(bData, i32Index, bPrmLength));
                    strbTemp.Replace("-", String.Empty);
                    strbTemp.Replace("A", "P");
                    strbTemp.Replace("B", "+");
                    strbTemp.Replace("C", "#");
                    strbTemp.Replace("D", "*");
                    strbTemp.Replace("E", "F");
                    strParam = strbTemp.ToString();
                    strbTemp = null;
                    i32TempIndex = strParam.IndexOf("F");

                    if (-1 < i32TempIndex)
                    {
                        strParam = strParam.Remove(i32TempIndex);
                    }
                    break;
                //// 192.168.1.1  0101010101 - 101010101
                case ParameterType.IPAddress:
                    // An address field must be exactly 4 bytes.
                    if (sizeof(UInt32) != bPrmLength)
                    {
                        return null;
                    }

                    strParam = string.Format(
                        "{0:D}.{1:D}.{2:D}.{3:D}",
                        bData[i32Index + 3],
                        bData[i32Index + 2],
                        bData[i32Index + 1],
                        bData[i32Index]);
                    break;
                //////// 09:30 (HH:MM)
                case ParameterType.Time:
                    // The first byte is the hour (0 to 23) and the second the minute (0 to 59),
                    // and any other value makes the field unreadable; 9 and 30 give "09:30", while
                    // 24 and 0 give null.
                    if (2 != bPrmLength || 23 < bData[i32Index] || 59 < bData[i32Index + 1])
                    {
                        return null;
                    }

                    strParam = string.Format(
                        "{0:D2}:{1:D2}",
                        bData[i32Index],
                        bData[i32Index + 1]);
                    break;

                case ParameterType.Date:
                    // The first byte must be 1 to 31 and the second 1 to 12, both printed two
                    // digits wide with a slash between them, so 5 and 3 give "05/03".
                    if (2 != bPrmLength || 0 == bData[i32Index] || 31 < bData[i32Index] || 0 == bData[i32Index + 1] ||
                        12 < bData[i32Index + 1])
                    {
                        return null;
                    }

                    strParam = string.Format(
                        "{0:D2}/{1:D2}",
                        bData[i32Index],
                        bData[i32Index + 1]);
                    break;

                case ParameterType.Selector:
                    // Selector values are 1-based, so a value of 0 and any width other than one
                    // byte are rejected.
                    if (0 == bData[i32Index] || 1 != bPrmLength)
                    {
                        return null;
                    }

                    // Without a list, or when the value is past the end of the list, the raw
                    // number is shown instead of a name: with {"Off", "On"} the value 2 gives "On"
                    // and 3 gives "3".
                    if (null == SelectorList || 0 == SelectorList.Length || bData[i32Index] > SelectorList.Length)
                    {
                        strParam = bData[i32Index].ToString("D");
                    }
                    else
                    {
                        strParam = SelectorList[bData[i32Index] - 1];
                    }

                    break;

                case ParameterType.Text:
                    if (0 == bPrmLength)
                    {
                        return String.Empty;
                    }

                    // The cases below find how many bytes come before the first zero terminator,
                    // counting in the code page's unit width so that a zero byte inside a wider
                    // character is not taken as the end; without a terminator the whole field is
                    // used.
                    switch (wCodePage)
                    {
                        case (UInt16)TextCodePage.UTF7:
                            // For byte-unit encodings the terminator is the first zero byte in the
                            // field, and its buffer position is turned into a count relative to
                            // i32Index; the bytes 'A' 'B' 0 'C' give a count of 2.
                            i32TempIndex = Array.IndexOf(bData, (Byte)0, i32Index, bPrmLength);
                            i32TempIndex = (-1 == i32TempIndex) ? bPrmLength : (i32TempIndex - i32Index);
                            break;

                        case (UInt16)TextCodePage.UTF8:
                            i32TempIndex = Array.IndexOf(bData, (Byte)0, i32Index, bPrmLength);
                            i32TempIndex = (-1 == i32TempIndex) ? bPrmLength : (i32TempIndex - i32Index);
                            break;

                        case (UInt16)TextCodePage.UTF16:
                            usTemp = new UInt16[(int)bPrmLength / 2];
                            // BlockCopy fills the unit array in host byte order; only whole zero
                            // units are searched for, so byte order does not change the count.
                            Buffer.BlockCopy(bData, i32Index, usTemp, 0, usTemp.Length * 2);
                            i32TempIndex = Array.IndexOf(usTemp, (UInt16)0, 0, usTemp.Length);
                            usTemp = null;
                            // An odd trailing byte is dropped, and a zero unit at unit position 3
                            // gives a count of 6 bytes.
                            i32TempIndex = (-1 == i32TempIndex) ? (bPrmLength - (bPrmLength % 2)) : i32TempIndex * 2;
                            break;

                        case 12000:
                            // Code page 12000, which CodePageName maps to utf-32, is scanned in
                            // 32-bit units; a 10-byte field without a terminator uses 8 bytes.
                            uiTemp = new UInt32[(int)bPrmLength / 4];
                            Buffer.BlockCopy(bData, i32Index, uiTemp, 0, uiTemp.Length * 4);
                            i32TempIndex = Array.IndexOf(uiTemp, (UInt32)0, 0, uiTemp.Length);
                            uiTemp = null;
                            i32TempIndex = (-1 == i32TempIndex) ? (bPrmLength - (bPrmLength % 4)) : i32TempIndex * 4;
                            break;

                        default:
                            i32TempIndex = Array.IndexOf(bData, (Byte)0, i32Index, bPrmLength);
                            i32TempIndex = (-1 == i32TempIndex) ? bPrmLength : (i32TempIndex - i32Index);
                            break;
                    }
                    // Only the counted bytes are decoded, so the terminator and anything after it
                    // are left out.
                    strParam = Encoding.GetEncoding(CodePageName(wCodePage)).GetString(bData, i32Index, i32TempIndex);
                    break;

                case ParameterType.BitField:
                case ParameterType.BitArray:
                    // Each byte contributes eight '0' or '1' characters, filled from the end of
                    // the array backwards.
                    chTemp = new char[bPrmLength * 8];
                    bSelector = 1;
                    i32TempIndex = chTemp.Length - 1;
                    //// 0x55 0x99 - 01010101 10011001 - 0101010110011001
                    for (; 0 <= i32TempIndex; i32TempIndex--)
                    {
                        // bSelector walks bits 0 to 7 of the current byte, and after bit 7 the
                        // shift overflows the byte to 0, which moves on to the next input byte.
                        // The first byte therefore fills the last eight characters: 0x01 0x02
                        // gives "0000001000000001", with bit 0 of the first byte as the final
                        // character.
                        chTemp[i32TempIndex] = ((bSelector & bData[i32Index]) == 0) ? '0' : '1';
                        bSelector <<= 1;

                        if (0 == bSelector)
                        {
                            bSelector = 1;
                            i32Index++;
                        }
                    }
                    strParam = new string(chTemp);
                    break;

                case ParameterType.ByteArray:
                    strbTemp = new StringBuilder();
                    // Raw bytes are shown as uppercase hex with no separators, two digits per byte
                    // in buffer order, so 0x0A 0xFF gives "0AFF".
                    strbTemp.Append(BitConverter.ToString(bData, i32Index, bPrmLength));
                    strbTemp.Replace("-", String.Empty);
                    strParam = strbTemp.ToString();
                    strbTemp = null;
                    break;

                case ParameterType.CharArray:
                    if (bPrmLength == 0)
                    {
                        return String.Empty;
                    }
                    // Each byte is decoded as ASCII with no terminator search, so zero bytes stay
                    // in the result.
                    strParam = Encoding.ASCII.GetString(bData, i32Index, bPrmLength);
                    break;

                case ParameterType.Bit:
                    // The low 7 bits are a bit number and the top bit is its value, printed after
                    // the enum name Bit, so 0x85 gives "Bit 5 = 1".
                    strParam = String.Format(
                    "{0} {1} = {2}",
                    ParameterType.Bit,
                    (bData[i32Index] & 127),
                    (bData[i32Index] >> 7));
                    break;
            }

            // Types not listed in the switch leave strParam as String.Empty.
            return strParam;
        }

        /// <summary>
        /// Strings to data.
        /// </summary>
        /// <param name="strParam">The string parameter.</param>
        /// <param name="bPrmLength">Length of the b PRM.</param>
        /// <param name="PrmType">Type of the PRM.</param>
        /// <param name="wCodePage">The w code page.</param>
        /// <param name="SelectorList">The selector list.</param>
        /// <returns>Byte[].</returns>
        public static Byte[] StringToData(string strParam, Byte bPrmLength, ParameterType PrmType, UInt16 wCodePage, String[] SelectorList)
        {
            // Encodes a display string into the byte form that DataToString reads back, returning
            // null for text that cannot be encoded and an empty array for a field left blank. The
            // decimal, hex and ESN branches only choose a NumberStyles value in i32Size, and the
            // shared numeric parse after the switch does their work; every other type builds bData
            // inside the switch and returns it directly.
            Byte bSelector = Byte.MinValue;
            int i32Index = 0;
            int i32OldIndex = 0;
            int i32TempIndex = 0;
            int i32Size = 0;
            ulong ulParam = 0;
            ulong ulMax = 0;
            Byte[] bData = null;
            char[] chTemp = null;
            String strTemp = String.Empty;
            StringBuilder strbTemp = null;

            // The code page is checked before anything else, so an unknown code page gives null
            // even for a blank string.
            if (!Enum.IsDefined(typeof(TextCodePage), wCodePage))
            {
                return null;
            }

            // Blank text, all-dash placeholder text, and the lengths 0, 254 and 255 all encode as
            // an empty array, meaning no value rather than an error.
            if (String.IsNullOrWhiteSpace(strParam) ||
                strParam.All(x => "-".Contains(x)) ||
                (0 == bPrmLength) ||
                (byte.MaxValue == bPrmLength) ||
                (byte.MaxValue - 1 == bPrmLength))
            {
                return new Byte[0];
            }

            switch (PrmType)
            {
                case ParameterType.Special:
                    return null;

                case ParameterType.DecNumber:
                    // NumberStyles.None (0) is stored for the numeric parse after the switch, so
                    // only digits are accepted.
                    i32Size = 0;
                    break;

                case ParameterType.HexNumber:
                    goto case ParameterType.ESN;

                case ParameterType.ESN:
                    // Here i32Size carries the NumberStyles value, not a size.
                    i32Size = (int)NumberStyles.HexNumber;
                    break;

                case ParameterType.BCDNumber:
                    // A string made only of asterisks cannot be stored as BCD, so it yields null.
                    if (strParam.All(x => "*".Contains(x)))
                    {
                        return null;
                    }
                    //// support FAAA as F0000
                    strbTemp = new StringBuilder(strParam.ToUpper());
                    // The letters A to E become F, the same fill nibble DataToString stops at; the
                    // phone path then parses the digits as hex nibbles.
                    strbTemp.Replace("A", "F");
                    strbTemp.Replace("B", "F");
                    strbTemp.Replace("C", "F");
                    strbTemp.Replace("D", "F");
                    strbTemp.Replace("E", "F");
                    goto case ParameterType.PhoneNumber;

                //// 567756577F - FF57665765FF  - FF5765566F
                //  \0           \0P         \0P
                case ParameterType.PhoneNumber:
                    // strbTemp is already set when control arrives from the BCD case, so the
                    // dial-character mapping runs only for phone numbers: P, +, # and * become A,
                    // B, C and D, and E becomes F, the reverse of DataToString.
                    if (null == strbTemp)
                    {
                        strbTemp = new StringBuilder(strParam.ToUpper());
                        strbTemp.Replace("P", "A");
                        strbTemp.Replace("+", "B");
                        strbTemp.Replace("#", "C");
                        strbTemp.Replace("*", "D");
                        strbTemp.Replace("E", "F");
                    }

                    strParam = strbTemp.ToString();
                    // Each byte holds two characters, rounding up, so 7 characters need 4 bytes.
                    i32Size = strParam.Length / 2;
                    if (0 != strParam.Length % 2)
                    {
                        ++i32Size;
                    }

                    bData = new Byte[i32Size];
                    i32Size = 0;
                    i32OldIndex = 0;

                    for (; i32Size < bData.Length; i32Size++)
                    {
                        // Pairs are read left to right, and only the last chunk of an odd-length
                        // string is a single character.
                        i32TempIndex = ((strParam.Length - i32OldIndex) < 2) ? 1 : 2;

                        // Any character that is not a hex digit after mapping makes the whole
                        // value null.
                        if (!Byte.TryParse(strParam.Substring(i32OldIndex, i32TempIndex), NumberStyles.HexNumber, null, out bData[i32Size]))
                        {
                            return null;
                        }
                        i32OldIndex += 2;
                    }

                    if (0 == strParam.Length % 2)
                    {
                        break;
                    }
                    else
                    {
                        // An odd final digit is shifted into the high nibble and the low nibble is
                        // set to F, so "123" becomes 0x12 0x3F, which DataToString reads back as
                        // "123".
                        i32TempIndex = bData.Length - 1;
                        bData[i32TempIndex] <<= 4;
                        bData[i32TempIndex] |= 0x0F;
                        break;
                    }

                case ParameterType.IPAddress:
                    // The dashed placeholder for an address stands for an empty value; the
                    // all-dash test above does not catch it because it contains dots.
                    if (strParam.Equals("---.---.---.---"))
                    {
                        return new Byte[0];
                    }

                    if ((7 > strParam.Length) || (sizeof(UInt32) != bPrmLength))
                    {
                        return null;
                    }

                    i32Index = strParam.IndexOf(".", 0, strParam.Length);

                    if (-1 == i32Index)
                    {
                        return null;
                    }

                    bData = new Byte[sizeof(UInt32)];

                    if (!Byte.TryParse(strParam.Substring(0, i32Index), NumberStyles.None, null, out bData[3]))
                    {
                        bData = null;
                        return null;
                    }

                    ++i32Index;
                    i32OldIndex = i32Index;
                    // Each later IndexOf searches only from just past the previous dot, so an
                    // empty part, as in "1..1.1", gives an empty substring that fails to parse.
                    i32Index = strParam.IndexOf(".", i32Index, strParam.Length - i32Index);

                    if (-1 == i32Index)
                    {
                        bData = null;
                        return null;
                    }

                    if (!Byte.TryParse(strParam.Substring(i32OldIndex, i32Index - i32OldIndex), NumberStyles.None, null, out bData[2]))
                    {
                        bData = null;
                        return null;
                    }

                    ++i32Index;
                    i32OldIndex = i32Index;
                    i32Index = strParam.IndexOf(".", i32Index, strParam.Length - i32Index);

                    if (-1 == i32Index)
                    {
                        bData = null;
                        return null;
                    }

                    if (!Byte.TryParse(strParam.Substring(i32OldIndex, i32Index - i32OldIndex), NumberStyles.None, null, out bData[1]))
                    {
                        bData = null;
                        return null;
                    }

                    ++i32Index;
                    i32OldIndex = i32Index;
                    // The fourth octet runs to the end of the string, so extra text such as a
                    // fifth part makes its parse fail.
                    i32Index = strParam.Length;

                    if (Byte.TryParse(strParam.Substring(i32OldIndex, i32Index - i32OldIndex), NumberStyles.None, null, out bData[0]))
                    {
                        break;
                    }
                    else
                    {
                        bData = null;
                        return null;
                    }

                case ParameterType.Time:
                    // The dashed time placeholder encodes as no value.
                    if (strParam.Equals("--:--"))
                    {
                        return new Byte[0];
                    }

                    if ((5 > strParam.Length) || (sizeof(UInt16) != bPrmLength))
                    {
                        return null;
                    }

                    bData = new Byte[sizeof(UInt16)];

                    // Hours come from characters 0 and 1 and minutes from characters 3 and 4;
                    // character 2 is skipped without being checked, and 23:59 is the largest value
                    // stored.
                    if (Byte.TryParse(strParam.Substring(0, 2), NumberStyles.None, null, out bData[0]) &&
                        Byte.TryParse(strParam.Substring(3, 2), NumberStyles.None, null, out bData[1]) &&
                        (23 >= bData[0]) && (59 >= bData[1]))
                    {
                        break;
                    }
                    else
                    {
                        bData = null;
                        return null;
                    }

                case ParameterType.Date:
                    if (strParam.Equals("--/--"))
                    {
                        return new Byte[0];
                    }

                    if ((5 > strParam.Length) || (sizeof(UInt16) != bPrmLength))
                    {
                        return null;
                    }

                    bData = new Byte[sizeof(UInt16)];

                    // The first part must be 1 to 31 and the second 1 to 12, parsed from the same
                    // character positions as time, so "05/03" becomes 5 and 3.
                    if (Byte.TryParse(strParam.Substring(0, 2), NumberStyles.None, null, out bData[0]) &&
                        Byte.TryParse(strParam.Substring(3, 2), NumberStyles.None, null, out bData[1]) &&
                        (0 != bData[0]) && (31 >= bData[0]) && (0 != bData[1]) && (12 >= bData[1]))
                    {
                        break;
                    }
                    else
                    {
                        bData = null;
                        return null;
                    }

                case ParameterType.Selector:
                    // Selectors are always one byte wide.
                    if ((sizeof(Byte)) != bPrmLength)
                    {
                        return null;
                    }

                    bData = new Byte[sizeof(Byte)];

                    if (null == SelectorList || 0 == SelectorList.Length)
                    {
                        // With no names to match, the string must be a plain number from 0 to 255.
                        if (Byte.TryParse(strParam, out bData[0]))
                        {
                            break;
                        }

                        bData = null;
                        return null;
                    }

                    // Matching is exact and case-sensitive, and the stored value is the 1-based
                    // position, so "On" in {"Off", "On"} becomes 2.
                    i32Index = Array.IndexOf(SelectorList, strParam);

                    if (-1 == i32Index)
                    {
                        bData = null;
                        return null;
                    }

                    bData[0] = (Byte)(1 + i32Index);
                    break;

                case ParameterType.Text:
                    // The string is encoded with the field's code page and one zero byte is
                    // appended as a terminator, which DataToString uses to find where the text
                    // ends.
                    bData = Encoding.GetEncoding(CodePageName(wCodePage)).GetBytes(strParam);

                    Array.Resize(ref bData, bData.Length + 1); //// add null at the end 
                    break;

                case ParameterType.BitField:
                case ParameterType.BitArray:
                    // Text that is not made purely of 0s and 1s is tried in the "Bit N = V" form
                    // instead.
                    if (!strParam.All(x => "01".Contains(x)))
                    {
                        goto case ParameterType.Bit;
                    }

                    // Each byte holds eight characters, rounding up, so 9 characters need 2 bytes;
                    // needing more bytes than bPrmLength gives null.
                    i32Size = strParam.Length / 8;
                    if (0 != strParam.Length % 8)
                    {
                        i32Size++;
                    }

                    if (bPrmLength < i32Size)
                    {
                        return null;
                    }

                    bData = new Byte[i32Size];
                    chTemp = strParam.ToCharArray();
                    bSelector = 1;
                    i32Index = chTemp.Length - 1;
                    i32TempIndex = 0;
                    for (; 0 <= i32Index; i32Index--)
                    {
                        // Characters are read from the end, so the last eight characters fill the
                        // first byte, matching DataToString's layout; "100000001" becomes 0x01
                        // 0x01.
                        if ('1' == chTemp[i32Index])
                        {
                            bData[i32TempIndex] |= bSelector;
                        }

                        bSelector <<= 1;

                        if (0 == bSelector)
                        {
                            bSelector = 1;
                            ++i32TempIndex;
                        }
                    }

                    if (bPrmLength == i32Index)
                    {
                        break;
                    }

                    // The result is resized to bPrmLength, which appends zero bytes after the
                    // parsed ones.
                    Array.Resize(ref bData, bPrmLength);
                    break;

                case ParameterType.ByteArray:
                    // Each byte needs two hex digits, rounding up; "ABC" needs 2 bytes and parses
                    // as 0xAB then 0x0C, because a lone trailing digit becomes its own byte.
                    i32Size = strParam.Length / 2;

                    if (0 != strParam.Length % 2)
                    {
                        i32Size++;
                    }

                    if (bPrmLength < i32Size)
                    {
                        return null;
                    }

                    bData = new Byte[i32Size];
                    i32Size = 0;
                    i32OldIndex = 0;

                    for (; i32Size < bData.Length; i32Size++)
                    {
                        i32TempIndex = ((strParam.Length - i32OldIndex) < 2) ? 1 : 2;

                        if (!Byte.TryParse(strParam.Substring(i32OldIndex, i32TempIndex), NumberStyles.HexNumber, null, out bData[i32Size]))
                        {
                            return null;
                        }

                        i32OldIndex += 2;
                    }

                    // i32Size now equals the number of bytes parsed, and a shorter result is
                    // padded with zero bytes to bPrmLength.
                    if (bPrmLength == i32Size)
                    {
                        break;
                    }

                    Array.Resize(ref bData, bPrmLength);
                    break;

                case ParameterType.CharArray:
                    // ASCII encoding is used, with no terminator and no padding to bPrmLength.
                    bData = Encoding.ASCII.GetBytes(strParam);
                    break;

                case ParameterType.Bit:
                    // The prefix is the enum name followed by a space, "Bit ".
                    strTemp = String.Format("{0} ", ParameterType.Bit);
                    i32Index = strParam.StartsWith(strTemp) ? strParam.IndexOf("=", strTemp.Length) : -1;

                    // The bit number is the text between the prefix and the character before '=';
                    // for "Bit 5 = 1" the '=' is at position 6, so the number is the single
                    // character "5".
                    if ((-1 == i32Index) || !(strParam.StartsWith(strTemp)) || !(Byte.TryParse(strParam.Substring(strTemp.Length, i32Index - strTemp.Length - 1), out bSelector)))
                    {
                        return null;
                    }

                    bData = new Byte[sizeof(Byte)];

                    // The character two places after '=' is the value, and '1' sets the top bit,
                    // so "Bit 5 = 1" becomes 0x85 and "Bit 5 = 0" becomes 0x05.
                    if ((i32Index + 2 < strParam.Length) && ('1' == strParam.ToCharArray()[i32Index + 2]))
                    {
                        bSelector |= 0x80;
                    }
                    bData[0] = bSelector;
                    break;

                default:
                    // Types without an encoding here yield null.
                    bData = null;
                    break;
            }

            // Every non-numeric branch has produced its result by this point.
            if ((ParameterType.DecNumber != PrmType) && (ParameterType.HexNumber != PrmType) && (ParameterType.ESN != PrmType))
            {
                return bData;
            }

            // i32Size holds the NumberStyles chosen in the switch: None for decimal, and HexNumber
            // for hex and ESN.
            if (!(ulong.TryParse(strParam, (NumberStyles)i32Size, null, out ulParam)))
            {
                return null;
            }

            // The field width limits the value: 1, 2 and 4 bytes cap it at 255, 65535 and
            // 4294967295, while 8 and any other width use the full 64-bit range.
            switch (bPrmLength)
            {
                case (Byte)1:
                    ulMax = Byte.MaxValue;
                    break;

                case (Byte)2:
                    ulMax = UInt16.MaxValue;
                    break;

                case (Byte)4:
                    ulMax = UInt32.MaxValue;
                    break;

                case (Byte)8:
                default:
                    ulMax = UInt64.MaxValue;
                    break;
            }

            // For example, "300" for a 1-byte decimal field is over 255, so it gives null.
            if (ulParam > ulMax)
            {
                return null;
            }

            // GetBytes gives 8 bytes in BitConverter's order, and the array is cut to the field
            // width; on little-endian hosts, hex "1234" with width 2 becomes 0x34 0x12, as
            // DataToString expects.
            bData = BitConverter.GetBytes(ulParam);

            if (bPrmLength < bData.Length)
            {
                Array.Resize(ref bData, bPrmLength);
            }

            return bData;
        }

        /// <summary>
        /// Determines whether the specified string parameter is valid.
        /// </summary>
        /// <param name="strParam">The string parameter.</param>
        /// <param name="bPrmLength">Length of the b PRM.</param>
        /// <param name="PrmType">Type of the PRM.</param>
        /// <param name="wCodePage">The w code page.</param>
        /// <param name="SelectorList">The selector list.</param>
        /// <returns>true if valid, false otherwise.</returns>
        public static bool IsValid(
            string strParam,
            Byte bPrmLength,
            ParameterType PrmType,
            UInt16 wCodePage = 1252,
            String[] SelectorList = null)
        {
            // Checks a display string against the same per-type rules StringToData applies,
            // without building bytes. Blank or placeholder input counts as valid, as does any type
            // with no check, and the numeric types end with the same range test as StringToData.
            Byte bTemp = Byte.MinValue;
            int i32Index = 0;
            int i32TempIndex = 0;
            int i32Size = 0;
            ulong ulParam = 0;
            ulong ulMax = 0;
            String strTemp = String.Empty;

            // Lengths 0, 254 and 255, blank text and all-dash text are accepted before the type is
            // looked at.
            if ((0 == bPrmLength) || (byte.MaxValue == bPrmLength) || (byte.MaxValue - 1 == bPrmLength) ||
                String.IsNullOrWhiteSpace(strParam) || strParam.All(x => "-".Contains(x)))
            {
                return true;
            }

            switch (PrmType)
            {
                case ParameterType.DecNumber:
                    // Decimal input must be digits only, which also rules out signs and spaces
                    // before the range test below.
                    if (!strParam.All(x => "0123456789".Contains(x)))
                    {
                        return false;
                    }
                    i32Size = 0;
                    break;

                case ParameterType.HexNumber:
                    goto case ParameterType.ESN;

                case ParameterType.ESN:
                    // Hex and ESN input accept either letter case, and no 0x prefix is allowed.
                    if (!strParam.All(x => "0123456789ABCDEFabcdef".Contains(x)))
                    {
                        return false;
                    }
                    i32Size = (int)NumberStyles.HexNumber;
                    break;

                case ParameterType.BCDNumber:
                    // BCD needs one nibble per digit, rounding up, and only decimal digits pass
                    // here, so "12345" needs 3 bytes.
                    i32Size = strParam.Length / 2;

                    if (0 != strParam.Length % 2)
                    {
                        i32Size++;
                    }

                    if (bPrmLength < i32Size || !strParam.All(x => "0123456789".Contains(x)))
                    {
                        return false;
                    }
                    break;

                //// 567756577F - FF57665765FF  - FF5765566F
                //  \0           \0P         \0P
                case ParameterType.PhoneNumber:
                    // Phone input may use digits and the dial characters P or p, +, #, * and -, at
                    // two characters per byte.
                    i32Size = strParam.Length / 2;

                    if (0 != strParam.Length % 2)
                    {
                        i32Size++;
                    }

                    if (bPrmLength < i32Size || !strParam.All(x => "0123456789Pp+-#*".Contains(x)))
                    {
                        return false;
                    }
                    break;

                //// 192.168.1.1
                case ParameterType.IPAddress:
                    // The dashed address placeholder is valid, matching StringToData's empty
                    // result.
                    if (strParam.Equals("---.---.---.---"))
                    {
                        return true;
                    }

                    if ((7 > strParam.Length) || !strParam.All(x => "0123456789.".Contains(x)))
                    {
                        return false;
                    }

                    i32Index = strParam.IndexOf(".", 0, strParam.Length);

                    if (-1 == i32Index || !Byte.TryParse(strParam.Substring(0, i32Index), NumberStyles.None, null, out bTemp))
                    {
                        return false;
                    }

                    ++i32Index;
                    i32TempIndex = i32Index;
                    i32Index = strParam.IndexOf(".", i32Index, strParam.Length - i32Index);

                    if (-1 == i32Index || !Byte.TryParse(strParam.Substring(i32TempIndex, i32Index - i32TempIndex), NumberStyles.None, null, out bTemp))
                    {
                        return false;
                    }

                    ++i32Index;
                    i32TempIndex = i32Index;
                    i32Index = strParam.IndexOf(".", i32Index, strParam.Length - i32Index);

                    if (-1 == i32Index || !Byte.TryParse(strParam.Substring(i32TempIndex, i32Index - i32TempIndex), NumberStyles.None, null, out bTemp))
                    {
                        return false;
                    }

                    ++i32Index;
                    i32TempIndex = i32Index;
                    i32Index = strParam.Length;

                    if (!Byte.TryParse(strParam.Substring(i32TempIndex, i32Index - i32TempIndex), NumberStyles.None, null, out bTemp))
                    {
                        return false;
                    }
                    break;

                //////// 09:30 (HH:MM)
                case ParameterType.Time:
                    if (strParam.Equals("--:--"))
                    {
                        return true;
                    }
                    // Only digits and colons are allowed; the hour is read from characters 0 and 1
                    // and must be at most 23, and the minute from characters 3 and 4 must be at
                    // most 59.
                    if ((5 > strParam.Length) || !(strParam.All(x => "0123456789:".Contains(x))) ||
                        !(Byte.TryParse(strParam.Substring(0, 2), NumberStyles.None, null, out bTemp)) || (23 < bTemp) ||
                        !(Byte.TryParse(strParam.Substring(3, 2), NumberStyles.None, null, out bTemp)) || (59 < bTemp))
                    {
                        return false;
                    }
                    break;

                case ParameterType.Date:
                    if (strParam.Equals("--/--"))
                    {
                        return true;
                    }

                    // Only digits and slashes are allowed; the first part must be 1 to 31 and the
                    // second 1 to 12, so "00/05" and "31/13" both fail.
                    if ((5 > strParam.Length) || (!(strParam.All(x => "0123456789/".Contains(x)))) ||
                        !(Byte.TryParse(strParam.Substring(0, 2), NumberStyles.None, null, out bTemp)) ||
                        (0 == bTemp) || (31 < bTemp) || !(Byte.TryParse(strParam.Substring(3, 2), NumberStyles.None, null, out bTemp)) ||
                        (0 == bTemp) || (12 < bTemp))
                    {
                        return false;
                    }
                    break;

                case ParameterType.Selector:
                    // With no list, the string must be a number from 0 to 255.
                    if ((null == SelectorList) || (0 == SelectorList.Length))
                    {
                        if (!(Byte.TryParse(strParam, out bTemp)) || ((null != SelectorList) && (bTemp > SelectorList.Length)))
                        {
                            return false;
                        }

                        break;
                    }

                    // With a list, the string must equal one of its names exactly.
                    i32Index = Array.IndexOf(SelectorList, strParam);

                    if (-1 == i32Index)
                    {
                        return false;
                    }
                    break;

                case ParameterType.Text:
                    // Text is limited by its character count against bPrmLength and by the code
                    // page being defined in TextCodePage.
                    if (!Enum.IsDefined(typeof(TextCodePage), wCodePage) || (strParam.Length > bPrmLength))
                    {
                        return false;
                    }
                    break;

                case ParameterType.BitField:
                case ParameterType.BitArray:
                    // Non-binary text is checked in the "Bit N = V" form, as StringToData does.
                    if (!strParam.All(x => "01".Contains(x)))
                    {
                        goto case ParameterType.Bit;
                    }

                    i32Size = strParam.Length / 8;

                    if (0 != strParam.Length % 8)
                    {
                        i32Size++;
                    }

                    if (bPrmLength < i32Size)
                    {
                        return false;
                    }
                    break;

                case ParameterType.ByteArray:
                    i32Size = strParam.Length / 2;

                    if (0 != strParam.Length % 2)
                    {
                        i32Size++;
                    }

                    // Byte arrays need hex digits only, at two per byte rounded up, within
                    // bPrmLength.
                    if (bPrmLength < i32Size || !strParam.All(x => "0123456789ABCDEFabcdef".Contains(x)))
                    {
                        return false;
                    }
                    break;

                case ParameterType.CharArray:
                    // Character arrays are limited by their character count.
                    if (strParam.Length > bPrmLength)
                    {
                        return false;
                    }
                    break;

                case ParameterType.Bit:
                    strTemp = String.Format("{0} ", ParameterType.Bit);
                    i32Index = strParam.StartsWith(strTemp) ? strParam.IndexOf("=", strTemp.Length) : -1;

                    // Only the prefix and the bit number before '=' are checked here; the value
                    // after '=' is not.
                    if ((-1 == i32Index) || !(strParam.StartsWith(strTemp)) || !(Byte.TryParse(strParam.Substring(strTemp.Length, i32Index - strTemp.Length - 1), out bTemp)))
                    {
                        return false;
                    }
                    break;

                case ParameterType.Special:
                default:
                    // Special and any unhandled type are always valid.
                    return true;
            }

            // Non-numeric types that passed their checks are valid.
            if ((ParameterType.DecNumber != PrmType) && (ParameterType.HexNumber != PrmType) && (ParameterType.ESN != PrmType))
            {
                return true;
            }

            // Numeric types are parsed with the style chosen in the switch and checked against the
            // field width below, as in StringToData.
            if (!(ulong.TryParse(strParam, (NumberStyles)i32Size, null, out ulParam)))
            {
                return false;
            }

            switch (bPrmLength)
            {
                case (Byte)1:
                    ulMax = Byte.MaxValue;
                    break;

                case (Byte)2:
                    ulMax = UInt16.MaxValue;
                    break;

                case (Byte)4:
                    ulMax = UInt32.MaxValue;
                    break;

                case (Byte)8:
                default:
                    ulMax = UInt64.MaxValue;
                    break;
            }

            if (ulParam > ulMax)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Codes the page name.
        /// </summary>
        /// <param name="wCodePage">The w code page.</param>
        /// <returns>String.</returns>
        public static String CodePageName(UInt16 wCodePage)
        {
            // Gives the encoding name for a numeric code page: the Unicode members of TextCodePage
            // and 12000 map to utf-7, utf-8, utf-16 and utf-32, and any other number becomes
            // "windows-" plus the number, so 1252 gives "windows-1252".
            switch (wCodePage)
            {
                case (UInt16)TextCodePage.UTF7:
                    return "utf-7";

                case (UInt16)TextCodePage.UTF8:
                    return "utf-8";

                case (UInt16)TextCodePage.UTF16:
                    return "utf-16";

                case 12000:
                    return "utf-32";

                default:
                    return string.Format("windows-{0}", wCodePage);
            }
        }

        /// <summary>
        /// Hebrews the log record patch.
        /// </summary>
        /// <param name="bData">The b data.</param>
        /// <param name="i32Index">Index of the i32.</param>
        public static void HebrewLogRecordPatch(ref byte[] bData, int i32Index)
        {
            // Rearranges one log text in place, starting 4 bytes after i32Index. The byte there is
            // dropped, and the space-separated zone, zone name and user fields, plus the user name
            // ending at a line feed, are collected and written back from the same start with ')'
            // and a space after the zone. The rewritten text has the same length as the original,
            // so "X12 AB 3 CD" followed by a line feed becomes "12) AB 3 CD" followed by the same
            // line feed. Every field is copied out before anything is written, so a failed check
            // returns with the buffer unchanged.
            int i32IndexStart = 0;
            int i32IndexEnd = 0;
            int i32Index1 = 0;
            int i32Index2 = 0;

            Byte[] bZone = null;
            Byte[] bZoneName = null;
            Byte[] bUser = null;
            Byte[] bUserName = null;

            if (bData == null)
            {
                return;
            }
            // A buffer that ends before the text start is left unchanged.
            if (i32Index + 4 > bData.Length)
            {
                return;
            }
            i32IndexStart = i32Index + 4;

            //// Zone
            i32IndexEnd = Array.IndexOf(bData, (byte)0x20, i32IndexStart + 1);
            if (-1 == i32IndexEnd)
            {
                return;
            }
            // Every delimiter must lie within 21 bytes after the text start (i32Index + 4), and a
            // field ending beyond that leaves the buffer unchanged.
            if (i32IndexEnd > i32Index + 4 + 21)
            {
                return;
            }
            // The field runs from one byte past the start to just before the space; with both the
            // start byte and the space left out, "X12 " gives the 2-byte zone "12".
            bZone = new byte[i32IndexEnd - i32IndexStart - 1];

            i32Index1 = i32IndexStart + 1;
            i32Index2 = 0;
            while (i32Index1 < i32IndexEnd)
            {
                bZone[i32Index2] = bData[i32Index1];
                i32Index1++;
                i32Index2++;
            }

            //// skip 0x28
            i32IndexStart = i32IndexEnd;
            // Each later search starts one past the previous delimiter, so two spaces in a row
            // give a zero-length field.
            i32IndexEnd = Array.IndexOf(bData, (byte)0x20, i32IndexStart + 1);
            if (-1 == i32IndexEnd)
            {
                return;
            }
            if (i32IndexEnd > i32Index + 4 + 21)
            {
                return;
            }
            bZoneName = new byte[i32IndexEnd - i32IndexStart - 1];

            i32Index1 = i32IndexStart + 1;
            i32Index2 = 0;
            while (i32Index1 < i32IndexEnd)
            {
                bZoneName[i32Index2] = bData[i32Index1];
                i32Index1++;
                i32Index2++;
            }

            //// skip ' '
            i32IndexStart = i32IndexEnd;
            i32IndexEnd = Array.IndexOf(bData, (byte)0x20, i32IndexStart + 1);
            if (-1 == i32IndexEnd)
            {
                return;
            }
            if (i32IndexEnd > i32Index + 4 + 21)
            {
                return;
            }
            bUser = new byte[i32IndexEnd - i32IndexStart - 1];

            i32Index1 = i32IndexStart + 1;
            i32Index2 = 0;
            while (i32Index1 < i32IndexEnd)
            {
                bUser[i32Index2] = bData[i32Index1];
                i32Index1++;
                i32Index2++;
            }

            //// skip ' '
            i32IndexStart = i32IndexEnd;
            // The user name ends at a line feed instead of a space, and the line feed itself is
            // not rewritten.
            i32IndexEnd = Array.IndexOf(bData, (byte)0x0a, i32IndexStart + 1);
            if (-1 == i32IndexEnd)
            {
                return;
            }
            if (i32IndexEnd > i32Index + 4 + 21)
            {
                return;
            }
            bUserName = new byte[i32IndexEnd - i32IndexStart - 1];

            i32Index1 = i32IndexStart + 1;
            i32Index2 = 0;
            while (i32Index1 < i32IndexEnd)
            {
                bUserName[i32Index2] = bData[i32Index1];
                i32Index1++;
                i32Index2++;
            }

            // Writing starts again at the dropped byte, so the zone moves one byte left and the
            // freed byte holds the ')' after it; the total matches the four fields plus four
            // separators read above.
            i32IndexStart = i32Index + 4;
            Array.Copy(bZone, 0, bData, i32IndexStart, bZone.Length);
            i32IndexStart += bZone.Length;
            bData[i32IndexStart] = 0x29; //// ')'
            i32IndexStart++;
            bData[i32IndexStart] = 0x20; //// ' '
            i32IndexStart++;
            Array.Copy(bZoneName, 0, bData, i32IndexStart, bZoneName.Length);
            i32IndexStart += bZoneName.Length;
            bData[i32IndexStart] = 0x20; //// ' '
            i32IndexStart++;
            Array.Copy(bUser, 0, bData, i32IndexStart, bUser.Length);
            i32IndexStart += bUser.Length;
            bData[i32IndexStart] = 0x20; //// ' '
            i32IndexStart++;
            Array.Copy(bUserName, 0, bData, i32IndexStart, bUserName.Length);
        }

        /// <summary>
        /// Hebrews the english mixed text patch.
        /// </summary>
        /// <param name="bData">The b data.</param>
        /// <param name="i32Index">Index of the i32.</param>
        /// <param name="i32Size">Size of the i32.</param>
        /// <remarks>HEBREW(right to left) english(left to right) MIXED TEXT PATCH</remarks>
        public static void HebrewEnglishMixedTextPatch(ref byte[] bData, int i32Index, int i32Size)
        {
            // Reverses, in place, each run of ASCII letters and digits inside the i32Size bytes
            // starting at i32Index, leaving every other byte where it is, so "AB12 x" becomes
            // "21BA x". A stack collects the run and is emptied back into the run's positions at
            // the next non-alphanumeric byte, and once more after the loop.
            bool fEnglishString = false;
            int i32EnglishIndex = 0;
            Stack<Byte> stLIFO = new Stack<Byte>();

            // A null buffer, a zero size, or a range past the buffer end leaves the data
            // unchanged.
            if ((null == bData) || (0 == i32Size) || (bData.Length < (i32Index + i32Size)))
            {
                return;
            }

            while (0 < i32Size)
            {
                // Only the bytes '0' to '9', 'A' to 'Z' and 'a' to 'z' count as part of a run;
                // spaces, punctuation and bytes above 127 break it.
                fEnglishString = (((48 <= bData[i32Index]) && (57 >= bData[i32Index])) ||
                ((65 <= bData[i32Index]) && (90 >= bData[i32Index])) ||
                ((97 <= bData[i32Index]) && (122 >= bData[i32Index])));

                if (fEnglishString)
                {
                    if (0 == stLIFO.Count)
                    {
                        // The run's first position is recorded only when the stack is empty, that
                        // is, on the run's first byte.
                        i32EnglishIndex = i32Index;
                    }
                    stLIFO.Push(bData[i32Index]);
                }
                else
                {
                    while (0 < stLIFO.Count)
                    {
                        // Popping returns the run last byte first, writing it reversed over the
                        // same positions it came from.
                        bData[i32EnglishIndex] = stLIFO.Pop();
                        ++i32EnglishIndex;
                    }
                }

                --i32Size;
                ++i32Index;
            }

            // A run that reaches the end of the range has no following byte to trigger the flush,
            // so it is reversed here.
            while (0 < stLIFO.Count)
            {
                bData[i32EnglishIndex] = stLIFO.Pop();
                ++i32EnglishIndex;
            }
        }
    }
}
