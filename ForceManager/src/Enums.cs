/*
 * Defines the named values the application uses for account file kinds, cell display and editing
 * modes, log filtering, panel outputs, partition states, read and write scopes, and zone
 * conditions. Most are plain numbered lists, but LogViewFilter and ZoneStatus are bit flags that
 * can be combined with bitwise OR and tested with a mask.
 */
using System;

namespace ForceManager
{
    public enum AccountTransferFileType
    {
        ForceManager = 0,
        ForceManagerMobile = 1,
    }

    public enum CellTemplateSelectorType
    {
        View = 0,
        Editing = 1,
    }

    public enum CellViewType
    {
        Empty = 0,
        Text = 1,
        Code = 2,
        DecNumber = 3,
        HexNumber = 4,
        ESN = 5,
        PhoneNumber = 6,
        ByteArray = 7,
        EncryptionKey = 8,
        Selector = 9,
        Time = 10,
        Date = 11,
        IPAddress = 12,
        Flag = 13,
        Status = 14,
        Null = 15,
    }

    public enum FilterType
    {
        None = 0,
        SearchAccountInfoList = 1,
        SearchAccount = 2,
        LogView = 3,
    }

    public enum LogRecordViewType
    {
        Alarm = 0,
        Arming = 1,
        Fail = 2,
        General = 3,
    }

    /// <summary>
    /// Each record type has its own bit, so a filter such as Alarm | Fail (value 5) can select
    /// several types at once.
    /// </summary>
    [Flags]
    public enum LogViewFilter : uint
    {
        None = 0u,
        Alarm = 1u,
        Arming = 2u,
        Fail = 4u,
        General = 8u,
        /// <summary>
        /// Sets all 32 bits, including bits with no name, so masking any named type against All
        /// gives a non-zero result.
        /// </summary>
        All = 0xFFFFFFFFu,
    }

    public enum Operations
    {
        SetDateTime = 0,
    }

    /// <summary>
    /// Numbering starts at 1, so default(OutputType), which is 0, matches no named member.
    /// </summary>
    public enum OutputType
    {
        ExternalSiren = 1,
        InternalSiren = 2,
        Burglary = 3,
        AntiMask = 4,
        GeneralType1 = 5,
        GeneralType2 = 6,
        GeneralType3 = 7,
        GeneralType4 = 8,
        GeneralType5 = 9,
        Fire = 10,
        Panic = 11,
        SilentPanic = 12,
        Duress = 13,
        Medical = 14,
        FireWarning = 15,
        AlarmAllTypes = 16,
        Message1Control = 17,
        Message2Control = 18,
        MicrophoneControl = 19,
        ZoneOpened = 20,
        ZoneBypassed = 21,
        SmokeDetPower = 22,
        Tamper = 23,
        Armed = 24,
        Chime = 25,
        EntryExit = 26,
        InstallerProg = 27,
        GeneralFault = 28,
        ACLoss = 29,
        LowBattery = 30,
        PhoneLineFault = 31,
        GSMModuleFault = 32,
        EthernetFault = 33,
        CommFault = 34,
        WirelessRemote = 35,
        RemoteControl = 36,
        ControlCode1 = 37,
        ControlCode2 = 38,
        ControlCode3 = 39,
        ControlCode4 = 40,
        ControlCode5 = 41,
        ControlCode6 = 42,
        ControlCode7 = 43,
        ControlCode8 = 44,
        RFIDDoor = 45,
        InvalidCode = 46,
        ShabatON = 47,
        ShabatOFF = 48,
    }

    /// <summary>
    /// Stored in one byte and numbered from 1, so a zero byte matches no named state.
    /// </summary>
    public enum PartitionStatus : byte
    {
        NotExist = 1,
        Disarmed = 2,
        FullArmed = 3,
        Home1Armed = 4,
        Home2Armed = 5,
        Home3Armed = 6,
        Home4Armed = 7,
        ShabatArmedON = 8,
        ShabatArmedOFF = 9,
    }

    public enum ReadWriteOptionsList
    {
        All = 0,
        Configuration = 1,
        Log = 2,
        Status = 3,
        Selected = 4,
    }

    /// <summary>
    /// The sixteen non-zero members use each bit of the ushort once, with Panic (32768) as the top
    /// bit.
    /// </summary>
    [Flags]
    public enum ZoneStatus : ushort
    {
        /// <summary>
        /// Closed is the absence of every bit, and Enum.HasFlag(Closed) is true for any value, so
        /// test for it by equality.
        /// </summary>
        Closed = 0,
        Loss = 1,
        LowBattery = 2,
        Short = 4,
        Cut = 8,
        Soak = 16,
        Chime = 32,
        AntiMask = 64,
        ManualBypassed = 128,
        AutoBypassed = 256,
        Alarmed = 512,
        Armed = 1024,
        Opened = 2048,
        Duress = 4096,
        Fire = 8192,
        Medical = 16384,
        Panic = 32768,
    }
}
