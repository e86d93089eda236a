/*
 * Defines the shape of a panel configuration: a name, a block of account contact details and a
 * list of parameters. Every field starts as an empty string, zero or an empty collection, so a new
 * object holds no null references.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ForceManager
{
    public class PCFObject
    {
        public String Name = String.Empty;
        public PanelAccountInfo AccountInfo = new PanelAccountInfo();
        /// <summary>
        /// The list starts empty rather than null, so callers can add items to it straight away.
        /// </summary>
        public List<PanelConfigParameter> Parameters = new List<PanelConfigParameter>();
    }

    /// <summary>
    /// These are contact and customer details for a panel's account, each set to an empty string
    /// when the object is created.
    /// </summary>
    public class PanelAccountInfo
    {
        public String FirstName = String.Empty;
        public String LastName = String.Empty;
        public String Company = String.Empty;
        public String Address = String.Empty;

        public String City = String.Empty;
        public String State = String.Empty;
        public String Country = String.Empty;

        public String Phone1 = String.Empty;
        public String Phone2 = String.Empty;
        public String Phone3 = String.Empty;
        public String RemotePhone = String.Empty;

        public String Email1 = String.Empty;
        public String Email2 = String.Empty;

        public String Type = String.Empty;

        public String CustomField1 = String.Empty;
        public String CustomField2 = String.Empty;
        public String CustomField3 = String.Empty;

        public String Notes = String.Empty;

    }

    public class PanelConfigParameter
    {
        public UInt16 i = 0;
        public String v = String.Empty;

        public Byte o = 0;
    }
}
