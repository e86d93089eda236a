using System;
using System.IO;
using System.Windows;

using ForceParameter;

namespace ForceManager
{
    /// <summary>
    /// The users page and the zone tables of the default data view, and the reading of the view
    /// that writes it first when its file is missing.
    /// </summary>
    public partial class Main
    {
        /// <summary>
        /// Users page: one table, so the page shows its grid directly.
        /// </summary>
        private void CreateUsersPage(PageView pgvw)
        {
            int
                i32TblvwCntr = 0;
            TableView
                tblvw = null;

            if (pgvw == null)
                throw (new ArgumentNullException());

            pgvw.Title = "Users";

            i32TblvwCntr = 0;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i32TblvwCntr];
            CreateUsersTable(tblvw);
        }

        /// <summary>
        /// 144 user rows: number, name (411), code (410), keyfob ESN (2140) and 16 partition flags,
        /// bits 0 to 15 of the user's entry of 412, as the keypad table does with 130.
        /// </summary>
        private void CreateUsersTable(TableView tblvw)
        {
            int
                i32ColCntr = 0,
                i32ColCellIndex = 0,
                i32RowCntr = 0;
            CellMetadata
                cldmtdt = null;
            RowView
                rwvw = null;

            if (tblvw == null)
                throw (new ArgumentNullException());

            tblvw.Title = "Users";
            tblvw.FrozenColumnCount = 2;

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "UserNumber";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "UserName";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "UserCode";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "KeyfobESN";

            for (i32ColCntr = 1; i32ColCntr <= 16; i32ColCntr++)
            {
                i32ColCellIndex++;

                tblvw.ColHeaderList.Add(new CellMetadata());
                cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Flag;
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)i32ColCntr;
                cldmtdt.DefaultValue = "Part";
            }

            for (i32RowCntr = 1; i32RowCntr <= 144; i32RowCntr++)
            {
                tblvw.RowViewList.Add(new RowView());
                rwvw = tblvw.RowViewList[i32RowCntr - 1];

                i32ColCellIndex = 0;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)i32RowCntr;
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 411;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "DefaultUserName";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Code;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 410;
                cldmtdt.Order = (byte)i32RowCntr;
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.ESN;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 2140;
                cldmtdt.Order = (byte)i32RowCntr;

