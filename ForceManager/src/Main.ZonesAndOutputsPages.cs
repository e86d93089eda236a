/*
 * Builds the Zones and Outputs page layouts. Each page builder appends empty TableView objects to
 * a PageView and hands each one to a table builder, which sets a title, a frozen-column count,
 * header cells in ColHeaderList and data rows in RowViewList. Each editable cell is a CellMetadata
 * tied to a setting by Identifier, Order and, for flags, BitNumber, with DefaultValue as its
 * starting text. Flags that share one Identifier and Order differ only in BitNumber, so a row of
 * check boxes forms one bit field. Builders append an item and then fetch it by a running index,
 * so the lists must start empty.
 */
using ForceCom;
using ForceManagerAccount;
using System;
using System.Windows;
using System.Windows.Markup;

namespace ForceManager
{
    public partial class Main : Window, IComponentConnector
    {
        /// <summary>
        /// Builds the ZonesTypes table: fourteen header cells and thirteen rows, one per zone type.
        /// Each row holds fourteen cells in header order: type selector, nine flag bits, audio
        /// notification, sensitivity, type name and report type. Row i derives its identifiers from
        /// i: flags at 285+i-1, audio notification at 309+i-1 and sensitivity at 267+i-1. Only rows
        /// 9 to 13 get a type name at 303..307 and a report type at 298..302. Throws
        /// ArgumentNullException when tblvw is null.
        /// </summary>
        private void CreateZonesTypesTable(TableView tblvw)
        {
            int i = 0;
            int j = 0;
            int k = 0;
            // Index of the cell being added. It is reset to 0 for the headers and again for each
            // row, and it must advance by exactly one per Add so that the indexed read fetches the
            // cell just added.
            int elemento = 0;
            int p = 0;
            string szTemp = String.Empty;
            CellMetadata cmTemp = null;
            RowView rvwTemp = null;
            //
            if (tblvw == null)
                throw new ArgumentNullException();
            tblvw.Title = "ZonesTypes";
            tblvw.FrozenColumnCount = 1;
            //
            elemento = 0;
            // Header cells carry only the column text in DefaultValue plus, for typed columns, the
            // cell type and selector list; they are given no Identifier or Order.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.DefaultValue = "Zone_Type";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            // The nine Flag headers from here through BypassEnabled line up, in this order, with
            // BitNumber 0 to 8 of each row's flag cells.
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "ActivateSirens";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "ExtSirenAtDisarm";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "CMSReportAtDisarm";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "AutoBypass";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "DifferentSirenTone";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "RetriggerAlarm";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "BuzzerActivating";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "MicrophoneActivating";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "BypassEnabled";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Selector; // AudioNotification.
            cmTemp.SelectorList = "SlctrLst3";
            cmTemp.DefaultValue = "AudioNotification";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.DefaultValue = "Sensitivity";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.DefaultValue = "TypeName";
            //
            elemento++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[elemento];
            cmTemp.Type = CellViewType.Selector; // ReportType.
            cmTemp.SelectorList = "SlctrLst8";
            cmTemp.DefaultValue = "ReportType";
            //
            string[] szaZone_Type = (string[])this.FindResource("SlctrLst4");
            //
            for (i = 1; i <= 13; i++)
            {
                // Add a RowView.
                tblvw.RowViewList.Add(new RowView());
                // Rows are counted from 1 and the list is zero-based, so row i is read back at
                // index i-1.
                rvwTemp = tblvw.RowViewList[i - 1];
                elemento = 0;
                // Add a CellMetadata to the RowView.
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                // Get the CellMetadata.
                cmTemp = rvwTemp.CellMetadataList[elemento];
                cmTemp.Type = CellViewType.Selector;
                cmTemp.SelectorList = "SlctrLst4"; // Zone type.
                // The first cell is a SlctrLst4 selector whose value is the row number as a
                // decimal string, 1 to 13; it is given no Identifier.
                cmTemp.DefaultValue = i.ToString("d");
                // Zones Types.
                j = 285 + i - 1;
                // Picks the default bit mask k for this row's flags. k is not reset between rows,
                // so every j the loop can produce needs a case; at present each of 285 to 297 has
                // one.
                switch (j)
                {
                    case 285:
                    case 292:
                    case 293:
                    case 294:
                    case 295:
                    case 296:
                    case 297:
                        // Rows 1 and 8 to 13 share the default mask 0x127.
                        k = 0x127;
                        break;

                    case 286: k = 0x07; break;
                    case 287: k = 0x67; break;
                    case 288: k = 0x04; break;
                    case 289: k = 0x85; break;
                    case 290: k = 0x145; break;
                    // Row 7 (identifier 291) gets mask 0x00, so all nine of its flags start False.
                    case 291: k = 0x00; break;
                }
                // Adds nine flag cells, one for each of bits 0 to 8 of identifier j. They all use
                // Order 1, so together they form a single nine-bit setting.
                for (p = 0; p < 9; p++)
                {
                    // CellMetadata Flag.
                    elemento++;
                    rvwTemp.CellMetadataList.Add(new CellMetadata());
                    cmTemp = rvwTemp.CellMetadataList[elemento];
                    cmTemp.Type = CellViewType.Flag;
                    cmTemp.IsReadOnly = false;
                    cmTemp.Identifier = (ushort)j;
                    cmTemp.Order = 1;
                    cmTemp.BitNumber = (byte)p;
                    // The default comes from bit p of k. Example: in row 1, k = 0x127 has bits 0,
                    // 1, 2, 5 and 8 set. ActivateSirens, ExtSirenAtDisarm, CMSReportAtDisarm,
                    // RetriggerAlarm and BypassEnabled therefore start True, and the other four
                    // start False.
                    cmTemp.DefaultValue = ((k & (1 << p)) != 0) ? "True" : "False";
                }
                // CellMetadata Type.
                elemento++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[elemento];
                cmTemp.Type = CellViewType.Selector; // Zones AudioNotification.
                cmTemp.SelectorList = "SlctrLst3";
                cmTemp.IsReadOnly = false;
                // Audio notification identifiers run 309..321 for rows 1..13, each with the
                // default selector value 1.
                cmTemp.Identifier = (ushort)(309 + i - 1);
                cmTemp.Order = 1;
                cmTemp.DefaultValue = "1";
                // CellMetadata Sensitivity.
                elemento++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[elemento];
                cmTemp.Type = CellViewType.DecNumber;
                cmTemp.IsReadOnly = false;
                // Sensitivity identifiers run 267..279 for rows 1..13.
                cmTemp.Identifier = (ushort)(267 + i - 1);
                cmTemp.Order = 1;
                // Row 8 starts at 100 and every other row starts at 400.
                cmTemp.DefaultValue = (i == 8) ? "100" : "400";
                // CellMetadata TypeName.
                elemento++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[elemento];
                // Only rows 9 to 13 have an editable type name. Rows 1 to 8 still get a cell,
                // marked Empty, so that the later cells stay under the right headers.
                if (i > 8)
                {
                    cmTemp.IsReadOnly = false;
                    cmTemp.Identifier = (ushort)(303 + i - 9);
                    cmTemp.Order = 1;
                    // Identifiers run 303..307 and names run CustomType1 to CustomType5. For
                    // example, row 9 gives 303 and CustomType1, and row 13 gives 307 and
                    // CustomType5.
                    cmTemp.DefaultValue = "CustomType" + String.Format("{0:D}", i - 8);
                }
                else
                {
                    cmTemp.Type = CellViewType.Empty;
                }
                // CellMetadata ReportType.
                elemento++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[elemento];
                // Same split as the type name: report type is a SlctrLst8 selector only for rows 9
                // to 13, at identifiers 298..302 with default 1. Rows 1 to 8 get an Empty
                // placeholder.
                if (i > 8)
                {
                    cmTemp.Type = CellViewType.Selector;
                    cmTemp.SelectorList = "SlctrLst8"; // ReportType.
                    cmTemp.IsReadOnly = false;
                    cmTemp.Identifier = (ushort)(298 + i - 9);
                    cmTemp.Order = 1;
                    cmTemp.DefaultValue = "1";
                }
                else
                {
                    cmTemp.Type = CellViewType.Empty;
                }
            }
        }

