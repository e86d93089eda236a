/*
 * Byte- and uint-backed enums that describe panel parameters and user codes: code types, access
 * and permission bit masks, length and order ranges, value formats, remote operations and text
 * code pages. Explicit values let raw protocol numbers be cast straight to members.
 */
using System;

namespace ForceParameter
{
    public enum CodeType : byte
    {
        None = 0,
        MasterInstaller = 1,
        ZendavexSupport = 2,
        DefaultMasterInstaller = 3,
        ChannelInstaller = 4,
        DefaultChannelInstaller = 5,
        MasterUser = 6,
        DefaultMasterUser = 7,
        User = 8,
        Duress = 9,
        Control = 10,
        Short = 11,
        SystemDefault = 12,
        MasterUpload = 13,
        ChannelUpload = 14,
        HomeAutomation = 15,
        WebUser = 16,
        DefaultUser1Code = 17,
        FirmwareUpgradeCode = 18,
        DefaultFirmwareUpgradeCode = 19,
        /// <summary>
        /// Stands apart from the 0–19 run of the other code types.
        /// </summary>
        NoFreeChannel = 100,
    }

    /// <summary>
    /// Read | Write gives 0x03. The Empty bit 0x80 can be combined with either.
    /// </summary>
    [Flags]
    public enum ParameterAccess : byte
    {
        Read = 0x01,
        Write = 0x02,
        Empty = 0x80,
    }

    [Flags]
    public enum ParameterAttributes : uint
    {
        None = 0x00000000,
        Config = 0x00000001,
    }

    public enum ParameterIdentifier : ushort
    {
        NotExist = 0,
        MinValue = 1,
    }

    /// <summary>
    /// 0–250 are data lengths. 251–253 have no name, and 254 and 255 stand in place of a length.
    /// </summary>
    public enum ParameterLength : byte
    {
        Empty = 0,
        MaxValue = 250,
        AccessDenied = 254,
        NotSupported = 255,
    }

    /// <summary>
    /// Valid positions are 1–250; 0 means the parameter has no order.
    /// </summary>
    public enum ParameterOrder : byte
    {
        NotExist = 0,
        MinValue = 1,
        MaxValue = 250,
    }

    /// <summary>
    /// Each role has a read bit with its write bit next to it, for example MasterInstallerRead |
    /// MasterInstallerWrite = 0x0C. OrderDependent (0x4000) is the one bit that does not belong to
    /// a role.
    /// </summary>
    [Flags]
    public enum ParameterPermissions : uint
    {
        None = 0x00000000,
        ZendavexSupportRead = 0x00000001,
        ZendavexSupportWrite = 0x00000002,
        MasterInstallerRead = 0x00000004,
        MasterInstallerWrite = 0x00000008,
        MasterUploadRead = 0x00000010,
        MasterUploadWrite = 0x00000020,
        ChannelInstallerRead = 0x00000040,
        ChannelInstallerWrite = 0x00000080,
        ChannelUploadRead = 0x00000100,
        ChannelUploadWrite = 0x00000200,
        MasterUserRead = 0x00000400,
        MasterUserWrite = 0x00000800,
        UserRead = 0x00001000,
        UserWrite = 0x00002000,
        OrderDependent = 0x00004000,
        DefaultMasterInstallerRead = 0x00008000,
        DefaultMasterInstallerWrite = 0x00010000,
        DefaultChannelInstallerRead = 0x00020000,
        DefaultChannelInstallerWrite = 0x00040000,
        DefaultMasterUserRead = 0x00080000,
        DefaultMasterUserWrite = 0x00100000,
    }

    public enum ParameterType : byte
    {
        DecNumber = 0,
        HexNumber = 1,
        ESN = 2,
        BCDNumber = 3,
        PhoneNumber = 4,
        IPAddress = 5,
        Time = 6,
        Date = 7,
        Selector = 8,
        Text = 9,
        BitField = 10,
        BitArray = 11,
        ByteArray = 12,
        CharArray = 13,
        Bit = 14,
        Special = 15,
    }

    /// <summary>
    /// The values are sparse, so a byte outside the named set casts to an unnamed member.
    /// </summary>
    public enum RemoteOperation : byte
    {
        WaitingForRemote = 1,
        ShabbatArm = 10,
        RemoteFullArm = 12,
        RemoteHome1Arm = 13,
        RemoteHome2Arm = 14,
        RemoteHome3Arm = 15,
        RemoteHome4Arm = 16,
        RemoteDisarm = 17,
        RemoteOutputActivation = 35,
        RemoteOutputDeActivation = 36,
        StartPanelConsumption = 64,
    }

    public enum RemoteOperationClass : byte
    {
        Local = 1,
        Entry = 2,
        Exit = 3,
    }

    /// <summary>
    /// Several names share one value, so ToString on 1252 returns one of the matching names, and
    /// which one is not guaranteed; parsing by name always works. The values are code page
    /// identifiers that can be passed to Encoding.GetEncoding(int).
    /// </summary>
    public enum TextCodePage : ushort
    {
        EN = 1252,
        FR = 1252,
        IT = 1252,
        PT = 1252,
        ES = 1252,
        SV = 1252,
        DE = 1252,
        FI = 1252,
        PL = 1250,
        CS = 1250,
        HU = 1250,
        EL = 1253,
        TR = 1254,
        HE = 1255,
        LV = 1257,
        RU = 1251,
        BG = 1251,
        HR = 1250,
        RO = 1250,
        AR = 1256,
        TG = 1251,
        UZ = 1251,
        NL = 1252,
        UTF7 = 65000,
        UTF8 = 65001,
        UTF16 = 1200,
        UTF32 = 12000,
    }

    /// <summary>
    /// Half masks the low 16 bits, which holds every named single permission (the highest is
    /// 0x400); All sets all 32 bits.
    /// </summary>
    [Flags]
    public enum UserPermissions : uint
    {
        None = 0x00000000,
        DisarmingUse = 0x00000001,
        LogView = 0x00000002,
        CommSetup = 0x00000004,
        UsersSetup = 0x00000008,
        TimeandDateSetup = 0x00000010,
        ZoneBypass = 0x00000020,
        AutoArmingSetup = 0x00000040,
        EnableAccesstoInstallerMenu = 0x00000080,
        RemoteControl = 0x00000100,
        UseAnyKeypad = 0x00000200,
        DisarmRFID = 0x00000400,
        Half = 0x0000FFFF,
        All = 0xFFFFFFFF,
    }
}
