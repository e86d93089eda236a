/*
 * Three private methods of the main window each fill a TableView passed in by the caller with a
 * fixed layout: a title, a list of column header cells, and a list of rows made of CellMetadata
 * cells. A cell is either a label that holds only a DefaultValue, or an editable field tagged with
 * a numeric Identifier and an Order. Order 1 or 2 matches the CMS1 or CMS2 side named by the
 * headers or row labels. Every method adds a new entry and then reads it back by a running index,
 * so the lists it is given must start empty. The methods share no state with each other; the only
 * outside value read is i32ExportImportEncryptBlockSize, which sets how many account rows the
 * second table gets.
 */
namespace ForceManager
{
    using Newtonsoft.Json;
    using System;
    using System.Windows;
    public partial class Main : Window
    {
        /// <summary>
        /// Fills a four-column grid of nine rows, where columns 0 and 2 hold labels and columns 1
        /// and 3 hold values. The first two rows carry two feature and value pairs side by side: a
        /// primary flag, then a name field. The other seven rows carry only a flag and pad columns
        /// 2 and 3 with Empty cells. Padding keeps every row at four cells, lined up with the four
        /// header cells. Every flag cell uses Identifier 679 and is told apart by its BitNumber and
        /// Order.
        /// </summary>
        private void CreateCMSPrimarySettingsTable(TableView tblvw)
        {
            // Running positions of the entry being built; i32ColumnNr goes back to 0 at the start
            // of each row, while i32RowNr only ever grows.
            int
                i32ColumnNr,
                i32RowNr;

            CellMetadata
                cllmtdt;

            RowView
                rwvwItem;

            // The check runs before Title or any list is touched, so a null argument throws and
            // leaves nothing half built.
            if (tblvw == null)
            {
                throw new ArgumentNullException();
            }

            tblvw.Title = "CMSPrimarySettings";
            i32ColumnNr = 0;
            // Add-then-fetch only works on an empty ColHeaderList: fetching index 0 after an Add
            // gets the new entry only if no header was there before, otherwise an older header
            // would be the one edited.
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "Feature";
            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            // Only the second header is given a Type; the other three set nothing but their
            // DefaultValue text.
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.DefaultValue = "Value";
            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "Feature";
            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "Value";

            // Row 0 is fetched back at index 0 for the same reason as the headers, so RowViewList
            // must also start empty.
            i32RowNr = 0;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1PSTNPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            // Identifier 679 is shared by every flag cell in this table, and BitNumber picks the
            // bit within it: this cell is bit 0 with Order 1, and the CMS2PSTNPrimary row later
            // uses bit 0 with Order 2.
            cllmtdt.Identifier = 679;//ENU_PrimedChannels
            cllmtdt.Order = 1;
            cllmtdt.BitNumber = 0;//ENU_PrimedChannels_CMS1toPSTN
            // DefaultValue is the string "True", not a bool, and every flag cell in this table
            // starts from that same text.
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList
                .Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            // Placing a second label in column 2 of the same row gives row 0 a second feature and
            // value pair.
            cllmtdt.DefaultValue = "CMS1Name";
            i32ColumnNr++;
            rwvwItem.CellMetadataList
                .Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            // The name field uses Identifier 613 with Order 1 and default "CMS1"; row 1 uses the
            // same 613 with Order 2 and default "CMS2", so Order alone separates the two names.
            cllmtdt.Identifier = 613; //ENU_CMS1Name
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "CMS1";

            // Row 1 follows the same four-cell shape as row 0: a flag pair, then a name pair.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1GSMVoicePrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            cllmtdt.Order = 1;
            // Bit 1 with Order 1; the CMS2GSMVoicePrimary row later uses bit 1 with Order 2.
            cllmtdt.BitNumber = 1;//ENU_PrimedChannels_CMS1toGSMVoice
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2Name";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 613;   //ENU_CMS1Name
            // Order 2 is the only thing that separates this cell from the one in row 0 with the
            // same Identifier.
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "CMS2";

            // From row 2 on, each row has one flag pair, and columns 2 and 3 get Empty cells
            // instead of a name pair.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2PSTNPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            // Same bit 0 as row 0, but Order 2, so this flag is the CMS2 counterpart of the
            // CMS1PSTNPrimary flag.
            cllmtdt.Order = 2;
            cllmtdt.BitNumber = 0;//ENU_PrimedChannels_CMS1toPSTN
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList
                .Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            // Empty cells carry no Identifier or DefaultValue; they exist only so the row still
            // has four cells.
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList
                .Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;

            // Row 3 pairs with row 1: both use bit 1, with Order 2 here and Order 1 there.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2GSMVoicePrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            cllmtdt.Order = 2;
            // Bit 1 with Order 2 completes the four PSTN and GSM voice flags: bits 0 and 1, each
            // for Order 1 and Order 2.
            cllmtdt.BitNumber = 1;//ENU_PrimedChannels_CMS1toGSMVoice
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;

            // Row 4 starts the Ethernet and GPRS flags, which use bits 2 and 4 under the same
            // Identifier 679.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1EthernetPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            cllmtdt.Order = 1;
            // Bit 2 with Order 1; row 6 repeats bit 2 with Order 2.
            cllmtdt.BitNumber = 2;//ENU_PrimedChannels_CMS1toEthernet
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;

            // Row 5 has the same layout as row 4, with the bit moved to 4.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1GPRSPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679;//ENU_PrimedChannels
            cllmtdt.Order = 1;
            // Bit 4 with Order 1; row 7 repeats bit 4 with Order 2.
            cllmtdt.BitNumber = 4;//ENU_PrimedChannels_CMS1toGPRS
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;

            // Row 6 is the CMS2 counterpart of row 4.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2EthernetPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            // Order 2 on bit 2 makes this the CMS2 Ethernet flag.
            cllmtdt.Order = 2;
            cllmtdt.BitNumber = 2;//ENU_PrimedChannels_CMS1toEthernet
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;

            // Row 7 is the CMS2 counterpart of row 5.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2GPRSPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            // Order 2 on bit 4 makes this the CMS2 GPRS flag.
            cllmtdt.Order = 2;
            cllmtdt.BitNumber = 4;//ENU_PrimedChannels_CMS1toGPRS
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;

            // Row 8 is the last row, which makes nine rows with indices 0 to 8.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "RadioPrimary";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Flag;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 679; //ENU_PrimedChannels
            // Only this flag uses bit 5, and it has no Order 2 counterpart in this table.
            cllmtdt.Order = 1;
            cllmtdt.BitNumber = 5;//ENU_PrimedChannels_CMS1toRadio
            cllmtdt.DefaultValue = "True";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Empty;
        }

