/*
 * Shared enums for the channel protocol: channel kinds and states, frame types, frame tokens and
 * escape bytes, field sizes, result codes, and command and message kinds. Explicit numeric values
 * fix each member's number, so raw integers and bytes cast straight to members and back. Several
 * are [Flags] bit masks meant to be combined with bitwise OR. The internal ones are visible only
 * inside this assembly.
 */
using System;

namespace ForceCom
{
    public enum AbortType : int
    {
        Command = 0,
        Session = 1,
        Connection = 2,
        Socket = 3,
    }

    /// <summary>
    /// All sets every bit, so a HasFlag test for KeepConnection is true on All as well as on
    /// KeepConnection.
    /// </summary>
    [Flags]
    public enum AnswerAttributes : uint
    {
        None = 0x00000000,
        KeepConnection = 0x00000001,
        All = 0xFFFFFFFF,
    }

    public enum ApplicationType : byte
    {
        Programming = 0,
        HomeAutomation = 1,
        BuildingManager = 2,
        VirtualKeypad = 3,
        SmartPhoneApp = 4,
        CMS = 5,
        SECURITY = 6,
    }

    /// <summary>
    /// Bits combine: Cellular | Ethernet gives 3, and None (0) means neither.
    /// </summary>
    [Flags]
    public enum AutoConfigFlag : ushort
    {
        None = 0,
        Cellular = 1,
        Ethernet = 2,
    }

    /// <summary>
    /// Values run 0 through 23 without gaps, one per named stage.
    /// </summary>
    internal enum ChannelState : int
    {
        Ready = 0,
        BeginSend = 1,
        Send = 2,
        EndSend = 3,
        BeginConnect = 4,
        WaitConnect = 5,
        WaitSession = 6,
        BeginSession = 7,
        KeyExchange = 8,
        Authentication = 9,
        Session = 10,
        Answer = 11,
        Supervision = 12,
        Read = 13,
        Write = 14,
        StartTransaction = 15,
        ReadTransaction = 16,
        WriteTransaction = 17,
        EndTransaction = 18,
        AbortTransaction = 19,
        EndSession = 20,
        EndConnect = 21,
        Disconnect = 22,
        Stop = 23,
    }

    public enum ChannelType : int
    {
        NONE = 0,
        COMM = 1,
        MODEM = 2,
        NET = 3,
        CLOUD = 4,
        EXTERNAL = 5,
        SOCKET = 6,
    }

    [Flags]
    public enum CommandFilter : uint
    {
        None = 0x00000000,
        Names = 0x00000001,
        Status = 0x00000002,
        Partitions = 0x00000004,
        All = 0xFFFFFFFF,
    }

    public enum CommandResult : int
    {
        Success = 0,
        Error = 1,
    }

    /// <summary>
    /// Declaration order differs from numeric order and the values are sparse (0–7, 16–21, 51, 52,
    /// 98, 99, 253, 254), so a command is identified only by its number, never by its position in
    /// this list.
    /// </summary>
    public enum CommandType : int
    {
        Authentication = 16,
        GetUserInfo = 7,
        GetPartitions = 4,
        GetZones = 2,
        GetOutputs = 3,
        GetFaults = 18,
        GetLog = 19,
        GetRemoteLookIn = 5,
        EnableProgramming = 21,
        SetPartitions = 1,
        SetZonesBypass = 20,
        SetOutputs = 6,
        StopSiren = 17,
        InterlockedRead = 51,
        InterlockedWrite = 52,
        PairSuccess = 98,
        UnPairSuccess = 99,
        UpdateParams = 253,
        ConnectionRequest = 254,
        Abort = 0,
    }

    public enum CompressionMode : byte
    {
        None = 0,
        LZ77 = 1,
    }

    public enum ConnectMode : byte
    {
        ORIGIN = 0,
        ANSWER = 1,
        LOOPBACK = 2,
    }

    public enum DataDirection : int
    {
        None = 0,
        Input = 1,
        FrameInput = 2,
        MediaInput = 3,
        Output = 4,
        MediaOutput = 5,
    }

