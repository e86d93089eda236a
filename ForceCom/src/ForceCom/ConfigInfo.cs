using System;
using System.Collections.Generic;

namespace ForceCom
{
    /// <summary>
    /// What an auto-configuration learned about a panel; AutoConfig writes it as Accnt-#XXXXXXXX-Info.xml.
    /// </summary>
    public class ConfigInfo
    {
        public bool IsEthernetEnable;
        public bool IsCellularEnable;
        public string SystemVersion;
        public string SystemName;
        /// <summary>the receiver channel the code configures, 1 or 2</summary>
        public byte Channel;
        public List<PartitionInfo> PartitionList;
        public List<ZoneInfo> ZoneList;
        public List<UserInfo> UserList;

        public ConfigInfo()
        {
            PartitionList = new List<PartitionInfo>();
            ZoneList = new List<ZoneInfo>();
            UserList = new List<UserInfo>();
        }

        public class PartitionInfo
        {
            public byte Number;
            /// <summary>the account as upper case hex</summary>
            public string Account;
            public string Name;
        }

        public class ZoneInfo
        {
            public byte Number;
            public string Name;
        }

        public class UserInfo
        {
            public byte Number;
            public string Name;
        }
    }
}