        /// <summary>
        /// Builds the ZonesKeySwitchSensitivity table with one row for each SlctrLst4 entry past
        /// the thirteenth. Each row has a selector showing that entry's number and an editable
        /// decimal sensitivity. The row count comes from a string[] resource: FindResource throws
        /// if the key is missing, and the cast throws if the resource is not a string array. Throws
        /// ArgumentNullException when tblvw is null.
        /// </summary>
        private void CreateZonesKeySwitchSensitivityTable(TableView tblvw)
        {
            int element = 0;
            int i = 0;
            string szTemp = String.Empty;
            string[] szaKeySwitchSensitivity = null;
            CellMetadata cmTemp = null;
            RowView rvwTemp = null;
            //
            if (tblvw == null)
                throw new ArgumentNullException();
            tblvw.Title = "ZonesKeySwitchSensitivity";
            tblvw.FrozenColumnCount = 1;
            //
            element = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "KeySwitch";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "Sensitivity";
            //
            szaKeySwitchSensitivity = (string[])this.FindResource("SlctrLst4");
            //
            for (i = 1; (i + 13) <= szaKeySwitchSensitivity.Length; i++)
            {
                // Add a RowView.
                tblvw.RowViewList.Add(new RowView());
                // The loop runs while i+13 stays within the resource length. With 18 entries it
                // makes rows 1 to 5; with 13 or fewer entries it adds no rows at all.
                rvwTemp = tblvw.RowViewList[i - 1];
                element = 0;
                // Add a CellMetadata to the RowView.
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                // Get the CellMetadata.
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Selector;
                cmTemp.SelectorList = "SlctrLst4";
                // Key-switch rows continue the numbering after the thirteen zone types, so row 1
                // shows 14 and row 5 shows 18.
                cmTemp.DefaultValue = (i + 13).ToString("d");
                // CellMetadata Sensitivity.
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.DecNumber;
                cmTemp.IsReadOnly = false;
                // Sensitivity identifiers count up from 280 (row 1 gives 280), each with default
                // 800; the zone-type flag identifiers begin at 285.
                cmTemp.Identifier = (ushort)(280 + i - 1);
                cmTemp.Order = 1;
                cmTemp.DefaultValue = "800";
            }
        }
        
