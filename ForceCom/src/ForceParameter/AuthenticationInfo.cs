namespace ForceParameter
{
    using System;

    /// <summary>
    /// Who the session signed in as, and the panel it reached. The panel sends it as the records of
    /// four parameters: the version line, the system name, the authentication type (code type,
    /// order of the code, partition map as UInt32) and the number of installed zones.
    /// </summary>
    public class AuthenticationInfo
    {
        /// <summary>The version line of the panel</summary>
        public String strSystemVersion = String.Empty;

        /// <summary>The system name</summary>
        public String strSystemName = String.Empty;

        /// <summary>The type of the code that signed in</summary>
        public CodeType Type = CodeType.None;

        /// <summary>The order of the code (user or channel number), 0 for none</summary>
        public Byte bOrder = 0;

        /// <summary>The partitions of the code, bit 0 = partition 1</summary>
        public UInt32 ui32PartitionMap = 0;

        /// <summary>The number of installed zones</summary>
        public Byte bZoneNumber = 0;

        /// <summary>The size of the authentication type value</summary>
        private const int AuthenticationTypeSize = sizeof(Byte) + sizeof(Byte) + sizeof(UInt32);

        /// <summary>The names of the four parameters, in request order</summary>
        private static readonly String[] strParamNames =
        {
            Parameter.PanelVersionParamName,
            Parameter.SystemNameParamName,
            Parameter.AuthenticationTypeParamName,
            Parameter.NumberOfInstalledZonesParamName,
        };

        /// <summary>
        /// Builds the request (four read operations, 32 bytes) in a buffer large enough for the
        /// reply.
        /// </summary>
        /// <param name="prminflst">The parameter list</param>
        /// <returns>the buffer, null when the list lacks one of the parameters</returns>
        public static Byte[] GetRequest(ParamInfoList prminflst)
        {
            int i32Offset = 0;
            int i32Size = 0;
            ParamInfo[] PrmInf = GetParamInfos(prminflst);
            Byte[] bRequest = null;

            if (null == PrmInf)
            {
                return null;
            }

            foreach (ParamInfo pi in PrmInf)
            {
                i32Size += ParamInfoList.ReplySize(pi);
            }

            bRequest = new Byte[Math.Max(strParamNames.Length * Parameter.wOperationSize, i32Size)];

            foreach (ParamInfo pi in PrmInf)
            {
                i32Offset = ParamInfoList.ReadOperation(bRequest, i32Offset, pi.Identifier, pi.Identifier, 1, 1);
            }

            return (bRequest);
        }

        /// <summary>
        /// Parses the reply to GetRequest.
        /// </summary>
        /// <param name="bData">The reply</param>
        /// <param name="i32Index">Where it starts</param>
        /// <param name="i32Length">Its length</param>
        /// <param name="prminflst">The parameter list</param>
        /// <returns>AuthenticationInfo, null when the record is broken, lacks the version line or the authentication type, or names another parameter</returns>
        public static AuthenticationInfo FromRecord(Byte[] bData, int i32Index, int i32Length, ParamInfoList prminflst)
        {
            int i32End = i32Index + i32Length;
            int i32Value = 0;
            int i32Found = 0;
            UInt16 wIdentifier = 0;
            Byte bRecordOrder = 0;
            Byte bLength = 0;
            int[] i32Values = new int[strParamNames.Length];
            Byte[] bLengths = new Byte[strParamNames.Length];
            ParamInfo[] PrmInf = GetParamInfos(prminflst);
            AuthenticationInfo athntinf = null;

            if ((null == bData) || (null == PrmInf) || (0 > i32Index) || (0 >= i32Length) || (bData.Length < i32End))
            {
                return null;
            }

            while (i32Index < i32End)
            {
                if (!ParamInfoList.NextRecord(bData, ref i32Index, i32End, out wIdentifier, out bRecordOrder, out bLength, out i32Value))
                {
                    return null;
                }

                i32Found = Array.FindIndex(PrmInf, x => x.Identifier == wIdentifier);
                if (-1 == i32Found)
                {
                    return null;
                }

                i32Values[i32Found] = i32Value;
                bLengths[i32Found] = bLength;
            }

            // The version line and the authentication type must be there; a missing name or zone
            // number is left empty.
            if ((0 == bLengths[0]) || (AuthenticationTypeSize > bLengths[2]))
            {
                return null;
            }

            athntinf = new AuthenticationInfo();
            athntinf.strSystemVersion = Parameter.DataToString(bData, i32Values[0], bLengths[0], ParameterType.Text, (UInt16)TextCodePage.EN, null);

            if (!VersionLine.IsValid(athntinf.strSystemVersion))
            {
                return null;
            }

            if (0 != bLengths[1])
            {
                athntinf.strSystemName = Parameter.DataToString(bData, i32Values[1], bLengths[1], ParameterType.Text, VersionLine.CodePage(athntinf.strSystemVersion), null) ?? String.Empty;
            }

            athntinf.Type = (CodeType)bData[i32Values[2]];
            athntinf.bOrder = bData[i32Values[2] + 1];
            athntinf.ui32PartitionMap = BitConverter.ToUInt32(bData, i32Values[2] + 2);

            if (0 != bLengths[3])
            {
                athntinf.bZoneNumber = bData[i32Values[3]];
            }

            return (athntinf);
        }

        /// <summary>The four parameters, null when one is missing</summary>
        private static ParamInfo[] GetParamInfos(ParamInfoList prminflst)
        {
            ParamInfo[] PrmInf = new ParamInfo[strParamNames.Length];

            if (null == prminflst)
            {
                return null;
            }

            for (int i = 0; i < strParamNames.Length; i++)
            {
                if (null == (PrmInf[i] = prminflst.GetParamInfo(strParamNames[i])))
                {
                    return null;
                }
            }

            return (PrmInf);
        }
    }
}
