using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ForceParameter;
using Xunit;

namespace ForceCom.Tests
{
    /// <summary>
    /// ForceParameter: value conversions, the authentication record, and the members that
    /// ForceManager uses (version lines, compatibility, read requests, access rights).
    /// </summary>
    public class ForceParameterTests
    {
        private static readonly string strDir = AppDomain.CurrentDomain.BaseDirectory;
        private const string strVersionLine = "FORCE___________STD_____010200EN";

        private static ParamInfoList List()
        {
            return ParamInfoList.Read(Path.Combine(strDir, "ForceParam.xml"));
        }

        /// <summary>One record as the panel sends it: id (bit 15 when indexed), length, order, value.</summary>
        private static byte[] Record(ushort wId, byte bOrder, params byte[] bValue)
        {
            List<byte> rec = new List<byte>(BitConverter.GetBytes((ushort)(0 == bOrder ? wId : (0x8000 | wId))));
            rec.Add((byte)bValue.Length);
            if (0 != bOrder) { rec.Add(bOrder); }
            rec.AddRange(bValue);
            return rec.ToArray();
        }

        private static byte[] Text(string str, int i32Length)
        {
            byte[] b = System.Text.Encoding.ASCII.GetBytes(str);
            Array.Resize(ref b, i32Length);
            return b;
        }

        // Values: every value type goes text -> data -> text unchanged and is valid.
        [Theory]
        [InlineData("4660", 2, ParameterType.DecNumber, 1252)]
        [InlineData("1A2B", 4, ParameterType.HexNumber, 1252)]
        [InlineData("00000A", 3, ParameterType.ESN, 1252)]
        [InlineData("123", 2, ParameterType.BCDNumber, 1252)]
        [InlineData("555P#*", 3, ParameterType.PhoneNumber, 1252)]
        [InlineData("192.168.0.1", 4, ParameterType.IPAddress, 1252)]
        [InlineData("09:30", 2, ParameterType.Time, 1252)]
        [InlineData("31/12", 2, ParameterType.Date, 1252)]
        [InlineData("Beta", 1, ParameterType.Selector, 1252)]
        [InlineData("Zone 1", 16, ParameterType.Text, 1252)]
        [InlineData("Zoné", 16, ParameterType.Text, 65001)]
        [InlineData("Zone", 16, ParameterType.Text, 1200)]
        [InlineData("Zone", 15, ParameterType.Text, 1200)]
        [InlineData("0101010110011001", 2, ParameterType.BitField, 1252)]
        [InlineData("0A0B", 2, ParameterType.ByteArray, 1252)]
        [InlineData("ABC", 3, ParameterType.CharArray, 1252)]
        [InlineData("Bit 5 = 1", 1, ParameterType.Bit, 1252)]
        public void ValueRoundTrips(string strValue, byte bLength, ParameterType type, ushort wCodePage)
        {
            string[] selector = { "Alpha", "Beta" };

            Assert.True(Parameter.IsValid(strValue, bLength, type, wCodePage, selector));
            byte[] bData = Parameter.StringToData(strValue, bLength, type, wCodePage, selector);
            Assert.NotNull(bData);
            Array.Resize(ref bData, Math.Max(bData.Length, bLength));
            Assert.Equal(strValue, Parameter.DataToString(bData, 0, bLength, type, wCodePage, selector));
        }

        // Values out of range or malformed are refused by both IsValid and StringToData.
        [Theory]
        [InlineData("256", 1, ParameterType.DecNumber)]
        [InlineData("1G", 4, ParameterType.HexNumber)]
        [InlineData("256.1.1.1", 4, ParameterType.IPAddress)]
        [InlineData("24:00", 2, ParameterType.Time)]
        [InlineData("00/12", 2, ParameterType.Date)]
        [InlineData("Gamma", 1, ParameterType.Selector)]
        [InlineData("0A0B0C", 2, ParameterType.ByteArray)]
        public void BadValuesRefused(string strValue, byte bLength, ParameterType type)
        {
            string[] selector = { "Alpha", "Beta" };

            Assert.False(Parameter.IsValid(strValue, bLength, type, 1252, selector));
            Assert.Null(Parameter.StringToData(strValue, bLength, type, 1252, selector));
        }

        // Blank or dash-only text clears a field; an unknown code page or a short buffer gives null.
        [Fact]
        public void ClearingAndLimits()
        {
            Assert.Empty(Parameter.StringToData("--:--", 2, ParameterType.Time, 1252, null));
            Assert.Empty(Parameter.StringToData(" ", 4, ParameterType.DecNumber, 1252, null));
            Assert.Null(Parameter.StringToData("1", 1, ParameterType.DecNumber, 999, null));
            Assert.Null(Parameter.DataToString(new byte[1], 0, 2, ParameterType.DecNumber, 1252, null));
            Assert.Null(Parameter.DataToString(new byte[4], 0, 254, ParameterType.DecNumber, 1252, null));
            Assert.Equal("utf-8", Parameter.CodePageName((ushort)TextCodePage.UTF8));
            Assert.Equal("windows-1255", Parameter.CodePageName((ushort)TextCodePage.HE));
        }

