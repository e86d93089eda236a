using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System;
using ForceManagerAccount;

namespace ForceManager
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        /// <summary>
        /// Builds the 11-row, 6-column table for the events-to-report mask at identifier 678. Each
        /// row carries two events side by side, and each event has a CMS1 flag and a CMS2 flag.
        /// Every flag cell names one bit of the mask through BitNumber. Order 1 or 2 tells the two
        /// stations apart, while Identifier and BitNumber stay equal within a pair. tblvw must
        /// arrive with empty header and row lists. Every Add is read back by a position counter, so
        /// earlier entries would shift those references onto older items.
        /// </summary>
        private void CreateCMSEventsToReportTable(TableView tblvw)
        {
            // colIndx and rowIndx double as list indices. Each must equal the number of items
            // already added to its list, which is why each is reset to 0 at the start of every
            // row.
            int colIndx = 0, rowIndx = 0;
            CellMetadata cmdMetaDataRef = null;
            RowView rowViewRef = null;
            //  Data Address of the Events To Report Bit Mask
            const UInt16 eventsToReportIdentifier = 678;
            //  Default Bit Mask of Reported Events
            const int defaultEventsReported = 1540095;

            // Null is rejected before anything is assigned, so the title is never set on a failed
            // call.
            if (tblvw == null)
            {
                throw new ArgumentNullException();
            }

            //  Initialize Title of The Composite Table
            tblvw.Title = "CMSEventsToReport";

            //  Start with the First Column Header
            //  Manually add Column Headers
            colIndx = 0;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Event
            cmdMetaDataRef.DefaultValue = "Event";
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Report CMS1
            cmdMetaDataRef.Type = CellViewType.Flag;
            // Header cells 1, 2, 4 and 5 are typed Flag, matching the flag cells in their columns.
            // Headers 0 and 3 keep the default type, like the event label cells under them.
            cmdMetaDataRef.DefaultValue = "CMS1Report";
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Report CMS2
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.DefaultValue = "CMS2Report";
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Event
            cmdMetaDataRef.DefaultValue = "Event";
            // The "Event", "CMS1Report" and "CMS2Report" headers appear a second time because each
            // row holds two events. Columns 3 to 5 repeat the layout of columns 0 to 2.
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Report CMS1
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.DefaultValue = "CMS1Report";
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Report CMS2
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.DefaultValue = "CMS2Report";

            //  Horizontal Headers=aka Rows=Events to Report, Two Events per Row

            //  Row 1  BurglaryAlarm / Fault
            rowIndx = 0;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "BurglaryAlarm";
            // Event label cells get only a DefaultValue and no Identifier. Only the flag cells
            // beside them name a bit of the mask.
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            cmdMetaDataRef.BitNumber = 0;
            // 1540095 is 0x177FFF. Bits 0 to 14, 16, 17, 18 and 20 are set, and bits 15 and 19 are
            // clear. So every flag starts checked except the RemoteTest and PreAlarm pairs.
            // BurglaryAlarm is bit 0, value 1, which is set. The test yields bool.TrueString or
            // bool.FalseString, so a Flag default is held as text, not as a bool.
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 0;
            // The CMS2 cell repeats the CMS1 cell's Identifier, BitNumber and default, and differs
            // only by Order 2. Both stations therefore start with the same choice for each event.
            // Changing a bit number means changing it in both cells of the pair.
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "Fault";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // Right-hand events use bits 11 to 20, where row n takes bit n + 10. Left-hand events
            // use bits 0 to 10, where row n takes bit n - 1. The two halves never share a bit.
            // Fault is bit 11, value 2048, which is set in the default.
            cmdMetaDataRef.BitNumber = 11;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 11;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 2  PanicAlarm / InvalidCode
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "PanicAlarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // PanicAlarm is bit 1, value 2, which is set, so both flags start checked.
            cmdMetaDataRef.BitNumber = 1;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 1;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "InvalidCode";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // InvalidCode is bit 12, value 4096, which is set in the default.
            cmdMetaDataRef.BitNumber = 12;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 12;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 3  FireAlarm / ArmDisarm
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "FireAlarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // FireAlarm is bit 2, value 4, which is set.
            cmdMetaDataRef.BitNumber = 2;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 2;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "ArmDisarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // ArmDisarm is bit 13, value 8192, which is set.
            cmdMetaDataRef.BitNumber = 13;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 13;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 4  DuressAlarm / TechnicianOnsite
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "DuressAlarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // DuressAlarm is bit 3, value 8, which is set.
            cmdMetaDataRef.BitNumber = 3;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 3;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "TechnicianOnsite";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // TechnicianOnsite is bit 14, value 16384. It is the top bit of the unbroken low run 0
            // to 14 in the default.
            cmdMetaDataRef.BitNumber = 14;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 14;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 5  MedicalAlarm / RemoteTest
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "MedicalAlarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // MedicalAlarm is bit 4, value 16, which is set.
            cmdMetaDataRef.BitNumber = 4;
            // The shift is done on int. Bit numbers here stay within 0 to 20. C# takes an int
            // shift count modulo 32, so a bit number of 32 would test bit 0 again rather than a
            // higher bit.
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 4;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "RemoteTest";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // RemoteTest is bit 15, value 32768. It is clear in 0x177FFF, so both of its flags
            // start unchecked. It is the gap between the low run 0 to 14 and the set bits 16 to
            // 18.
            cmdMetaDataRef.BitNumber = 15;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 15;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 6  TamperAlarm / PeriodicTest
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "TamperAlarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // TamperAlarm is bit 5, value 32, which is set.
            cmdMetaDataRef.BitNumber = 5;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 5;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "PeriodicTest";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // PeriodicTest is bit 16, value 65536, which is set.
            cmdMetaDataRef.BitNumber = 16;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 16;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 7  CustomZone1Alarm / ZoneBypass
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZone1Alarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // CustomZone1Alarm is bit 6, value 64, which is set.
            cmdMetaDataRef.BitNumber = 6;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 6;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "ZoneBypass";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // ZoneBypass is bit 17, value 131072, which is set.
            cmdMetaDataRef.BitNumber = 17;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 17;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 8  CustomZone2Alarm / ZoneRestore
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZone2Alarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // CustomZone2Alarm is bit 7, value 128, which is set.
            cmdMetaDataRef.BitNumber = 7;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 7;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "ZoneRestore";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // ZoneRestore is bit 18, value 262144, which is set.
            cmdMetaDataRef.BitNumber = 18;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 18;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 9  CustomZone3Alarm / PreAlarm
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZone3Alarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // CustomZone3Alarm is bit 8, value 256, which is set.
            cmdMetaDataRef.BitNumber = 8;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 8;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "PreAlarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // PreAlarm is bit 19, value 524288. It is clear in the default, so both its CMS1 and
            // CMS2 flags start unchecked. It is the only clear bit between 16 and 20.
            cmdMetaDataRef.BitNumber = 19;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 19;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 10  CustomZone4Alarm / PowerUp
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZone4Alarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // CustomZone4Alarm is bit 9, value 512, which is set.
            cmdMetaDataRef.BitNumber = 9;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 9;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "PowerUp";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // PowerUp is bit 20, value 1048576. It is the highest set bit of the default and the
            // highest bit any cell in this table uses.
            cmdMetaDataRef.BitNumber = 20;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 20;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;


            //  Row 11  CustomZone5Alarm / Reserved
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());
            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];

            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZone5Alarm";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS1?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 1;
            // CustomZone5Alarm is bit 10, value 1024. It is the last bit of the left half, since
            // bit 11 already belongs to Fault in row 1.
            cmdMetaDataRef.BitNumber = 10;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Report This Event CMS2?
            cmdMetaDataRef.Type = CellViewType.Flag;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = eventsToReportIdentifier;
            cmdMetaDataRef.Order = 2;
            cmdMetaDataRef.BitNumber = 10;
            cmdMetaDataRef.DefaultValue = ((defaultEventsReported & (1 << cmdMetaDataRef.BitNumber)) != 0) ? bool.TrueString : bool.FalseString;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Event Description
            cmdMetaDataRef.DefaultValue = "Reserved";
            // Reserved fills the right half of the last row. This keeps the row at six cells,
            // matching the six column headers.
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Not Applicable CMS1
            cmdMetaDataRef.Type = CellViewType.Flag;
            // This flag cell and the next get a type only. They have no Identifier, Order,
            // BitNumber or default, so neither names any bit of the mask.
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());
            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
            //  Not Applicable CMS2
            cmdMetaDataRef.Type = CellViewType.Flag;
        }
        
        /// <summary>
        /// Builds a 5-row, 4-column table of report codes for custom zone types 1 to 5. Each row
        /// binds three cells to three identifiers: 582 for the CID code, 583 for the SIA alarm code
        /// and 584 for the SIA restore code. Within each identifier, Order equals the zone type
        /// number, so row n always reads entry n of all three. Unlike the events table, no bit
        /// numbers and no defaults are set. tblvw must arrive with empty header and row lists,
        /// since each Add is read back by its counter.
        /// </summary>
        private void CreateCMSGeneralReportCodesTable(TableView tblvw)
        {
            int colIndx = 0, rowIndx = 0;
            CellMetadata cmdMetaDataRef = null;
            RowView rowViewRef = null;
            //  Data Addresses of the Custom Zone Type Report Codes
            const UInt16 cidEventsIdentifier = 582;
            const UInt16 siaEventsAlarmIdentifier = 583;
            const UInt16 siaEventsRestoreIdentifier = 584;

            // Null is rejected before the title or any list is touched.
            if (tblvw == null)
            {
                throw (new ArgumentNullException());
            }

            //  Initialize Title of The Composite Table
            tblvw.Title = "CMSGeneralReportCodes";

            //  Manually add Column Headers
            colIndx = 0;


            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Event
            cmdMetaDataRef.DefaultValue = "Event";
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Same Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Contact ID Report Code
            cmdMetaDataRef.DefaultValue = "CID";
            // Four headers match the four cells built in every row below, one label and three
            // codes.
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Same Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  SIA Alarm Report Code
            cmdMetaDataRef.DefaultValue = "SIAAlarm";
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Same Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  SIA Restore Report Code
            cmdMetaDataRef.DefaultValue = "SIARestore";
           

            //  Build Horizontal Headers = aka Define Event Rows Count = 5 Programmable Customizable Events
            rowIndx = 0;

            //  Event 1
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZoneType1";
            // The zone type label is display text with no Identifier. Only the three code cells to
            // its right are bound to identifiers.
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference CID Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            // The CID code is a DecNumber cell, while the SIA alarm and restore codes beside it
            // are Text cells.
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = cidEventsIdentifier;
            // Order 1 ties this row to custom zone type 1 under identifier 582. The two SIA cells
            // in the row use Order 1 as well. Row number and Order must change together, or one
            // row would show another zone type's codes.
            cmdMetaDataRef.Order = 1;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Alarm Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsAlarmIdentifier;
            cmdMetaDataRef.Order = 1;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Restore Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsRestoreIdentifier;
            cmdMetaDataRef.Order = 1;



            //  Event 2
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZoneType2";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference CID Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = cidEventsIdentifier;
            // Order follows the pattern rowIndx + 1 on all three identifiers. Here rowIndx is 1,
            // so Order is 2.
            cmdMetaDataRef.Order = 2;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Alarm Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsAlarmIdentifier;
            cmdMetaDataRef.Order = 2;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Restore Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsRestoreIdentifier;
            cmdMetaDataRef.Order = 2;



            //  Event 3
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZoneType3";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference CID Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = cidEventsIdentifier;
            // rowIndx is 2, so Order is 3 on the CID, SIA alarm and SIA restore cells of this row.
            cmdMetaDataRef.Order = 3;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Alarm Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsAlarmIdentifier;
            cmdMetaDataRef.Order = 3;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Restore Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsRestoreIdentifier;
            cmdMetaDataRef.Order = 3;



            //  Event 4
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZoneType4";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference CID Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = cidEventsIdentifier;
            // rowIndx is 3, so Order is 4 on all three identifiers.
            cmdMetaDataRef.Order = 4;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Alarm Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsAlarmIdentifier;
            cmdMetaDataRef.Order = 4;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Restore Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsRestoreIdentifier;
            cmdMetaDataRef.Order = 4;



            //  Event 5
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Event Description
            cmdMetaDataRef.DefaultValue = "CustomZoneType5";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference CID Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = cidEventsIdentifier;
            // rowIndx is 4, so Order is 5. Across the table each of the three identifiers is used
            // with Orders 1 to 5 and no others.
            cmdMetaDataRef.Order = 5;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Alarm Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsAlarmIdentifier;
            cmdMetaDataRef.Order = 5;
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Same Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Reference SIA Restore Protocol Code for this Event
            cmdMetaDataRef.Type = CellViewType.Text;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = siaEventsRestoreIdentifier;
            cmdMetaDataRef.Order = 5;
        }

        
        /// <summary>
        /// Builds 21 two-column rows. Five radio settings come first at identifiers 561 to 565,
        /// then 16 account ID digits at 545 to 560. Every value cell has its own identifier with
        /// Order 1. This differs from the other two tables, where one identifier carries several
        /// Orders. tblvw must arrive with empty header and row lists, since each Add is read back
        /// by its counter.
        /// </summary>
        private void CreateCMSRadioTable(TableView tblvw)
        {
            int colIndx = 0, rowIndx = 0;
            CellMetadata cmdMetaDataRef = null;
            RowView rowViewRef = null;
            //  Data Address of the First Account ID Digit
            const int radioAccountIdFirstDigitIdentifier = 545;

            // Null is rejected before the title or any list is touched.
            if (tblvw == null)
            {
                throw (new ArgumentNullException());
            }

            //  Initialize Title of The Composite Table
            tblvw.Title = "CMSRadio";

            //  Manually add Column Headers
            colIndx = 0;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Feature
            cmdMetaDataRef.DefaultValue = "Feature";
            // Two headers match the two cells per row: the feature label and its value.
            colIndx++;

            //  Add New Column Header
            tblvw.ColHeaderList.Add(new CellMetadata());
            //  Reference to Newly Added Column Header
            cmdMetaDataRef = tblvw.ColHeaderList[colIndx];
            //  Value
            cmdMetaDataRef.DefaultValue = "Value";

            //  Build Horizontal Headers = aka Define 21 Feature Rows
            rowIndx = 0;

            //  Feature 1
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Description
            cmdMetaDataRef.DefaultValue = "RadioLinkProtocol";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Value
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            // Identifiers 561 to 565 are written as literals. They follow directly after the last
            // account ID digit at 560, so this table covers 545 to 565 with no gap and no overlap.
            cmdMetaDataRef.Identifier = 561;
            cmdMetaDataRef.Order = 1;


            //  Feature 2
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Description
            cmdMetaDataRef.DefaultValue = "RadioTimeOfTestReport";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Value
            cmdMetaDataRef.Type = CellViewType.Time;
            // The time-of-test cell is the only Time cell in the table and gets no default value.
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = 562;
            cmdMetaDataRef.Order = 1;


            //  Feature 3
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Description
            cmdMetaDataRef.DefaultValue = "RadioAutoTestReportInterval";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Value
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = 563;
            cmdMetaDataRef.Order = 1;
            // Defaults are held as strings even on DecNumber cells. This cell uses "24", and the
            // next two settings use "5" and "10".
            cmdMetaDataRef.DefaultValue = "24";


            //  Feature 4
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Description
            cmdMetaDataRef.DefaultValue = "RadioNumberOfTransmissions";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Value
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = 564;
            cmdMetaDataRef.Order = 1;
            // "5" is written as text, like the other numeric defaults in this table.
            cmdMetaDataRef.DefaultValue = "5";



            //  Feature 5
            rowIndx++;
            //  Add New Row
            tblvw.RowViewList.Add(new RowView());

            //  Reference to Newly Added Row
            rowViewRef = tblvw.RowViewList[rowIndx];


            //  Add Row Header
            colIndx = 0;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Description
            cmdMetaDataRef.DefaultValue = "RadioNumberOfFramesPerTransmission";
            colIndx++;

            //  Add New Cell
            rowViewRef.CellMetadataList.Add(new CellMetadata());

            //  Reference to Newly Added Cell
            cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

            //  Feature Value
            cmdMetaDataRef.Type = CellViewType.DecNumber;
            cmdMetaDataRef.IsReadOnly = false;
            cmdMetaDataRef.Identifier = 565;
            cmdMetaDataRef.Order = 1;
            // "10" is the last literal default. The account ID digit cells below get none.
            cmdMetaDataRef.DefaultValue = "10";


            //  Feature 6..21
            //  Feature Description = App-User Defined Account ID Digits 1..16
            for (int idxAppUserDefinableAccountIdDigits = 1; idxAppUserDefinableAccountIdDigits <= 16; idxAppUserDefinableAccountIdDigits++)
            {
                // rowIndx carries on from 4, the index of the fifth setting. The first pass
                // therefore writes row 5 and the sixteenth writes row 20, giving 21 rows.
                // Resetting the counter before the loop would index rows that were already built.
                rowIndx++;

                //  Add New Row
                tblvw.RowViewList.Add(new RowView());

                //  Reference to Newly Added Row
                rowViewRef = tblvw.RowViewList[rowIndx];

                //  Add Row Header
                colIndx = 0;

                //  Add New Cell
                rowViewRef.CellMetadataList.Add(new CellMetadata());
                //  Reference to Newly Added Cell
                cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];
                // All 16 label cells carry the same text, "AccountID". Only Order, from 1 to 16,
                // separates them, and IsNumberedByOrder is set on each one. The byte cast cannot
                // lose anything for 1 to 16.
                cmdMetaDataRef.IsNumberedByOrder = true;
                cmdMetaDataRef.Order = (byte)idxAppUserDefinableAccountIdDigits;
                cmdMetaDataRef.DefaultValue = "AccountID";
                colIndx++;

                //  Add New Cell
                rowViewRef.CellMetadataList.Add(new CellMetadata());
                //  Reference to Newly Added Cell
                cmdMetaDataRef = rowViewRef.CellMetadataList[colIndx];

                //  Account ID Digit Value
                cmdMetaDataRef.Type = CellViewType.HexNumber;
                cmdMetaDataRef.IsReadOnly = false;
                // Digit n maps to identifier 545 + n - 1, so digit 1 gives 545, digit 8 gives 552
                // and digit 16 gives 560. The base constant is an int, so the sum is an int and
                // needs the UInt16 cast. The largest result, 560, fits in it.
                cmdMetaDataRef.Identifier = (UInt16)(radioAccountIdFirstDigitIdentifier + idxAppUserDefinableAccountIdDigits - 1);
                // The digit's position is already in the Identifier, so Order stays 1 for every
                // digit. The position sits in the Order of the label cell in column 0 instead.
                cmdMetaDataRef.Order = 1;
            }
        }
    }
}
