namespace ForceParameter
{
    using System;

    /// <summary>
    /// Holds the value bytes of one parameter of an account, all its orders one after the other,
    /// each order ParamInfo.Length bytes long.
    /// </summary>
    public class AccountParameter
    {
        /// <summary>
        /// The parameter identifier.
        /// </summary>
        public UInt16 Identifier;

        /// <summary>
        /// The value bytes: order N starts at (N - 1) * ParamInfo.Length.
        /// </summary>
        public Byte[] Data = new Byte[0];

        /// <summary>
        /// Converts the value of one order to its display string; empty when the order is out of range.
        /// </summary>
        /// <param name="bOrder">The order, 1-based.</param>
        /// <param name="PrmInfo">The description of the parameter.</param>
        /// <param name="wCodePage">The code page of text values.</param>
        /// <param name="SelectorList">The selector list.</param>
        /// <returns>System.String.</returns>
        public String ToString(Byte bOrder, ParamInfo PrmInfo, UInt16 wCodePage, String[] SelectorList)
        {
            String strParam = null;

            if (null == PrmInfo || (Byte)ParameterOrder.NotExist == bOrder || Math.Max((Byte)1, PrmInfo.Order) < bOrder)
            {
                return String.Empty;
            }

            strParam = Parameter.DataToString(this.Data, (bOrder - 1) * PrmInfo.Length, PrmInfo.Length, PrmInfo.Type, wCodePage, SelectorList);

            return (strParam ?? String.Empty);
        }

        /// <summary>
        /// Converts a display string into the value of one order.
        /// </summary>
        /// <param name="strParam">The display string; blank clears the value.</param>
        /// <param name="bOrder">The order, 1-based.</param>
        /// <param name="PrmInfo">The description of the parameter.</param>
        /// <param name="wCodePage">The code page of text values.</param>
        /// <param name="SelectorList">The selector list.</param>
        /// <returns>true if the value was converted and stored; otherwise false.</returns>
        public Boolean FromString(String strParam, Byte bOrder, ParamInfo PrmInfo, UInt16 wCodePage, String[] SelectorList)
        {
            int i32Index = 0;
            Byte[] bValue = null;
            Byte[] bData = null;

            if (null == PrmInfo || (Byte)ParameterOrder.NotExist == bOrder || Math.Max((Byte)1, PrmInfo.Order) < bOrder)
            {
                return false;
            }

            bValue = Parameter.StringToData(strParam, PrmInfo.Length, PrmInfo.Type, wCodePage, SelectorList);

            // Text may be one byte longer than the parameter, for its terminator; nothing else may.
            if (null == bValue || bValue.Length > PrmInfo.Length + ((ParameterType.Text == PrmInfo.Type) ? 1 : 0))
            {
                return false;
            }

            i32Index = (bOrder - 1) * PrmInfo.Length;

            // A value stored for fewer orders is widened to hold this one.
            if (null == this.Data || this.Data.Length < i32Index + PrmInfo.Length)
            {
                bData = this.Data ?? new Byte[0];
                Array.Resize(ref bData, i32Index + PrmInfo.Length);
                this.Data = bData;
            }

            // Phone numbers and BCD numbers (codes) end at an F nibble: their empty value is 0xFF.
            for (int i = i32Index; i < i32Index + PrmInfo.Length; i++)
            {
                this.Data[i] = ((ParameterType.PhoneNumber == PrmInfo.Type) || (ParameterType.BCDNumber == PrmInfo.Type)) ? (Byte)0xFF : (Byte)0x00;
            }
            Buffer.BlockCopy(bValue, 0, this.Data, i32Index, Math.Min(bValue.Length, PrmInfo.Length));

            return true;
        }
    }
}