        // The shipped parameter list names every parameter the code asks for by name; a missing list throws.
        [Fact]
        public void ParamListHasNamedParameters()
        {
            ParamInfoList list = List();

            foreach (FieldInfo fi in typeof(Parameter).GetFields().Where(f => f.Name.EndsWith("ParamName")))
            {
                Assert.NotNull(list.GetParamInfo((string)fi.GetValue(null)));
            }
            // auto-config walks the 16 partitions' accounts by identifier + 1
            Assert.NotNull(list.GetParamInfo((ushort)(list.GetParamInfo("Channel  Partition1 Accounts GPRS").Identifier + 15)));
            Assert.Throws<FileNotFoundException>(() => ParamInfoList.Read(Path.Combine(strDir, "Missing.xml")));
        }

        // The authentication request reads four parameters; the panel's answer gives who signed in.
        [Fact]
        public void AuthenticationRecordParsed()
        {
            ParamInfoList list = List();
            ParamInfo piVersion = list.GetParamInfo(Parameter.PanelVersionParamName);
            ParamInfo piName = list.GetParamInfo(Parameter.SystemNameParamName);
            ParamInfo piType = list.GetParamInfo(Parameter.AuthenticationTypeParamName);
            ParamInfo piZones = list.GetParamInfo(Parameter.NumberOfInstalledZonesParamName);

            byte[] bRequest = AuthenticationInfo.GetRequest(list);
            Assert.True(bRequest.Length >= 32);
            Assert.Equal(piVersion.Identifier, BitConverter.ToUInt16(bRequest, 0));
            Assert.Equal(piZones.Identifier, BitConverter.ToUInt16(bRequest, 24));

            byte[] bReply = Record(piVersion.Identifier, 0, Text(strVersionLine, 33))
                .Concat(Record(piName.Identifier, 0, Text("Home", 16)))
                .Concat(Record(piType.Identifier, 0, (byte)CodeType.ChannelInstaller, 2, 0x07, 0, 0, 0))
                .Concat(Record(piZones.Identifier, 0, 30)).ToArray();
            AuthenticationInfo ai = AuthenticationInfo.FromRecord(bReply, 0, bReply.Length, list);

            Assert.Equal(strVersionLine, ai.strSystemVersion);
            Assert.Equal("Home", ai.strSystemName);
            Assert.Equal(CodeType.ChannelInstaller, ai.Type);
            Assert.Equal(2, ai.bOrder);
            Assert.Equal(7u, ai.ui32PartitionMap);
            Assert.Equal(30, ai.bZoneNumber);

            // Cut short, without the authentication type, or naming another parameter: no record.
            Assert.Null(AuthenticationInfo.FromRecord(bReply, 0, bReply.Length - 1, list));
            byte[] bNoType = Record(piVersion.Identifier, 0, Text(strVersionLine, 33));
            Assert.Null(AuthenticationInfo.FromRecord(bNoType, 0, bNoType.Length, list));
            byte[] bOther = bReply.Concat(Record(8, 0, 1)).ToArray();
            Assert.Null(AuthenticationInfo.FromRecord(bOther, 0, bOther.Length, list));
        }

        // Version lines: fields, display form, compatibility key and firmware comparison.
        [Fact]
        public void VersionLineHelpers()
        {
            string strDisplay = VersionLine.ToDisplay(strVersionLine);

            Assert.Equal("FORCE           STD     010200EN", strDisplay);
            Assert.Equal(strVersionLine, VersionLine.FromDisplay(strDisplay));
            Assert.Equal("FORCE", VersionLine.Model(strVersionLine));
            Assert.Equal("STD", VersionLine.Modification(strDisplay));
            Assert.Equal("1.2.0", VersionLine.FirmwareVersion(strVersionLine));
            Assert.Equal((ushort)1252, VersionLine.CodePage(strVersionLine));
            Assert.Equal((ushort)1255, VersionLine.CodePage(strVersionLine.Substring(0, 30) + "HE"));
            Assert.True(VersionLine.IsValid(strVersionLine));
            Assert.False(VersionLine.IsValid(strVersionLine.Substring(0, 30) + "XX"));
            Assert.False(VersionLine.IsValid("FORCE"));

            string strNew = VersionLine.FromModelPipeModification("FORCE|STD");
            Assert.True(VersionLine.IsValid(strNew));
            Assert.Equal(VersionLine.CompatibleKey(strVersionLine), VersionLine.CompatibleKey(strNew));
            Assert.Equal("FORCE.STD", Compatibility.Read(Path.Combine(strDir, "ForceManagerCompatibility.xml"))
                .Find(c => c.Key == VersionLine.CompatibleKey(strVersionLine)).Value);

            FirmwareVersion fw = new FirmwareVersion(VersionLine.FirmwareVersion(strVersionLine));
            Assert.True(0 < fw.CompareTo("1.1.0"));
            Assert.Equal(0, fw.CompareTo("1.2.0"));
            Assert.True(0 > new FirmwareVersion("1.0.9").CompareTo("1.1.0"));
        }

