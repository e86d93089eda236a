namespace ForceParameter
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The panel's access rights for the session, by ranges of parameters: each entry of
    /// "Remote Parameters Permissions" is first and last identifier (UInt16), first and last order
    /// and the ParameterAccess byte that applies to them. Later entries override earlier ones.
    /// </summary>
    public static class ParameterRangeAccess
    {
        /// <summary>The size of one range</summary>
        private const int RangeSize = sizeof(UInt16) + sizeof(UInt16) + sizeof(Byte) + sizeof(Byte) + sizeof(Byte);

        /// <summary>Builds the read operation (8 bytes) of all ranges in a buffer large enough for the reply</summary>
        /// <param name="prminflst">The parameter list</param>
        /// <returns>the buffer, null when the list lacks the parameter</returns>
        public static Byte[] GetRequest(ParamInfoList prminflst)
        {
            return (AccessRequest(prminflst, Parameter.RemoteParametersPermissionsParamName));
        }

        /// <summary>Applies the ranges of the reply to the list</summary>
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
            ParamInfo PrmInf = (null == prminflst) ? null : prminflst.GetParamInfo(Parameter.RemoteParametersPermissionsParamName);
            List<int> i32Ranges = new List<int>();

            if ((null == bData) || (null == PrmInf) || (0 > i32Index) || (0 > i32Length) || (bData.Length < i32End))
            {
                return false;
            }

            // The whole reply is checked before anything is applied.
            while (i32Index < i32End)
            {
                if (!ParamInfoList.NextRecord(bData, ref i32Index, i32End, out wIdentifier, out bOrder, out bLength, out i32Value) ||
                    (PrmInf.Identifier != wIdentifier) || ((0 != bLength) && (RangeSize != bLength)))
                {
                    return false;
                }

                if (0 != bLength)
                {
                    i32Ranges.Add(i32Value);
                }
            }

            foreach (int i32Range in i32Ranges)
            {
                Apply(prminflst,
                    BitConverter.ToUInt16(bData, i32Range),
                    BitConverter.ToUInt16(bData, i32Range + 2),
                    bData[i32Range + 4],
                    bData[i32Range + 5],
                    (ParameterAccess)bData[i32Range + 6]);
            }

            return true;
        }

        /// <summary>Sets the access of the entries in one range</summary>
        private static void Apply(ParamInfoList prminflst, UInt16 wFirst, UInt16 wLast, Byte bFirstOrder, Byte bLastOrder, ParameterAccess PrmAccss)
        {
            int i32Order = 0;

            foreach (ParamInfo PrmInf in prminflst.PrmInfoList)
            {
                if ((wFirst > PrmInf.Identifier) || (wLast < PrmInf.Identifier))
                {
                    continue;
                }

                if (1 >= PrmInf.Order)
                {
                    PrmInf.Access = PrmAccss;
                    continue;
                }

                // Orders run 1 to Order; the first range that reaches a parameter gives it an
                // entry for each of them.
                if (null == PrmInf.OrderAccess)
                {
                    PrmInf.OrderAccess = new Dictionary<Byte, ParameterAccess>();
                    for (i32Order = 1; i32Order <= PrmInf.Order; i32Order++)
                    {
                        PrmInf.OrderAccess[(Byte)i32Order] = PrmInf.Access;
                    }
                }

                for (i32Order = Math.Max((Byte)1, bFirstOrder); i32Order <= Math.Min(PrmInf.Order, bLastOrder); i32Order++)
                {
                    PrmInf.OrderAccess[(Byte)i32Order] = PrmAccss;
                }

                // The parameter as a whole allows what any of its entries allows.
                PrmInf.Access = 0;
                foreach (ParameterAccess OrdrAccss in PrmInf.OrderAccess.Values)
                {
                    PrmInf.Access |= OrdrAccss;
                }
            }
        }

        /// <summary>The read operation of every entry of one parameter, in a buffer large enough for the reply</summary>
        internal static Byte[] AccessRequest(ParamInfoList prminflst, String strName)
        {
            ParamInfo PrmInf = (null == prminflst) ? null : prminflst.GetParamInfo(strName);
            Byte[] bRequest = null;

            if (null == PrmInf)
            {
                return null;
            }

            bRequest = new Byte[Math.Max(Parameter.wOperationSize, ParamInfoList.ReplySize(PrmInf))];
            ParamInfoList.ReadOperation(bRequest, 0, PrmInf.Identifier, PrmInf.Identifier, 1, Math.Max((Byte)1, PrmInf.Order));
            return (bRequest);
        }
    }
}
