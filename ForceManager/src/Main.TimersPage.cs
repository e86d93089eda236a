/*
 * Builds the in-memory description of the "Timers" page for the Main window: a PageView holding
 * four TableViews, each made of column-header cells and rows of CellMetadata. CreateTimersPage is
 * the entry point; it appends four new tables to the page and hands each to its table builder in a
 * fixed order. Every builder repeats one pattern: append a new element, fetch it back by a running
 * index, then set its fields, so the indexes only match the new elements when the lists start
 * empty. In every row, the first cell holds only label text, and the second is an editable
 * decimal-number cell keyed by a ushort Identifier and a byte Order, with its default held as
 * text.
 */
namespace ForceManager {
    using ForceCom;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// Fills one TableView with the alarm-output timer table: a "Type"/"Time" header pair and
        /// thirteen rows, from Burglary to GeneralType5. Every value cell in this table defaults to
        /// the text "240". The method only appends to the table's lists and writes fields; it reads
        /// nothing back apart from the element it just added, and it returns nothing, so the caller
        /// sees the result only through the passed-in TableView.
        /// </summary>
        private void CreateTimersOutputsAlarmsTable(TableView tblvw) {
            // cellIndex and rowIndex count from the start of their lists, not from the first
            // element this method adds, so they point at the new element only when the list was
            // empty before this call.
            int cellIndex = 0;
            int rowIndex = 0;
            CellMetadata cell = null;
            RowView row = null;
            // The argument check runs before any list is touched, so a null argument leaves
            // nothing half-built. The exception is raised without a parameter name or message.
            if ((tblvw == null)) {
                throw new System.ArgumentNullException();
            }
            tblvw.Title = "TimersOutputsAlarms";
            cellIndex = 0;
            // Add-then-index pattern: with an empty ColHeaderList, index 0 is the header just
            // added. If the list already held headers, `cell` would refer to an older header, its
            // text would be overwritten, and the new header would keep whatever CellMetadata sets
            // by default.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            // Header cells get only DefaultValue, which serves as their caption. Type, Identifier
            // and Order are left at whatever the CellMetadata constructor sets.
            cell.DefaultValue = "Type";
            cellIndex = (cellIndex + 1);
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            cell.DefaultValue = "Time";
            // Each row follows the same layout: cell 0 is the label and cell 1 is the value.
            // cellIndex is reset to 0 for every new row because each RowView has its own
            // CellMetadataList.
            rowIndex = 0;
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // Label cells, like headers, carry only text. Nothing else is set, so they stay at the
            // CellMetadata defaults for Type, IsReadOnly and Identifier.
            cell.DefaultValue = "Burglary";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // The value cell is made editable and typed as a decimal number. Identifier 202 is the
            // key that ties this cell to its setting, and Order 1 marks the single instance of
            // that setting. Compare the operation-code table, where one Identifier is repeated
            // with Orders 1 to 8.
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(202));
            cell.Order = 1;
            // Defaults are stored as strings even for DecNumber cells. Any conversion to a number
            // depends on code that reads the cell together with its Type.
            cell.DefaultValue = "240";
            // Each rowIndex increment is paired with exactly one RowViewList.Add. Dropping either
            // one would make the next fetch return the wrong row; for example, the Panic cells
            // would be written into the Burglary row.
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "Panic";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            // Identifiers do not follow row order. The table runs 202, 210, 211, 209, 213, 212,
            // 203, 218, then 204 to 208. Moving a row block changes only where the row appears,
            // not which Identifier its value cell carries.
            cell.Identifier = ((ushort)(210));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "SilentPanic";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(211));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "Fire";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(209));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "Medical";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(213));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "Duress";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(212));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // AntiMask uses Identifier 203 and Tamper uses 218. Each row's Identifier is written
            // as a literal, so copying a block to add a row requires changing that literal by
            // hand.
            cell.DefaultValue = "AntiMask";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(203));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "Tamper";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(218));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // The five GeneralType rows take consecutive Identifiers 204 to 208 in row order. This
            // is the only run of this table where row order and Identifier order match.
            cell.DefaultValue = "GeneralType1";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(204));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "GeneralType2";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(205));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "GeneralType3";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(206));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "GeneralType4";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(207));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "GeneralType5";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(208));
            cell.Order = 1;
            // This is the last row. The table ends with thirteen rows, each holding two cells,
            // under two headers.
            cell.DefaultValue = "240";
        }
        
        /// <summary>
        /// Fills one TableView with the miscellaneous output timer table: "Type"/"Time" headers and
        /// fifteen rows, from AnyFault to InvalidCode. Unlike the alarm table, the defaults vary
        /// per row: 9999 for the six fault rows and ZoneBypassSec, 240 for the two siren rows, and
        /// smaller values such as 30, 60, 3, 5 and 15 for the rest.
        /// </summary>
        private void CreateTimersOutputsVariousTable(TableView tblvw) {
            int cellIndex = 0;
            int rowIndex = 0;
            CellMetadata cell = null;
            RowView row = null;
            // Same guard as the other builders. It throws before the Title or any list is changed.
            if ((tblvw == null)) {
                throw new System.ArgumentNullException();
            }
            tblvw.Title = "TimersOutputsVarious";
            cellIndex = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            cell.DefaultValue = "Type";
            cellIndex = (cellIndex + 1);
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            cell.DefaultValue = "Time";
            rowIndex = 0;
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // The first six rows, AnyFault through CommunicationFaultSec, use consecutive
            // Identifiers 222 to 227. They also share the default "9999".
            cell.DefaultValue = "AnyFault";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(222));
            cell.Order = 1;
            // "9999" is only the initial text of the cell. The cell's IsReadOnly is false, so the
            // value shown here can be changed.
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "ACFaultSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(223));
            cell.Order = 1;
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "LowBatterySec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(224));
            cell.Order = 1;
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "PhoneFaultSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(225));
            cell.Order = 1;
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "GSMFaultSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(226));
            cell.Order = 1;
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "CommunicationFaultSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(227));
            cell.Order = 1;
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // ExtSirenSec and IntSirenSec break from the 222–227 run with Identifiers 200 and 201.
            // Their default of "240" matches the alarm table's defaults, not the 9999 of the rows
            // above.
            cell.DefaultValue = "ExtSirenSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(200));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "IntSirenSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(201));
            cell.Order = 1;
            cell.DefaultValue = "240";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "MicrophoneSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            // MicrophoneSec uses Identifier 214. ZoneBypassSec follows with 216, so Identifiers
            // are not assigned by row position.
            cell.Identifier = ((ushort)(214));
            cell.Order = 1;
            cell.DefaultValue = "30";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "ZoneBypassSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(216));
            cell.Order = 1;
            cell.DefaultValue = "9999";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "SmokeDetectSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(217));
            cell.Order = 1;
            // SmokeDetectSec defaults to "60" and ChimeActivationSec to "3". Each default is a
            // separate literal, so changing one row's default does not affect any other row.
            cell.DefaultValue = "60";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "ChimeActivationSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(219));
            cell.Order = 1;
            cell.DefaultValue = "3";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "KeyfobSec";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(228));
            cell.Order = 1;
            cell.DefaultValue = "5";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // Unlike most rows here, this label has no "Sec" suffix. Label text is only displayed
            // and does not affect the cell's Identifier (231) or Order.
            cell.DefaultValue = "ZoneFollowerOutputHoldTime";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(231));
            cell.Order = 1;
            cell.DefaultValue = "15";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "InvalidCode";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            // The last row, InvalidCode, uses Identifier 232 with default "5". Its label resembles
            // InvalidCodeCount in the general table, but the two rows are separate cells with
            // different Identifiers (232 and 193).
            cell.Identifier = ((ushort)(232));
            cell.Order = 1;
            cell.DefaultValue = "5";
        }
        
        /// <summary>
        /// Fills one TableView with the general timer table. It uses "Feature"/"Time" headers
        /// rather than "Type"/"Time", and holds thirteen rows from EntryDelay1 to
        /// WirelessSupervision with Identifiers taken from 180 to 193. The method's structure
        /// matches the other single-instance builders: every value cell is an editable DecNumber
        /// with Order 1.
        /// </summary>
        private void CreateTimersGeneralTable(TableView tblvw) {
            int cellIndex = 0;
            int rowIndex = 0;
            CellMetadata cell = null;
            RowView row = null;
            // Same null guard as the other builders. Nothing is written to the table when it
            // throws.
            if ((tblvw == null)) {
                throw new System.ArgumentNullException();
            }
            tblvw.Title = "TimersGeneral";
            cellIndex = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            cell.DefaultValue = "Feature";
            cellIndex = (cellIndex + 1);
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            cell.DefaultValue = "Time";
            rowIndex = 0;
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // EntryDelay1 and EntryDelay2 come first with Identifiers 181 and 182, and ExitDelay
            // (180) follows as the third row. Row order is a display choice, separate from the
            // Identifier values.
            cell.DefaultValue = "EntryDelay1";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(181));
            cell.Order = 1;
            cell.DefaultValue = "20";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "EntryDelay2";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(182));
            cell.Order = 1;
            cell.DefaultValue = "60";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "ExitDelay";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(180));
            cell.Order = 1;
            cell.DefaultValue = "60";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "DoubleKnock";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(184));
            cell.Order = 1;
            cell.DefaultValue = "30";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "CrossZones";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(185));
            cell.Order = 1;
            cell.DefaultValue = "30";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            // SoakTestDays takes Identifier 183 and defaults to "3". It sits after CrossZones
            // (185), one more place where row position and Identifier differ.
            cell.DefaultValue = "SoakTestDays";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(183));
            cell.Order = 1;
            cell.DefaultValue = "3";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "BypassLimit";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(186));
            cell.Order = 1;
            // BypassLimit's default "0" is the only zero default in this file. Every other value
            // cell starts with a positive number.
            cell.DefaultValue = "0";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "AutoBypassLimit";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(187));
            cell.Order = 1;
            cell.DefaultValue = "24";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "InactivityDays";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(188));
            cell.Order = 1;
            cell.DefaultValue = "7";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "InvalidCodeCount";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            // InvalidCodeCount uses Identifier 193, and the row after it, InvalidCodeKeypadBlock,
            // uses 189. Sorting rows by Identifier would therefore move this row to the end.
            cell.Identifier = ((ushort)(193));
            cell.Order = 1;
            cell.DefaultValue = "24";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "InvalidCodeKeypadBlock";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(189));
            cell.Order = 1;
            cell.DefaultValue = "180";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "SirenBeep";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(191));
            cell.Order = 1;
            // SirenBeep defaults to "300", the largest default in this table. Like all defaults
            // here, it is stored as text.
            cell.DefaultValue = "300";
            rowIndex = (rowIndex + 1);
            tblvw.RowViewList.Add(new RowView());
            row = tblvw.RowViewList[rowIndex];
            cellIndex = 0;
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.DefaultValue = "WirelessSupervision";
            cellIndex = (cellIndex + 1);
            row.CellMetadataList.Add(new CellMetadata());
            cell = row.CellMetadataList[cellIndex];
            cell.Type = CellViewType.DecNumber;
            cell.IsReadOnly = false;
            cell.Identifier = ((ushort)(192));
            cell.Order = 1;
            // WirelessSupervision is the last row, with Identifier 192 and default "12". The table
            // ends with thirteen two-cell rows.
            cell.DefaultValue = "12";
        }
        
        /// <summary>
        /// Fills one TableView with eight operation-code rows built in a loop instead of written
        /// out. All eight rows share the label "ControlCode" and the value Identifier 230 and
        /// differ only in Order. The loop variable `index` serves as the row counter and the Order
        /// value at the same time.
        /// </summary>
        private void CreateTimersOperationCodesTable(TableView tblvw) {
            int cellIndex = 0;
            int index = 0;
            CellMetadata cell = null;
            RowView row = null;
            if ((tblvw == null)) {
                throw new System.ArgumentNullException();
            }
            tblvw.Title = "TimersOperationCodes";
            cellIndex = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            cell.DefaultValue = "Feature";
            cellIndex = (cellIndex + 1);
            tblvw.ColHeaderList.Add(new CellMetadata());
            cell = tblvw.ColHeaderList[cellIndex];
            // The second header reads "TimeInSec" here, where the other three tables use "Time".
            // The header is only a caption and changes no value cell.
            cell.DefaultValue = "TimeInSec";
            // The loop runs with index from 1 to 8 inclusive. The row fetched is RowViewList[index
            // - 1], so index 1 maps to row 0 and index 8 to row 7. The mapping holds only if
            // RowViewList was empty beforehand; otherwise the fetched row would be an older one.
            for (index = 1; (index <= 8); index = (index + 1)) {
                tblvw.RowViewList.Add(new RowView());
                row = tblvw.RowViewList[(index - 1)];
                cellIndex = 0;
                row.CellMetadataList.Add(new CellMetadata());
                cell = row.CellMetadataList[cellIndex];
                // Only the label cells in this table set IsNumberedByOrder. Because every label
                // reads "ControlCode", the Order written next, equal to index, is what tells the
                // rows apart; for example, the third pass gives Order 3.
                cell.IsNumberedByOrder = true;
                cell.Order = ((byte)(index));
                cell.DefaultValue = "ControlCode";
                cellIndex = (cellIndex + 1);
                row.CellMetadataList.Add(new CellMetadata());
                cell = row.CellMetadataList[cellIndex];
                cell.Type = CellViewType.DecNumber;
                cell.IsReadOnly = false;
                // All eight value cells share Identifier 230, so the pair (Identifier, Order)
                // identifies each one: 230 with Order 1 up to 230 with Order 8. The byte cast
                // fits, since index never exceeds 8.
                cell.Identifier = ((ushort)(230));
                cell.Order = ((byte)(index));
                // Each of the eight value cells starts at "5". They are separate CellMetadata
                // objects, so editing one does not change the others.
                cell.DefaultValue = "5";
            }
        }
        
        /// <summary>
        /// Entry point for the page: it sets the page Title, then appends four TableViews and fills
        /// each with its builder. Each builder throws on a null TableView. Here each builder
        /// receives the element fetched back from TableViewList at the running index, so the page
        /// must start with no tables for each builder to fill the table just added.
        /// </summary>
        private void CreateTimersPage(PageView pgvw) {
            int index = 0;
            TableView tblvw = null;
            // The page is checked before its Title or table list is changed, so a null argument
            // leaves no partial page.
            if ((pgvw == null)) {
                throw new System.ArgumentNullException();
            }
            pgvw.Title = "Timers";
            index = 0;
            // The same add-then-fetch step is used at page level. With an empty TableViewList,
            // indexes 0 to 3 map to the four tables added in this method.
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[index];
            // The call order fixes the table order on the page: alarm outputs at index 0, various
            // outputs at 1, general timers at 2, and operation codes at 3. Swapping two call
            // blocks swaps their positions in TableViewList.
            this.CreateTimersOutputsAlarmsTable(tblvw);
            index = (index + 1);
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[index];
            this.CreateTimersOutputsVariousTable(tblvw);
            index = (index + 1);
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[index];
            this.CreateTimersGeneralTable(tblvw);
            index = (index + 1);
            pgvw.TableViewList.Add(new TableView());
            tblvw = pgvw.TableViewList[index];
            // The operation-code table is added last, at index 3. After this call the page holds
            // four tables with 13, 15, 13 and 8 rows.
            this.CreateTimersOperationCodesTable(tblvw);
        }
    }
}
