namespace ForceParameter
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The panel's write rights for single bits (firmware 1.1.0 and later): each entry of
    /// "Remote BITs Permissions" is an identifier (UInt16) followed by the mask of its writable bits
    /// (bit 0 = lowest bit of the value's first byte). Entries for unknown identifiers are ignored.
    /// </summary>
    public static class ParameterBitAccess
    {
        /// <summary>Builds the read operation (8 bytes) of all masks in a buffer large enough for the reply</summary>
        /// <param name="prminflst">The parameter list</param>
        /// <returns>the buffer, null when the list lacks the parameter</returns>
        public static Byte[] GetRequest(ParamInfoList prminflst)
        {
            return (ParameterRangeAccess.AccessRequest(prminflst, Parameter.RemoteBITsPermissionsParamName));
        }

        /// <summary>Applies the masks of the reply to the list</summary>
        /// <param name="bData">The reply</param>
        /// <param name="i32Index">Where it starts</param>
        /// <param name="i32Length">Its length</param>
        /// <param name="prminflst">The parameter list</param>
        /// <returns>false when the reply is broken or belongs to another parameter</returns>
        public static bool FromRecord(Byte[] bData, int i32Index, int i32Length, ParamInfoList prminflst)
        {
            int i32End = i32Index + i32Length;
            int i32Value = 0;
            UInt16 wIdentifier = 0;
            Byte bOrder = 0;
            Byte bLength = 0;
            ParamInfo PrmInf = (null == prminflst) ? null : prminflst.GetParamInfo(Parameter.RemoteBITsPermissionsParamName);
            ParamInfo PrmInfMask = null;
            Dictionary<int, Byte> i32Masks = new Dictionary<int, Byte>();

            if ((null == bData) || (null == PrmInf) || (0 > i32Index) || (0 > i32Length) || (bData.Length < i32End))
            {
                return false;
            }

            while (i32Index < i32End)
            {
                if (!ParamInfoList.NextRecord(bData, ref i32Index, i32End, out wIdentifier, out bOrder, out bLength, out i32Value) ||
                    (PrmInf.Identifier != wIdentifier) || ((0 != bLength) && ((sizeof(UInt16) + 1) > bLength)))
                {
                    return false;
                }

                if (0 != bLength)
                {
                    i32Masks[i32Value] = bLength;
                }
            }

            foreach (KeyValuePair<int, Byte> Mask in i32Masks)
            {
                if (null != (PrmInfMask = prminflst.GetParamInfo(BitConverter.ToUInt16(bData, Mask.Key))))
                {
                    PrmInfMask.bBitWriteMask = new Byte[Mask.Value - sizeof(UInt16)];
                    Buffer.BlockCopy(bData, Mask.Key + sizeof(UInt16), PrmInfMask.bBitWriteMask, 0, PrmInfMask.bBitWriteMask.Length);
                }
            }

            return true;
        }
    }
}
