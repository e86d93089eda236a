using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using RGiesecke.DllExport;

namespace ForceCom
{
    /// <summary>
    /// It is an manager class of ForceCom.
    /// </summary>
    public static class ForceComManager
    {
        #region Channel data transmission and reception process for external call

        /// <summary>
        /// Creates a channel.
        /// </summary>
        /// <param name="bType">Type of the b.</param>
        /// <param name="strSettings">The string settings.</param>
        /// <param name="strInit">The string init.</param>
        [DllExport]
        public static uint CreateChannel(byte bType,
            [MarshalAs(UnmanagedType.LPStr)] string strSettings, [MarshalAs(UnmanagedType.LPStr)] string strInit)
        {
            // The External type is not created here; it needs a send delegate that this export
            // does not take.
            Channel channel = null;

            // Create a channel according to the channel type
            switch ((ChannelType)bType)
            {
                // COMM
                case ChannelType.COMM:
                    channel = new Communication(strSettings, strInit);
                    break;

                // MODEM
                case ChannelType.MODEM:
                    channel = new Modem(strSettings, strInit);
                    break;

                // NET
                case ChannelType.NET:
                    channel = new Network(strSettings, strInit);
                    break;

                // CLOUD
                case ChannelType.CLOUD:
                    channel = new Cloud(strSettings, strInit);
                    break;

                // Others
                default:
                    // Zero is the failure value for an unknown channel type, so valid identifiers
                    // returned by AddChannel must be nonzero for callers to tell them apart.
                    return (0);
            }

            // Passed by reference so the manager can take ownership of the instance; the returned
            // value is the identifier used by every other export.
            return (ChannelManager.AddChannel(ref channel));
        }

        /// <summary>
        /// Closes the channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static bool CloseChannel(uint dwId)
        {
            // Closing an identifier that is already gone counts as success, so repeated close
            // calls are harmless.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (true); // No channel information
            else
                return (ChannelManager.RemoveChannel(dwId));
        }

