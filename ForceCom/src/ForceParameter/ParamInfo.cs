namespace ForceParameter
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// One parameter of the panel as ForceParam.xml describes it. Order is the number of entries
    /// (1 = not indexed); entries are numbered 1 to Order. Access and OrderAccess hold the rights
    /// the panel granted for the current session (ParameterRangeAccess, ParameterBitAccess).
    /// </summary>
    public class ParamInfo
    {
        /// <summary>The parameter name</summary>
        [XmlAttribute]
        public String Name = String.Empty;

        /// <summary>The parameter identifier</summary>
        [XmlAttribute]
        public UInt16 Identifier = 0;

        /// <summary>The value type</summary>
        [XmlAttribute]
        public ParameterType Type = ParameterType.DecNumber;

        /// <summary>The value length in bytes</summary>
        [XmlAttribute]
        public Byte Length = 1;

        /// <summary>The number of entries, 1 when not indexed</summary>
        [XmlAttribute]
        public Byte Order = 1;

        /// <summary>The access of the whole parameter</summary>
        [XmlAttribute]
        public ParameterAccess Access = ParameterAccess.Read | ParameterAccess.Write;

        /// <summary>The attributes</summary>
        [XmlAttribute]
        public ParameterAttributes Attributes = ParameterAttributes.None;

        /// <summary>The options of a selector, the first one is value 1</summary>
        [XmlArrayItem("Option")]
        public String[] SelectorList = null;

        /// <summary>The access of each entry, keyed by order 1 to Order; null when the panel sent none</summary>
        [XmlIgnore]
        public Dictionary<Byte, ParameterAccess> OrderAccess = null;

        /// <summary>The writable bits (bit 0 = lowest bit of the first byte); null when every bit follows the value</summary>
        [XmlIgnore]
        internal Byte[] bBitWriteMask = null;

        /// <summary>
        /// Tells whether one entry, or one bit of it, may be written in the session.
        /// </summary>
        /// <param name="athntinf">The authentication of the session</param>
        /// <param name="bOrder">The entry (1 to Order)</param>
        /// <param name="bBit">The bit number, 255 for the whole value</param>
        /// <returns>true when writable</returns>
        public bool IsWriteEnable(AuthenticationInfo athntinf, Byte bOrder, Byte bBit)
        {
            ParameterAccess PrmAccss = this.Access;

            if (null == athntinf)
            {
                return false;
            }

            if ((null != this.OrderAccess) && !this.OrderAccess.TryGetValue(bOrder, out PrmAccss))
            {
                PrmAccss = this.Access;
            }

            if (ParameterAccess.Write != (PrmAccss & ParameterAccess.Write))
            {
                return false;
            }

            // A bit is writable only when the panel's bit mask grants it; without a mask every bit
            // follows the value.
            if ((Byte.MaxValue == bBit) || (null == this.bBitWriteMask))
            {
                return true;
            }

            return ((bBit / 8) < this.bBitWriteMask.Length) && (0 != (this.bBitWriteMask[bBit / 8] & (1 << (bBit % 8))));
        }
    }
}
