/*
 * Shared prefixes for transaction length and version line, plus complete compression-mode and
 * data-type tokens.
 */
namespace ForceCom {

    internal static class XDataAttributes {
        public static string strTransactionLength = "DL=";
        public static string strTransactionCompressionMode = "CM=C";
        public static string strVersionLine = "VL=";
        public static readonly string[] strDataType = {"DM=DT", "DM=PK", "DM=FW"};
    }

}