        /// <summary>
        /// Fills a five-column grid: one label column, then value columns for CMS1 PSTN, CMS1 GSM
        /// voice, CMS2 PSTN and CMS2 GSM voice. In every value row, columns 1 and 2 use Order 1 and
        /// columns 3 and 4 use Order 2. The Identifier in column 3 repeats the one in column 1, and
        /// column 4 repeats column 2. Nine fixed rows (indices 0 to 8) come first: four telephone
        /// rows, ACKWait, KissoffWait, test time, test interval and number of dials. A loop then
        /// appends one account row per block position.
        /// </summary>
        private void CreateCMSPSTNAndGSMVoiceTable(TableView tblvw)
        {
            // i counts the account rows from 1 and also drives their Order and Identifier values.
            int
                i,
                i32ColumnNr,
                i32RowNr;

            CellMetadata
                cllmtdt;

            RowView
                rwvwItem;

            // As in the other builders, a null table throws before anything is written.
            if (tblvw == null)
            {
                throw new ArgumentNullException();
            }

            tblvw.Title = "CMSPSTNAndGSMVoice";
            // Five headers are added here; every row below must add five cells so the columns stay
            // aligned.
            i32ColumnNr = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "Feature";

            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1PSTN";

            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1GSMVoice";

            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2PSTN";

            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2GSMVoice";

            // Row 0 is the first of four telephone rows that differ only in their label Order and
            // Identifiers.
            i32RowNr = 0;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];

            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            // IsNumberedByOrder is set on the label, and Order carries that row's number; the four
            // telephone rows use 1 to 4.
            cllmtdt.IsNumberedByOrder = true;
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "Telephone";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            // The telephone Identifiers step by one per row: PSTN cells use 695 to 698 and GSM
            // voice cells use 699 to 702. For example, telephone row 3 uses 697 and 701.
            cllmtdt.Identifier = 695;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 699;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            // Same Identifier as column 1; the change to Order 2 is what moves this cell to the
            // CMS2 side.
            cllmtdt.Identifier = 695;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 2;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 699;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 2;

