/*
 * Builds the in-memory description of two settings pages, Contacts and AutoArm, plus a standalone
 * peripherals features table, by filling PageView, TableView, RowView and CellMetadata objects
 * with fixed headings, cell types, identifiers and default values. Each page method adds empty
 * TableView objects to its page in a fixed order and passes each one to a table method. Each table
 * method sets a title, appends the column headers, then appends rows of cells. Editable cells name
 * the stored value they map to through Identifier, Order and, for flags, BitNumber, so that cells
 * sharing an Identifier and Order are separate bits of one value. Every lookup by index right
 * after an Add assumes the list was empty when the method began.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using System.Diagnostics;
using OfficeOpenXml ;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        // Contacts ---------------------------

        private void CreateContactsReportsTable(TableView tblvw)
        {
            // Row numbers run from 1 and are turned into zero-based list indexes where needed.
            // i32ColNumber always holds the index of the entry just appended, so each Add is
            // followed by a lookup at that index to get the new object back.
            int i32RowNumber = 0;
            int i32ColNumber = 0;
            int i32TempOrder = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            // The null check runs before the title or any list is touched, so a null argument
            // leaves nothing half-built; the exception carries no parameter name or message.
            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The title is set first, so the table is named even before it has any headers.
            tblvw.Title = "ContactsReports";

            // Frozen Columns first 2 columns (Contact #, Default contact name)
            tblvw.FrozenColumnCount = 2;

            /* 
             * Create the heading rows
             */
            // Create Empty Column
            i32ColNumber = 0;
            // Each header is a CellMetadata whose DefaultValue holds the heading text. The first
            // two headers keep the default cell type, while the fourteen after them are typed Flag
            // to match the fourteen flag cells in every row.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            // Column 0 heads the contact-number cells, which take their text from the row's Order
            // rather than from a DefaultValue.
            cllmd.DefaultValue = "ContactNumber";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "ContactName";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            // Header columns 2 to 15 line up with row BitNumbers 0 to 13 (bit = column index minus
            // 2), so Burglary is bit 0 and Panic is bit 1.
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsBurglary";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsPanic";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            // Fire sits at column index 4, so it pairs with BitNumber 2 in every contact row.
            cllmd.DefaultValue = "ContactsReportsFire";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsDuress";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsMedical";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            // TamperAntiMask sits at column index 7, so it pairs with BitNumber 5.
            cllmd.DefaultValue = "TamperAntiMask";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            // The five general-type headers occupy column indexes 8 to 12, which are BitNumbers 6
            // to 10.
            cllmd.DefaultValue = "ContactsReportsGeneralType1";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsGeneralType2";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsGeneralType3";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsGeneralType4";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsGeneralType5";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            // Faults is column index 13, which is BitNumber 11.
            cllmd.DefaultValue = "Faults";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "ContactsReportsInvalidCode";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            // OpenClose is the last header, at column index 15 and BitNumber 13. This makes 16
            // headers in all, the same as the 2 plus 14 cells built for each row below.
            cllmd.DefaultValue = "OpenClose";

            /* 
             * Create the table rows
             */
            for (i32RowNumber = 1; i32RowNumber <= 32; i32RowNumber++)
            {
                // Add new row
                tblvw.RowViewList.Add(new RowView());
                // Rows are numbered 1 to 32, so the zero-based index is the row number minus one.
                // This matches the new row only if RowViewList started empty.
                rwvw = tblvw.RowViewList[i32RowNumber - 1];

                // Create the CellMetadata for the first cell (empty)
                i32ColNumber = 0; // going to be used in all the code down there
                // The first cell gets no Identifier or type and is marked to be numbered by its
                // Order, so it shows the contact number for its row.
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];

                // Contact Number
                cllmd.IsNumberedByOrder = true;
                // Order is a byte, and 1 to 32 fit without loss. The same Order value is given to
                // every editable cell in the row, which ties them all to one contact.
                cllmd.Order = (byte)i32RowNumber;

                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                // The name cell is editable and addressed by Identifier 900 plus the row's Order.
                // Contact 7's name is therefore (900, 7), with "DefaultContactName" as its default
                // text.
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.IsNumberedByOrder = true;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 900;
                cllmd.Order = (byte)i32RowNumber;
                cllmd.DefaultValue = "DefaultContactName";

                // Create the CellMetadata with the 14 bits
                for (i32TempOrder = 0; i32TempOrder < 14; i32TempOrder++)
                {
                    // All fourteen flags in a row share Identifier 906 and the row's Order and
                    // differ only by BitNumber, so they are bits of one per-contact value. For
                    // example, row 5 under Fire (column 4) gets Identifier 906, Order 5, BitNumber
                    // 2.
                    i32ColNumber++;
                    rwvw.CellMetadataList.Add(new CellMetadata());
                    cllmd = rwvw.CellMetadataList[i32ColNumber];
                    cllmd.Type = CellViewType.Flag;
                    cllmd.IsReadOnly = false;
                    cllmd.Identifier = 906;
                    cllmd.Order = (byte)i32RowNumber;
                    // BitNumber counts from 0 while columns count from 2, which keeps each flag
                    // under the header chosen above.
                    cllmd.BitNumber = (byte)i32TempOrder;
                    // Defaults are stored as text, so every report flag of every contact starts as
                    // the string "True".
                    cllmd.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// Follows the same layout as the reports table, but the number of flag columns is taken
        /// from the field i32ExportImportEncryptBlockSize instead of a literal. That field is read
        /// both for the headers and for the per-row flags, so the two counts always agree.
        /// </summary>
        private void CreateContactsPartitionsTable(TableView tblvw)
        {
            int i32RowNumber = 0;
            int i32ColNumber = 0;
            int i32TempOrder = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            // A null table is rejected before any state changes, in the same way as in the reports
            // table.
            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The two frozen columns set below keep the contact number and name in view while the
            // partition flags scroll.
            tblvw.Title = "ContactsPartitions";

            // Frozen Columns first 2 columns (Contact #, Default contact name)
            tblvw.FrozenColumnCount = 2;

            /* 
             * Create the heading rows
             */
            // Create Empty Column
            i32ColNumber = 0;
            // The two leading headers match the contact-number and name cells of every row.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "ContactNumber";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "ContactName";

            // 16 Columns
            for (i32TempOrder = 1; i32TempOrder <= i32ExportImportEncryptBlockSize; i32TempOrder++)
            {
                // The header loop runs from 1 up to and including the block-size field, giving one
                // "Part" header per flag. Each header is numbered by its Order, so the headings
                // read as numbered parts.
                i32ColNumber++;
                tblvw.ColHeaderList.Add(new CellMetadata());
                cllmd = tblvw.ColHeaderList[i32ColNumber];
                cllmd.Type = CellViewType.Flag;
                cllmd.IsNumberedByOrder = true;
                // The header Order is cast to byte. The header numbered k pairs with the row flag
                // whose BitNumber is k minus 1.
                cllmd.Order = (byte)i32TempOrder;
                cllmd.DefaultValue = "Part";
            }

            /* 
             * Create the table rows
             */
            for (i32RowNumber = 1; i32RowNumber <= 32; i32RowNumber++)
            {
                // Add new row
                tblvw.RowViewList.Add(new RowView());
                // The row index is the row number minus one. Thirty-two contact rows are built
                // here, as in the reports table.
                rwvw = tblvw.RowViewList[i32RowNumber - 1];

                // Create the CellMetadata for the first cell (empty)
                i32ColNumber = 0; // going to be used in all the code down there
                // The contact-number cell again has no Identifier and shows its Order as the
                // number.
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];

                // Contact Number
                cllmd.IsNumberedByOrder = true;
                cllmd.Order = (byte)i32RowNumber;

                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                // The name cell reuses Identifier 900 and the row's Order. A contact's name cell
                // in this table and in the reports table therefore point at the same stored name.
                cllmd.IsNumberedByOrder = true;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 900;
                cllmd.Order = (byte)i32RowNumber;
                cllmd.DefaultValue = "DefaultContactName";

                // Create the CellMetadata with the 16 bits
                for (i32TempOrder = 0; i32TempOrder < i32ExportImportEncryptBlockSize; i32TempOrder++)
                {
                    // Add new cel
                    i32ColNumber++;
                    // This loop runs from 0 to one less than the block-size field, so BitNumbers
                    // start at 0. For example, Part 1 pairs with bit 0 and Part 3 with bit 2.
                    rwvw.CellMetadataList.Add(new CellMetadata());
                    cllmd = rwvw.CellMetadataList[i32ColNumber];
                    cllmd.Type = CellViewType.Flag;
                    cllmd.IsReadOnly = false;
                    // Identifier 907 with the row's Order makes each contact's partition flags
                    // bits of a single value, kept apart from the report bits under 906.
                    cllmd.Identifier = 907;
                    cllmd.Order = (byte)i32RowNumber;
                    cllmd.BitNumber = (byte)i32TempOrder;
                    // Every partition flag of every contact starts as the text "True".
                    cllmd.DefaultValue = "True";
                }
            }
        }

        /// <summary>
        /// Builds a two-column Feature/Value table with three fixed rows. In each row, cell 0 is a
        /// label and cell 1 is an editable decimal number.
        /// </summary>
        private void CreateContactsGeneralTable(TableView tblvw)
        {
            int i32ColNumber = 0;
            int i32RowNumber = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // This table sets no frozen columns.
            tblvw.Title = "ContactsGeneral";

            /*
             * Create the heading rows
             */

            // Feature
            i32ColNumber = 0;
            // The header text is kept in DefaultValue, like the other tables; these two headers
            // keep the default type.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Feature";

            // Value
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Value";

            /* 
             * Create the table rows
             */

            // 1 Row
            i32RowNumber = 0;
            // There is no loop here: each of the three rows is added by hand, and i32RowNumber is
            // bumped before each Add so the lookup finds the new row.
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            // Create the CellMetadata for the first cell (empty)
            i32ColNumber = 0; // going to be used in all the code below
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // The label cell has no Identifier, so it only shows the DefaultValue text.
            cllmd.DefaultValue = "ContactAlarmToneDuration";

            // Value
            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // Order is 1 because each of these settings is a single value rather than one per
            // contact. Identifier 908 selects the alarm tone duration.
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 908;
            cllmd.Order = (byte)1;
            // The default is stored as the text "30", and the DecNumber type decides how it is
            // shown and edited.
            cllmd.DefaultValue = "30";

            // 2 Row
            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            // Create the CellMetadata for the first cell (empty)
            i32ColNumber = 0; // going to be used in all the code below
            // The column index is reset to 0 for every hand-built row, because each row's cell
            // list starts empty.
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "ContactVoiceMessageDuration";

            // Value
            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // Identifier 909 with Order 1 holds the voice message duration, which also defaults to
            // "30".
            cllmd.Identifier = 909;
            cllmd.Order = (byte)1;
            cllmd.DefaultValue = "30";

            // 3 Row
            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            // Create the CellMetadata for the first cell (empty)
            i32ColNumber = 0; // going to be used in all the code below
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // The label text is used exactly as written here.
            cllmd.DefaultValue = "ConatactNumberOfDialings";

            // Value
            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // Identifier 910 with Order 1 holds the number of dialings. Its default of "2" is the
            // only one in this table that differs from "30".
            cllmd.Identifier = 910;
            cllmd.Order = (byte)1;
            cllmd.DefaultValue = "2";
        }

        /// <summary>
        /// Fills a page with its tables in a fixed order: Paths, Reports, Partitions, then General.
        /// Each table method needs an empty TableView, and the page's list must start empty for the
        /// index lookups to reach the table just added.
        /// </summary>
        private void CreateContactsPage(PageView pgvw)
        {
            int i32TempOrder = 0;
            TableView tbvw = null;

            if (pgvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The page title is set before any table is created.
            pgvw.Title = "Contacts";

            // Paths
            i32TempOrder = 0;
            // i32TempOrder follows the index of the table just added. Changing the order of these
            // blocks changes the order of the tables on the page.
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The Paths table is filled by CreateContactsPathsTable in the same way as the three
            // tables below.
            CreateContactsPathsTable(tbvw);

            // Reports
            i32TempOrder++;
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The Reports table goes second, at index 1.
            CreateContactsReportsTable(tbvw);

            // Partitions
            i32TempOrder++;
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The Partitions table goes third, at index 2.
            CreateContactsPartitionsTable(tbvw);

            // General
            i32TempOrder++;
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The General table goes last, at index 3.
            CreateContactsGeneralTable(tbvw);
        }

        // AutoArm ---------------------------

        private void CreateAutoArmAutoArmTable(TableView tblvw)
        {
            // Builds 16 partition rows of 13 cells each: a partition number, a name, an inactivity
            // time, seven day times, a re-arm interval, a re-arm limit and a mode selector. Each
            // editable cell uses its row number as Order, so one Identifier holds one value per
            // partition.
            int i32RowNumber = 0;
            int i32ColNumber = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The title is set before the headers; this table sets no frozen columns.
            tblvw.Title = "AutoArmAutoArm";

            /*
             * Create the heading rows
             */

            // Partition Number
            i32ColNumber = 0;
            // There are 13 headers in all, index 0 to 12, which matches the 13 cells built in each
            // row.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "PartitionNumber";

            // Partition Name
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "PartitionName";

            // No Activity Time
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            // Index 2 heads the decimal inactivity time cells (Identifier 460).
            cllmd.DefaultValue = "NoActivityTimePerPartition";

            // Sun
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            // The day headers Sun to Sat take column indexes 3 to 9, in the same order as
            // Identifiers 461 to 467 in the rows.
            cllmd.DefaultValue = "Sun";

            // Mon
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Mon";

            // Tue
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Tue";

            // Wed
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Wed";

            // Thu
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Thu";

            // Fri
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Fri";

            // Sat
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Sat";

            // ReArm Interval
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            // Index 10 heads the re-arm interval time cells, and index 11 heads the re-arm limit.
            cllmd.DefaultValue = "ReArmInterval";

            // ReArm Limit
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "ReArmLimit";

            // AutoArmModePerPartition
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            // The last header is itself typed Selector and names the list "SlctrLst10", the same
            // list used by the mode cells in every row.
            cllmd.Type = CellViewType.Selector;
            cllmd.SelectorList = "SlctrLst10";
            cllmd.DefaultValue = "AutoArmModePerPartition";

            /*
             * Create the table rows
             */
            for (i32RowNumber = 1; i32RowNumber <= 16; i32RowNumber++)
            {
                // Add new row
                tblvw.RowViewList.Add(new RowView());
                // Partition rows are numbered 1 to 16 and stored at index row number minus one.
                rwvw = tblvw.RowViewList[i32RowNumber - 1];

                // Create the CellMetadata for the first cell (empty)
                i32ColNumber = 0; // going to be used in all the code below
                // The first cell has no Identifier; it is numbered by Order, so it shows the
                // partition number.
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.IsNumberedByOrder = true;
                cllmd.Order = (byte)i32RowNumber;

                // Partition Name
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.IsNumberedByOrder = true;
                cllmd.IsReadOnly = false;
                // The name cell uses Identifier 308 with the partition's Order, defaulting to
                // "DefaultPartitionName", and is numbered by Order as well.
                cllmd.Identifier = 308;
                cllmd.Order = (byte)i32RowNumber;
                cllmd.DefaultValue = "DefaultPartitionName";

                // No Activity Time
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                // The inactivity time is a decimal cell under Identifier 460. No DefaultValue is
                // set, so it keeps whatever CellMetadata starts with.
                cllmd.Type = CellViewType.DecNumber;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 460;
                cllmd.Order = (byte)i32RowNumber;

                // Sun
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                // Each day cell is a Time cell with no default, and the Identifier rises by one
                // per day from Sun (461) to Sat (467). For example, Wednesday of partition 3 is
                // Identifier 464, Order 3.
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 461;
                cllmd.Order = (byte)i32RowNumber;

                // Mon
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 462;
                cllmd.Order = (byte)i32RowNumber;

                // Tue
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 463;
                cllmd.Order = (byte)i32RowNumber;

                // Wed
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 464;
                cllmd.Order = (byte)i32RowNumber;

                // Thu
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 465;
                cllmd.Order = (byte)i32RowNumber;

                // Fri
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 466;
                cllmd.Order = (byte)i32RowNumber;

                // Sat
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 467;
                cllmd.Order = (byte)i32RowNumber;

                // ReArm Interval
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                // The re-arm interval is a Time cell under Identifier 470 and starts as the text
                // "00:30".
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 470;
                cllmd.Order = (byte)i32RowNumber;
                cllmd.DefaultValue = "00:30";

                // ReArm Limit
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                // The re-arm limit is a decimal cell under Identifier 471 and starts as "2".
                cllmd.Type = CellViewType.DecNumber;
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 471;
                cllmd.Order = (byte)i32RowNumber;
                cllmd.DefaultValue = "2";

                // ReArmMode
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                // The mode cell picks its value from "SlctrLst10" under Identifier 469. Its
                // default is stored as the text "5", which is handed on as it stands.
                cllmd.Type = CellViewType.Selector;
                cllmd.SelectorList = "SlctrLst10";
                cllmd.IsReadOnly = false;
                cllmd.Identifier = 469;
                cllmd.Order = (byte)i32RowNumber;
                cllmd.DefaultValue = "5";
            }
        }

        /// <summary>
        /// Builds a table with one row of two flag cells, one under each of two Flag-typed headers.
        /// Both flags live in the same stored value.
        /// </summary>
        private void CreateAutoArmGeneralTable(TableView tblvw)
        {
            int i32ColNumber = 0;
            int i32RowNumber = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // This table has no row-label column: each header names the flag directly below it.
            tblvw.Title = "AutoArmGeneral";

            // One Row for the options
            i32ColNumber = 0;
            // Unlike most tables here, both headers are typed Flag, matching the cell below each
            // of them.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "AutoArmFullSystem";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "NoActivityFullSystem";

            i32RowNumber = 0;
            // Only one row is added, so its index is 0.
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            // AutoArmFullSystem
            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            // AutoArmFullSystem is bit 0 of Identifier 468 with Order 1. Identifier 468 is not
            // used by the per-partition table, which goes from 467 to 469.
            cllmd.Identifier = 468;
            cllmd.Order = 1;
            cllmd.BitNumber = 0;
            cllmd.DefaultValue = "False";

            // NoActivityFullSystem
            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            // NoActivityFullSystem is bit 1 of the same Identifier 468 and Order 1, so the two
            // flags are neighbouring bits of one value; both start as "False".
            cllmd.Identifier = 468;
            cllmd.Order = 1;
            cllmd.BitNumber = 1;
            cllmd.DefaultValue = "False";
        }

        /// <summary>
        /// Builds two rows of Start and Stop time cells, one per period. Each row's Identifiers are
        /// worked out from the row number rather than written out one by one.
        /// </summary>
        private void CreateAutoArmShabbatSettingTable(TableView tblvw)
        {
            int i32RowNumber = 0;
            int i32ColNumber = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The title is set before the three headers are appended.
            tblvw.Title = "AutoArmShabbatSetting";

            /*
             * Create the heading rows
             */

            // Period Number
            i32ColNumber = 0;
            // The three headers line up with the period-number, start and stop cells of each row.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "PeriodNumber";

            // Start
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Start";

            // Stop
            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Stop";

            /*
             * Create the table rows
             */
            for (i32RowNumber = 1; i32RowNumber <= 2; i32RowNumber++)
            {
                // Add new row
                tblvw.RowViewList.Add(new RowView());
                // Periods are numbered 1 and 2 and stored at index 0 and 1.
                rwvw = tblvw.RowViewList[i32RowNumber - 1];

                // Create the CellMetadata for the first cell (empty)
                i32ColNumber = 0;   // going to be used in all the lines to follow

                // Period Number
                rwvw.CellMetadataList.Add(new CellMetadata());
                // The period-number cell is typed DecNumber but has no Identifier. Its shown value
                // comes from DefaultValue instead of from Order.
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.DecNumber;
                // Format "d" writes the row number as a plain integer, so row 1 shows "1" and row
                // 2 shows "2".
                cllmd.DefaultValue = i32RowNumber.ToString("d");

                // Start
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                // Start Identifiers step by 2 per period: period 1 gives 473 + 0 = 473 and period
                // 2 gives 473 + 2 = 475. The cast to ushort fits these values.
                cllmd.Identifier = (ushort)(473 + (i32RowNumber - 1) * 2);
                // Order is 1 for both periods because each period has its own Identifiers rather
                // than sharing one Identifier across rows.
                cllmd.Order = 1;

                // Stop
                i32ColNumber++;
                rwvw.CellMetadataList.Add(new CellMetadata());
                cllmd = rwvw.CellMetadataList[i32ColNumber];
                cllmd.Type = CellViewType.Time;
                cllmd.IsReadOnly = false;
                // Stop Identifiers are one above Start, so period 1 is 474 and period 2 is 476.
                // Start and stop Identifiers therefore alternate from 473 to 476.
                cllmd.Identifier = (ushort)(474 + (i32RowNumber - 1) * 2);
                cllmd.Order = 1;
            }
        }

        /// <summary>
        /// Fills the AutoArm page with three tables in the order per-partition, general, then the
        /// period table. The same index-after-Add pattern means the page's table list must start
        /// empty.
        /// </summary>
        private void CreateAutoArmPage(PageView pgvw)
        {
            int i32TempOrder = 0;
            TableView tbvw = null;

            if (pgvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The page title is set before any table is added.
            pgvw.Title = "AutoArm";

            // AutoArmAutoArm
            i32TempOrder = 0;
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The per-partition table goes first, at index 0.
            CreateAutoArmAutoArmTable(tbvw);

            // AutoArmGeneral
            i32TempOrder++;
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The general table, holding the two bits of Identifier 468, goes second.
            CreateAutoArmGeneralTable(tbvw);

            // AutoArmShabbatSetting
            i32TempOrder++;
            pgvw.TableViewList.Add(new TableView());
            tbvw = pgvw.TableViewList[i32TempOrder];
            // The period table goes last, at index 2.
            CreateAutoArmShabbatSettingTable(tbvw);
        }

        /// <summary>
        /// Builds a four-column table of two Feature/Value pairs over nine hand-built rows. The
        /// left pair holds decimal settings and the right pair holds flags that are all bits of
        /// Identifier 37 with Order 1.
        /// </summary>
        private void CreatePeripheralsFeaturesTable(TableView tblvw)
        {
            int i32RowNumber = 0;
            int i32ColNumber = 0;
            CellMetadata cllmd = null;
            RowView rwvw = null;

            if (tblvw == null)
            {
                throw new System.ArgumentNullException();
            }

            // The title is set before the four headers are appended.
            tblvw.Title = "PeripheralsFeatures";

            // The headings repeat "Feature" and "Value" for the left and right pairs. Only the
            // fourth header is typed Flag, since only that column holds flags.
            i32ColNumber = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Feature";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Value";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.DefaultValue = "Feature";

            i32ColNumber++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmd = tblvw.ColHeaderList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.DefaultValue = "Value";

            /* Create the table rows */

            i32RowNumber = 0;
            // Rows are added one at a time, and i32RowNumber is bumped before each Add so the
            // lookup finds the new row.
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // Cell 0 is a label with no Identifier; cell 1 holds its value.
            cllmd.DefaultValue = "NumberOfIO8Expanders";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // Identifier 32 with Order 1 is a single decimal count that starts as "0".
            cllmd.Identifier = 32;
            cllmd.Order = 1;
            cllmd.DefaultValue = "0";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "LocalExpander";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            // The right pair of row 0 is bit 0 of Identifier 37.
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            cllmd.BitNumber = 0;
            cllmd.DefaultValue = "False";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "NumberOfIORExpanders";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 33;
            cllmd.Order = 1;
            cllmd.DefaultValue = "0";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // The right-hand label of row 1 is shown as "NotInUse".
            cllmd.DefaultValue = "NotInUse";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            // This is bit 1 of Identifier 37, defaulting to "False".
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            cllmd.BitNumber = 1;
            cllmd.DefaultValue = "False";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "NumberOfKeypads";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // The keypad count uses Identifier 30 and starts as "0".
            cllmd.Identifier = 30;
            cllmd.Order = 1;
            cllmd.DefaultValue = "0";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "Tamper1Active";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Bit 2 of Identifier 37 starts as "True", one of the two flags here that start set.
            cllmd.BitNumber = 2;
            cllmd.DefaultValue = "True";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "EOLValueFirstResistor";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // Identifier 8 with Order 1 holds the first resistor value and defaults to "100".
            cllmd.Identifier = 8;
            cllmd.Order = 1;
            cllmd.DefaultValue = "100";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "Tamper2Active";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Row 3 carries bit 4 and row 4 carries bit 3, so bit numbers do not follow row order.
            // Any change must keep each label with its BitNumber.
            cllmd.BitNumber = 4;
            cllmd.DefaultValue = "True";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "EOLValueSecondResistor";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // Identifier 9 holds the second resistor value, also defaulting to "100".
            cllmd.Identifier = 9;
            cllmd.Order = 1;
            cllmd.DefaultValue = "100";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "Tamper1IsEOLProtected";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Bit 3 of Identifier 37 sits in row 4, after bit 4 in row 3.
            cllmd.BitNumber = 3;
            cllmd.DefaultValue = "False";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "NumberOfIOWExpanders";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.DecNumber;
            cllmd.IsReadOnly = false;
            // Identifier 34 is the last left-hand setting; the rows below have nothing in the left
            // pair.
            cllmd.Identifier = 34;
            cllmd.Order = 1;
            cllmd.DefaultValue = "0";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "Tamper2IsEOLProtected";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Bit 5 of Identifier 37 pairs with the IOW expander count in the same row.
            cllmd.BitNumber = 5;
            cllmd.DefaultValue = "False";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // Two Empty cells pad the left pair, so this row still has four cells that line up
            // with the four headers.
            cllmd.Type = CellViewType.Empty;

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Empty;

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "ExternalSirenProtection";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Bit 6 of Identifier 37 starts as "False".
            cllmd.BitNumber = 6;
            cllmd.DefaultValue = "False";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // The same Empty padding keeps the siren flag in the fourth column.
            cllmd.Type = CellViewType.Empty;

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Empty;

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "InternalSirenProtection";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Bit 7 of Identifier 37 starts as "False".
            cllmd.BitNumber = 7;
            cllmd.DefaultValue = "False";

            i32RowNumber++;
            tblvw.RowViewList.Add(new RowView());
            rwvw = tblvw.RowViewList[i32RowNumber];

            i32ColNumber = 0;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            // Empty padding again, for the last row.
            cllmd.Type = CellViewType.Empty;

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Empty;

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.DefaultValue = "EOL2Resistors";

            i32ColNumber++;
            rwvw.CellMetadataList.Add(new CellMetadata());
            cllmd = rwvw.CellMetadataList[i32ColNumber];
            cllmd.Type = CellViewType.Flag;
            cllmd.IsReadOnly = false;
            cllmd.Identifier = 37;
            cllmd.Order = 1;
            // Bit 8 is the highest bit used here, so the flags of Identifier 37 cover bits 0 to 8
            // across the nine rows, each bit appearing once.
            cllmd.BitNumber = 8;
            cllmd.DefaultValue = "False";
        }
    }
}
