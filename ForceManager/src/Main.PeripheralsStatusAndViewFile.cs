/*
 * Builds the fixed layout of a data view and writes it out, and can also rebuild one table's
 * layout from an Excel worksheet. A data view holds pages of tables, and each header cell and row
 * cell carries a type, identifier, order, bit number, selector list and default value.
 * CreateDataViewFile fills a new DataView with eleven pages, four status tables and ten log
 * tables, then passes it to DataView.Write; each Create…Table method fills one empty TableView it
 * is given. CreateTableViewFromXLSX reads a worksheet block made of a "Table" row, a "Header" row
 * and data rows, laid out in nine-column groups from column F. The two NextAvailable methods move
 * a row cursor past blank rows and past blocks marked "NA".
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Security;

using OfficeOpenXml;

namespace ForceManager
{
    public partial class Main
    {
        /// <summary>
        /// Fills an empty TableView with a keypad grid: 20 column headers and 16 rows of 20 cells,
        /// so each row cell lines up with the header at the same index. Row n (1–16) puts Order n
        /// in every cell, so each row addresses a separate keypad instance of the same identifiers.
        /// Throws ArgumentNullException when tblvw is null. The lists must start empty, because
        /// each new entry is fetched back by a counter that starts at 0, not by the list's last
        /// position.
        /// </summary>
        private void CreatePeripheralsKeypadsTable(TableView tblvw)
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

            tblvw.Title = "PeripheralsKeypads";

            // i32ColCellIndex must equal the position of the entry just appended, since each new
            // CellMetadata is fetched back by this index to set its fields.
            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "KeypadNumber";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "KeypadName";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Flag;
            cldmtdt.DefaultValue = "KpdLightDuringAlarm";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Flag;
            cldmtdt.DefaultValue = "KpdLightDuringDelay";

            // No increment follows the fourth header because this loop increments first. The 16
            // "Part" headers therefore land at indexes 4–19 and carry Order 1–16 with
            // IsNumberedByOrder set, so each one shows its own number.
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

            // Each row is appended and then fetched at i32RowCntr - 1, which matches only because
            // the counter starts at 1 and the list starts empty.
            for (i32RowCntr = 1; i32RowCntr <= 16; i32RowCntr++)
            {
                tblvw.RowViewList.Add(new RowView());
                rwvw = tblvw.RowViewList[i32RowCntr - 1];

                // Index is reset for each row; the first cell holds only the row number, shown by
                // Order, and has no identifier.
                i32ColCellIndex = 0;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)i32RowCntr;
                i32ColCellIndex++;

                // The name cell is editable, uses identifier 132, and its Order picks which
                // keypad's name this row shows.
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 132;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "DefaultKeypadName";
                i32ColCellIndex++;

                // The two flag cells share identifier 131 and are told apart only by BitNumber (0
                // and 1). Their defaults differ: "False" for the first and "True" for the second.
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Flag;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 131;
                cldmtdt.BitNumber = 0;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "False";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Flag;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 131;
                cldmtdt.BitNumber = 1;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "True";

                // Sixteen editable flag cells under the "Part" headers, all on identifier 130,
                // with BitNumber 0–15. Each BitNumber is the header's Order minus one; for
                // example, the header numbered 3 sits over BitNumber 2.
                for (i32ColCntr = 0; i32ColCntr < 16; i32ColCntr++)
                {
                    i32ColCellIndex++;

                    rwvw.CellMetadataList.Add(new CellMetadata());
                    cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                    cldmtdt.Type = CellViewType.Flag;
                    cldmtdt.IsReadOnly = false;
                    cldmtdt.Identifier = 130;
                    cldmtdt.Order = (byte)i32RowCntr;
                    cldmtdt.BitNumber = (byte)i32ColCntr;
                    cldmtdt.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// Fills an empty TableView with 3 headers and 20 rows in three blocks: rows 1–4, 5–12 and
        /// 13–20. Each block uses its own pair of identifiers, one for the ESN cell and one for the
        /// selector cell, and restarts Order at 1. Every row has three cells matching the three
        /// headers. Throws ArgumentNullException on null, and needs empty lists for the same
        /// indexing reason as the keypad table.
        /// </summary>
        private void CreatePeripheralsWirelessTable(TableView tblvw)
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

            tblvw.Title = "PeripheralsWireless";

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "WirelessPeripheral";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "PeripheralWirelessESN";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Selector;
            cldmtdt.SelectorList = "SlctrLst17";
            cldmtdt.DefaultValue = "PeripheralWirelessType";


            // Block 1: Order equals the row counter (1–4); the ESN cell uses identifier 2142 and
            // the selector cell uses identifier 80 with default selection "1".
            for (i32RowCntr = 1; i32RowCntr <= 4; i32RowCntr++)
            {
                tblvw.RowViewList.Add(new RowView());
                rwvw = tblvw.RowViewList[i32RowCntr - 1];

                i32ColCellIndex = 0;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "PeripheralWirelessRepeater";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                // The ESN cell is editable and is given no default value.
                cldmtdt.Type = CellViewType.ESN;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 2142;
                cldmtdt.Order = (byte)i32RowCntr;
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Selector;
                cldmtdt.SelectorList = "SlctrLst17";
                cldmtdt.Identifier = 80;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "1";
            }

            // Block 2: the row counter keeps counting, so the RowViewList index i32RowCntr - 1
            // stays valid, while Order = counter - 4 restarts at 1. For example, row 5 gets Order
            // 1 and row 12 gets Order 8; the identifiers are 2143 and 76.
            for (i32RowCntr = 5; i32RowCntr <= 12; i32RowCntr++)
            {
                tblvw.RowViewList.Add(new RowView());
                rwvw = tblvw.RowViewList[i32RowCntr - 1];

                i32ColCellIndex = 0;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)(i32RowCntr - 4);
                cldmtdt.DefaultValue = "PeripheralWirelessKeypad";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.ESN;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 2143;
                cldmtdt.Order = (byte)(i32RowCntr - 4);
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Selector;
                cldmtdt.SelectorList = "SlctrLst17";
                cldmtdt.Identifier = 76;
                cldmtdt.Order = (byte)(i32RowCntr - 4);
                cldmtdt.DefaultValue = "1";
            }

            // Block 3: Order = counter - 12, so rows 13–20 map to Order 1–8, with identifiers 2141
            // and 72.
            for (i32RowCntr = 13; i32RowCntr <= 20; i32RowCntr++)
            {
                tblvw.RowViewList.Add(new RowView());
                rwvw = tblvw.RowViewList[i32RowCntr - 1];

                i32ColCellIndex = 0;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.IsNumberedByOrder = true;
                cldmtdt.Order = (byte)(i32RowCntr - 12);
                cldmtdt.DefaultValue = "PeripheralWirelessSiren";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.ESN;
                cldmtdt.IsReadOnly = false;
                cldmtdt.Identifier = 2141;
                cldmtdt.Order = (byte)(i32RowCntr - 12);
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Selector;
                cldmtdt.SelectorList = "SlctrLst17";
                cldmtdt.Identifier = 72;
                cldmtdt.Order = (byte)(i32RowCntr - 12);
                cldmtdt.DefaultValue = "1";
            }
        }

        /// <summary>
        /// Fills a PageView with three tables in fixed order: features, keypads, wireless. The
        /// counter names the slot just appended, which holds only while TableViewList starts empty.
        /// Throws ArgumentNullException on null.
        /// </summary>
        private void CreatePeripheralsPage(PageView pgvw)
        {
            int
                i32TblvwCntr = 0;
            TableView
                tblvw = null;

            if (pgvw == null)
                throw (new ArgumentNullException());

            pgvw.Title = "Peripherals";

            i32TblvwCntr = 0;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i32TblvwCntr];
            CreatePeripheralsFeaturesTable(tblvw);
            i32TblvwCntr++;

            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i32TblvwCntr];
            CreatePeripheralsKeypadsTable(tblvw);
            i32TblvwCntr++;

            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i32TblvwCntr];
            CreatePeripheralsWirelessTable(tblvw);
        }

        /// <summary>
        /// Status table of 16 partitions. The first two columns (number and name) are frozen, and
        /// the third is a selector cell on identifier 2310 using "SlctrLst16". Name cells use
        /// identifier 308.
        /// </summary>
        private void CreateSystemStatusPartitionsTable(TableView tblvw)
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

            tblvw.Title = "SystemStatusPartitions";
            tblvw.FrozenColumnCount = 2;

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "PartitionNumber";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "PartitionName";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Selector;
            cldmtdt.SelectorList = "SlctrLst16";
            cldmtdt.DefaultValue = "PartitionStatus";

            // Row n puts Order n (1–16) in each cell, so every row reads a different partition's
            // values of the same identifiers.
            for (i32RowCntr = 1; i32RowCntr <= 16; i32RowCntr++)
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
                cldmtdt.Identifier = 308;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "DefaultPartitionName";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Selector;
                cldmtdt.SelectorList = "SlctrLst16";
                cldmtdt.Identifier = 2310;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "1";
            }
        }

        /// <summary>
        /// Status table of 100 fault rows with two columns each: a row number, and a cell on
        /// identifier 2249 with an empty default.
        /// </summary>
        private void CreateSystemStatusFaultsTable(TableView tblvw)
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

            tblvw.Title = "SystemStatusFaults";

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "FaultNumber";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "FaultName";

            // Order runs 1–100 and fits the byte cast; each row reads a different entry of
            // identifier 2249.
            for (i32RowCntr = 1; i32RowCntr <= 100; i32RowCntr++)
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
                cldmtdt.Identifier = 2249;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = string.Empty;
            }
        }

        /// <summary>
        /// Status table of 144 zones with seven columns, two of them frozen. Every cell in row n
        /// carries Order n.
        /// </summary>
        private void CreateSystemStatusZonesTable(TableView tblvw)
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

            tblvw.Title = "SystemStatusZones";
            tblvw.FrozenColumnCount = 2;

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "ZoneNumber";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "ZoneName";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Status;
            cldmtdt.DefaultValue = "ZoneStatusOpen";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Status;
            cldmtdt.DefaultValue = "ZoneStatusTamper";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Status;
            cldmtdt.DefaultValue = "Alarm";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Status;
            cldmtdt.DefaultValue = "Bypass";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.DecNumber;
            cldmtdt.DefaultValue = "ZoneStatusRSSI";

            // Row counts up to 144 still fit the byte Order, which tops out at 255.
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
                cldmtdt.Identifier = 260;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "DefaultZoneName";
                i32ColCellIndex++;

                // The four status cells all read identifier 2149 and differ only by BitNumber: 11,
                // 2, 9 and 7. These match the headers ZoneStatusOpen, ZoneStatusTamper, Alarm and
                // Bypass in that order, and each defaults to "False".
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Status;
                cldmtdt.Identifier = 2149;
                cldmtdt.BitNumber = 11;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "False";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Status;
                cldmtdt.Identifier = 2149;
                cldmtdt.BitNumber = 2;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "False";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Status;
                cldmtdt.Identifier = 2149;
                cldmtdt.BitNumber = 9;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "False";
                i32ColCellIndex++;

                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Type = CellViewType.Status;
                cldmtdt.Identifier = 2149;
                cldmtdt.BitNumber = 7;
                cldmtdt.Order = (byte)i32RowCntr;
                cldmtdt.DefaultValue = "False";
                i32ColCellIndex++;

                // The last cell, under the ZoneStatusRSSI header, reads identifier 2129 with the
                // row's Order.
                rwvw.CellMetadataList.Add(new CellMetadata());
                cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
                cldmtdt.Identifier = 2129;
                cldmtdt.Order = (byte)i32RowCntr;
            }
        }

        /// <summary>
        /// Single-row status table with Time, Date and DecNumber cells on identifiers 2050, 2051
        /// and 2052, each with Order 1. The row is fetched at index 0 because it is the only one.
        /// </summary>
        private void CreateSystemStatusTimeDateTable(TableView tblvw)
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

            tblvw.Title = "SystemStatusTimeDate";

            i32ColCellIndex = 0;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "Time";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "Date";
            i32ColCellIndex++;

            tblvw.ColHeaderList.Add(new CellMetadata());
            cldmtdt = tblvw.ColHeaderList[i32ColCellIndex];
            cldmtdt.DefaultValue = "Year";

            i32RowCntr = 0;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowCntr];

            i32ColCellIndex = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Time;
            cldmtdt.Identifier = 2050;
            cldmtdt.Order = 1;
            i32ColCellIndex++;

            rwvw.CellMetadataList.Add(new CellMetadata());
            cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.Date;
            cldmtdt.Identifier = 2051;
            cldmtdt.Order = 1;
            i32ColCellIndex++;

            rwvw.CellMetadataList.Add(new CellMetadata());
            cldmtdt = rwvw.CellMetadataList[i32ColCellIndex];
            cldmtdt.Type = CellViewType.DecNumber;
            cldmtdt.Identifier = 2052;
            cldmtdt.Order = 1;
        }

        /// <summary>
        /// Builds the whole data view from scratch and writes it with DataView.Write, passing
        /// strVersionLine through and null as the last argument. Pages, status tables and log
        /// tables are appended to fresh lists, so each counter matches the slot just added.
        /// </summary>
        private void CreateDataViewFile(string strVersionLine)
        {
            int
                i32PagevwCntr = 0,
                i32StusTblvwCntr = 0,
                i32LogTblvwCtr = 0,
                i32LogRcrdvwCntr = 0;
            string
                strErrMsg = string.Empty;
            DataView
                dvw = null;

            dvw = new DataView();

            dvw.View = "1.0";

            // The order of these blocks fixes each page's index in PageViewList, so moving a block
            // changes the page indexes in the written view.
            i32PagevwCntr = 0;
            dvw.PageViewList.Add(new PageView());
            CreateUsersPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateZonesPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateOutputsPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateTimersPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateSystemEventsPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateGeneralSettingsPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateCommunicationsPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateCMSPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateContactsPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreateAutoArmPage(dvw.PageViewList[i32PagevwCntr]);
            i32PagevwCntr++;

            dvw.PageViewList.Add(new PageView());
            CreatePeripheralsPage(dvw.PageViewList[i32PagevwCntr]);

            // Status tables go into their own list, in the order partitions, faults, zones,
            // time/date.
            i32StusTblvwCntr = 0;
            dvw.StatusTableViewList.Add(new TableView());
            CreateSystemStatusPartitionsTable(dvw.StatusTableViewList[i32StusTblvwCntr]);
            i32StusTblvwCntr++;

            dvw.StatusTableViewList.Add(new TableView());
            CreateSystemStatusFaultsTable(dvw.StatusTableViewList[i32StusTblvwCntr]);
            i32StusTblvwCntr++;

            dvw.StatusTableViewList.Add(new TableView());
            CreateSystemStatusZonesTable(dvw.StatusTableViewList[i32StusTblvwCntr]);
            i32StusTblvwCntr++;

            dvw.StatusTableViewList.Add(new TableView());
            CreateSystemStatusTimeDateTable(dvw.StatusTableViewList[i32StusTblvwCntr]);

            // Ten log tables are created, and only the tenth (index 9) gets an explicit Capacity
            // of 124. The others keep whatever Capacity a new LogTableView has.
            for (i32LogTblvwCtr = 0; i32LogTblvwCtr < 10; i32LogTblvwCtr++)
                dvw.LogTableViewList.Add(new LogTableView());
            dvw.LogTableViewList[9].Capacity = 124;
            // Each log table is filled with blank records up to its Capacity. i32LogRcrdvwCntr is
            // not reset between tables, so Index keeps counting across them. For example, if the
            // first table had Capacity 5, its records get Index 1–5 and the next table's records
            // start at 6.
            i32LogRcrdvwCntr = 0;
            for (i32LogTblvwCtr = 0; i32LogTblvwCtr < dvw.LogTableViewList.Count; i32LogTblvwCtr++)
                for (; dvw.LogTableViewList[i32LogTblvwCtr].LogRecordViewList.Count < dvw.LogTableViewList[i32LogTblvwCtr].Capacity; i32LogRcrdvwCntr++)
                    dvw.LogTableViewList[i32LogTblvwCtr].LogRecordViewList.Add(new LogRecordView { Index = (i32LogRcrdvwCntr + 1), Record = string.Empty });

            DataView.Write(dvw, strVersionLine, null);
        }

        /// <summary>
        /// Scans column A from i32Row down to the sheet's last used row to find where the next
        /// table block starts. Empty or whitespace cells are stepped over and "EOF" stops the scan.
        /// A "Table" row is stepped over only when its column B holds exactly "NA"; any other text
        /// stops the scan at that row. Returns the stop row, or one past the last used row when
        /// nothing stops it. Throws ArgumentNullException when ews is null or i32Row is below 2.
        /// </summary>
        private int NextAvailableTableXLSXRow(ExcelWorksheet ews, int i32Row)
        {
            string
                strWsCellVal = string.Empty;

            if ((ews == null) || (i32Row < 2))
                throw (new ArgumentNullException());

            while (i32Row <= ews.Dimension.End.Row)
            {
                if (ews.Cells[i32Row, 1].Value != null)
                {
                    strWsCellVal = ews.Cells[i32Row, 1].Value.ToString();
                    if (!string.IsNullOrWhiteSpace(strWsCellVal))
                    {
                        if (string.Equals(strWsCellVal, "EOF"))
                            break;
                        else if (string.Equals(strWsCellVal, "Table"))
                        {
                            if ((ews.Cells[i32Row, 2].Value != null) && string.Equals("NA", ews.Cells[i32Row, 2].Value.ToString()))
                                i32Row++;
                            else
                                break;
                        }
                        else
                            break;
                    }
                    else
                        i32Row++;
                }
                else
                    i32Row++;
            }

            return (i32Row);
        }

        /// <summary>
        /// Same scan as NextAvailableTableXLSXRow, one level up. "Table" rows are always stepped
        /// over, and a "Param Page" row is stepped over only when its column B is "NA". "EOF" stops
        /// the scan, and any other non-blank text stops at that row, including a "Param Page"
        /// without "NA". Blank rows are stepped over; the argument checks and return rule are the
        /// same.
        /// </summary>
        private int NextAvailablePageXLSXRow(ExcelWorksheet ews, int i32Row)
        {
            string
                strWsCellVal = string.Empty;

            if ((ews == null) || (i32Row < 2))
                throw (new ArgumentNullException());

            while (i32Row <= ews.Dimension.End.Row)
            {
                if (ews.Cells[i32Row, 1].Value != null)
                {
                    strWsCellVal = ews.Cells[i32Row, 1].Value.ToString();
                    if (!string.IsNullOrWhiteSpace(strWsCellVal))
                    {
                        if (string.Equals(strWsCellVal, "Table"))
                            i32Row++;
                        else if (string.Equals(strWsCellVal, "EOF"))
                            break;
                        else if (string.Equals(strWsCellVal, "Param Page"))
                        {
                            if ((ews.Cells[i32Row, 2].Value != null) && string.Equals("NA", ews.Cells[i32Row, 2].Value.ToString()))
                                i32Row++;
                            else
                                break;
                        }
                        else
                            break;
                    }
                    else
                        i32Row++;
                }
                else
                    i32Row++;
            }

            return (i32Row);
        }

        /// <summary>
        /// Reads one table block starting at i32Row into tblvw and returns the row holding the next
        /// "Param Page", "Status Page", "Table" or "EOF" marker, or one past the last used row. On
        /// a bad cell it shows a message naming the sheet, row and column letter and returns -1;
        /// headers and rows added before the failure stay in tblvw. Each cell is a nine-column
        /// group starting at column F (6), offset from its start: +1 Type, +2 SelectorList, +3
        /// IsReadOnly, +4 IsNumberedByOrder, +5 DefaultValue, +6 Identifier, +7 Order, +8
        /// BitNumber.
        /// </summary>
        private int CreateTableViewFromXLSX(ForceParameter.ParamInfoList pil, TableView tblvw, ExcelWorksheet ews, int i32Row)
        {
            bool
                bIs2DArray = false;
            byte
                u8First = 0,
                u8Last = 0;
            int
                i32Col = 0;
            // Start columns of header groups marked "NA". Data rows skip the same groups, so each
            // row cell stays aligned with its header.
            List<int>
                i32AbsentHdrCellCol = new List<int>(1);
            string
                strErrMsg = string.Empty,
                strWsCellVal = string.Empty;
            ForceParameter.ParamInfo
                pinfo = null;
            CellMetadata
                cldmtdt = null;
            RowView
                rwvw = null;

            if ((pil == null) || (tblvw == null) || (ews == null))
                throw (new ArgumentNullException());

            // Past the end of the sheet: the method reports it and returns -1 without going
            // through the cell-error path.
            if (i32Row > ews.Dimension.End.Row)
            {
                strErrMsg = string.Format("End of File.\nRow: {0:D}", i32Row);
                Message.ShowMessage(this, "Data View File From XLSX", strErrMsg, MessageBoxButton.OK);
                return (-1);
            }

            // The block must open with "Table" in column A, and object.Equals matches only when
            // the cell holds that exact string. On failure the error path reports column A of this
            // row, because i32Col 1 is shifted down to 0 there.
            if ((ews.Cells[i32Row, 1].Value == null) || !object.Equals(ews.Cells[i32Row, 1].Value, "Table"))
                i32Col = 1;
            else if ((ews.Cells[i32Row + 1, 2].Value == null) || !object.Equals(ews.Cells[i32Row + 1, 2].Value, "Header"))
            {
                i32Row++;
                i32Col = 2;
            }
            else
            {
                // The title comes from column B of the "Table" row; an empty cell gives an empty
                // title.
                tblvw.Title = ews.Cells[i32Row, 2].Value == null ? string.Empty : ews.Cells[i32Row, 2].Value.ToString();

                // Column C must parse as an int, and its value becomes FrozenColumnCount;
                // otherwise column C is reported. i32Col is then reused as the group cursor.
                if ((ews.Cells[i32Row, 3].Value == null) || !int.TryParse(ews.Cells[i32Row, 3].Value.ToString(), out i32Col))
                    i32Col = 3;
                else
                {
                    tblvw.FrozenColumnCount = i32Col;

                    i32Row++;
                    // Header groups start at F and step by 9 while the whole group (start + 8)
                    // lies within the used columns. For example, with last column 23 (W), only the
                    // groups at 6 (F–N) and 15 (O–W) are read.
                    for (i32Col = 6; (i32Col + 8) <= ews.Dimension.End.Column; i32Col = (i32Col + 9))
                    {
                        // A blank Type cell ends the header list early, and "NA" records the group
                        // as absent without adding a header.
                        if (ews.Cells[i32Row, i32Col + 1].Value == null)
                            break;
                        strWsCellVal = ews.Cells[i32Row, i32Col + 1].Value.ToString();
                        if (string.IsNullOrWhiteSpace(strWsCellVal))
                            break;
                        if (string.Equals(strWsCellVal, "NA"))
                            i32AbsentHdrCellCol.Add(i32Col);
                        else
                        {
                            tblvw.ColHeaderList.Add(new CellMetadata());
                            cldmtdt = tblvw.ColHeaderList[tblvw.ColHeaderList.Count - 1];

                            // Type is parsed case-insensitively straight into the CellViewType
                            // field. Each failure adds its offset to i32Col before jumping, so the
                            // error names the exact cell. Headers read only Type,
                            // IsNumberedByOrder, Order, SelectorList and DefaultValue.
                            if (!Enum.TryParse(strWsCellVal, true, out cldmtdt.Type))
                            {
                                i32Col += 1;
                                goto CellParseError;
                            }
                            if ((ews.Cells[i32Row, i32Col + 4].Value == null) || !bool.TryParse(ews.Cells[i32Row, i32Col + 4].Value.ToString(), out cldmtdt.IsNumberedByOrder))
                            {
                                i32Col += 4;
                                goto CellParseError;
                            }
                            if ((ews.Cells[i32Row, i32Col + 7].Value == null) || !byte.TryParse(ews.Cells[i32Row, i32Col + 7].Value.ToString(), out cldmtdt.Order))
                            {
                                i32Col += 7;
                                goto CellParseError;
                            }
                            cldmtdt.SelectorList = ews.Cells[i32Row, i32Col + 2].Value == null ? string.Empty : ews.Cells[i32Row, i32Col + 2].Value.ToString();
                            cldmtdt.DefaultValue = ews.Cells[i32Row, i32Col + 5].Value == null ? string.Empty : ews.Cells[i32Row, i32Col + 5].Value.ToString();
                        }
                    }

                    // Data rows follow the header row until a marker in column A ends the block;
                    // the returned row is that marker row.
                    i32Row++;
                    for (; i32Row <= ews.Dimension.End.Row; i32Row++)
                    {
                        if ((ews.Cells[i32Row, 1].Value != null) && (object.Equals(ews.Cells[i32Row, 1].Value, "Param Page") || object.Equals(ews.Cells[i32Row, 1].Value, "Status Page") || object.Equals(ews.Cells[i32Row, 1].Value, "Table") || object.Equals(ews.Cells[i32Row, 1].Value, "EOF")))
                            break;

                        // Columns D and E give a First–Last byte range, and one sheet row expands
                        // into one RowView per value in that range.
                        if ((ews.Cells[i32Row, 4].Value == null) || !byte.TryParse(ews.Cells[i32Row, 4].Value.ToString(), out u8First))
                        {
                            i32Col = 4;
                            goto CellParseError;
                        }
                        if ((ews.Cells[i32Row, 5].Value == null) || !byte.TryParse(ews.Cells[i32Row, 5].Value.ToString(), out u8Last))
                        {
                            i32Col = 5;
                            goto CellParseError;
                        }
                        // A range of more than one value is treated as an array, so each expanded
                        // row takes its Order from the range instead of from column +7.
                        bIs2DArray = u8First != u8Last;

                        // Expands the range; for example, D=1 and E=16 yield 16 RowViews with
                        // Order 1–16. If First is greater than Last, no row is added. The break
                        // when First reaches Last stops the loop before u8First++ would wrap a
                        // byte at 255 back to 0.
                        for (; u8First <= u8Last; u8First++)
                        {
                            tblvw.RowViewList.Add(new RowView());
                            rwvw = tblvw.RowViewList[tblvw.RowViewList.Count - 1];

                            // Walks the same nine-column groups, stopping once the row has as many
                            // cells as there are headers, or when the groups run past the used
                            // columns.
                            for (i32Col = 6; ((rwvw.CellMetadataList.Count < tblvw.ColHeaderList.Count) && ((i32Col + 8) <= ews.Dimension.End.Column)); i32Col = (i32Col + 9))
                            {
                                // Groups marked "NA" in the header are skipped here too, using the
                                // recorded start columns.
                                if (!i32AbsentHdrCellCol.Contains(i32Col))
                                {
                                    rwvw.CellMetadataList.Add(new CellMetadata());
                                    cldmtdt = rwvw.CellMetadataList[rwvw.CellMetadataList.Count - 1];

                                    // Cell fields are read in this order: IsReadOnly, Type,
                                    // Identifier, IsNumberedByOrder, Order, BitNumber. The first
                                    // one that fails is the one reported.
                                    if ((ews.Cells[i32Row, i32Col + 3].Value == null) || !bool.TryParse(ews.Cells[i32Row, i32Col + 3].Value.ToString(), out cldmtdt.IsReadOnly))
                                    {
                                        i32Col += 3;
                                        goto CellParseError;
                                    }

                                    if ((ews.Cells[i32Row, i32Col + 1].Value == null) || !Enum.TryParse(ews.Cells[i32Row, i32Col + 1].Value.ToString(), true, out cldmtdt.Type))
                                    {
                                        i32Col += 1;
                                        goto CellParseError;
                                    }

                                    // Identifier rules: a blank cell gives 0, and a number that
                                    // fits UInt16 is used as is. Any other text is trimmed and
                                    // looked up as a parameter name in pil, and an unknown name is
                                    // reported as a bad cell.
                                    if ((ews.Cells[i32Row, i32Col + 6].Value == null) || string.IsNullOrWhiteSpace(ews.Cells[i32Row, i32Col + 6].Value.ToString()))
                                        cldmtdt.Identifier = 0;
                                    else
                                    {
                                        strWsCellVal = ews.Cells[i32Row, i32Col + 6].Value.ToString().Trim();
                                        if (!UInt16.TryParse(strWsCellVal, out cldmtdt.Identifier))
                                        {
                                            pinfo = pil.GetParamInfo(strWsCellVal);
                                            if (pinfo == null)
                                            {
                                                i32Col += 6;
                                                goto CellParseError;
                                            }
                                            cldmtdt.Identifier = pinfo.Identifier;
                                        }
                                    }

                                    if ((ews.Cells[i32Row, i32Col + 4].Value == null) || !bool.TryParse(ews.Cells[i32Row, i32Col + 4].Value.ToString(), out cldmtdt.IsNumberedByOrder))
                                    {
                                        i32Col += 4;
                                        goto CellParseError;
                                    }

                                    // For array rows, Order is the current range value, but only
                                    // for typed or numbered cells; a Null-type, unnumbered cell
                                    // keeps the Order of a new CellMetadata. For single rows,
                                    // Order must parse from column +7.
                                    if (bIs2DArray)
                                    {
                                        if ((cldmtdt.Type != CellViewType.Null) || cldmtdt.IsNumberedByOrder)
                                            cldmtdt.Order = u8First;
                                    }
                                    else if ((ews.Cells[i32Row, i32Col + 7].Value == null) || !byte.TryParse(ews.Cells[i32Row, i32Col + 7].Value.ToString(), out cldmtdt.Order))
                                    {
                                        i32Col += 7;
                                        goto CellParseError;
                                    }

                                    // BitNumber must always be present and a valid byte; a blank
                                    // cell is reported as an error.
                                    if ((ews.Cells[i32Row, i32Col + 8].Value == null) || !byte.TryParse(ews.Cells[i32Row, i32Col + 8].Value.ToString(), out cldmtdt.BitNumber))
                                    {
                                        i32Col += 8;
                                        goto CellParseError;
                                    }

                                    cldmtdt.SelectorList = ews.Cells[i32Row, i32Col + 2].Value == null ? string.Empty : ews.Cells[i32Row, i32Col + 2].Value.ToString();
                                    cldmtdt.DefaultValue = ews.Cells[i32Row, i32Col + 5].Value == null ? string.Empty : ews.Cells[i32Row, i32Col + 5].Value.ToString();
                                }
                            }

                            if (u8First == u8Last)
                                break;
                        }
                    }

                    return (i32Row);
                }
            }

        // Turns the 1-based column in i32Col into a spreadsheet letter. It subtracts 1, so 0–25
        // map to A–Z; from 26 up, it subtracts 26 and uses two letters, quotient then remainder.
        // For example, column 7 gives 6 and "G"; column 28 gives 27, then 1, and "AB"; column 53
        // gives 52, then 26, and "BA".
        CellParseError:
            i32Col--;
            if (i32Col < 26)
                strErrMsg = string.Format("{0} Invalid Cell.\nRow: {1:D} Column: {2}", ews.Name, i32Row, Convert.ToChar(65 + i32Col));
            else
            {
                i32Col -= 26;
                strErrMsg = string.Format("{0} Invalid Cell.\nRow: {1:D} Column: {2}{3}", ews.Name, i32Row, Convert.ToChar(65 + (i32Col / 26)), Convert.ToChar(65 + (i32Col % 26)));
            }

            // After the message the result is -1, so the caller gets no row position from a failed
            // block.
            Message.ShowMessage(this, "Data View File From XLSX", strErrMsg, MessageBoxButton.OK);
            return (-1);
        }
    }
}