                for (i32ColCntr = 0; i32ColCntr < 16; i32ColCntr++)
                {
                    i32ColCellIndex++;

                    rwvw.CellMetadataList.Add(new CellMetadata());
                    cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                    cldmtdt.Type = CellViewType.Flag;
                    cldmtdt.IsReadOnly = false;
                    cldmtdt.Identifier = 412;
                    cldmtdt.Order = (byte)i32RowCntr;
                    cldmtdt.BitNumber = (byte)i32ColCntr;
                    // Every user starts assigned to every partition column.
                    cldmtdt.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// 144 zone rows: number and name (260), the one place besides the report codes where the
        /// name is edited.
        /// </summary>
        private void CreateZonesFeaturesTable(TableView tblvw)
        {
            CreateZonesTable(tblvw, "ZonesFeatures", false);
        }

        /// <summary>
        /// 144 zone rows: number, name and the signal of the zone's wireless detector (2129), read
        /// from the panel.
        /// </summary>
        private void CreateZonesWirelessTable(TableView tblvw)
        {
            int
                i32RowCntr = 0;
            CellMetadata
                cldmtdt = null;

            CreateZonesTable(tblvw, "ZonesWireless", true);

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[tblvw.ColHeaderList.Count - 1];
            cldmtdt.Type = CellViewType.DecNumber;
            cldmtdt.DefaultValue = "ZoneStatusRSSI";

            for (i32RowCntr = 1; i32RowCntr <= tblvw.RowViewList.Count; i32RowCntr++)
            {
                tblvw.RowViewList[i32RowCntr - 1].CellMetadataList.Add(new CellMetadata());
                cldmtdt = tblvw.RowViewList[i32RowCntr - 1].CellMetadataList[tblvw.ColHeaderList.Count - 1];
                cldmtdt.Type = CellViewType.DecNumber;
                cldmtdt.Identifier = 2129;
                cldmtdt.Order = (byte)i32RowCntr;
            }
        }

        /// <summary>
        /// 144 zone rows: number, name and 16 partition flags, bits 0 to 15 of the zone's entry of
        /// 261. Every zone starts in partition 1.
        /// </summary>
        private void CreateZonesPartitionsTable(TableView tblvw)
        {
            int
                i32ColCntr = 0,
                i32RowCntr = 0;
            CellMetadata
                cldmtdt = null;

            CreateZonesTable(tblvw, "ZonesPartitions", true);

            for (i32ColCntr = 1; i32ColCntr <= 16; i32ColCntr++)
            {
                tblvw.ColHeaderList.Add(new CellMetadata());
                cldmtdt = tblvw.ColHeaderList[tblvw.ColHeaderList.Count - 1];
                cldmtdt.Type = CellViewType.Flag;
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)i32ColCntr;
                cldmtdt.DefaultValue = "Part";
            }

            for (i32RowCntr = 1; i32RowCntr <= tblvw.RowViewList.Count; i32RowCntr++)
            {
                for (i32ColCntr = 0; i32ColCntr < 16; i32ColCntr++)
                {
                    tblvw.RowViewList[i32RowCntr - 1].CellMetadataList.Add(new CellMetadata());
                    cldmtdt = tblvw.RowViewList[i32RowCntr - 1].CellMetadataList[tblvw.RowViewList[i32RowCntr - 1].CellMetadataList.Count - 1];
                    cldmtdt.Type = CellViewType.Flag;
                    cldmtdt.IsReadOnly = false;
                    cldmtdt.Identifier = 261;
                    cldmtdt.Order = (byte)i32RowCntr;
                    cldmtdt.BitNumber = (byte)i32ColCntr;
                    cldmtdt.DefaultValue = (0 == i32ColCntr) ? "True" : "False";
                }
            }
        }

        /// <summary>
        /// The two columns the zone tables begin with: the zone number and its name (260), frozen;
        /// the name is editable unless blNameReadOnly.
        /// </summary>
        private void CreateZonesTable(TableView tblvw, string strTitle, bool blNameReadOnly)
        {
            int
                i32ColCellIndex = 0,
                i32RowCntr = 0;
            CellMetadata
                cldmtdt = null;
            RowView
                rwvw = null;

            if (tblvw == null)
                throw (new ArgumentNullException());

            tblvw.Title = strTitle;
            tblvw.FrozenColumnCount = 2;

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "ZoneNumber";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "ZoneName";

            for (i32RowCntr = 1; i32RowCntr <= 144; i32RowCntr++)
            {
                tblvw.RowViewList.Add(new RowView());
                rwvw = tblvw.RowViewList[i32RowCntr - 1];

                i32ColCellIndex = 0;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)i32RowCntr;
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.IsReadOnly = blNameReadOnly;
                cldmtdt.Identifier = 260;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "DefaultZoneName";
            }
        }

        /// <summary>
        /// DataView.Read of the view that ForceManagerCompatibility.xml names for this version
        /// line. The first time that view's file is missing, the program's own builders write it
        /// (CreateDataViewFile) before it is read.
        /// </summary>
        private DataView ReadDataView(string strVersionLine)
        {
            string
                strPath = string.Empty;

            try
            {
                strPath = App.strAppDirectory + "\\" + Compatibility.Read(App.strAppDirectory + "\\" + "ForceManagerCompatibility.xml").Find(c => c.Key == VersionLine.CompatibleKey(strVersionLine)).Value + ".view.xml";
            }
            catch
            {
                // No view is known for this version line: DataView.Read gives the empty view.
                strPath = string.Empty;
            }

            if ((0 < strPath.Length) && !File.Exists(strPath))
            {
                CreateDataViewFile(strVersionLine);
            }

            return (DataView.Read(strVersionLine));
        }
    }
}