    /// <summary>
    /// Byte counts. The three AES sizes are 16 bytes, that is 128 bits. BufferMin equals FrameMin
    /// (62), LengthMax 4095 is the largest value that fits in 12 bits (0xFFF), and BufferMax is
    /// LengthMax + 10. Members are int-backed, so arithmetic needs a cast such as
    /// (int)DataSize.FrameMax.
    /// </summary>
    internal enum DataSize : int
    {
        AESBlock = 16,
        AESKey = 16,
        AESInitVector = 16,
        KeyExchange_g1 = 4,
        KeyExchange_p1 = 8,
        KeyExchange_a1 = 8,
        KeyExchange_b1 = 8,
        KeyExchange_A1 = 8,
        KeyExchange_B1 = 8,
        KeyExchange_g2 = 4,
        KeyExchange_p2 = 8,
        KeyExchange_a2 = 8,
        KeyExchange_b2 = 8,
        KeyExchange_A2 = 8,
        KeyExchange_B2 = 8,
        PairCode = 3,
        PanelID = 8,
        ForceComVersion = 2,
        Password = 16,
        FrameMax = 94,
        FrameMin = 62,
        HeaderMax = 48,
        HeaderMin = 39,
        LengthMax = 4095,
        TimeStamp = 20,
        BufferMax = 4105,
        BufferMin = 62,
        DataSegmentMax = 4017,
        DataHeader = 42,
        DataFooter = 28,
        DataMin = 88,
        DataRequestHeader = 45,
        DataRequestFooter = 28,
        DataRequestMin = 91,
        SessionRequest = 7,
        SessionResult = 7,
        KeyExchangeMaster = 52,
        KeyExchangeSlave = 20,
        Authentication = 16,
        TransactionStartHeader = 47,
        TransactionStartFooter = 40,
    }

    public enum DataType : byte
    {
        Record = 0,
        Pack = 1,
        Block = 2,
        Operation = 3,
        Control = 4,
    }

    internal enum EncryptMode : int
    {
        NotEncrypt = 0,
        EncryptASCII = 1,
        EncryptBinary = 2,
    }

    /// <summary>
    /// Bits combine: IgnoreCRC | IgnoreTimeStamp gives 0x0005. All (0xFFFF) also covers bits that
    /// have no name.
    /// </summary>
    [Flags]
    public enum FrameAttributes : ushort
    {
        None = 0x0000,
        IgnoreCRC = 0x0001,
        IgnoreSequence = 0x0002,
        IgnoreTimeStamp = 0x0004,
        CorrectTimeStamp = 0x0008,
        IgnoreEncrypt = 0x0010,
        All = 0xFFFF,
    }

    /// <summary>
    /// Each special byte has a matching _REPLACE member. FRAME_START, FRAME_STOP, DATA_START,
    /// DATA_STOP and PAD_STOP share their values with the FrameToken members of the same meaning.
    /// ESC_REPLACE has the same value as ESC.
    /// </summary>
    internal enum FrameESC : byte
    {
        ESC = 26,
        FRAME_START = 10,
        FRAME_STOP = 13,
        DATA_START = 91,
        DATA_STOP = 93,
        PAD_STOP = 124,
        ESC_REPLACE = 26,
        FRAME_START_REPLACE = 66,
        FRAME_STOP_REPLACE = 67,
        DATA_START_REPLACE = 68,
        DATA_STOP_REPLACE = 69,
    }

    /// <summary>
    /// Token byte values used when building and reading frames; FrameStart, FrameStop, DataStart,
    /// DataStop and PadStop match FrameESC.
    /// </summary>
    internal enum FrameToken : byte
    {
        FrameStart = 10,
        FrameStop = 13,
        TypeStartStop = 34,
        EncryptASCII = 42,
        EncryptBinary = 37,
        Source = 82,
        Prefix = 76,
        Identifier = 35,
        DataStart = 91,
        DataStop = 93,
        PadStop = 124,
        TimeStampStart = 95,
        AttributesDelimiter = 59,
    }

    /// <summary>
    /// Values run 0 through 29 without gaps.
    /// </summary>
    public enum FrameType : byte
    {
        EMPTY = 0,
        ADM_CID = 1,
        SIA_DCS = 2,
        SERVICE = 3,
        REG = 4,
        UNREG = 5,
        PAIR = 6,
        UNPAIR = 7,
        CON_REQ = 8,
        CON_RES = 9,
        CON_TER = 10,
        SES_REQ = 11,
        SES_RES = 12,
        STOP_SES = 13,
        MAST_KEY = 14,
        SLAVE_KEY = 15,
        AUTHENT = 16,
        OPERATION = 17,
        DATA_REQ = 18,
        DATA = 19,
        TRANS_STRT = 20,
        GET_NEXT = 21,
        TRANS_END = 22,
        TRANS_ABORT = 23,
        NULL = 24,
        ACK = 25,
        NAK = 26,
        DUH = 27,
        KEYPAD = 28,
        CALL_BACK = 29,
    }