            // Row 1 is the second telephone row, with each Identifier one higher than in row 0.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];

            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            // The label Order 2 gives this row its number; it is unrelated to the cell Orders 1
            // and 2 that pick CMS1 or CMS2.
            cllmtdt.IsNumberedByOrder = true;
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "Telephone";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 696;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 700;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 696;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 2;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 700;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 2;

            // Row 2 is the third telephone row: 697 for PSTN and 701 for GSM voice.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsNumberedByOrder = true;
            cllmtdt.Order = 3;
            cllmtdt.DefaultValue = "Telephone";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 697;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 701;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 697;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 2;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 701;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 2;

            // Row 3 is the last telephone row: 698 and 702, the top of both ranges.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsNumberedByOrder = true;
            cllmtdt.Order = 4;
            cllmtdt.DefaultValue = "Telephone";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 698;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 702;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 698;//ENU_PhoneNumberPSTN
            cllmtdt.Order = 2;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.PhoneNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 702;//ENU_PhoneNumberGSMVoice
            cllmtdt.Order = 2;

            // Row 4: these value cells set no Type, only an Identifier, Order and DefaultValue,
            // and all four start at the string "20".
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "ACKWait";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            // 711 is used in the PSTN columns and 712 in the GSM voice columns, with Order picking
            // CMS1 or CMS2.
            cllmtdt.Identifier = 711;//ENU_ACKWaitPSTN
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "20";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 712;//ENU_ACKWaitGSMVoice
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "20";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 711;//ENU_ACKWaitPSTN
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "20";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 712;//ENU_ACKWaitGSMVoice
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "20";

            // Row 5 has the same shape as row 4, with Identifiers 713 and 714 and a default of
            // "200" in all four columns.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "KissoffWait";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 713;//ENU_KissoffWaitPSTN
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "200";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 714;//ENU_KissoffWaitGSMVoice
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "200";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 713;//ENU_KissoffWaitPSTN
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "200";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 714;//ENU_KissoffWaitGSMVoice
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "200";

            // Row 6 holds Time cells that set no DefaultValue, unlike the rows around it.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];

            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "PeriodicalTestTime";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Time;
            cllmtdt.IsReadOnly = false;
            // Here the Identifier follows the column pair differently: columns 1 and 3 get 703 and
            // columns 2 and 4 get 704, while Order still splits CMS1 from CMS2.
            cllmtdt.Identifier = 703;//TimeTest_CMS1
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Time;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 704;//TimeTest_CMS2
            cllmtdt.Order = 1;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Time;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 703;//TimeTest_CMS1
            cllmtdt.Order = 2;

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Time;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 704;//TimeTest_CMS2
            cllmtdt.Order = 2;

