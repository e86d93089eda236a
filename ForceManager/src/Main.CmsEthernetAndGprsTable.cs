/*
 * Builds the layout of a five-column table inside a TableView: a label column, then four value
 * columns whose headers pair two CMS instances with Ethernet and GPRS. Each row holds a label cell
 * in column 0 and four editable cells, each carrying an Identifier, an Order and, in some rows, a
 * Type and a DefaultValue text. Columns 1 and 3 share an identifier, as do columns 2 and 4, and
 * Order 1 or 2 tells each pair apart, matching the CMS1 and CMS2 headers. After ten fixed rows, a
 * loop appends one AccountID row per step up to i32ExportImportEncryptBlockSize and derives those
 * rows' identifiers from a base number plus the step. Each header, row and cell is appended and
 * then read back by position, so the lists being filled must start empty.
 */
namespace ForceManager
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ForceCom;
    using Microsoft.Win32;
    using System.Security.Cryptography;
    using OfficeOpenXml;
    using ForceManagerAccount;
    using Newtonsoft.Json;

    public partial class Main : Window
    {
        /// <summary>
        /// Fills tblvw in place and returns nothing. It sets the title, adds five column headers,
        /// then adds ten fixed rows followed by one row per loop step, each row holding exactly
        /// five cells in header order. Passing a TableView that already has headers or rows would
        /// misalign the position-based lookups below.
        /// </summary>
        private void CreateCMSEthernetAndGPRSTable(TableView tblvw)
        {
            // Loop counter for the AccountID rows; it starts at 1, so it doubles as the Order
            // shown on each row's label and as the offset added to the identifier bases.
            int i32Loop = 0;
            // Index of the cell or header just appended in the current list. It is reset to 0 at
            // the start of every row and advanced once per cell.
            int i32PosColumn = 0;
            // Index of the row just appended. It grows by one per row and is never reset, so it
            // runs from 0 through 9 for the fixed rows and continues from 10 in the loop.
            int i32PosRow = 0;
            // Working reference to the header or cell being configured. Every property set below
            // goes to whichever entry it points at.
            CellMetadata clmdD = null;
            // Working reference to the row currently being filled.
            RowView rwvwD = null;

            // The null check comes before any change, so a null argument leaves nothing half
            // built. The exception carries no parameter name.
            if (tblvw == null)
            {
                throw new ArgumentNullException();
            }

            // The title is set before the headers and rows are added.
            tblvw.Title = "CMSEthernetAndGPRS";

            // column header text
            // column 1
            i32PosColumn = 0;
            // Each entry is appended first and then fetched by index. This yields the new entry
            // only while the list held exactly i32PosColumn items beforehand. With existing
            // headers, the older entries would be relabelled and the new ones left blank.
            tblvw.ColHeaderList.Add(new CellMetadata());
            clmdD = tblvw.ColHeaderList[i32PosColumn];
            // Header cells get only their text through DefaultValue. Every other property stays at
            // the CellMetadata default.
            clmdD.DefaultValue = "Feature";
            // column 2
            i32PosColumn++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            clmdD = tblvw.ColHeaderList[i32PosColumn];
            // The header order fixes the pairing used in every row: columns 1 and 3 are Ethernet,
            // columns 2 and 4 are GPRS, and columns 1–2 and 3–4 belong to CMS1 and CMS2
            // respectively.
            clmdD.DefaultValue = "CMS1Ethernet";
            // column 3
            i32PosColumn++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            clmdD = tblvw.ColHeaderList[i32PosColumn];
            clmdD.DefaultValue = "CMS1GPRS";
            // column 4
            i32PosColumn++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            clmdD = tblvw.ColHeaderList[i32PosColumn];
            clmdD.DefaultValue = "CMS2Ethernet";
            // column 5
            i32PosColumn++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            clmdD = tblvw.ColHeaderList[i32PosColumn];
            clmdD.DefaultValue = "CMS2GPRS";

            // rows

            i32PosRow = 0;
            // Rows follow the same append-then-index pattern as the headers. Row 0 is fetched at
            // index 0 only because RowViewList was empty.
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 0, column 0 (header)
            i32PosColumn = 0;
            // Column 0 of every row is a label cell that sets only DefaultValue, like a header,
            // and is given no Identifier.
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "Address1";
            // cell in row 0, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            // This cell sets no Type and no DefaultValue, so it keeps the CellMetadata defaults
            // for both. The same holds for the Address2 row.
            clmdD.IsReadOnly = false;
            // Identifier 687 with Order 1 marks the CMS1 Ethernet value. Column 3 reuses 687 with
            // Order 2, so the identifier and Order together, not the identifier alone, distinguish
            // the two cells.
            clmdD.Identifier = 687;
            clmdD.Order = 1;
            // cell in row 0, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            // The GPRS columns use their own identifier, 691, again split by Order 1 and 2 across
            // columns 2 and 4.
            clmdD.Identifier = 691;
            clmdD.Order = 1;
            // cell in row 0, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            // Same identifier as column 1. Only the Order changes to 2 for the second CMS column.
            clmdD.Identifier = 687;
            clmdD.Order = 2;
            // cell in row 0, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 691;
            clmdD.Order = 2;

            // Starting a new row means advancing i32PosRow, appending a RowView, fetching it back
            // and resetting the column index to 0. Every later row repeats these steps in this
            // order.
            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 1, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "Port1";
            // cell in row 1, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            // DecNumber cells carry their default as text. Here "10001" is the initial content for
            // all four Port1 cells.
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 688;
            clmdD.Order = 1;
            // The same default string is repeated in all four columns of this row, so a change has
            // to be made four times to stay consistent.
            clmdD.DefaultValue = "10001";
            // cell in row 1, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 692;
            clmdD.Order = 1;
            clmdD.DefaultValue = "10001";
            // cell in row 1, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 688;
            clmdD.Order = 2;
            clmdD.DefaultValue = "10001";
            // cell in row 1, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 692;
            clmdD.Order = 2;
            clmdD.DefaultValue = "10001";

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 2, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            // Address2 mirrors Address1's layout, with identifier 689 for the Ethernet pair and
            // 693 for the GPRS pair.
            clmdD.DefaultValue = "Address2";
            // cell in row 2, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 689;
            clmdD.Order = 1;
            // cell in row 2, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 693;
            clmdD.Order = 1;
            // cell in row 2, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 689;
            clmdD.Order = 2;
            // cell in row 2, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 693;
            clmdD.Order = 2;

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 3, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            // Port2 mirrors Port1's layout and "10001" default, with identifiers 690 and 694.
            clmdD.DefaultValue = "Port2";
            // cell in row 3, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 690;
            clmdD.Order = 1;
            clmdD.DefaultValue = "10001";
            // cell in row 3, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 694;
            clmdD.Order = 1;
            clmdD.DefaultValue = "10001";
            // cell in row 3, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 690;
            clmdD.Order = 2;
            clmdD.DefaultValue = "10001";
            // cell in row 3, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 694;
            clmdD.Order = 2;
            clmdD.DefaultValue = "10001";

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 4, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "EncryptionKey";
            // cell in row 4, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            // Cells of type EncryptionKey get no DefaultValue. Identifiers 719 and 720 cover the
            // Ethernet and GPRS pairs.
            clmdD.Type = CellViewType.EncryptionKey;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 719;
            clmdD.Order = 1;
            // cell in row 4, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.EncryptionKey;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 720;
            clmdD.Order = 1;
            // cell in row 4, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.EncryptionKey;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 719;
            clmdD.Order = 2;
            // cell in row 4, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.EncryptionKey;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 720;
            clmdD.Order = 2;

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 5, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "PeriodicalTestTime";
            // cell in row 5, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            // Time-typed cells with no default. The pairs use 705 for the Ethernet columns and 706
            // for the GPRS columns.
            clmdD.Type = CellViewType.Time;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 705;
            clmdD.Order = 1;
            // cell in row 5, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.Time;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 706;
            clmdD.Order = 1;
            // cell in row 5, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.Time;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 705;
            clmdD.Order = 2;
            // cell in row 5, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.Time;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 706;
            clmdD.Order = 2;

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 6, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "PeriodicalTestInterval";
            // cell in row 6, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            // In this row the Ethernet pair (columns 1 and 3) uses 710 and the GPRS pair (columns
            // 2 and 4) uses 709, so the smaller number sits in the GPRS columns here. Each pair
            // still shares one identifier split by Order.
            clmdD.Identifier = 710;
            clmdD.Order = 1;
            // The default "24" is set as text on all four cells of this row.
            clmdD.DefaultValue = "24";
            // cell in row 6, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 709;
            clmdD.Order = 1;
            clmdD.DefaultValue = "24";
            // cell in row 6, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 710;
            clmdD.Order = 2;
            clmdD.DefaultValue = "24";
            // cell in row 6, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 709;
            clmdD.Order = 2;
            clmdD.DefaultValue = "24";

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 7, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "SupervisionInterval";
            // cell in row 7, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 721;
            clmdD.Order = 1;
            // Default "4" on all four cells. The Ethernet pair uses 721 and the GPRS pair 723.
            clmdD.DefaultValue = "4";
            // cell in row 7, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 723;
            clmdD.Order = 1;
            clmdD.DefaultValue = "4";
            // cell in row 7, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 721;
            clmdD.Order = 2;
            clmdD.DefaultValue = "4";
            // cell in row 7, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 723;
            clmdD.Order = 2;
            clmdD.DefaultValue = "4";

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 8, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "SupervisionIntervalSec";
            // cell in row 8, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 722;
            clmdD.Order = 1;
            // Default "0" on all four cells. The Ethernet pair uses 722 and the GPRS pair 724,
            // interleaving with the identifiers of the row above.
            clmdD.DefaultValue = "0";
            // cell in row 8, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 724;
            clmdD.Order = 1;
            clmdD.DefaultValue = "0";
            // cell in row 8, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 722;
            clmdD.Order = 2;
            clmdD.DefaultValue = "0";
            // cell in row 8, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 724;
            clmdD.Order = 2;
            clmdD.DefaultValue = "0";

            i32PosRow++;
            tblvw.RowViewList.Add(new RowView());
            rwvwD = tblvw.RowViewList[i32PosRow];

            // cell in row 9, column 0 (header)
            i32PosColumn = 0;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.DefaultValue = "RetriesNumber";
            // cell in row 9, column 1
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 717;
            clmdD.Order = 1;
            // Default "10" on all four cells. The Ethernet pair uses 717 and the GPRS pair 718.
            clmdD.DefaultValue = "10";
            // cell in row 9, column 2
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 718;
            clmdD.Order = 1;
            clmdD.DefaultValue = "10";
            // cell in row 9, column 3
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 717;
            clmdD.Order = 2;
            clmdD.DefaultValue = "10";
            // cell in row 9, column 4
            i32PosColumn++;
            rwvwD.CellMetadataList.Add(new CellMetadata());
            clmdD = rwvwD.CellMetadataList[i32PosColumn];
            clmdD.Type = CellViewType.DecNumber;
            clmdD.IsReadOnly = false;
            clmdD.Identifier = 718;
            clmdD.Order = 2;
            clmdD.DefaultValue = "10";

            // Runs from 1 through i32ExportImportEncryptBlockSize inclusive, appending one row per
            // step after fixed row 9. If the block size is 0 or negative, no AccountID rows are
            // added and the table ends after ten rows.
            for (i32Loop = 1; i32Loop <= i32ExportImportEncryptBlockSize; i32Loop++)
            {
                i32PosRow++;
                tblvw.RowViewList.Add(new RowView());
                rwvwD = tblvw.RowViewList[i32PosRow];

                // cell header in each row, column 0 
                i32PosColumn = 0;
                rwvwD.CellMetadataList.Add(new CellMetadata());
                clmdD = rwvwD.CellMetadataList[i32PosColumn];
                // The label cell is flagged as numbered by Order and given the loop step as its
                // Order. Every AccountID row therefore shares the same text and differs only by
                // that number.
                clmdD.IsNumberedByOrder = true;
                // The byte cast keeps only the low 8 bits. A step of 256 would give Order 0 and a
                // step of 257 Order 1, repeating earlier labels.
                clmdD.Order = (byte)(i32Loop);
                clmdD.DefaultValue = "AccountID";

                // cell in each row, column 1
                i32PosColumn++;
                rwvwD.CellMetadataList.Add(new CellMetadata());
                clmdD = rwvwD.CellMetadataList[i32PosColumn];
                // Account cells are typed HexNumber and get no DefaultValue, unlike the decimal
                // rows above.
                clmdD.Type = CellViewType.HexNumber;
                clmdD.IsReadOnly = false;
                // Identifier derivation for the Ethernet pair is 646 plus the step minus 1. For
                // example, step 1 gives 646 and step 3 gives 648, so identifiers run consecutively
                // down the rows.
                clmdD.Identifier = (ushort)(646 + i32Loop - 1);
                clmdD.Order = 1;

                // cell in each row, column 2
                i32PosColumn++;
                rwvwD.CellMetadataList.Add(new CellMetadata());
                clmdD = rwvwD.CellMetadataList[i32PosColumn];
                clmdD.Type = CellViewType.HexNumber;
                clmdD.IsReadOnly = false;
                // The GPRS pair uses base 662, so step 1 gives 662 and step 3 gives 664. The two
                // bases differ by 16. With a block size above 16, the Ethernet identifiers reach
                // 662 and coincide with the GPRS identifiers of earlier rows.
                clmdD.Identifier = (ushort)(662 + i32Loop - 1);
                clmdD.Order = 1;

                // cell in each row, column 3
                i32PosColumn++;
                rwvwD.CellMetadataList.Add(new CellMetadata());
                clmdD = rwvwD.CellMetadataList[i32PosColumn];
                clmdD.Type = CellViewType.HexNumber;
                clmdD.IsReadOnly = false;
                // Column 3 repeats column 1's derived identifier with Order 2, keeping the same
                // pairing rule as the fixed rows.
                clmdD.Identifier = (ushort)(646 + i32Loop - 1);
                clmdD.Order = 2;

                // cell in each row, column 4
                i32PosColumn++;
                rwvwD.CellMetadataList.Add(new CellMetadata());
                clmdD = rwvwD.CellMetadataList[i32PosColumn];
                clmdD.Type = CellViewType.HexNumber;
                clmdD.IsReadOnly = false;
                // Column 4 repeats column 2's derived identifier with Order 2. It is the last cell
                // of each row, so every AccountID row ends with five cells.
                clmdD.Identifier = (ushort)(662 + i32Loop - 1);
                clmdD.Order = 2;
            }
        }
    }
}