        /// <summary>
        /// Zones page.
        /// </summary>
        private void CreateZonesPage(PageView pgvw)
        {
            int i = 0;
            TableView tblvw = null;
            //
            if (pgvw == null)
                throw new ArgumentNullException();
            // Fills pgvw with five tables in fixed order: features, wireless, partitions, types
            // and key-switch sensitivity. Each TableView is appended and then fetched at index i,
            // so pgvw.TableViewList must be empty on entry; otherwise the builders would fill
            // tables that were already present. Throws ArgumentNullException when pgvw is null.
            pgvw.Title = "Zones";
            //
            i = 0;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateZonesFeaturesTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateZonesWirelessTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateZonesPartitionsTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateZonesTypesTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateZonesKeySwitchSensitivityTable(tblvw);
        }

        /// <summary>
        /// Create the OutputsOnBoard table.
        /// </summary>
        private void CreateOutputsOnBoardTable(TableView tblvw)
        {
            int element = 0;
            int i = 0;
            int j = 0;
            CellMetadata cmTemp = null;
            RowView rvwTemp = null;
            //
            if (tblvw == null)
                throw new ArgumentNullException();
            // Five fixed rows follow: ExternalSiren, InternalSiren, Alarm, Arm and Relay. Each has
            // a type selector, a name, a polarity flag defaulting to False, and one partition flag
            // per count in i32ExportImportEncryptBlockSize, all defaulting to True.
            tblvw.Title = "OutputsOnBoard";
            tblvw.FrozenColumnCount = 1;
            //
            element = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "Output";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Selector; // Type.
            cmTemp.SelectorList = "SlctrLst9";
            cmTemp.DefaultValue = "Type";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "OutputsName";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "PositivePolarity";
            // Adds one Part header per partition, with Order running from 1. The header with Order
            // n sits above the row cell with BitNumber n-1.
            for (i = 1; i <= i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                tblvw.ColHeaderList.Add(new CellMetadata());
                cmTemp = tblvw.ColHeaderList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsNumberedByOrder = true;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "Part";
            }
            // j counts rows from 1, and each row is read back at index j-1.
            j = 1;
            // ExternalSiren.
            tblvw.RowViewList.Add(new RowView());
            rvwTemp = tblvw.RowViewList[j - 1];
            element = 0;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.DefaultValue = "ExternalSiren";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Selector;
            cmTemp.SelectorList = "SlctrLst9"; // Type.
            cmTemp.IsReadOnly = false;
            // Each on-board row uses its own identifier from several ranges: 340..344 for type,
            // 345..349 for polarity, 350..354 for partition flags and 382..386 for name. The rows
            // are not in identifier order: Relay takes 342/347/352/384 and Alarm takes
            // 343/348/353/385.
            cmTemp.Identifier = 340;
            // Order stays 1 on every on-board cell, so only Identifier tells the rows apart.
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "1"; // ExternalSiren
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 382;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "ExternalSiren";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.IsReadOnly = false;
            // Polarity is bit 0 of its own identifier, separate from the identifier that holds the
            // partition flags.
            cmTemp.Identifier = 345;
            cmTemp.Order = 1;
            cmTemp.BitNumber = 0;
            cmTemp.DefaultValue = "False";
            // Adds one flag per bit of identifier 350, bits 0 to N-1, where N is
            // i32ExportImportEncryptBlockSize. With N = 4, this row gets bits 0..3 and eight cells
            // in all, matching the eight headers.
            for (i = 0; i < i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 350;
                cmTemp.Order = 1;
                cmTemp.BitNumber = (byte)i;
                cmTemp.DefaultValue = "True";
            }
            // InteralSiren.
            j++;
            tblvw.RowViewList.Add(new RowView());
            rvwTemp = tblvw.RowViewList[j - 1];
            element = 0;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.DefaultValue = "InternalSiren";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Selector;
            cmTemp.SelectorList = "SlctrLst9"; // Type.
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 341;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "2"; // InternalSiren
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 383;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "InternalSiren";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 346;
            cmTemp.Order = 1;
            cmTemp.BitNumber = 0;
            cmTemp.DefaultValue = "False";
            for (i = 0; i < i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 351;
                cmTemp.Order = 1;
                cmTemp.BitNumber = (byte)i;
                cmTemp.DefaultValue = "True";
            }
            // Alarm.
            j++;
            tblvw.RowViewList.Add(new RowView());
            rvwTemp = tblvw.RowViewList[j - 1];
            element = 0;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.DefaultValue = "Alarm";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Selector;
            cmTemp.SelectorList = "SlctrLst9"; // Type.
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 343;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "15"; // Alarm
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 385;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "AlarmOutput";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 348;
            cmTemp.Order = 1;
            cmTemp.BitNumber = 0;
            cmTemp.DefaultValue = "False";
            for (i = 0; i < i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 353;
                cmTemp.Order = 1;
                cmTemp.BitNumber = (byte)i;
                cmTemp.DefaultValue = "True";
            }
            // Arm.
            j++;
            tblvw.RowViewList.Add(new RowView());
            rvwTemp = tblvw.RowViewList[j - 1];
            element = 0;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.DefaultValue = "Arm";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Selector;
            cmTemp.SelectorList = "SlctrLst9"; // Type.
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 344;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "23"; // Arm
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 386;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "OnOffOutput";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 349;
            cmTemp.Order = 1;
            cmTemp.BitNumber = 0;
            cmTemp.DefaultValue = "False";
            for (i = 0; i < i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 354;
                cmTemp.Order = 1;
                cmTemp.BitNumber = (byte)i;
                cmTemp.DefaultValue = "True";
            }
            // Relay.
            j++;
            tblvw.RowViewList.Add(new RowView());
            rvwTemp = tblvw.RowViewList[j - 1];
            element = 0;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.DefaultValue = "Relay";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Selector;
            cmTemp.SelectorList = "SlctrLst9"; // Type.
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 342;
            cmTemp.Order = 1;
            // Relay starts with the same type value, 15, as the Alarm row.
            cmTemp.DefaultValue = "15"; // Alarm
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 384;
            cmTemp.Order = 1;
            cmTemp.DefaultValue = "RelayOutput";
            element++;
            rvwTemp.CellMetadataList.Add(new CellMetadata());
            cmTemp = rvwTemp.CellMetadataList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.IsReadOnly = false;
            cmTemp.Identifier = 347;
            cmTemp.Order = 1;
            cmTemp.BitNumber = 0;
            cmTemp.DefaultValue = "False";
            for (i = 0; i < i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 352;
                cmTemp.Order = 1;
                cmTemp.BitNumber = (byte)i;
                cmTemp.DefaultValue = "True";
            }
        }