            // Row 7 holds DecNumber cells that all start at the string "24", with Identifiers 707
            // and 708 placed the same way as 703 and 704 above.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];

            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "PeriodicalTestInterval";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 707;//TimeIntervalFactorTest_CMS1
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "24";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 708;//TimeIntervalFactorTest_CMS2
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "24";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 707;//TimeIntervalFactorTest_CMS1
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "24";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 708;//TimeIntervalFactorTest_CMS2
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "24";

            // Row 8 is the last fixed row: DecNumber cells with Identifiers 715 and 716 and the
            // default string "8".
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];

            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "NumberOfDials";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 715;//NumberOfDials_CMS1
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "8";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 716;//NumberOfDials_CMS2
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "8";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 715;//NumberOfDials_CMS1
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "8";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.DecNumber;
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 716;//NumberOfDials_CMS2
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "8";

            // Adds one row for each i from 1 to i32ExportImportEncryptBlockSize inclusive, so a
            // value of zero or less adds no account rows. i32RowNr carries on from 8, so the first
            // account row is index 9.
            for (
                i = 1;
                i <= i32ExportImportEncryptBlockSize;
                i++)
            {
                // Incrementing before the Add keeps i32RowNr equal to the index of the row just
                // appended, which the fetch on the next line depends on.
                i32RowNr++;
                tblvw.RowViewList.Add(new RowView());
                rwvwItem = tblvw.RowViewList[i32RowNr];
                i32ColumnNr = 0;
                rwvwItem.CellMetadataList.Add(new CellMetadata());
                cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
                cllmtdt.IsNumberedByOrder = true;
                // The cast keeps only the low eight bits of i in the default unchecked context, so
                // an i of 256 would give Order 0.
                cllmtdt.Order = (byte)i;
                cllmtdt.DefaultValue = "AccountID";
                i32ColumnNr++;
                rwvwItem.CellMetadataList.Add(new CellMetadata());
                cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                // The Identifier is derived from the loop counter: i = 1 gives 614, and i = 5
                // gives 618.
                cllmtdt.Identifier = (ushort)(614 + i - 1);//ENU_CMS1AccountID01/02/...
                cllmtdt.Order = 1;

                i32ColumnNr++;
                rwvwItem.CellMetadataList.Add(new CellMetadata());
                cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                // The CMS2 range starts at 630: i = 1 gives 630, and i = 5 gives 634. The CMS1
                // formula stays below 630 only while i is at most 16.
                cllmtdt.Identifier = (ushort)(630 + i - 1);//ENU_CMS2AccountID01/02/...
                cllmtdt.Order = 1;

                i32ColumnNr++;
                rwvwItem.CellMetadataList.Add(new CellMetadata());
                cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
                cllmtdt.IsReadOnly = false;
                cllmtdt.Type = CellViewType.HexNumber;
                // Same Identifier as column 1, with Order 2 below, which places it in the CMS2
                // PSTN column.
                cllmtdt.Identifier = (ushort)(614 + i - 1);//ENU_CMS1AccountID01/02/...
                cllmtdt.Order = 2;

                i32ColumnNr++;
                rwvwItem.CellMetadataList.Add(new CellMetadata());
                cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
                cllmtdt.Type = CellViewType.HexNumber;
                cllmtdt.IsReadOnly = false;
                // Same Identifier as column 2, with Order 2 below, which places it in the CMS2 GSM
                // voice column.
                cllmtdt.Identifier = (ushort)(630 + i - 1);//ENU_CMS2AccountID01/02/...
                cllmtdt.Order = 2;
            }
        }

        /// <summary>
        /// Fills a three-column grid. The top-left header is blank, and the other two headers are
        /// selector columns for protocol and handshake frequency. Four rows follow for CMS1 PSTN,
        /// CMS1 GSM voice, CMS2 PSTN and CMS2 GSM voice. Each value cell is a Selector bound to
        /// SlctrLst11 or SlctrLst12 and starts at the string "1". Identifiers are 681 and 685 on
        /// PSTN rows and 682 and 686 on GSM voice rows, with Order 1 on CMS1 rows and Order 2 on
        /// CMS2 rows.
        /// </summary>
        private void CreateCMSPSTNAndGSMVoiceProtocolTable(TableView tblvw)
        {
            int
                i32ColumnNr,
                i32RowNr;

            CellMetadata
                cllmtdt;

            RowView
                rwvwItem;

            // Null input throws before the Title or the lists are changed.
            if (tblvw == null)
            {
                throw new ArgumentNullException();
            }

            tblvw.Title = "CMSPSTNAndGSMVoiceProtocol";
            i32ColumnNr = 0;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            // The first header is Empty, so the column of row labels has no header text.
            cllmtdt.Type = CellViewType.Empty;

            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            // The header is typed Selector with the same SlctrLst11 as the cells below it, while
            // its DefaultValue holds the header text.
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst11";
            cllmtdt.DefaultValue = "Protocol";

            i32ColumnNr++;
            tblvw.ColHeaderList.Add(new CellMetadata());
            cllmtdt = tblvw.ColHeaderList[i32ColumnNr];
            // This header is bound to SlctrLst12, the same list used by the handshake cells in
            // column 2 of every row.
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst12";
            cllmtdt.DefaultValue = "HandshakeFrequency";

            // The rows are added in the order CMS1 PSTN, CMS1 GSM voice, CMS2 PSTN, CMS2 GSM
            // voice, with the row label in column 0.
            i32RowNr = 0;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];

            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1PSTN";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst11";
            cllmtdt.IsReadOnly = false;
            // 681 is the protocol Identifier for PSTN rows, and Order 1 marks this row as CMS1.
            cllmtdt.Identifier = 681;//ENU_ProtocolPSTN
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "1";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst12";
            cllmtdt.Identifier = 685;//ENU_HandshakeFrequencyPSTN
            cllmtdt.Order = 1;
            // All eight selector cells in this table start at the same string "1".
            cllmtdt.DefaultValue = "1";

            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS1GSMVoice";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst11";
            cllmtdt.IsReadOnly = false;
            // GSM voice rows use 682 for protocol, one above the PSTN value.
            cllmtdt.Identifier = 682;//ENU_ProtocolGSMVoice
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "1";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst12";
            // GSM voice rows use 686 for handshake frequency, one above the PSTN value 685.
            cllmtdt.Identifier = 686;//ENU_HandshakeFrequencyGSMVoice
            cllmtdt.Order = 1;
            cllmtdt.DefaultValue = "1";

            // The CMS2 rows reuse the CMS1 Identifiers and change only Order to 2, so Identifier
            // and Order together pick the setting.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2PSTN";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst11";
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 681;//ENU_ProtocolPSTN
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "1";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst12";
            cllmtdt.Identifier = 685;//ENU_HandshakeFrequencyPSTN
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "1";

            // The last row is the CMS2 GSM voice counterpart of row 1: 682 and 686 with Order 2.
            i32RowNr++;
            tblvw.RowViewList.Add(new RowView());
            rwvwItem = tblvw.RowViewList[i32RowNr];
            i32ColumnNr = 0;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.DefaultValue = "CMS2GSMVoice";
            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst11";
            cllmtdt.IsReadOnly = false;
            cllmtdt.Identifier = 682;//ENU_ProtocolGSMVoice
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "1";

            i32ColumnNr++;
            rwvwItem.CellMetadataList.Add(new CellMetadata());
            cllmtdt = rwvwItem.CellMetadataList[i32ColumnNr];
            cllmtdt.IsReadOnly = false;
            cllmtdt.Type = CellViewType.Selector;
            cllmtdt.SelectorList = "SlctrLst12";
            cllmtdt.Identifier = 686;//ENU_HandshakeFrequencyGSMVoice
            cllmtdt.Order = 2;
            cllmtdt.DefaultValue = "1";
        }
    }
}