        /// <summary>
        /// Sends channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strTarget">The string target.</param>
        /// <param name="bMode">The b mode.</param>
        /// <param name="bAppType">Type of the b application.</param>
        /// <param name="bFrameType">Type of the b frame.</param>
        /// <param name="bData">The b data.</param>
        /// <param name="wDataSize">Size of the w data.</param>
        /// <param name="bXData">The b xdata.</param>
        /// <param name="wXDataSize">Size of the wx data.</param>
        /// <param name="strCompletionEventName">Name of the string completion event.</param>
        /// <param name="CompletionCallBack">The completion call back.</param>
        [DllExport]
        public static bool SendChannel(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strTarget, byte bMode, byte bAppType, byte bFrameType,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6)]byte[] bData, UInt16 wDataSize,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 8)]byte[] bXData, UInt16 wXDataSize,
            [MarshalAs(UnmanagedType.LPStr)] string strCompletionEventName, [MarshalAs(UnmanagedType.FunctionPtr)] CompletionRoutine CompletionCallBack)
        {
            // Every per channel export first checks the identifier and returns its own "not found"
            // value instead of throwing across the native boundary.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            // The marshaled arrays are sized by wDataSize and wXDataSize, so those counts must
            // match what the host actually allocated.
            return (ChannelManager.ChannelDictionary[dwId].SendChannel(strTarget, bMode, bAppType, bFrameType,
                bData, wDataSize, bXData, wXDataSize, strCompletionEventName, CompletionCallBack));
        }

        /// <summary>
        /// Connects the channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strTarget">The string target.</param>
        /// <param name="bMode">The b mode.</param>
        /// <param name="bAppType">Type of the b application.</param>
        /// <param name="strCompletionEventName">Name of the string completion event.</param>
        /// <param name="CompletionCallBack">The completion call back.</param>
        [DllExport]
        public static bool ConnectChannel(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strTarget,
            [MarshalAs(UnmanagedType.LPStr)] string strSpaceSeparatedCodes,
            byte bMode, byte bAppType,
            [MarshalAs(UnmanagedType.LPStr)] string strCompletionEventName, [MarshalAs(UnmanagedType.FunctionPtr)] CompletionRoutine CompletionCallBack)
        {
            // The codes string is passed through unchanged to the channel's connect.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].ConnectChannel(strTarget, strSpaceSeparatedCodes, bMode, bAppType, strCompletionEventName, CompletionCallBack));
        }

        /// <summary>
        /// Aborts the operation.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static bool AbortOperation(uint dwId)
        {
            // An unknown identifier reports false, the same as a failed abort.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].AbortOperation());
        }

        /// <summary>
        /// Determines whether channel is in session.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static bool IsChannelInSession(uint dwId)
        {
            // False here cannot be told apart from a known channel that is not in session.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].IsChannelInSession());
        }

        /// <summary>
        /// Stops the session.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static bool StopSession(uint dwId)
        {
            // An unknown identifier reports false, the same as a failed stop.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].StopSession());
        }

        /// <summary>
        /// Determines whether channel is connected.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static bool IsChannelConnected(uint dwId)
        {
            // False here cannot be told apart from a known channel that is disconnected.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].IsChannelConnected());
        }

        /// <summary>
        /// Disconnects the channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static bool DisconnectChannel(uint dwId)
        {
            // An unknown identifier reports false, unlike CloseChannel which treats a missing
            // channel as success.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].DisconnectChannel());
        }

        /// <summary>
        /// Begin the disconnects the channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static void BeginDisconnectChannel(uint dwId)
        {
            // Returns nothing, so the caller cannot learn whether the identifier existed.
            if (ChannelManager.ChannelDictionary.ContainsKey(dwId))
                ChannelManager.ChannelDictionary[dwId].BeginDisconnectChannel();
        }

        /// <summary>
        /// Gets the last result.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="rstrLastResultText">The string last result text.</param>
        /// <param name="rbLastResult">The b last result.</param>
        /// <param name="rdwTransferred">The dw transferred.</param>
        [DllExport]
        public static void GetLastResult(uint dwId,
            [In, Out] ref byte rbLastResult, [In, Out, MarshalAs(UnmanagedType.LPStr)] ref String rstrLastResultText, [In, Out] ref uint rdwTransferred)
        {
            // For an unknown identifier the ref arguments are left as the caller passed them, so
            // callers should preset them.
            if (ChannelManager.ChannelDictionary.ContainsKey(dwId))
                ChannelManager.ChannelDictionary[dwId].GetLastResult(ref rbLastResult, ref rstrLastResultText, ref rdwTransferred);
        }

        /// <summary>
        /// Gets the last result text.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <returns></returns>
        [DllExport]
        public static string GetLastResultText(uint dwId)
        {
            // An unknown identifier yields an empty string rather than null.
            if (ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (ChannelManager.ChannelDictionary[dwId].GetLastResultText());
            return (String.Empty);
        }

        /// <summary>
        /// Gets the transaction progress.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="rbProgress">The b progress.</param>
        [DllExport]
        public static void GetTransactionProgress(uint dwId, ref byte rbProgress)
        {
            // For an unknown identifier the progress value is left unchanged.
            if (ChannelManager.ChannelDictionary.ContainsKey(dwId))
                ChannelManager.ChannelDictionary[dwId].GetTransactionProgress(ref rbProgress);
        }

        /// <summary>
        /// Sets the frame attributes.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="wFrameAttributes">The w frame attributes.</param>
        [DllExport]
        public static bool SetFrameAttributes(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, UInt16 wFrameAttributes)
        {
            // The password is checked by the channel, not here; this layer only routes the call.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetFrameAttributes(strPassword, wFrameAttributes));
        }

        /// <summary>
        /// Sets the time stamp correction.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="i64TimeCorrection">The i64 time correction.</param>
        /// <param name="i64NegativeWindow">The i64 negative window.</param>
        /// <param name="i64PositiveWindow">The i64 positive window.</param>
        [DllExport]
        public static bool SetTimeStampCorrection(UInt32 dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, Int64 i64TimeCorrection, Int64 i64NegativeWindow, Int64 i64PositiveWindow)
        {
            // The three values are passed through unchanged; any range check belongs to the
            // channel.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetTimeStampCorrection(strPassword, i64TimeCorrection, i64NegativeWindow, i64PositiveWindow));
        }

        /// <summary>
        /// Sets the retry number.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="wRetryNumber">The w retry number.</param>
        [DllExport]
        public static bool SetRetryNumber(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, UInt16 ui16RetryNumber)
        {
            // The retry count is forwarded unchanged; zero is not treated specially here.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetRetryNumber(strPassword, ui16RetryNumber));
        }

        /// <summary>
        /// Sets the monitor call back.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="CompletionMonitorCallBack">The completion monitor call back.</param>
        [DllExport]
        public static bool SetMonitorCallBack(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, [MarshalAs(UnmanagedType.FunctionPtr)] MonitorCompletionRoutine CompletionMonitorCallBack)
        {
            // The delegate is marshaled from a native function pointer; the host must keep that
            // function valid while the channel may call it.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetMonitorCallBack(strPassword, CompletionMonitorCallBack));
        }

        /// <summary>
        /// Sets the progress call back.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="CompletionMonitorCallBack">The completion monitor call back.</param>
        [DllExport]
        public static bool SetProgressCallBack(uint dwId,
            [MarshalAs(UnmanagedType.FunctionPtr)] ProgressCompletionRoutine CompletionProgressCallBack)
        {
            // Unlike the other setters this one takes no password.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetProgressCallBack(CompletionProgressCallBack));
        }

        /// <summary>
        /// Sets the panel ud.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="strPanelID">The string panel identifier.</param>
        [DllExport]
        public static bool SetPanelID(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, [MarshalAs(UnmanagedType.LPStr)] string strPanelID)
        {
            // The panel identifier is forwarded unchanged to the channel.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetPanelID(strPassword, strPanelID));
        }

        /// <summary>
        /// Sets the aes key.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="strAesKey">The string aes key.</param>
        [DllExport]
        public static bool SetAESKey(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, [MarshalAs(UnmanagedType.LPStr)] string strAESKey)
        {
            // The key arrives as a text string and is passed on without any format check here.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetAESKey(strPassword, strAESKey));
        }

        /// <summary>
        /// Sets the size of the buffer.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="wBufferSize">Size of the w buffer.</param>
        [DllExport]
        public static bool SetBufferSize(UInt32 dwId, UInt16 wBufferSize)
        {
            // The size is a 16 bit value, so at most 65535 can be requested.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetBufferSize(wBufferSize));
        }

        /// <summary>
        /// Gets the size of the buffer.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static UInt16 GetBufferSize(UInt32 dwId)
        {
            // Zero doubles as the "no channel" result, so a real size of zero cannot be told
            // apart.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (0); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].GetBufferSize());
        }

        /// <summary>
        /// Sets the authentication codes.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strSpaceSeparatedCodes">The string space separated codes.</param>
        [DllExport]
        public static bool SetAuthenticationCodes(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, [MarshalAs(UnmanagedType.LPStr)] string strSpaceSeparatedCodes)
        {
            // The codes arrive as one space separated string and are split, if at all, by the
            // channel.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetAuthenticationCodes(strPassword, strSpaceSeparatedCodes));
        }

        /// <summary>
        /// Sets the wait timeout.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="strPassword">The string password.</param>
        /// <param name="wWaitTimeout">The w wait timeout.</param>
        [DllExport]
        public static bool SetWaitTimeout(UInt32 dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strPassword, UInt16 wWaitTimeout)
        {
            // The timeout is a 16 bit value and is forwarded unchanged.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].SetWaitTimeout(strPassword, wWaitTimeout));
        }

        /// <summary>
        /// Gets the channel type.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        [DllExport]
        public static ChannelType GetChannelType(uint dwId)
        {
            // NONE is the answer for an unknown identifier.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (ChannelType.NONE); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].GetChannelType());
        }

        /// <summary>
        /// Gets the pair identifier of a cloud channel.
        /// </summary>
        /// <param name="dwId">Identifier of channel definition.</param>
        /// <returns>Pair identifier, or empty when the channel is not a cloud channel.</returns>
        [DllExport]
        public static String GetPairIdentifire(uint dwId)
        {
            // Only cloud channels have a pair identifier; any other type gets an empty string
            // instead of a failed cast.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId) ||
                (ChannelType.CLOUD != ChannelManager.ChannelDictionary[dwId].GetChannelType()))

                return (String.Empty); // No channel information

            // The type check above guarantees the cast to Cloud is not null.
            return ((ChannelManager.ChannelDictionary[dwId] as Cloud).GetPairIdentifire());
        }

        /// <summary>
        /// Open the channel to given peer over the Cloud.
        /// </summary>
        /// <param name="dwId">Identifier of the channel to work on.</param>
        /// <param name="strTarget">Targer peer identifier.</param>
        /// <returns>Identifier of the remote source or null on Error.</returns>
        [DllExport]
        public static String Pair(uint dwId, [MarshalAs(UnmanagedType.LPStr)] string strTarget)
        {
            // Non cloud or unknown channels return an empty string, not null, so callers should
            // test for empty.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId) ||
                (ChannelType.CLOUD != ChannelManager.ChannelDictionary[dwId].GetChannelType()))

                return (String.Empty); // No channel information

            // The type check above guarantees the cast to Cloud is not null.
            return ((ChannelManager.ChannelDictionary[dwId] as Cloud).Pair(strTarget));
        }

        /// <summary>
        /// Release the pairing with given peer over the Cloud.
        /// </summary>
        /// <param name="dwId">Identifier of the channel to work on.</param>
        /// <param name="strTarget">Targer peer identifier.</param>
        [DllExport]
        public static void UnPair(uint dwId, [MarshalAs(UnmanagedType.LPStr)] string strTarget)
        {
            // For an unknown or non cloud identifier this silently does nothing.
            if (ChannelManager.ChannelDictionary.ContainsKey(dwId) &&
            (ChannelType.CLOUD == ChannelManager.ChannelDictionary[dwId].GetChannelType()))
                (ChannelManager.ChannelDictionary[dwId] as Cloud).UnPair(strTarget);
        }

        /// <summary>
        /// Reads the channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="bBuffer">The b buffer.</param>
        /// <param name="dwDataSize">Size of the dw data.</param>
        /// <param name="bDataType">Type of the b data.</param>
        /// <param name="rdwTransferred">The dw transferred.</param>
        /// <param name="strCompletionEventName">Name of the string completion event.</param>
        /// <param name="CompletionCallBack">The completion call back.</param>
        [DllExport]
        public static bool ReadChannel(uint dwId,
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] bBuffer, UInt32 dwDataSize, byte bDataType, ref UInt32 rdwTransferred,
            [MarshalAs(UnmanagedType.LPStr)] string strCompletionEventName, [MarshalAs(UnmanagedType.FunctionPtr)] CompletionRoutine CompletionCallBack)
        {
            // The channel fills the marshaled buffer and sets rdwTransferred; dwDataSize sizes the
            // array the host provides.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].ReadChannel(ref bBuffer,
                dwDataSize, bDataType, ref rdwTransferred, strCompletionEventName, CompletionCallBack));
        }

        /// <summary>
        /// Reads the channel authentication info.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="athntinf">The athntinf.</param>
        /// <param name="prminflst">The prminflst.</param>
        /// <param name="cmprsmd">The cmprsmd.</param>
        public static String ReadChannelAuthenticationInfo(uint dwId,
             ref ForceParameter.AuthenticationInfo athntinf, ref ForceParameter.ParamInfoList prminflst, ref CompressionMode cmprsmd)
        {
            // This method is not exported; it returns an error text rather than a bool when the
            // channel is missing.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return ("InternalError"); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].ReadChannelAuthenticationInfo(ref athntinf, ref prminflst, ref cmprsmd));
        }

        /// <summary>
        /// Writes the channel.
        /// </summary>
        /// <param name="dwId">The w identifier.</param>
        /// <param name="bBuffer">The b buffer.</param>
        /// <param name="dwDataSize">Size of the dw data.</param>
        /// <param name="bDataType">Type of the b data.</param>
        /// <param name="bCompressionMode">The b compression mode.</param>
        /// <param name="rdwTransferred">The dw transferred.</param>
        /// <param name="strCompletionEventName">Name of the string completion event.</param>
        /// <param name="CompletionCallBack">The completion call back.</param>
        [DllExport]
        public static bool WriteChannel(uint dwId,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] bBuffer, UInt32 dwDataSize, byte bDataType, byte bCompressionMode, ref UInt32 rdwTransferred,
            [MarshalAs(UnmanagedType.LPStr)] string strCompletionEventName, [MarshalAs(UnmanagedType.FunctionPtr)] CompletionRoutine CompletionCallBack)
        {
            // dwDataSize sizes the marshaled array, so it must not exceed the host's buffer.
            if (!ChannelManager.ChannelDictionary.ContainsKey(dwId))
                return (false); // No channel information

            return (ChannelManager.ChannelDictionary[dwId].WriteChannel(bBuffer,
                dwDataSize, bDataType, bCompressionMode, ref rdwTransferred, strCompletionEventName, CompletionCallBack));
        }

        #endregion Channel data transmission and reception process for external call

        #region Auto Configure Channel process for external call

        /// <summary>
        /// Receives Auto Configure channel request.
        /// </summary>
        /// <param name="dwId">Auto Configure channel ID.</param>
        /// <param name="bBuffer">Buffer for receive.</param>
        /// <param name="dwDataSize">Buffer size for receive.</param>
        [DllExport]
        public static bool ReceiveAutoConfig(uint dwId,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] bBuffer, UInt32 dwDataSize)
        {
            // Auto configure objects live in their own dictionary, so their identifiers are
            // separate from channel identifiers.
            byte[] bData = null;

            // An unknown identifier is refused before any copy is made.
            if (!AutoConfigManager.AutoConfigDictionary.ContainsKey(dwId))
                return (false);

            // Transfer local memory
            bData = new byte[dwDataSize];
            // The data is copied into a managed array of exactly dwDataSize bytes so the receiver
            // keeps it after the native buffer is gone; a size of zero passes an empty array.
            Buffer.BlockCopy(bBuffer, 0, bData, 0, bData.Length);

            // Receive
            AutoConfigManager.AutoConfigDictionary[dwId].Receive(bData);

            // True only means the data was handed over, not that it was processed.
            return (true);
        }

        /// <summary>
        /// Creates Auto Configure channel.
        /// </summary>
        /// <param name="snd">The send from channel back.</param>
        [DllExport]
        public static UInt32 CreateAutoConfig([MarshalAs(UnmanagedType.FunctionPtr)] AutoConfigSend snd)
        {
            // A failed constructor is turned into identifier zero, the same failure value
            // CreateChannel uses.
            AutoConfig autocfg = null;

            try
            {
                // Get an instance
                autocfg = new AutoConfig(snd);
            }
            catch
            {
                // The exception is swallowed because it cannot cross into the native caller.
                return (0);
            }

            // The manager takes the instance and returns the identifier the host uses afterwards.
            return (AutoConfigManager.AddAutoConfig(ref autocfg));
        }

        /// <summary>
        /// Closes Auto Configure channel.
        /// </summary>
        /// <param name="dwId">Auto Configure channel ID.</param>
        [DllExport]
        public static bool CloseAutoConfig(uint dwId)
        {
            // Closing a missing identifier counts as success.
            if (!AutoConfigManager.AutoConfigDictionary.ContainsKey(dwId))
                return (true);

            return (AutoConfigManager.RemoveAutoConfig(dwId));
        }

        /// <summary>
        /// Sets Auto Configure channel queue.
        /// </summary>
        /// <param name="dwId">Auto Configure channel ID.</param>
        /// <param name="autocfg">Structure of AUTOCONFIG.</param>
        /// <param name="wFlag">Flag for AUTOCONFIG.</param>
        [DllExport]
        public static bool SetAutoConfig(uint dwId,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] bKey, UInt32 dwAESKeySize,
            [MarshalAs(UnmanagedType.LPStruct)] AUTOCONFIG autocfg, UInt16 wFlag)
        {
            // dwAESKeySize only sizes the marshaled key array; the key length is not checked here.
            if (!AutoConfigManager.AutoConfigDictionary.ContainsKey(dwId))
                return (false);

            return (AutoConfigManager.AutoConfigDictionary[dwId].SetAutoConfig(bKey, autocfg, wFlag));
        }

        /// <summary>
        /// Gets Auto Configure channel account.
        /// </summary>
        /// <param name="dwId">Auto Configure channel ID.</param>
        /// <param name="dwAccnt">Buffer for receive.</param>
        /// <param name="dwAccntSize">Buffer size for receive.</param>
        [DllExport]
        public static bool GetAutoConfig(uint dwId,
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] UInt32[] dwAccnt, UInt32 dwAccntSize)
        {
            // The account array is filled in place, so its marshaled size dwAccntSize must cover
            // what GetAutoConfig writes.
            if (!AutoConfigManager.AutoConfigDictionary.ContainsKey(dwId))
                return (false);

            return (AutoConfigManager.AutoConfigDictionary[dwId].GetAutoConfig(ref dwAccnt));
        }

        #endregion Auto Configure Channel process for external call

        #region Control process for external call

        /// <summary>
        /// Receives Control.
        /// </summary>
        /// <param name="dwId">Control ID.</param>
        /// <param name="bBuffer">Buffer for receive.</param>
        /// <param name="dwDataSize">Buffer size for receive.</param>
        [DllExport]
        public static bool ReceiveControl(uint dwId,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] bBuffer, UInt32 dwDataSize)
        {
            // Control objects use their own dictionary and identifier space.
            byte[] bData = null;

            // An unknown identifier is refused before any copy is made.
            if (!ControlManager.ControlDictionary.ContainsKey(dwId))
                return (false);

            // Transfer local memory
            bData = new byte[dwDataSize];
            // The data is copied into a managed array of exactly dwDataSize bytes so the control
            // keeps it after the native buffer is gone.
            Buffer.BlockCopy(bBuffer, 0, bData, 0, bData.Length);

            // Receive
            ControlManager.ControlDictionary[dwId].Receive(bData);

            // True only means the data was handed over.
            return (true);
        }

        /// <summary>
        /// Creates Control.
        /// </summary>
        /// <param name="snd">The send from local peer.</param>
        [DllExport]
        public static UInt32 CreateControl([MarshalAs(UnmanagedType.FunctionPtr)] ControlSend snd)
        {
            // A failed constructor is turned into identifier zero instead of an exception.
            Control cntrl = null;

            try
            {
                // Get an instance
                cntrl = new Control(snd);
            }
            catch
            {
                // The exception is swallowed because it cannot cross into the native caller.
                return (0);
            }

            // The manager takes the instance and returns its identifier.
            return (ControlManager.AddControl(ref cntrl));
        }

        /// <summary>
        /// Closes Control.
        /// </summary>
        /// <param name="dwId">Control ID.</param>
        [DllExport]
        public static bool CloseControl(uint dwId)
        {
            // Closing a missing identifier counts as success.
            if (!ControlManager.ControlDictionary.ContainsKey(dwId))
                return (true);

            return (ControlManager.RemoveControl(dwId));
        }

        /// <summary>
        /// Operates Control.
        /// </summary>
        /// <param name="dwId">Control ID.</param>
        /// <param name="strCmdLine">Command line text.</param>
        /// <param name="cntlcllbck">Local peer completion routine.</param>
        [DllExport]
        public static String OperateControl(uint dwId,
            [MarshalAs(UnmanagedType.LPStr)] string strCmdLine, [MarshalAs(UnmanagedType.FunctionPtr)] ControlCallBack cntlcllbck)
        {
            // The callback delegate comes from a native pointer and must stay valid while the
            // control can call it.
            if (ControlManager.ControlDictionary.ContainsKey(dwId))
                return (ControlManager.ControlDictionary[dwId].Operate(strCmdLine, cntlcllbck));
            // An empty string is the result for an unknown identifier.
            return (String.Empty);
        }

        /// <summary>
        /// Operates datagram Control.
        /// </summary>
        /// <param name="strCmdLine">Command line text.</param>
        [DllExport]
        public static String OperateDatagrammControl([MarshalAs(UnmanagedType.LPStr)] string strCmdLine)
        {
            // Needs no control identifier; it works on the command line text alone.
            return (Control.OperateDatagramm(strCmdLine));
        }

        #endregion Control process for external call

        #region Internal members

        /// <summary>
        /// Resolved once when the class is first used, from the location of this assembly rather
        /// than the host's working directory.
        /// </summary>
        internal static string strAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        #endregion Internal members
    }
}
