/*
 * Builds the in-memory description of two settings pages, general settings and communications, as
 * nested page, table, row and cell metadata objects. Each page builder appends empty TableView
 * objects to its page in a fixed order and hands each one to a table builder. A table builder sets
 * a title, appends the column header cells, then appends rows whose cells are either label text or
 * editable value cells tied to an Identifier, an Order and, for flags, a BitNumber. Some value
 * cells in different tables carry the same Identifier, Order and BitNumber, so one setting can
 * appear in more than one table. Every builder reads back each new element by a counter starting
 * at zero, so the lists it fills must be empty on entry.
 */
using System;
using System.Net.Sockets;
using System.Timers;

using System.Windows;
using System.Windows.Controls;


using ForceCom;
using OfficeOpenXml;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Fills a two-column arm-prevention table, a label and a flag per row, with six rows.
        /// Every flag cell uses Identifier 4 with Order 1 and a distinct BitNumber from 0 to 5, so
        /// each row addresses a different bit of that one setting; for example TamperFault is bit
        /// 2. All six flags default to "False".
        /// </summary>
        private void CreateGeneralSettingsArmPreventionTable(TableView tblvw)
        {
            int rh;
            int rv;
            // ccm and crvw are reused cursors: each points at the element just appended and is
            // repointed before the next element is configured.
            CellMetadata ccm = null;
            RowView crvw = null;

            // Rejects a missing table before any list is touched, so a null argument leaves
            // nothing half built.
            if (tblvw == null) { throw new ArgumentNullException(); }

            tblvw.Title = "GeneralSettingsArmPrevention";

            // rh counts columns within the current header or row and fetches the element just
            // added by index; if ColHeaderList were not empty on entry, index 0 would return an
            // older entry and the new one would stay unconfigured.
            rh = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            // The value column's header carries the Flag type, matching the value cells below it.
            ccm.Type = CellViewType.Flag;
            ccm.DefaultValue = "Value";

            // rv counts rows the way rh counts cells; each row block below appends one RowView and
            // rebinds crvw to it.
            rv = 0;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            // rh restarts at zero for every row, so each row gets as many cells as there are
            // headers, here two.
            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "MainsFault";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            // Identifier, Order and BitNumber together locate this flag; the five rows below
            // repeat Identifier 4 and Order 1 and change only BitNumber.
            ccm.Identifier = 4;
            ccm.Order = 1;
            ccm.BitNumber = 0;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "BatteryLow";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 4;
            ccm.Order = 1;
            ccm.BitNumber = 1;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "TamperFault";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 4;
            ccm.Order = 1;
            ccm.BitNumber = 2;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "PSTNFault";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 4;
            ccm.Order = 1;
            ccm.BitNumber = 3;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GSMFault";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 4;
            ccm.Order = 1;
            ccm.BitNumber = 4;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "EthernetFault";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 4;
            ccm.Order = 1;
            // The last row takes BitNumber 5, so bits 0 to 5 of Identifier 4 each appear in
            // exactly one row of this table.
            ccm.BitNumber = 5;
            ccm.DefaultValue = "False";
        }

        /// <summary>
        /// Builds the general settings page from two tables in a fixed order: the general table at
        /// index 0, then the arm-prevention table at index 1. Each TableView is appended first and
        /// then read back by index tv, so the page's TableViewList must be empty when this runs.
        /// </summary>
        private void CreateGeneralSettingsPage(PageView pgvw)
        {
            int tv;
            TableView ttblvw = null;

            if (pgvw == null) { throw new ArgumentNullException(); }

            // The page title is set here; the table builders only fill the TableView they are
            // given and do not touch the page.
            pgvw.Title = "GeneralSettings";

            tv = 0;
            pgvw.TableViewList.Add(new TableView());
            ttblvw = pgvw.TableViewList[tv];
            // The general table builder fills index 0 before the arm-prevention builder fills
            // index 1, so swapping these calls would swap the tables' positions on the page.
            CreateGeneralSettingsGeneralTable(ttblvw);
            tv++;
            pgvw.TableViewList.Add(new TableView());
            ttblvw = pgvw.TableViewList[tv];
            CreateGeneralSettingsArmPreventionTable(ttblvw);
        }

        /// <summary>
        /// Fills a four-column table laid out as two label/value pairs per row: columns 0 and 1
        /// hold a selector for the GSM module, and columns 2 and 3 hold flags. Only the first row
        /// uses the selector pair; the other four rows leave it Empty so every row still has four
        /// cells. The flags read from Identifier 586 at bits 0 and 1 and Identifier 580 at bits 0,
        /// 4 and 3.
        /// </summary>
        private void CreateCommunicationsGeneralTable(TableView tblvw)
        {
            int rh;
            int rv;
            CellMetadata ccm = null;
            RowView crvw = null;

            if (tblvw == null) { throw new ArgumentNullException(); }

            tblvw.Title = "CommunicationsGeneral";

            rh = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            // Column 1's header is a Selector bound to the same selector list name as the GSM
            // module cell, so the header and the cell agree on what the column holds.
            ccm.Type = CellViewType.Selector;
            ccm.SelectorList = "SlctrLst2";
            ccm.DefaultValue = "Value";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.DefaultValue = "Value";

            rv = 0;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GSMModule";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Selector;
            ccm.SelectorList = "SlctrLst2";
            ccm.IsReadOnly = false;
            // The selector cell stores its choice under Identifier 581 with no BitNumber, unlike
            // the flags; its default "1" is a string, as are all default values here.
            ccm.Identifier = 581;
            ccm.Order = 1;
            ccm.DefaultValue = "1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "UploadEnable";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            // UploadEnable and RemoteDisarmEnable share Identifier 586 and are told apart only by
            // BitNumber 0 and 1.
            ccm.Identifier = 586;
            ccm.Order = 1;
            ccm.BitNumber = 0;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            // Empty cells in columns 0 and 1 pad this row to four cells, because it has no
            // selector entry.
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "RemoteDisarmEnable";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 586;
            ccm.Order = 1;
            ccm.BitNumber = 1;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "PSTNEnable";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            // PSTNEnable at Identifier 580 bit 0 also appears in the PSTN table with the same
            // Identifier, Order, BitNumber and default "True"; changing one entry without the
            // other would leave the two tables describing that bit differently.
            ccm.Identifier = 580;
            ccm.Order = 1;
            ccm.BitNumber = 0;
            ccm.DefaultValue = "True";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "EthernetEnable";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            // EthernetEnable at Identifier 580 bit 4 is repeated the same way in the Ethernet
            // table, with the same default "False".
            ccm.Identifier = 580;
            ccm.Order = 1;
            ccm.BitNumber = 4;
            ccm.DefaultValue = "False";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "VirtualProvider";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            // VirtualProvider takes bit 3 of Identifier 580; this table lists bits in the order 0,
            // 4, 3, so BitNumber, not row position, decides which bit a row uses.
            ccm.Identifier = 580;
            ccm.Order = 1;
            ccm.BitNumber = 3;
            ccm.DefaultValue = "False";
        }

        /// <summary>
        /// Fills a four-column PSTN table: a flag pair in columns 0 and 1, and a second label/value
        /// pair in columns 2 and 3 whose value type changes from row to row (untyped, decimal
        /// number, phone number, or Empty padding). Five of the six flags share Identifier 590 with
        /// BitNumbers 1, 2, 3, 4 and 0; the first row's flag reuses Identifier 580 bit 0.
        /// </summary>
        private void CreateCommunicationsPSTNTable(TableView tblvw)
        {
            int rh;
            int rv;
            CellMetadata ccm = null;
            RowView crvw = null;

            if (tblvw == null) { throw new ArgumentNullException(); }

            tblvw.Title = "CommunicationsPSTN";

            rh = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            // Only column 1's header is typed as Flag; column 3 holds mixed value types, so its
            // header stays untyped.
            ccm.Type = CellViewType.Flag;
            ccm.DefaultValue = "Value";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Value";

            // Cells are appended left to right within each row, so their order must follow the
            // header order: label, flag, label, value.
            rv = 0;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "PSTNEnable";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 580;
            ccm.Order = 1;
            ccm.BitNumber = 0;
            ccm.DefaultValue = "True";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "ExternalLineAccess";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            // This value cell sets no Type and no DefaultValue, so it keeps whatever a new
            // CellMetadata starts with; only its Identifier 587, Order and IsReadOnly are set.
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 587;
            ccm.Order = 1;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "AnsweringMachine";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 590;
            ccm.Order = 1;
            ccm.BitNumber = 1;
            ccm.DefaultValue = "False";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "PreDialNumber";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 588;
            ccm.Order = 1;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "VoIP";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 590;
            ccm.Order = 1;
            ccm.BitNumber = 2;
            ccm.DefaultValue = "False";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "RingsToAnswer";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            // RingsToAnswer is a DecNumber cell at Identifier 589 with default "10", stored as
            // text like every other default.
            ccm.Type = CellViewType.DecNumber;
            ccm.IsReadOnly = false;
            ccm.Identifier = 589;
            ccm.Order = 1;
            ccm.DefaultValue = "10";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "ActiveLineCheckInArm";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 590;
            ccm.Order = 1;
            ccm.BitNumber = 3;
            ccm.DefaultValue = "False";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "CallBackTelephoneNumber";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            // The callback number uses the PhoneNumber type and is given no default value.
            ccm.Type = CellViewType.PhoneNumber;
            ccm.IsReadOnly = false;
            ccm.Identifier = 591;
            ccm.Order = 1;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "ActiveLineCheckInDisarm";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 590;
            ccm.Order = 1;
            ccm.BitNumber = 4;
            ccm.DefaultValue = "False";
            rh++;
            // The last two rows have only a flag, so columns 2 and 3 are Empty to keep four cells
            // per row.
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "DialToneChecking";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 590;
            ccm.Order = 1;
            // DialToneChecking is bit 0 of Identifier 590 and the only flag in that group
            // defaulting to "True"; bits 1 to 4 all default to "False".
            ccm.BitNumber = 0;
            ccm.DefaultValue = "True";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
        }

        /// <summary>
        /// Fills an eight-column Ethernet table of four label/value pairs per row: Ethernet flags,
        /// panel network addresses, callback addresses and ports, and GSM access point settings.
        /// Rows 0 and 1 fill all eight cells; rows 2 and 3 start with a Reserved flag, and row 3
        /// ends with two Empty cells. Only column 1's header is typed, as Flag, because the other
        /// value columns mix text and decimal cells.
        /// </summary>
        private void CreateCommunicationsEthernetTable(TableView tblvw)
        {
            int rh;
            int rv;
            CellMetadata ccm = null;
            RowView crvw = null;

            if (tblvw == null) { throw new ArgumentNullException(); }

            tblvw.Title = "CommunicationsEthernet";

            rh = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.DefaultValue = "Value";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Value";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Value";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Value";

            // Each row below must produce exactly eight cells, matching the eight headers, or its
            // columns would fall out of line with the header pairs.
            rv = 0;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "EthernetEnable";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 580;
            ccm.Order = 1;
            // Same Identifier 580, Order 1 and bit 4 as the EthernetEnable cell in the
            // communications general table.
            ccm.BitNumber = 4;
            ccm.DefaultValue = "False";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "PanelStaticIP";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            // Address cells set no Type and carry their default as plain dotted text.
            ccm.IsReadOnly = false;
            ccm.Identifier = 593;
            ccm.Order = 1;
            ccm.DefaultValue = "192.168.0.1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "EthernetCallbackURLIPAdrress1";
            rh++;
            // The Ethernet callback address cell has no default value; its port, one row down at
            // Identifier 601, defaults to "10020".
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 600;
            ccm.Order = 1;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GSMAccessPointName1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 725;
            ccm.Order = 1;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "DHCP";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 592;
            ccm.Order = 1;
            ccm.BitNumber = 0;
            ccm.DefaultValue = "True";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "PanelNetMask";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 594;
            ccm.Order = 1;
            ccm.DefaultValue = "255.255.255.0";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "EthernetCallbackURLIPPort1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            // Port cells are DecNumber with default "10020"; the GPRS callback pair further down
            // mirrors this Ethernet pair at Identifiers 609 and 610.
            ccm.Type = CellViewType.DecNumber;
            ccm.IsReadOnly = false;
            ccm.Identifier = 601;
            ccm.Order = 1;
            ccm.DefaultValue = "10020";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GSMAccessPointUserName1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 726;
            ccm.Order = 1;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "Reserved";
            rh++;
            // Reserved flags set only the Flag type: no Identifier, Order, BitNumber, IsReadOnly
            // or default value is given, so nothing here ties them to a setting.
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "DNSServerIP";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 595;
            ccm.Order = 1;
            ccm.DefaultValue = "192.168.0.138";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GPRSCallbackURLIPAdrress1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 609;
            ccm.Order = 1;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GSMAccessPointPassword1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 727;
            ccm.Order = 1;

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "Reserved";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GatewayIP";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 596;
            ccm.Order = 1;
            ccm.DefaultValue = "192.168.0.254";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GPRSCallbackURLIPPort1";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.DecNumber;
            ccm.IsReadOnly = false;
            ccm.Identifier = 610;
            ccm.Order = 1;
            ccm.DefaultValue = "10020";
            rh++;
            // The access point group has only three rows, so the last row pads columns 6 and 7
            // with Empty cells.
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
        }

        /// <summary>
        /// Fills a six-column cloud table with one row per link type, Ethernet then GPRS, each
        /// giving an address, a port and a Primary flag, plus a trailing label/value pair. Unlike
        /// the other tables, every value cell here uses Order 4 rather than Order 1. The two
        /// Primary flags share Identifier 679 at bits 2 and 4.
        /// </summary>
        private void CreateCommunicationsCloudTable(TableView tblvw)
        {
            int rh;
            int rv;
            CellMetadata ccm = null;
            RowView crvw = null;

            if (tblvw == null) { throw new ArgumentNullException(); }

            tblvw.Title = "CommunicationsCloud";

            rh = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Type";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Address";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Port";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            // The Primary header is typed Flag to match the flag cells in column 3.
            ccm.Type = CellViewType.Flag;
            ccm.DefaultValue = "Primary";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Feature";
            rh++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            ccm = tblvw.ColHeaderList[rh];
            ccm.DefaultValue = "Value";

            rv = 0;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "Ethernet";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 687;
            // Order is 4 for every value cell in this table, while every other table in this file
            // uses 1.
            ccm.Order = 4;
            ccm.DefaultValue = "panelcloud.example";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.DecNumber;
            ccm.IsReadOnly = false;
            ccm.Identifier = 688;
            ccm.Order = 4;
            ccm.DefaultValue = "13000";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 679;
            ccm.Order = 4;
            ccm.BitNumber = 2;
            // The Ethernet row is primary by default ("True"); the GPRS row below is not
            // ("False").
            ccm.DefaultValue = "True";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "CloudName";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 613;
            ccm.Order = 4;
            ccm.DefaultValue = "DefaultCloudName";

            rv++;
            tblvw.RowViewList.Add(new RowView());
            crvw = tblvw.RowViewList[rv];

            rh = 0;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.DefaultValue = "GPRS";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.IsReadOnly = false;
            ccm.Identifier = 691;
            ccm.Order = 4;
            ccm.DefaultValue = "panelcloud.example";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.DecNumber;
            ccm.IsReadOnly = false;
            ccm.Identifier = 692;
            ccm.Order = 4;
            // The GPRS port defaults to "0", unlike the Ethernet port's "13000".
            ccm.DefaultValue = "0";
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Flag;
            ccm.IsReadOnly = false;
            ccm.Identifier = 679;
            ccm.Order = 4;
            ccm.BitNumber = 4;
            ccm.DefaultValue = "False";
            rh++;
            // Only the Ethernet row carries the CloudName pair; here columns 4 and 5 are Empty to
            // keep six cells.
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
            rh++;
            crvw.CellMetadataList.Add(new CellMetadata());
            ccm = crvw.CellMetadataList[rh];
            ccm.Type = CellViewType.Empty;
        }

        /// <summary>
        /// Builds the communications page from four tables appended in a fixed order: general,
        /// PSTN, Ethernet, then cloud. As on the general settings page, each TableView is appended
        /// and then read back by index tv, so the list must start empty, and moving a call in this
        /// sequence also moves its table's index on the page.
        /// </summary>
        private void CreateCommunicationsPage(PageView pgvw)
        {
            int tv;
            TableView ttblvw = null;

            if (pgvw == null) { throw new ArgumentNullException(); }

            pgvw.Title = "Communications";

            // tv tracks the index of the table just added; each builder call receives that fresh,
            // empty TableView.
            tv = 0;
            pgvw.TableViewList.Add(new TableView());
            ttblvw = pgvw.TableViewList[tv];
            CreateCommunicationsGeneralTable(ttblvw);
            tv++;
            pgvw.TableViewList.Add(new TableView());
            ttblvw = pgvw.TableViewList[tv];
            CreateCommunicationsPSTNTable(ttblvw);
            tv++;
            pgvw.TableViewList.Add(new TableView());
            ttblvw = pgvw.TableViewList[tv];
            CreateCommunicationsEthernetTable(ttblvw);
            tv++;
            pgvw.TableViewList.Add(new TableView());
            ttblvw = pgvw.TableViewList[tv];
            CreateCommunicationsCloudTable(ttblvw);
        }
    }
}
