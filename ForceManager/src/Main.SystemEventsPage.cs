/*
 * Builds in-memory layout descriptions for two configuration grids: a table of system fault events
 * and a table of general settings. Each builder first adds CellMetadata column headers to a
 * TableView, then adds RowView rows. Each cell in a row has a display Type, a numeric Identifier,
 * a BitNumber for flag cells and a string DefaultValue. Caption cells set only DefaultValue text.
 * Editable cells are marked IsReadOnly = false and point at an Identifier, so several flag cells
 * can share one Identifier and differ only by bit. CreateSystemEventsPage wraps the events table
 * in a PageView, and every method here only fills the objects passed in and returns nothing.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml.Serialization;

using Newtonsoft.Json.Linq;

using OfficeOpenXml;

namespace ForceManager
{
	/// <summary>
	/// Main.xaml 的交互逻辑
	/// </summary>
	public partial class Main : Window, IComponentConnector
	{
		/// <summary>
		/// Fills an empty TableView with nine column headers and nine event rows, each row holding
		/// exactly nine cells so that cell k lines up under header k. Header cells carry the column
		/// caption in DefaultValue. For flag and selector columns, the header also carries the same
		/// Type and SelectorList as the cells below it.
		/// </summary>
		private void CreateSystemEventsTable(TableView tblvw)
		{
			// i is the index of the cell just added to whichever list is being built; j counts
			// event rows from 1 to 9.
			int i = 0;
			int j = 0;
			CellMetadata oCellMetadata = null;
			RowView oRowView = null;

			// A null table is rejected before any list is touched; the exception carries no
			// parameter name.
			if (tblvw == null) throw new ArgumentNullException();

			// One frozen column covers the event-name caption column, which is the first header
			// added below.
			tblvw.FrozenColumnCount = 1;

			i = 0;
			// Each new header is fetched back by index i, which only matches the added entry if
			// ColHeaderList was empty on entry; every list in this file relies on the same
			// add-then-index pattern.
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			// The first header sets no Type, so it keeps CellMetadata's default type and shows
			// only its caption.
			oCellMetadata.DefaultValue = "Events";
			i++;

			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			// Columns 2 to 6 are Flag columns; in every row the cells beneath them are bits 0 to 4
			// of a single per-row Identifier.
			oCellMetadata.Type = CellViewType.Flag;
			oCellMetadata.DefaultValue = "TriggerSirens";
			i++;

			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.Type = CellViewType.Flag;
			oCellMetadata.DefaultValue = "ExtSirenAtDisarm";
			i++;

			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.Type = CellViewType.Flag;
			oCellMetadata.DefaultValue = "DifferentSirenTone";
			i++;

			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.Type = CellViewType.Flag;
			oCellMetadata.DefaultValue = "BurglaryOutput";
			i++;


			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.Type = CellViewType.Flag;
			oCellMetadata.DefaultValue = "TriggerBuzzer";
			i++;

			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			// AudioType is a selector column backed by the list named SlctrLst3, matching the
			// selector cell placed seventh in every row.
			oCellMetadata.Type = CellViewType.Selector;
			oCellMetadata.SelectorList = "SlctrLst3";
			oCellMetadata.DefaultValue = "AudioType";
			i++;

			// specific: report delay
			tblvw.ColHeaderList.Add(new CellMetadata());
			// ReportDelay is a plain caption, because the cells under it are DecNumber fields in
			// some rows and Empty in others.
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "ReportDelay";
			i++;

			// specific: random
			tblvw.ColHeaderList.Add(new CellMetadata());
			// The last header does not advance i, since no further header follows.
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "Random";

			// Row views
			for (j = 1; j <= 9; j++)
			{
				tblvw.RowViewList.Add(new RowView());
				// Rows are appended in order, so row j sits at index j - 1, which again assumes
				// RowViewList starts empty.
				oRowView = tblvw.RowViewList[j - 1];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// The first cell of each row is a caption chosen by j; the nine cases cover every
				// value the loop produces, so every row gets a caption.
				switch (j)
				{
					case 1:
						oCellMetadata.DefaultValue = "ACFault";
						break;
					case 2:
						oCellMetadata.DefaultValue = "LowBattery";
						break;
					case 3:
						oCellMetadata.DefaultValue = "PhoneFault";
						break;
					case 4:
						oCellMetadata.DefaultValue = "EthernetFault";
						break;
					case 5:
						oCellMetadata.DefaultValue = "GSMFault";
						break;
					case 6:
						oCellMetadata.DefaultValue = "CommunicationFault";
						break;
					case 7:
						oCellMetadata.DefaultValue = "TamperOpen";
						break;
					case 8:
						oCellMetadata.DefaultValue = "OtherFaults";
						break;
					case 9:
						oCellMetadata.DefaultValue = "InvalidCode";
						break;

				}
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				// IsReadOnly = false marks the cell as editable; caption cells never set it and
				// keep the CellMetadata default.
				oCellMetadata.IsReadOnly = false;
				// All five flag cells of a row share Identifier 145 + j - 1 and differ only in
				// BitNumber. For example, j = 1 (ACFault) gives 145 and j = 9 (InvalidCode) gives
				// 153.
				oCellMetadata.Identifier = (ushort)(145 + j - 1);
				// Order is 1 for every editable cell in this file.
				oCellMetadata.Order = 1;
				// Bit 0 sits under the TriggerSirens header; bits 1 to 4 follow the header order
				// through TriggerBuzzer.
				oCellMetadata.BitNumber = 0;
				// Flag defaults are stored as the strings "False" and "True", not as booleans.
				oCellMetadata.DefaultValue = "False";
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = (ushort)(145 + j - 1);
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 1;
				oCellMetadata.DefaultValue = "False";
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = (ushort)(145 + j - 1);
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 2;
				oCellMetadata.DefaultValue = "False";
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = (ushort)(145 + j - 1);
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 3;
				oCellMetadata.DefaultValue = "False";
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = (ushort)(145 + j - 1);
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 4;
				// Bit 4, under TriggerBuzzer, is the only flag that defaults to "True" in every
				// event row.
				oCellMetadata.DefaultValue = "True"; // buzzer ON by default
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];

				oCellMetadata.Type = CellViewType.Selector;
				oCellMetadata.SelectorList = "SlctrLst3";
				oCellMetadata.IsReadOnly = false;
				// The audio selector uses its own Identifier range, 157 + j - 1: row 1 gives 157
				// and row 9 gives 165, always twelve above that row's flag Identifier.
				oCellMetadata.Identifier = (ushort)(157 + j - 1);
				oCellMetadata.Order = 1;
				// The default "1" is text; which SlctrLst3 entry it selects depends on how that
				// list is defined.
				oCellMetadata.DefaultValue = "1";
				i++;

				// Specific treatment: report delay, missing report
				switch (j)
				{
					// AC Fail
					case 1:
						oRowView.CellMetadataList.Add(new CellMetadata());
						oCellMetadata = oRowView.CellMetadataList[i];
						oCellMetadata.Type = CellViewType.DecNumber;
						oCellMetadata.IsReadOnly = false;
						// Row 1 (ACFault) gets an editable decimal delay with Identifier 194 and
						// default 30.
						oCellMetadata.Identifier = 194;
						oCellMetadata.Order = 1;
						oCellMetadata.DefaultValue = "30";
						break;

					case 3:
						oRowView.CellMetadataList.Add(new CellMetadata());
						oCellMetadata = oRowView.CellMetadataList[i];
						oCellMetadata.Type = CellViewType.DecNumber;
						oCellMetadata.IsReadOnly = false;
						// Row 3 (PhoneFault) gets Identifier 196 with default 0.
						oCellMetadata.Identifier = 196;
						oCellMetadata.Order = 1;
						oCellMetadata.DefaultValue = "0";
						break;

					case 4:
						oRowView.CellMetadataList.Add(new CellMetadata());
						oCellMetadata = oRowView.CellMetadataList[i];
						oCellMetadata.Type = CellViewType.DecNumber;
						oCellMetadata.IsReadOnly = false;
						// Row 4 (EthernetFault) gets Identifier 198 with default 120.
						oCellMetadata.Identifier = 198;
						oCellMetadata.Order = 1;
						oCellMetadata.DefaultValue = "120";
						break;
					case 5:
						oRowView.CellMetadataList.Add(new CellMetadata());
						oCellMetadata = oRowView.CellMetadataList[i];
						oCellMetadata.Type = CellViewType.DecNumber;
						oCellMetadata.IsReadOnly = false;
						// Row 5 (GSMFault) gets Identifier 197, also with default 120.
						oCellMetadata.Identifier = 197;
						oCellMetadata.Order = 1;
						oCellMetadata.DefaultValue = "120";
						break;
					default:
						// Rows 2 and 6 to 9 still get a cell here, typed Empty, so every row keeps
						// nine cells and the last column stays aligned.
						oRowView.CellMetadataList.Add(new CellMetadata());
						oCellMetadata = oRowView.CellMetadataList[i];
						oCellMetadata.Type = CellViewType.Empty;
						break;
				}
				// i advances once after the switch rather than inside each case, because every
				// branch adds exactly one cell.
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// The ninth column (Random) is live only for row 1, with Identifier 195 and
				// default 0. That Identifier lies between row 1's delay (194) and row 3's delay
				// (196).
				if (1 == j)
				{
					oCellMetadata.Type = CellViewType.DecNumber;
					oCellMetadata.IsReadOnly = false;
					oCellMetadata.Identifier = 195;
					oCellMetadata.Order = 1;
					oCellMetadata.DefaultValue = "0";
				}
				else
				{
					// Every other row ends with an Empty cell, so all nine rows have the same
					// nine-cell width.
					oCellMetadata.Type = CellViewType.Empty;
				}

			}
		}

		/// <summary>
		/// Sets the page title and gives the page a single TableView built by
		/// CreateSystemEventsTable. The new table sits at index 0 only if TableViewList was empty
		/// on entry.
		/// </summary>
		private void CreateSystemEventsPage(PageView pgvw)
		{
			int i = 0;
			TableView oTableView = null;

			// A null page is rejected before the title or table list is touched.
			if (pgvw == null) throw new ArgumentNullException();

			pgvw.Title = "SystemEvents";

			i = 0;
			pgvw.TableViewList.Add(new TableView());
			oTableView = pgvw.TableViewList[i];
			// The table is already in the page's list when it is filled, so the page holds the
			// same object that the builder then populates.
			CreateSystemEventsTable(oTableView);

		}

		/// <summary>
		/// Builds an eight-column table laid out as four Feature/Value pairs. Row 1 fills all four
		/// pairs, rows 2 to 4 fill the first two pairs, and rows 5 to 13 fill only the second pair.
		/// Unused positions get Empty cells, so each of the thirteen rows has eight cells.
		/// </summary>
		private void CreateGeneralSettingsGeneralTable(TableView tblvw)
		{
			// i indexes cells within the current list and j indexes rows, both zero-based here,
			// unlike the events table's 1-based row counter.
			int i = 0;
			int j = 0;
			CellMetadata oCellMetadata = null;
			RowView oRowView = null;

			if (tblvw == null) throw new ArgumentNullException();

			// Unlike the events table, this table sets a Title and no frozen column count.
			tblvw.Title = "GeneralSettingsGeneral";

			i = 0;
			// Caption headers and value headers alternate. Column 2's header sets no Type, because
			// its cells differ by row: plain text, Date and Code.
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "Feature";
			i++;
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "Value";
			i++;
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "Feature";
			i++;
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			// Column 4 holds a flag of Identifier 5 on every row, so its header is typed Flag.
			oCellMetadata.Type = CellViewType.Flag;
			oCellMetadata.DefaultValue = "Value";
			i++;

			// specific
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "Feature";
			i++;
			// specific
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			// Columns 6 and 8 are selectors only in row 1; every later row puts Empty cells under
			// them.
			oCellMetadata.Type = CellViewType.Selector;
			oCellMetadata.SelectorList = "SlctrLst0";
			oCellMetadata.DefaultValue = "Value";
			i++;

			// specific
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.DefaultValue = "Feature";
			i++;
			// specific
			tblvw.ColHeaderList.Add(new CellMetadata());
			oCellMetadata = tblvw.ColHeaderList[i];
			oCellMetadata.Type = CellViewType.Selector;
			oCellMetadata.SelectorList = "SlctrLst1";
			// The last header does not advance i, since the row blocks reset it to 0.
			oCellMetadata.DefaultValue = "Value";

			// line 1
			{
				// Each row block is wrapped in its own braces but reuses the same locals; j is set
				// to 0 here and incremented at the start of every later block.
				j = 0;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "SystemName";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// SystemName is editable, with Identifier 1 and no Type set, so it keeps the
				// default type and starts from a text default.
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 1;
				oCellMetadata.Order = 1;
				oCellMetadata.DefaultValue = "DefaultSystemName";
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "EnableFastQuickArm";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				// Every flag in column 4 uses Identifier 5 with a distinct BitNumber, so the
				// thirteen rows of this column edit bits of one shared value.
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 0;
				// The default tests bit BitNumber of the mask 37889, which is 1001 0100 0000 0001
				// in binary and has bits 0, 10, 12 and 15 set. For bit 0 the AND gives 1, so this
				// default is "True".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 0 dec (block 5)
				i++;

				// 这里，silent arm，其实是settings里的SirenArmIdication，不是system里的silent arm
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "SirenArmIndication";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// This selector uses list SlctrLst0, the same list named in the sixth column
				// header, with Identifier 6 and text default "1".
				oCellMetadata.Type = CellViewType.Selector;
				oCellMetadata.SelectorList = "SlctrLst0";
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 6;
				oCellMetadata.Order = 1;
				oCellMetadata.DefaultValue = "1";
				i++;

				// 这里，silent disarm，其实是settings里的SirenDisarmIndication，不是system里的silent disarm
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "SirenDisarmIndication";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// The last pair of row 1 uses list SlctrLst1, matching the eighth column header,
				// with Identifier 7 and default "1".
				oCellMetadata.Type = CellViewType.Selector;
				oCellMetadata.SelectorList = "SlctrLst1";
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 7;
				oCellMetadata.Order = 1;
				oCellMetadata.DefaultValue = "1";
			}

			// line 2
			{
				// Every later row block repeats the same shape: increment j, append a RowView,
				// fetch it by j, and reset i to 0.
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "ServiceProvider";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// ServiceProvider is an editable text cell with Identifier 2 and its own text
				// default.
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 2;
				oCellMetadata.Order = 1;
				oCellMetadata.DefaultValue = "DefaultServiceProvider";
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "DisplayAlarmsInArm";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 3;
				// Bit 3 of 37889 is 0, so DisplayAlarmsInArm defaults to "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 3 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// These four Empty cells fill columns 5 to 8, which only row 1 uses.
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 3
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "ServiceDate";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// ServiceDate is a Date cell with Identifier 3 and no DefaultValue set, so it
				// starts with whatever CellMetadata holds by default.
				oCellMetadata.Type = CellViewType.Date;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 3;
				oCellMetadata.Order = 1;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "FinalDoor";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 4;
				// Bit 4 of 37889 is 0, so FinalDoor defaults to "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 4 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 4
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "TechCode";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// TechCode is a Code cell with Identifier 417, outside the 1 to 7 range used by
				// the other value cells of this table, and it gets no default.
				oCellMetadata.Type = CellViewType.Code;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 417;
				oCellMetadata.Order = 1;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "CancelDelaysInHome1";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 6;
				// Bit 6 of 37889 is 0, so this defaults to "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 6 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 5
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				// From row 5 onward, the first pair is two Empty cells, leaving the column-4 flag
				// as the only editable cell in each row.
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "CancelDelaysInHome2";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 7;
				// Bit 7 of 37889 is 0, giving "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 7 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 6
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "CancelDelaysInHome3";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 8;
				// Bit 8 of 37889 is 0, giving "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 8 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 7
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "CancelDelaysInHome4";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 9;
				// Bit 9 of 37889 is 0, giving "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 9 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 8
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "ChannelAccessEnable";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 10;
				// Bit 10 is set in 37889 (the 1024 part of 32768 + 4096 + 1024 + 1), so
				// ChannelAccessEnable defaults to "True".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 10 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 9
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "ZoneBypassInAutoArm";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 11;
				// Bit 11 of 37889 is 0, giving "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 11 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 10
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "KeySwitchType";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 12;
				// Bit 12 is set in 37889 (its 4096 part), so KeySwitchType defaults to "True".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 12 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 11
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "ArmWithFaultAndOpenZonesUsingKeyfob";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				// The bit position is read from the field i32ExportImportEncryptBlockSize rather
				// than a literal, and the default below tests that bit of 37889.
				oCellMetadata.BitNumber = i32ExportImportEncryptBlockSize;
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 16 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 12
			{
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "WirelessJammingDetection";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 14;
				// Bit 14 of 37889 is 0, so WirelessJammingDetection defaults to "False".
				oCellMetadata.DefaultValue = (37889 & (1 << oCellMetadata.BitNumber)) == 0 ? "False" : "True"; // 14 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}

			// line 13 : cloud option
			{
				// Row 13 is the last row; like rows 5 to 12, it fills only columns 3 and 4.
				j++;
				tblvw.RowViewList.Add(new RowView());
				oRowView = tblvw.RowViewList[j];

				i = 0;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.DefaultValue = "CloudAutoUpdate";
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Flag;
				oCellMetadata.IsReadOnly = false;
				oCellMetadata.Identifier = 5;
				oCellMetadata.Order = 1;
				oCellMetadata.BitNumber = 15;
				// The default is written as the literal "True" instead of a mask test. Bit 15 is
				// set in 37889 (its 32768 part), so the result is the same as the mask would give.
				oCellMetadata.DefaultValue = "True"; // 15 dec (block 5)
				i++;

				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
				i++;
				oRowView.CellMetadataList.Add(new CellMetadata());
				oCellMetadata = oRowView.CellMetadataList[i];
				oCellMetadata.Type = CellViewType.Empty;
			}
		}
	}
}
