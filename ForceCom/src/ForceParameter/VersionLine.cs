namespace ForceParameter
{
    using System;
    using System.Text;

    /// <summary>
    /// The version line names a panel: model (characters 0-15), modification (16-23), firmware
    /// version as three two-digit numbers (24-29, "010100" is 1.1.0) and the two-letter language of
    /// its texts (30-31, a TextCodePage name). The panel pads the fields with '_'; the display form
    /// shows the padding as spaces and keeps every field in place.
    /// </summary>
    public static class VersionLine
    {
        /// <summary>The length of a version line</summary>
        public const int Size = 32;

        private const int ModelOffset = 0;
        private const int ModelSize = 16;
        private const int ModificationOffset = 16;
        private const int ModificationSize = 8;
        private const int FirmwareOffset = 24;
        private const int FirmwareSize = 6;
        private const int LanguageOffset = 30;
        private const int LanguageSize = 2;
        private const char Padding = '_';

        /// <summary>Tells whether a version line (either form) names a model, a firmware version and a known language</summary>
        public static bool IsValid(String strVersionLine)
        {
            int i32Temp = 0;
            TextCodePage CodePg = TextCodePage.EN;

            return ((null != strVersionLine) && (Size <= strVersionLine.Length) &&
                !String.IsNullOrEmpty(Model(strVersionLine)) &&
                int.TryParse(strVersionLine.Substring(FirmwareOffset, FirmwareSize), System.Globalization.NumberStyles.None, null, out i32Temp) &&
                Char.IsUpper(strVersionLine[LanguageOffset]) && Char.IsUpper(strVersionLine[LanguageOffset + 1]) &&
                Enum.TryParse(strVersionLine.Substring(LanguageOffset, LanguageSize), false, out CodePg));
        }

        /// <summary>The model, without padding</summary>
        public static String Model(String strVersionLine)
        {
            return (Field(strVersionLine, ModelOffset, ModelSize));
        }

        /// <summary>The modification, without padding</summary>
        public static String Modification(String strVersionLine)
        {
            return (Field(strVersionLine, ModificationOffset, ModificationSize));
        }

        /// <summary>The firmware version, e.g. "1.1.0"; "0.0.0" when the line has none</summary>
        public static String FirmwareVersion(String strVersionLine)
        {
            int i32Major = 0;
            int i32Minor = 0;
            int i32Build = 0;
            String strField = Field(strVersionLine, FirmwareOffset, FirmwareSize);

            if ((FirmwareSize != strField.Length) ||
                !int.TryParse(strField.Substring(0, 2), System.Globalization.NumberStyles.None, null, out i32Major) ||
                !int.TryParse(strField.Substring(2, 2), System.Globalization.NumberStyles.None, null, out i32Minor) ||
                !int.TryParse(strField.Substring(4, 2), System.Globalization.NumberStyles.None, null, out i32Build))
            {
                return ("0.0.0");
            }

            return (String.Format("{0:D}.{1:D}.{2:D}", i32Major, i32Minor, i32Build));
        }

        /// <summary>The code page of the panel's texts; 1252 when the language is unknown</summary>
        public static UInt16 CodePage(String strVersionLine)
        {
            TextCodePage CodePg = TextCodePage.EN;

            if (!IsValid(strVersionLine) || !Enum.TryParse(strVersionLine.Substring(LanguageOffset, LanguageSize), false, out CodePg))
            {
                CodePg = TextCodePage.EN;
            }

            return ((UInt16)CodePg);
        }

        /// <summary>The key of the version line in ForceManagerCompatibility.xml: "model.modification"</summary>
        public static String CompatibleKey(String strVersionLine)
        {
            return (Model(strVersionLine) + "." + Modification(strVersionLine));
        }

        /// <summary>The display form: padding shown as spaces</summary>
        public static String ToDisplay(String strVersionLine)
        {
            return ((null == strVersionLine) ? String.Empty : strVersionLine.Replace(Padding, ' '));
        }

        /// <summary>The version line of a display form</summary>
        public static String FromDisplay(String strDisplay)
        {
            return ((null == strDisplay) ? String.Empty : strDisplay.Replace(' ', Padding));
        }

        /// <summary>
        /// A version line from "model|modification", with firmware 0.0.0 and English texts.
        /// </summary>
        public static String FromModelPipeModification(String strModelPipeModification)
        {
            String[] strParts = (null == strModelPipeModification) ? new String[0] : strModelPipeModification.Split('|');
            StringBuilder strbTemp = new StringBuilder(Size);

            strbTemp.Append(((0 < strParts.Length) ? strParts[0].Trim() : String.Empty).PadRight(ModelSize, Padding), 0, ModelSize);
            strbTemp.Append(((1 < strParts.Length) ? strParts[1].Trim() : String.Empty).PadRight(ModificationSize, Padding), 0, ModificationSize);
            strbTemp.Append('0', FirmwareSize);
            strbTemp.Append(TextCodePage.EN.ToString());
            return (strbTemp.ToString());
        }

        /// <summary>One field without its padding; empty when the line is too short</summary>
        private static String Field(String strVersionLine, int i32Offset, int i32Size)
        {
            if ((null == strVersionLine) || (strVersionLine.Length < (i32Offset + i32Size)))
            {
                return (String.Empty);
            }

            return (strVersionLine.Substring(i32Offset, i32Size).Trim(Padding, ' '));
        }
    }
}
