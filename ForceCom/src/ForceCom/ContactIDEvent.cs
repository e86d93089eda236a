/*
 * Converts alarm events between numeric fields and a fixed 19-character ASCII form. Parse checks
 * the separators and reads hex and decimal fields. ToString writes the same layout back.
 */
using System;
using System.Text;
using System.Globalization;

namespace ForceCom {
    internal class ContactIDEvent {
        public UInt32 dwAccount;
        public Byte bQualifier;
        public UInt16 wEvent;
        public Byte bPartition;
        public UInt16 wZone;

        public override string ToString() {
            StringBuilder sb = new StringBuilder();

            // Applies the same validity test as Parse: the account and event must be nonzero and
            // the qualifier must be 1, 3 or 6; otherwise the result is an empty string.
            if ((0 == dwAccount) || ((1 != bQualifier) && (3 != bQualifier) && (6 != bQualifier)) || (0 == wEvent)) {
                return String.Empty;
            }

            // For example, account 0x1234, qualifier 1, event 0x130, partition 1 and zone 5 give
            // "#001234|1130 01 005".
            sb.AppendFormat("#{0:X6}|{1:X1}{2:X3} {3:D2} {4:D3}", new object[] {dwAccount, bQualifier, wEvent, bPartition, wZone});

            return sb.ToString();
        }

        public static ContactIDEvent Parse(Byte[] bData) {
            ContactIDEvent ciEvent = null;

            // Separators must sit at offsets 0, 7, 12 and 15, and any bytes past offset 18 are
            // ignored.
            if ((null == bData) || (bData.Length < 19) || (bData[0] != '#') || (bData[7] != '|') || (bData[12] != ' ') || (bData[15] != ' ')) {
                return null;
            }

            ciEvent = new ContactIDEvent();

            ciEvent.dwAccount = UInt32.Parse(Encoding.ASCII.GetString(bData, 1, 6), NumberStyles.HexNumber);

            ciEvent.bQualifier = Byte.Parse(Encoding.ASCII.GetString(bData, 8, 1), NumberStyles.HexNumber);
            ciEvent.wEvent = UInt16.Parse(Encoding.ASCII.GetString(bData, 9, 3), NumberStyles.HexNumber);

            // Partition and zone are read as decimal, unlike the hex fields above; non-digit text
            // throws instead of returning null.
            ciEvent.bPartition = Byte.Parse(Encoding.ASCII.GetString(bData, 13, 2));
            ciEvent.wZone = UInt16.Parse(Encoding.ASCII.GetString(bData, 16, 3));

            if ((0 == ciEvent.dwAccount) || ((1 != ciEvent.bQualifier) && (3 != ciEvent.bQualifier) && (6 != ciEvent.bQualifier)) || (0 == ciEvent.wEvent)) {
                ciEvent = null;
            }

            return ciEvent;
        }
    }
}
