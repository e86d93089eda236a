namespace ForceParameter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// The parameters of the panel, read from ForceParam.xml.
    /// A read operation is 8 bytes: first and last identifier (UInt16), first and last order
    /// (UInt16). The panel answers with one record per entry: identifier (UInt16, bit 15 set when
    /// indexed), length, order when indexed, then the value. Lengths 0, 254 and 255 carry no value.
    /// </summary>
    public class ParamInfoList
    {
        /// <summary>The version of the parameter data base</summary>
        [XmlAttribute]
        public String DBF = String.Empty;

        /// <summary>The parameters</summary>
        public List<ParamInfo> PrmInfoList = new List<ParamInfo>();

        /// <summary>
        /// Reads the list; throws when the file is missing or not a parameter list.
        /// </summary>
        /// <param name="strPath">The path of ForceParam.xml</param>
        /// <returns>ParamInfoList</returns>
        public static ParamInfoList Read(String strPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ParamInfoList));

            using (FileStream fstrm = File.OpenRead(strPath))
            {
                return ((ParamInfoList)serializer.Deserialize(fstrm));
            }
        }

        /// <summary>Finds a parameter by name</summary>
        /// <param name="strName">The name</param>
        /// <returns>ParamInfo, null when unknown</returns>
        public ParamInfo GetParamInfo(String strName)
        {
            return (this.PrmInfoList.Find(x => String.Equals(x.Name, strName)));
        }

        /// <summary>Finds a parameter by identifier</summary>
        /// <param name="wIdentifier">The identifier</param>
        /// <returns>ParamInfo, null when unknown</returns>
        public ParamInfo GetParamInfo(UInt16 wIdentifier)
        {
            return (this.PrmInfoList.Find(x => x.Identifier == wIdentifier));
        }

        /// <summary>The selector options of a parameter</summary>
        /// <param name="i32Identifier">The identifier</param>
        /// <returns>the options, null when the parameter is unknown or has none</returns>
        public String[] GetSelector(int i32Identifier)
        {
            ParamInfo PrmInf = ((0 > i32Identifier) || (UInt16.MaxValue < i32Identifier)) ? null : this.GetParamInfo((UInt16)i32Identifier);

            return ((null == PrmInf) ? null : PrmInf.SelectorList);
        }

        /// <summary>
        /// Appends the read operation of one entry. Unknown or unreadable parameters add nothing.
        /// </summary>
        /// <param name="bBuffer">The request buffer</param>
        /// <param name="i32Offset">Where the operation goes</param>
        /// <param name="athntinf">The authentication of the session, null for no access check</param>
        /// <param name="wIdentifier">The identifier</param>
        /// <param name="bOrder">The entry</param>
        /// <returns>the offset after the request</returns>
        public int ForceComRequest(Byte[] bBuffer, int i32Offset, AuthenticationInfo athntinf, UInt16 wIdentifier, Byte bOrder)
        {
            ParamInfo PrmInf = this.GetParamInfo(wIdentifier);

            if ((null == bBuffer) || (null == PrmInf) || !IsReadEnable(PrmInf, athntinf) || ((i32Offset + Parameter.wOperationSize) > bBuffer.Length))
            {
                return (i32Offset);
            }

            return (ReadOperation(bBuffer, i32Offset, wIdentifier, wIdentifier, bOrder, bOrder));
        }

        /// <summary>
        /// Builds the read operations of the next part of the list, from parameter i32Index and its
        /// entry bOrder on, so that the request stays within i32MaxRequest and the reply within
        /// i32MaxLength. i32Index and bOrder come back pointing at the first entry not asked for.
        /// </summary>
        /// <param name="athntinf">The authentication of the session, null for no access check</param>
        /// <param name="i32Index">The index in PrmInfoList</param>
        /// <param name="bOrder">The first entry of that parameter</param>
        /// <param name="i32MaxLength">The largest reply</param>
        /// <param name="i32MaxRequest">The largest request, what the channel takes</param>
        /// <returns>the request, empty when the list is done</returns>
        public Byte[] ForceComRequestRange(AuthenticationInfo athntinf, ref int i32Index, ref Byte bOrder, int i32MaxLength, int i32MaxRequest)
        {
            int i32Offset = 0;
            int i32Reply = 0;
            int i32Entry = 0;
            int i32Count = 0;
            int i32Fit = 0;
            Byte[] bRequest = new Byte[Math.Max(0, i32MaxRequest)];
            ParamInfo PrmInf = null;

            while ((i32Index < this.PrmInfoList.Count) && ((i32Offset + Parameter.wOperationSize) <= bRequest.Length))
            {
                PrmInf = this.PrmInfoList[i32Index];
                bOrder = (0 == bOrder) ? (Byte)1 : bOrder;

                if (!IsReadEnable(PrmInf, athntinf) || (bOrder > Math.Max((Byte)1, PrmInf.Order)))
                {
                    i32Index++;
                    bOrder = 1;
                    continue;
                }

                i32Entry = ((1 < PrmInf.Order) ? Parameter.wRecordParamHeaderSize : (Parameter.wRecordParamHeaderSize - 1)) + PrmInf.Length;
                i32Count = Math.Max((Byte)1, PrmInf.Order) - bOrder + 1;
                i32Fit = (i32MaxLength - i32Reply) / i32Entry;

                if (0 == i32Fit)
                {
                    // An entry larger than the whole reply still goes alone, so the walk moves on.
                    if (0 != i32Offset)
                    {
                        break;
                    }

                    i32Fit = 1;
                }

                i32Count = Math.Min(i32Count, i32Fit);
                i32Offset = ReadOperation(bRequest, i32Offset, PrmInf.Identifier, PrmInf.Identifier, bOrder, (Byte)(bOrder + i32Count - 1));
                i32Reply += i32Count * i32Entry;

                if ((bOrder + i32Count - 1) >= PrmInf.Order)
                {
                    i32Index++;
                    bOrder = 1;
                }
                else
                {
                    bOrder += (Byte)i32Count;
                    break;
                }
            }

            Array.Resize(ref bRequest, i32Offset);
            return (bRequest);
        }

        /// <summary>Tells whether a parameter may be read in the session</summary>
        private static bool IsReadEnable(ParamInfo PrmInf, AuthenticationInfo athntinf)
        {
            return ((null == athntinf) || (ParameterAccess.Read == (PrmInf.Access & ParameterAccess.Read)));
        }

        /// <summary>Writes one 8-byte read operation and returns the offset after it</summary>
        internal static int ReadOperation(Byte[] bBuffer, int i32Offset, UInt16 wFirstIdentifier, UInt16 wLastIdentifier, Byte bFirstOrder, Byte bLastOrder)
        {
            bBuffer[i32Offset++] = (Byte)(wFirstIdentifier & 0x00FF);
            bBuffer[i32Offset++] = (Byte)(wFirstIdentifier >> 8);
            bBuffer[i32Offset++] = (Byte)(wLastIdentifier & 0x00FF);
            bBuffer[i32Offset++] = (Byte)(wLastIdentifier >> 8);
            bBuffer[i32Offset++] = bFirstOrder;
            bBuffer[i32Offset++] = 0;
            bBuffer[i32Offset++] = bLastOrder;
            bBuffer[i32Offset++] = 0;
            return (i32Offset);
        }

        /// <summary>The reply size of all entries of a parameter, with their headers</summary>
        internal static int ReplySize(ParamInfo PrmInf)
        {
            return ((1 < PrmInf.Order) ? (PrmInf.Order * (Parameter.wRecordParamHeaderSize + PrmInf.Length)) : (Parameter.wRecordParamHeaderSize - 1 + PrmInf.Length));
        }

        /// <summary>
        /// Reads the record at i32Index and moves past it. i32Value is the offset of the value and
        /// bLength its length (0 when the record carries none, i.e. length 0, 254 or 255).
        /// </summary>
        /// <returns>false when the record runs past i32End</returns>
        internal static bool NextRecord(Byte[] bData, ref int i32Index, int i32End, out UInt16 wIdentifier, out Byte bOrder, out Byte bLength, out int i32Value)
        {
            wIdentifier = 0;
            bOrder = 0;
            bLength = 0;
            i32Value = 0;

            if ((i32Index + Parameter.wRecordParamHeaderSize - 1) > i32End)
            {
                return false;
            }

            wIdentifier = BitConverter.ToUInt16(bData, i32Index);
            bLength = bData[i32Index + Parameter.wRecordLengthOffset];
            i32Value = i32Index + Parameter.wRecordOrderOffset;

            if (0 != (wIdentifier & Parameter.RecordOrderMask))
            {
                if ((i32Index + Parameter.wRecordParamHeaderSize) > i32End)
                {
                    return false;
                }

                bOrder = bData[i32Index + Parameter.wRecordOrderOffset];
                i32Value = i32Index + Parameter.wRecordValueOffset;
            }

            wIdentifier &= Parameter.RecordNotOrderMask;

            if ((0 == bLength) || ((Byte)ParameterLength.AccessDenied == bLength) || ((Byte)ParameterLength.NotSupported == bLength))
            {
                bLength = 0;
            }

            if ((i32Value + bLength) > i32End)
            {
                return false;
            }

            i32Index = i32Value + bLength;
            return true;
        }
    }
}
