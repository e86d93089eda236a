/*
 * Shared text tokens for the keep-connection, pair code and panel ID fields.
 */
namespace ForceCom {

    internal static class DataAttributes {
        public static string strKeepConnection = "KC";
        public static string strPairCode = "C=";
        public static string strPanelID = "ID=";
    }

}
