namespace ForceParameter
{
    using System;

    /// <summary>
    /// A firmware version such as "1.1.0" (VersionLine.FirmwareVersion), compared number by
    /// number; text that is not a version counts as 0.0.0.
    /// </summary>
    public class FirmwareVersion
    {
        private readonly Version Vrsn;

        /// <summary>Takes a version such as "1.1.0"</summary>
        public FirmwareVersion(String strVersion)
        {
            this.Vrsn = Parse(strVersion);
        }

        /// <summary>Compares with another version</summary>
        /// <param name="strVersion">e.g. "1.1.0"</param>
        /// <returns>less than 0 when older, 0 when the same, more than 0 when newer</returns>
        public int CompareTo(String strVersion)
        {
            return (this.Vrsn.CompareTo(Parse(strVersion)));
        }

        private static Version Parse(String strVersion)
        {
            Version Vrsn = null;

            return ((!String.IsNullOrEmpty(strVersion) && Version.TryParse(strVersion, out Vrsn)) ? Vrsn : new Version(0, 0, 0));
        }
    }
}