        // Read requests: one entry at a time, or the entries of a parameter that fit the reply size.
        [Fact]
        public void ReadRequests()
        {
            ParamInfoList list = List();
            ParamInfo piZones = list.GetParamInfo(Parameter.ZoneNamesParamName);
            byte[] bBuffer = new byte[16];

            int i32Offset = list.ForceComRequest(bBuffer, 0, null, piZones.Identifier, 3);
            Assert.Equal(8, i32Offset);
            Assert.Equal(new byte[] { (byte)piZones.Identifier, (byte)(piZones.Identifier >> 8), (byte)piZones.Identifier, (byte)(piZones.Identifier >> 8), 3, 0, 3, 0 }, bBuffer.Take(8).ToArray());
            Assert.Equal(8, list.ForceComRequest(bBuffer, 8, null, 0, 1));

            int i32Index = list.PrmInfoList.IndexOf(piZones);
            byte n = 1;
            byte[] bRequest = list.ForceComRequestRange(null, ref i32Index, ref n, 760, 760);
            Assert.Equal(8, bRequest.Length);
            Assert.Equal(1, bRequest[4]);
            Assert.Equal(760 / (4 + piZones.Length), bRequest[6]);
            Assert.Equal(bRequest[6] + 1, n);
        }

        // The panel's access rights: ranges by identifier and order, then writable bits.
        [Fact]
        public void AccessRightsApplied()
        {
            ParamInfoList list = List();
            AuthenticationInfo ai = new AuthenticationInfo();
            ParamInfo piRange = list.GetParamInfo(Parameter.RemoteParametersPermissionsParamName);
            ParamInfo piBits = list.GetParamInfo(Parameter.RemoteBITsPermissionsParamName);
            ParamInfo piNames = list.GetParamInfo(Parameter.UserNamesParamName);
            ParamInfo piSystem = list.GetParamInfo(Parameter.SystemBits2ParamName);

            Assert.Equal(piRange.Identifier, BitConverter.ToUInt16(ParameterRangeAccess.GetRequest(list), 0));
            Assert.Equal(piBits.Identifier, BitConverter.ToUInt16(ParameterBitAccess.GetRequest(list), 0));

            byte[] bId = BitConverter.GetBytes(piNames.Identifier);
            byte[] bRanges = Record(piRange.Identifier, 1, bId[0], bId[1], bId[0], bId[1], 1, 144, (byte)ParameterAccess.Read)
                .Concat(Record(piRange.Identifier, 2, bId[0], bId[1], bId[0], bId[1], 5, 5, (byte)(ParameterAccess.Read | ParameterAccess.Write)))
                .Concat(Record(piRange.Identifier, 3)).ToArray();
            Assert.True(ParameterRangeAccess.FromRecord(bRanges, 0, bRanges.Length, list));
            Assert.True(piNames.IsWriteEnable(ai, 5, 255));
            Assert.False(piNames.IsWriteEnable(ai, 4, 255));
            Assert.False(piNames.IsWriteEnable(null, 5, 255));
            Assert.Equal(new byte[] { 1, 2, 3 }, new List<byte>(piNames.OrderAccess.Keys).Take(3).ToArray());

            byte[] bSys = BitConverter.GetBytes(piSystem.Identifier);
            byte[] bMasks = Record(piBits.Identifier, 1, bSys[0], bSys[1], 0x00, 0x80);
            Assert.True(ParameterBitAccess.FromRecord(bMasks, 0, bMasks.Length, list));
            Assert.True(piSystem.IsWriteEnable(ai, 1, 15));
            Assert.False(piSystem.IsWriteEnable(ai, 1, 3));
            Assert.True(piSystem.IsWriteEnable(ai, 1, 255));

            // A reply for another parameter, or a range of the wrong size, is refused.
            Assert.False(ParameterRangeAccess.FromRecord(bMasks, 0, bMasks.Length, list));
            byte[] bShort = Record(piRange.Identifier, 1, 1, 0, 2);
            Assert.False(ParameterRangeAccess.FromRecord(bShort, 0, bShort.Length, list));
        }
    }
}
