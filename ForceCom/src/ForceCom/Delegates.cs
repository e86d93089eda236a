/*
 * Delegate signatures for callbacks passed between the library and its callers. Several are shaped
 * for native interop: SizeParamIndex = 2 makes the marshaller size the byte array from the third
 * argument, LPStr passes strings as null-terminated ANSI text, and SysInt passes DataDirection as
 * a native-width integer. The command-reply and message delegates carry extra values through a
 * trailing params Object[].
 */
using System;
using System.Runtime.InteropServices;

namespace ForceCom
{
    public delegate void AutoConfigSend(UInt32 dwId, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] Byte[] bBuffer, UInt32 dwDataSize);

    public delegate void CompletionRoutine(UInt32 dwChannelId, Byte bLastResultCode, [MarshalAs(UnmanagedType.LPStr)] String strLastResultText, UInt32 dwDataTransferred);

    public delegate void ControlCallBack(UInt32 dwId, [MarshalAs(UnmanagedType.LPStr)] String strResult);

    public delegate void ControlSend(UInt32 dwId, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] Byte[] bBuffer, UInt32 dwDataSize);

    public delegate void DataTransfer(Byte[] bData);

    public delegate void DelegateCommandReply(Int32 i32CommandType, Int32 i32CommandResult, String PanelID, params Object[] Args);

    public delegate void DelegateSendData(Byte[] Data);

    public delegate void DelegateSendMessage(Int32 i32MessageType, String PanelID, params Object[] Args);

    public delegate void MonitorCompletionRoutine(UInt32 dwChannelId, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] Byte[] bData, UInt16 wDataSize, [MarshalAs(UnmanagedType.SysInt)] DataDirection dtdrctn);

    public delegate void ProgressCompletionRoutine(UInt32 dwChannelId, Byte bProgress);
}
