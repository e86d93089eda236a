/*
 * Builds the in-memory description of the CMS settings page and a contacts-paths table as nested
 * lists. A PageView holds TableViews, each TableView holds column-header CellMetadata and
 * RowViews, and each RowView holds one CellMetadata per column. CreateCMSPage appends ten
 * TableViews to the page and passes each in turn to its builder, three of which are defined here;
 * each builder fills the title, headers and rows of the table it is given. Editable cells carry a
 * numeric Identifier plus an Order, so cells in one column can share an Identifier and be told
 * apart by Order. No state is kept between calls, but every list must start empty, because each
 * element is read back by a position counter right after it is added.
 */
using System;
using System.Windows;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Fills an empty table with eight headers and 144 rows. Row n has a number cell with no
        /// Identifier, an editable name cell (Identifier 260) and six editable hex cells with
        /// Identifiers 500 through 505, all carrying Order n. A null tblvw throws
        /// ArgumentNullException before anything is touched, so no half-built table is left behind.
        /// </summary>
        private void CreateCMSRadioReportCodesZonesTable
        (
            TableView tblvw
        )
        {
            // index1 counts positions within the current header list or row, and index2 counts
            // rows from 1. Both are reused across sections and reset before each one.
            int index1 = 0;
            int index2 = 0;
            CellMetadata cllmtdt = null;
            RowView rwvw = null;

            if ( tblvw == null )
            {
                throw new ArgumentNullException( );
            }

            tblvw.Title = "CMSRadioReportCodesZones";
            // The frozen count covers the number and name columns, which are the first two headers
            // added below.
            tblvw.FrozenColumnCount = 2;

            // Each header is appended and then fetched back at index1. That only reaches the new
            // element when ColHeaderList began empty; if the table already had headers, the
            // earlier entries would be relabelled instead. Header text goes in DefaultValue, the
            // same property the rows use for their initial cell text.
            index1 = 0;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "ZoneNumber";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "ZoneName";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Alarm";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Restore";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Fault";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "FaultRestore";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Bypass";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "BypassRestore";

            // Runs 144 times with index2 from 1 to 144, so rows are numbered from 1 while
            // RowViewList stays 0-based. The Byte casts below hold because 144 is under 256;
            // raising the bound past 255 would wrap the Order values unless arithmetic is checked.
            for ( index2 = 1; index2 <= 144; index2++ )
            {
                tblvw.RowViewList.Add( new RowView( ) );
                // index2 - 1 turns the 1-based row number into the list position just filled. For
                // example, row 1 is RowViewList[0] and row 144 is RowViewList[143].
                rwvw = tblvw.RowViewList[index2 - 1];

                // index1 restarts at 0 so that it tracks positions in this row's own
                // CellMetadataList rather than in the header list.
                index1 = 0;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                // The number cell sets only IsNumberedByOrder and Order. It has no Identifier,
                // Type or IsReadOnly setting, unlike the editable cells after it.
                cllmtdt.IsNumberedByOrder = true;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.IsNumberedByOrder = true;
                cllmtdt.IsReadOnly = false;
                // All 144 zone-name cells share Identifier 260, and only Order, equal to the row
                // number, separates zone 5's name from zone 6's.
                cllmtdt.Identifier = 260;
                cllmtdt.Order = ( Byte ) index2;
                cllmtdt.DefaultValue = "DefaultZoneName";

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                // The six report-code cells are editable hex cells in header order: Alarm 500,
                // Restore 501, Fault 502, FaultRestore 503, Bypass 504, BypassRestore 505. A
                // cell's column is fixed only by the order it is added, so this sequence must stay
                // aligned with the eight headers.
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 500;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 501;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 502;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 503;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 504;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 505;
                cllmtdt.Order = ( Byte ) index2;
            }
        }

        /// <summary>
        /// Fills an empty table with four headers and 145 rows: a first row for events not tied to
        /// a user, then one row for each user from 1 to 144. A null tblvw throws
        /// ArgumentNullException before any change is made.
        /// </summary>
        private void CreateCMSRadioReportCodesArmDisarmTable
        (
            TableView tblvw
        )
        {
            int index1 = 0;
            int index2 = 0;
            CellMetadata cllmtdt = null;
            RowView rwvw = null;

            if ( tblvw == null )
            {
                throw new ArgumentNullException( );
            }

            tblvw.Title = "CMSRadioReportCodesArmDisarm";
            tblvw.FrozenColumnCount = 2;

            // Uses the same add-then-index pattern as the zones table. UserNumber and UserName are
            // the two columns counted by FrozenColumnCount.
            index1 = 0;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "UserNumber";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "UserName";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Arm";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Disarm";

            // The non-user row is built by hand as row 1, at RowViewList[0]. For that reason the
            // loop below must start at index2 = 2, so its rows are appended after this one.
            index2 = 1;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2 - 1];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            // This row's number cell is Empty, so it shows no user number. Its name cell gets
            // Order 1 and fixed text, but no Identifier and no IsNumberedByOrder, unlike the user
            // rows.
            cllmtdt.Type = CellViewType.Empty;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Order = ( Byte ) index2;
            cllmtdt.DefaultValue = "NonUser";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            // The non-user arm and disarm codes have their own Identifiers, 540 and 541, with
            // Order 1. They do not collide with user 1's cells, which also have Order 1 but use
            // Identifiers 538 and 539.
            cllmtdt.Identifier = 540;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 541;
            cllmtdt.Order = 1;

            // index2 runs from 2 to 145 and is the list position plus one, while index2 - 1 is the
            // user number. For index2 = 2 the row goes to RowViewList[1] with Order 1; for index2
            // = 145 it goes to RowViewList[144] with Order 144, still within Byte range.
            for ( index2 = 2; index2 <= 145; index2++ )
            {
                tblvw.RowViewList.Add( new RowView( ) );
                rwvw = tblvw.RowViewList[index2 - 1];

                index1 = 0;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.IsNumberedByOrder = true;
                cllmtdt.Order = ( Byte ) ( index2 - 1 );

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.IsNumberedByOrder = true;
                cllmtdt.IsReadOnly = false;
                // User-name cells share Identifier 411 and are split by Order, which is the user
                // number rather than the row position.
                cllmtdt.Identifier = 411;
                cllmtdt.Order = ( Byte ) ( index2 - 1 );
                cllmtdt.DefaultValue = "DefaultUserName";

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                // Arm codes use Identifier 538 and disarm codes 539. Both are editable hex cells
                // keyed by the same user Order as the name cell in that row.
                cllmtdt.Identifier = 538;
                cllmtdt.Order = ( Byte ) ( index2 - 1 );

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 539;
                cllmtdt.Order = ( Byte ) ( index2 - 1 );
            }
        }

        /// <summary>
        /// Fills an empty table with three headers and nineteen fixed rows, one for each event
        /// kind. Each row has a plain label cell, an editable hex Alarm cell, and either an
        /// editable hex Restore cell or an Empty placeholder. Every editable cell here has Order 1
        /// and its own Identifier, so the Identifier alone tells them apart. A null tblvw throws
        /// ArgumentNullException before any change is made.
        /// </summary>
        private void CreateCMSRadioReportCodesGeneralTable
        (
            TableView tblvw
        )
        {
            int index1 = 0;
            int index2 = 0;
            CellMetadata cllmtdt = null;
            RowView rwvw = null;

            if ( tblvw == null )
            {
                throw new ArgumentNullException( );
            }

            // Unlike the zone and arm/disarm tables, this table sets no FrozenColumnCount, so it
            // keeps whatever value TableView starts with.
            tblvw.Title = "CMSRadioReportCodesGeneral";

            index1 = 0;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Event";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Alarm";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "Restore";

            // Rows here are indexed from index2 = 0 directly, with no minus-one step, because
            // index2 is only a list position and is never used as an Order. After each Add it must
            // equal RowViewList.Count - 1.
            index2 = 0;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            // The label cell sets only DefaultValue, with no Type, Identifier or Order, so it
            // carries just the event name text.
            cllmtdt.DefaultValue = "ACFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            // Identifiers follow the row order only for the first three events (510 to 515).
            // FuseFault then uses 522/523, so a new row's numbers cannot be found by adding one to
            // the row above.
            cllmtdt.Identifier = 510;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 511;
            cllmtdt.Order = 1;

            // Every following row repeats the same steps: increment index2, append a RowView, read
            // it back at index2, then fill the label, Alarm and Restore cells.
            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "LowBattery";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 512;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 513;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "PowerFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 514;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 515;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "FuseFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 522;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 523;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "PeripheralPowerFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 532;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 533;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "CommunicationFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 534;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 535;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            // PhoneLineFault, CellularFault and EthernetFault go back to the 516 to 521 range
            // after CommunicationFault's 534/535. Within each of those pairs, Alarm is even and
            // Restore is odd.
            cllmtdt.DefaultValue = "PhoneLineFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 516;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 517;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "CellularFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 518;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 519;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "EthernetFault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 520;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 521;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "Siren1Fault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 524;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 525;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "Siren2Fault";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 526;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 527;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            // PanicAlarm pairs Alarm 528 with Restore 543, so its two Identifiers are not
            // consecutive. FireAlarm does the same with 529 and 544.
            cllmtdt.DefaultValue = "PanicAlarm";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 528;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 543;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "FireAlarm";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 529;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 544;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "TechnicianOnSite";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 536;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            // TechnicianOnSite, InvalidCode and Test have only an Alarm code. Their Restore cell
            // is an Empty placeholder with no Identifier, so each row still has three cells, one
            // under each header.
            cllmtdt.Type = CellViewType.Empty;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "InvalidCode";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 537;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.Empty;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "Test";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 542;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.Empty;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            // The three tamper rows come last in the list yet include the lowest Identifiers in
            // this table, 506 to 509, followed by 530/531 for the peripheral tamper row.
            cllmtdt.DefaultValue = "Tamper1Alarm";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 506;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 507;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "Tamper2Alarm";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 508;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 509;
            cllmtdt.Order = 1;

            index2++;
            tblvw.RowViewList.Add( new RowView( ) );
            rwvw = tblvw.RowViewList[index2];

            index1 = 0;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.DefaultValue = "PeripheralTamperAlarm";

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 530;
            cllmtdt.Order = 1;

            index1++;
            rwvw.CellMetadataList.Add( new CellMetadata( ) );
            cllmtdt = rwvw.CellMetadataList[index1];
            cllmtdt.Type = CellViewType.HexNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 531;
            cllmtdt.Order = 1;
        }

        /// <summary>
        /// Builds the CMS page by setting its title, then appending ten TableViews and handing each
        /// to its builder in a fixed sequence. As a result, TableViewList position 0 is the primary
        /// settings table and position 9 is the general radio report codes table. A null pgvw
        /// throws ArgumentNullException before the page is changed.
        /// </summary>
        private void CreateCMSPage
        (
            PageView pgvw
        )
        {
            int index1 = 0;
            TableView tblvw = null;

            if ( pgvw == null )
            {
                throw new ArgumentNullException( );
            }

            pgvw.Title = "CMS";

            // Each step appends before calling the builder and reads the table back at index1,
            // which relies on TableViewList starting empty. Each builder then fills a newly
            // constructed TableView.
            index1 = 0;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            // If a builder throws, the tables appended before it stay in the list, and the table
            // being built is left only as far as that builder got.
            CreateCMSPrimarySettingsTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSPSTNAndGSMVoiceTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSPSTNAndGSMVoiceProtocolTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSEthernetAndGPRSTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSEventsToReportTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSGeneralReportCodesTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSRadioTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            // The three radio report-code tables come last, in the order zones, arm/disarm,
            // general. Reordering these calls changes their positions in TableViewList.
            CreateCMSRadioReportCodesZonesTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSRadioReportCodesArmDisarmTable( tblvw );

            index1++;
            pgvw.TableViewList.Add( new TableView( ) );
            tblvw = pgvw.TableViewList[index1];
            CreateCMSRadioReportCodesGeneralTable( tblvw );
        }

        /// <summary>
        /// Fills an empty table with seven headers and 32 contact rows. Each row has a number cell,
        /// an editable name cell (Identifier 900), a phone-number cell (901) and four selector
        /// cells (902 to 905) that all name the list SlctrLst13. All cells in row n carry Order n.
        /// A null tblvw throws ArgumentNullException first.
        /// </summary>
        private void CreateContactsPathsTable
        (
            TableView tblvw
        )
        {
            int index1 = 0;
            int index2 = 0;
            CellMetadata cllmtdt = null;
            RowView rwvw = null;

            if ( tblvw == null )
            {
                throw new ArgumentNullException( );
            }

            tblvw.Title = "ContactsPaths";
            tblvw.FrozenColumnCount = 2;

            index1 = 0;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "ContactNumber";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "ContactName";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.DefaultValue = "ContactPhoneNumber";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            // Unlike the first three headers, the four link headers carry Type Selector and the
            // SlctrLst13 list, matching the cells beneath them.
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst13";
            cllmtdt.DefaultValue = "ContactLink1";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst13";
            cllmtdt.DefaultValue = "ContactLink2";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst13";
            cllmtdt.DefaultValue = "ContactBackupLink1";

            index1++;
            tblvw.ColHeaderList.Add( new CellMetadata( ) );
            cllmtdt = tblvw.ColHeaderList[index1];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst13";
            cllmtdt.DefaultValue = "ContactBackupLink2";

            // index2 runs from 1 to 32 and becomes each row's Order. For example, contact 32 sits
            // at RowViewList[31] with Order 32.
            for ( index2 = 1; index2 <= 32; index2++ )
            {
                tblvw.RowViewList.Add( new RowView( ) );
                rwvw = tblvw.RowViewList[index2 - 1];

                index1 = 0;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.IsNumberedByOrder = true;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.IsNumberedByOrder = true;
                cllmtdt.IsReadOnly = false;
                // Contact-name cells share Identifier 900 and differ only by Order, as the zone
                // and user names do.
                cllmtdt.Identifier = 900;
                cllmtdt.Order = ( Byte ) index2;
                cllmtdt.DefaultValue = "DefaultContactName";

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                // The phone-number cell uses the PhoneNumber type and, unlike the name and link
                // cells around it, sets no DefaultValue.
                cllmtdt.Type = CellViewType.PhoneNumber;
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 901;
                cllmtdt.Order = ( Byte ) index2;

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.Selector;
                cllmtdt.SelectorList = "SlctrLst13";
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 902;
                cllmtdt.Order = ( Byte ) index2;
                // The first link cell defaults to "2" and the other three to "1". These are held
                // as text in DefaultValue, like every other default in this code.
                cllmtdt.DefaultValue = "2";

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.Selector;
                cllmtdt.SelectorList = "SlctrLst13";
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 903;
                cllmtdt.Order = ( Byte ) index2;
                cllmtdt.DefaultValue = "1";

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.Selector;
                cllmtdt.SelectorList = "SlctrLst13";
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 904;
                cllmtdt.Order = ( Byte ) index2;
                cllmtdt.DefaultValue = "1";

                index1++;
                rwvw.CellMetadataList.Add( new CellMetadata( ) );
                cllmtdt = rwvw.CellMetadataList[index1];
                cllmtdt.Type = CellViewType.Selector;
                cllmtdt.SelectorList = "SlctrLst13";
                cllmtdt.IsReadOnly = false;
                cllmtdt.Identifier = 905;
                cllmtdt.Order = ( Byte ) index2;
                cllmtdt.DefaultValue = "1";
            }
        }
    }
}