    /// <summary>
    /// Byte-backed with named values only in 0–40, 127–164 and 255. Any other byte still casts to
    /// LastResult, but Enum.IsDefined reports it as undefined and ToString prints the bare number.
    /// </summary>
    public enum LastResult : byte
    {
        DUH0 = 0,
        InvalidPassword = 1,
        SystemArmed = 2,
        UserNotAuthorized = 3,
        UnsupportedCommand = 4,
        InvalidSequenceNumber = 5,
        OperationDenied6 = 6,
        OperationDenied7 = 7,
        OperationDenied8 = 8,
        OperationDenied9 = 9,
        UserConfirmationRequired = 10,
        NoFreeChannel = 11,
        ParameterError = 12,
        SystemBusy = 13,
        NotRegistered = 14,
        MemorySizeLimit = 15,
        InvalidModuleToUpgrade = 16,
        DUH17 = 17,
        DUH18 = 18,
        DUH19 = 19,
        DUH20 = 20,
        DUH21 = 21,
        DUH22 = 22,
        DUH23 = 23,
        DUH24 = 24,
        DUH25 = 25,
        DUH26 = 26,
        DUH27 = 27,
        DUH28 = 28,
        DUH29 = 29,
        DUH30 = 30,
        DUH31 = 31,
        DUH32 = 32,
        DUH33 = 33,
        DUH34 = 34,
        DUH35 = 35,
        DUH36 = 36,
        DUH37 = 37,
        DUH38 = 38,
        DUH39 = 39,
        DUH40 = 40,
        Error = 127,
        None = 128,
        Pending = 129,
        Sent = 130,
        ConnectedCode1 = 131,
        ConnectedCode2 = 132,
        ConnectedCode3 = 133,
        ConnectedCode4 = 134,
        ConnectedCode5 = 135,
        ConnectedCode6 = 136,
        ConnectedCode7 = 137,
        ConnectedCode8 = 138,
        ConnectedCode9 = 139,
        Connected = 140,
        Write = 141,
        Read = 142,
        PanelID = 143,
        PairCode = 144,
        KeepConnection = 145,
        KeepRemote = 146,
        PairSuccess = 147,
        UnPairSuccess = 148,
        ConnectionRequest = 149,
        InvalidFrame = 150,
        InvalidLength = 151,
        InvalidCRC = 152,
        InvalidTimeStamp = 153,
        InvalidAppType = 154,
        InvalidVersion = 155,
        BufferTooSmall = 156,
        BufferOverflow = 157,
        TransactionAborted = 158,
        SessionStopped = 159,
        ConnectionTerminated = 160,
        ConnectionLost = 161,
        Disconnected = 162,
        Timeout = 163,
        Set = 164,
        Success = 255,
    }

    /// <summary>
    /// Values 0–6 run without gaps, then jump to 96, 97 and 100.
    /// </summary>
    public enum MessageType : int
    {
        NullEvent = 0,
        CIDEvent = 1,
        PanelParams = 2,
        PanelExist = 3,
        InvalidFrame = 4,
        InternalError = 5,
        ConnectionResponse = 6,
        PairRequest = 96,
        ServiceRequest = 97,
        UnPairRequest = 100,
    }

    public enum PartitionStatus : int
    {
        Unknown = 0,
        Disarm = 1,
        Arm = 2,
        Home1 = 3,
        Home2 = 4,
        Home3 = 5,
        Home4 = 6,
        ShabatON = 7,
        ShabatOFF = 8,
    }

    public enum UserType : int
    {
        Unknown = 0,
        Regular = 1,
        Master = 2,
        Installer = 3,
        Temp = 4,
        Duress = 5,
    }

    /// <summary>
    /// Internal results for a wait; values 0–6 without gaps.
    /// </summary>
    internal enum WaitResult : int
    {
        None = 0,
        WaitTimeout = 1,
        StateTimeout = 2,
        ExtraTimeout = 3,
        WriteComplet = 4,
        ReadComplet = 5,
        ChnnlStateChanged = 6,
    }
}
