/*
 * Holds per-machine settings as public fields that XmlSerializer saves to, and loads from, an XML
 * file in the directory of the executing assembly. Read never throws: if the file is missing or
 * cannot be read, it returns a new instance holding the field initializer values. Write rethrows
 * any failure. An empty AccountFile means no file was chosen, and GetAccountFileName then falls
 * back to the default account file in the application directory.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace ForceManager
{
    public sealed class LocalSettings
    {
        /// <summary>
        /// This is computed once, when the type is first used. Both the settings path and the
        /// default account path are built from it.
        /// </summary>
        internal static String strAppDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public const String LocalSettingsFileName = "ForceManagerLocalSettings.xml";

        public const String DefaultLanguage = "English";

        public const String DefaultAccntFileName = "ForceManager.accnt";
        public const String DefaultLocalPortSettings = "COM3,115200,None,8,One";

        public const UInt16 DefaultNetworkAnswerPort = 10020;

        public const String DefaultModemName = "CX93001-EIS_V0.2002-V92 Modem";
        public const String DefaultModemPortSettings = "COM4,300,None,8,One";
        public const String DefaultModemInit = "&K0S10=255B1+MS=B103,0,300,300,300,300";

        public String AccountFile = String.Empty;

        public String Language = DefaultLanguage;

        public String LocalPortSettings = String.Empty;

        /// <summary>
        /// A new instance, or XML without this element, leaves this at 0.
        /// </summary>
        public UInt16 NetworkAnswerPort;

        public String ModemName = String.Empty;
        public String ModemPortSettings = String.Empty;
        public String ModemInit = String.Empty;

        public String GetAccountFileName()
        {
            // With AccountFile empty, the result is the application directory followed by a
            // backslash and ForceManager.accnt.
            if (String.IsNullOrEmpty(AccountFile))
                return strAppDirectory + "\\" + DefaultAccntFileName;
            else
                return AccountFile;
        }

        public static LocalSettings Read()
        {
            FileStream fs = null;

            XmlSerializer ser = null;

            LocalSettings _LocalSettings;

            // Any failure inside this block is swallowed, whether the file is missing, the XML is
            // malformed or deserialization fails, and a new instance is returned in its place.
            try
            {
                ser = new XmlSerializer(typeof(LocalSettings));

                using (fs = File.OpenRead(strAppDirectory + "\\" + LocalSettingsFileName))
                using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    _LocalSettings = (LocalSettings)ser.Deserialize(reader);
                }
            }
            catch
            {
                // LocalSettings exception read...
                _LocalSettings = new LocalSettings();
            }
            finally
            {
                fs = null;
                ser = null;
            }
            return _LocalSettings;
        }

        public static Boolean Write(LocalSettings lclsttngs)
        {
            FileStream fs = null;

            XmlSerializer ser = null;

            try
            {
                ser = new XmlSerializer(typeof(LocalSettings));

                // File.Create truncates an existing settings file before the new XML is written.
                using (fs = File.Create(strAppDirectory + "\\" + LocalSettingsFileName))
                {
                    ser.Serialize(fs, lclsttngs);
                }
            }
            catch
            {
                // The rethrow keeps the original stack trace. The method therefore returns true on
                // success and reports failure only by throwing.
                throw;
            }

            finally
            {
                fs = null;
                ser = null;
            }

            return true;
        }
    }
}