        /// <summary>
        /// Builds OutputsOnZoneExpanders with the same columns as OutputsOnBoard and one row per
        /// expander, up to the count in i32ExportImportEncryptBlockSize. Unlike the on-board rows,
        /// every row shares identifiers 355, 387, 356 and 357, and Order, equal to the row number,
        /// tells the rows apart. Throws ArgumentNullException when tblvw is null.
        /// </summary>
        private void CreateOutputsOnZoneExpandersTable(TableView tblvw)
        {
            int element = 0;
            int i = 0;
            int j = 0;
            CellMetadata cmTemp = null;
            RowView rvwTemp = null;
            //
            if (tblvw == null)
                throw new ArgumentNullException();
            tblvw.Title = "OutputsOnZoneExpanders";
            tblvw.FrozenColumnCount = 3;
            //
            element = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "ExpanderNumber";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Selector; // Type.
            cmTemp.SelectorList = "SlctrLst9";
            cmTemp.DefaultValue = "Type";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "OutputsName";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "PositivePolarity";
            for (i = 1; i <= i32ExportImportEncryptBlockSize; i++)
            {
                element++;
                tblvw.ColHeaderList.Add(new CellMetadata());
                cmTemp = tblvw.ColHeaderList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsNumberedByOrder = true;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "Part";
            }
            // The row count reuses the partition count. i is both the row number and the Order of
            // every cell in the row: row 3 writes type 355, name 387, polarity 356 and partitions
            // 357, all at Order 3.
            for (i = 1; i <= i32ExportImportEncryptBlockSize; i++)
            {
                // Expanders outputs.
                tblvw.RowViewList.Add(new RowView());
                rvwTemp = tblvw.RowViewList[i - 1];
                // Here j is the cell index within the row, not a row counter.
                j = 0;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[j];
                cmTemp.Type = CellViewType.DecNumber;
                // The first cell shows the row number as a DecNumber and is given no Identifier.
                cmTemp.DefaultValue = i.ToString("d");
                j++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[j];
                cmTemp.Type = CellViewType.Selector;
                cmTemp.SelectorList = "SlctrLst9"; // Type.
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 355;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "3"; // ZoneExpanderOutput
                j++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[j];
                cmTemp.IsNumberedByOrder = true;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 387;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "ZoneExpanderOutputName";
                j++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[j];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = 356;
                cmTemp.Order = (byte)i;
                cmTemp.BitNumber = 0;
                cmTemp.DefaultValue = "False";
                // g walks bits 0..N-1 of identifier 357 at this row's Order. It is a separate
                // counter so that i still holds the row number.
                for (int g = 0; g < i32ExportImportEncryptBlockSize; g++)
                {
                    j++;
                    rvwTemp.CellMetadataList.Add(new CellMetadata());
                    cmTemp = rvwTemp.CellMetadataList[j];
                    cmTemp.Type = CellViewType.Flag;
                    cmTemp.IsReadOnly = false;
                    cmTemp.Identifier = 357;
                    cmTemp.Order = (byte)i;
                    cmTemp.BitNumber = (byte)g;
                    cmTemp.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// Builds OutputsOnOutputExpanders: 32 rows split into four groups of eight. The group
        /// number becomes the Order, and the position within the group picks the identifier, so
        /// identifiers repeat every eight rows while Order changes per group. Throws
        /// ArgumentNullException when tblvw is null.
        /// </summary>
        private void CreateOutputsOnOutputExpandersTable(TableView tblvw)
        {
            int element = 0;
            int i = 0;
            int j = 0;
            int k = 0;
            CellMetadata cmTemp = null;
            RowView rvwTemp = null;
            //
            if (tblvw == null)
                throw new ArgumentNullException();
            tblvw.Title = "OutputsOnOutputExpanders";
            tblvw.FrozenColumnCount = 3;
            //
            element = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "ExpOut";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Selector; // Type.
            cmTemp.SelectorList = "SlctrLst9";
            cmTemp.DefaultValue = "Type";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "OutputsName";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Flag;
            cmTemp.DefaultValue = "PositivePolarity";
            // j serves as the header loop counter here and is then overwritten in each row with
            // the group number.
            for (j = 1; j <= i32ExportImportEncryptBlockSize; j++)
            {
                element++;
                tblvw.ColHeaderList.Add(new CellMetadata());
                cmTemp = tblvw.ColHeaderList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsNumberedByOrder = true;
                cmTemp.Order = (byte)j;
                cmTemp.DefaultValue = "Part";
            }
            //
            for (i = 1; i <= 32; i++)
            {
                // Worked split: i = 1 gives j = 1, k = 0; i = 8 gives j = 1, k = 7; i = 9 gives j
                // = 2, k = 0; i = 32 gives j = 4, k = 7.
                j = 1 + (i - 1) / 8;
                k = (i - 1) % 8;
                // Numbers.
                tblvw.RowViewList.Add(new RowView());
                rvwTemp = tblvw.RowViewList[i - 1];
                element = 0;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Selector;
                // The first cell is a SlctrLst100 selector holding the row number 1 to 32, with no
                // Identifier.
                cmTemp.SelectorList = "SlctrLst100"; // Expander output numbers.
                cmTemp.DefaultValue = i.ToString("d");
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Selector;
                cmTemp.SelectorList = "SlctrLst9"; // Type.
                cmTemp.IsReadOnly = false;
                // Type identifiers run 358..365 by position k, with group j as the Order. For
                // example, row 10 writes 359 at Order 2.
                cmTemp.Identifier = (ushort)(358 + k);
                cmTemp.Order = (byte)j;
                cmTemp.DefaultValue = "3"; // RelayExpanderOutput
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.IsNumberedByOrder = true;
                cmTemp.IsReadOnly = false;
                // Name identifiers 388..395 follow the same k and j split, as do polarity at
                // 366..373 and partitions at 374..381 below.
                cmTemp.Identifier = (ushort)(388 + k);
                cmTemp.Order = (byte)j;
                // The default name counts 1 to 8 within each group and then restarts. For example,
                // rows 2 and 10 both get RelayExpanderOutput2Name.
                cmTemp.DefaultValue = "RelayExpanderOutput" + String.Format("{0:D}", k + 1) + "Name";
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsReadOnly = false;
                cmTemp.Identifier = (ushort)(366 + k);
                cmTemp.Order = (byte)j;
                cmTemp.BitNumber = 0;
                cmTemp.DefaultValue = "False";
                for (int g = 0; g < i32ExportImportEncryptBlockSize; g++)
                {
                    element++;
                    rvwTemp.CellMetadataList.Add(new CellMetadata());
                    cmTemp = rvwTemp.CellMetadataList[element];
                    cmTemp.Type = CellViewType.Flag;
                    cmTemp.IsReadOnly = false;
                    // Partition bits 0..N-1 of identifier 374+k, all at Order j.
                    cmTemp.Identifier = (ushort)(374 + k);
                    cmTemp.Order = (byte)j;
                    cmTemp.BitNumber = (byte)g;
                    cmTemp.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// Builds OutputsWirelessSirens with eight rows. Each row has a number cell, a SlctrLst18
        /// type selector, a name, and one partition flag per count in
        /// i32ExportImportEncryptBlockSize; there is no polarity column. All rows share identifier
        /// 396 for type, 398 for name and 397 for partitions, and Order, equal to the row number,
        /// tells them apart. Throws ArgumentNullException when tblvw is null.
        /// </summary>
        private void CreateOutputsWirelessSirensTable(TableView tblvw)
        {
            int element = 0;
            int i = 0;
            CellMetadata cmTemp = null;
            RowView rvwTemp = null;
            //
            if (tblvw == null)
                throw new ArgumentNullException();
            tblvw.Title = "OutputsWirelessSirens";
            tblvw.FrozenColumnCount = 1;
            //
            element = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "WirelessSirenNumber";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.Type = CellViewType.Selector; // Type.
            cmTemp.SelectorList = "SlctrLst18";
            cmTemp.DefaultValue = "Type";
            //
            element++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cmTemp = tblvw.ColHeaderList[element];
            cmTemp.DefaultValue = "Name";
            //
            for (i = 1; i <= i32ExportImportEncryptBlockSize; i++)
            {
                // Part headers follow Name directly, so there are 3 + N headers, matching the 3 +
                // N cells in each row.
                element++;
                tblvw.ColHeaderList.Add(new CellMetadata());
                cmTemp = tblvw.ColHeaderList[element];
                cmTemp.Type = CellViewType.Flag;
                cmTemp.IsNumberedByOrder = true;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "Part";
            }

            for (i = 1; i <= 8; i++)
            {
                // Wireless siren outputs.
                tblvw.RowViewList.Add(new RowView());
                rvwTemp = tblvw.RowViewList[i - 1];
                element = 0;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                // The number cell gets no DefaultValue; it carries only Order i, with
                // IsNumberedByOrder set.
                cmTemp.IsNumberedByOrder = true;
                cmTemp.Order = (byte)i;
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.Type = CellViewType.Selector;
                cmTemp.IsReadOnly = false;
                cmTemp.SelectorList = "SlctrLst18"; // Wireless sirens.
                // Type is stored at identifier 396 with Order i, starting at selector value 1.
                cmTemp.Identifier = 396;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "1"; // Disable WS.
                element++;
                rvwTemp.CellMetadataList.Add(new CellMetadata());
                cmTemp = rvwTemp.CellMetadataList[element];
                cmTemp.IsReadOnly = false;
                cmTemp.IsNumberedByOrder = true;
                // Name is stored at identifier 398 with Order i, and IsNumberedByOrder is set as
                // on the number cell.
                cmTemp.Identifier = 398;
                cmTemp.Order = (byte)i;
                cmTemp.DefaultValue = "DefaultWirelessSirenName";
                // Partition flags use identifier 397 at this siren's Order, one bit per g from 0
                // to N-1, each starting True.
                for (int g = 0; g < i32ExportImportEncryptBlockSize; g++)
                {
                    element++;
                    rvwTemp.CellMetadataList.Add(new CellMetadata());
                    cmTemp = rvwTemp.CellMetadataList[element];
                    cmTemp.Type = CellViewType.Flag;
                    cmTemp.IsReadOnly = false;
                    cmTemp.Identifier = 397;
                    cmTemp.Order = (byte)i;
                    cmTemp.BitNumber = (byte)g;
                    cmTemp.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// Fills pgvw with four tables in fixed order: on-board outputs, zone expander outputs,
        /// output expander outputs and wireless sirens. As on the Zones page, each TableView is
        /// appended and then fetched at index i, so TableViewList must be empty on entry. Throws
        /// ArgumentNullException when pgvw is null.
        /// </summary>
        void CreateOutputsPage(PageView pgvw)
        {
            int i = 0;
            TableView tblvw = null;
            //
            if (pgvw == null)
                throw new ArgumentNullException();
            pgvw.Title = "Outputs";
            //
            i = 0;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateOutputsOnBoardTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateOutputsOnZoneExpandersTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateOutputsOnOutputExpandersTable(tblvw);
            i++;
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[i];
            CreateOutputsWirelessSirensTable(tblvw);
        }
        
    }
}
