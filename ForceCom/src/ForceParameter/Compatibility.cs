namespace ForceParameter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// One line of ForceManagerCompatibility.xml: the panels whose VersionLine.CompatibleKey is Key
    /// share the parameter view Value ("model.modification", the name of Value.view.xml).
    /// </summary>
    public class Compatible
    {
        /// <summary>The compatible key of a version line</summary>
        [XmlAttribute]
        public String Key = String.Empty;

        /// <summary>The view</summary>
        [XmlAttribute]
        public String Value = String.Empty;
    }

    /// <summary>
    /// Reads ForceManagerCompatibility.xml.
    /// </summary>
    public static class Compatibility
    {
        /// <summary>Reads the list; throws when the file is missing or not a compatibility list</summary>
        /// <param name="strPath">The path of ForceManagerCompatibility.xml</param>
        /// <returns>the list</returns>
        public static List<Compatible> Read(String strPath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<Compatible>), new XmlRootAttribute("Compatibility"));

            using (FileStream fstrm = File.OpenRead(strPath))
            {
                return ((List<Compatible>)serializer.Deserialize(fstrm));
            }
        }
    }
}
