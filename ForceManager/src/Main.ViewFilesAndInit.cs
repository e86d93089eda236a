/*
 * Converts a model's data view (pages of tables, status tables and log tables) to and from a
 * worksheet layout, and builds the tab interface for the view that is loaded. Import reads every
 * sheet whose name starts with "MODEL": "Param Page" blocks, then an optional "Status Page" block,
 * each holding "Table" blocks. It then writes one data view file per sheet. Export writes one
 * "Source" sheet in the same layout: captions in row 1, then pages, then status tables. Every
 * helper takes a row index and returns the next unused row, so the helpers must be called in sheet
 * order. InitDataView reads the account's view and adds page, status and log tabs to tbConfig.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Xml.Schema;
using System.Windows.Threading;

using ForceManagerAccount;
using ForceParameter;
using OfficeOpenXml;

using Ionic.Zip;//Copied from "Ionic.Zip.Reduced v1.9.1.8, http://DotNetZip.codeplex.com/".

namespace ForceManager
{
	/// <summary>
	/// Main.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class Main : Window
	{
		/// <summary>
		/// 데이터의 페이지 뷰를 생성합니다.
		/// </summary>
		private int CreatePageViewFromXLSX(ParamInfoList pil, PageView pgvw, ExcelWorksheet ews, int i32Row)
		{
			string strMsg = string.Empty;

			// Row 1 holds the captions, so a page cannot start before row 2. A null argument or a
			// row below 2 throws ArgumentNullException, even when the fault is the row.
			if (null == pil
				|| null == pgvw
				|| null == ews
				|| 2 > i32Row)
			{
				throw new ArgumentNullException();
			}

			// If the row is past the used range or column A is not "Param Page", the method shows
			// a message and returns -1. Callers loop only while the row is at least 2, so -1 ends
			// their loops.
			if (i32Row > ews.Dimension.End.Row
				|| !string.Equals(ews.Cells[i32Row, 1].Value.ToString(), "Param Page"))
			{
				strMsg = string.Format("Invalid Cell.\nRow: {0:D} Column: A", i32Row);
				Message.ShowMessage(this, "Data View File From XLSX", strMsg, MessageBoxButton.OK);

				return -1;
			}
			// Column B holds the page title. An empty cell becomes an empty string.
			pgvw.Title = ews.Cells[i32Row, 2].Value == null ? string.Empty : ews.Cells[i32Row, 2].Value.ToString();

			// The method steps past the page row, and the helper's result is taken as the first
			// candidate table row.
			i32Row++;
			i32Row = NextAvailableTableXLSXRow(ews, i32Row);

			// The loop continues only while the row is inside the sheet and column A reads
			// "Table". Any other marker, a blank cell or a negative row ends the page.
			while (2 <= i32Row
				&& i32Row <= ews.Dimension.End.Row
				&& ews.Cells[i32Row, 1].Value != null
				&& string.Equals(ews.Cells[i32Row, 1].Value.ToString(), "Table"))
			{
				// The new TableView is appended first and then filled in place through its list
				// index. CreateTableViewFromXLSX returns the row after the table.
				pgvw.TableViewList.Add(new TableView());
				i32Row = CreateTableViewFromXLSX(pil, pgvw.TableViewList[pgvw.TableViewList.Count - 1], ews, i32Row);

				i32Row = NextAvailableTableXLSXRow(ews, i32Row);
			}

			// Returns the row where the content after this page starts, so the caller can test it
			// for another page.
			return i32Row;
		}

		/// <summary>
		/// 데이터의 뷰 파일을 생성합니다.
		/// </summary>
		private void CreateDataViewFileFromXLSX(string strXLSXFileName, string strVersionLine)
		{
			int i = 0;
			int j = 0;
			int i32Row = 0;
			string strModelName = string.Empty;
			ParamInfoList pil = null;
			DataView vw = null;
			ExcelPackage epkg = null;
			ExcelWorksheet ews = null;

			// A blank name and a file that does not exist are both rejected before the cursor
			// changes.
			if (string.IsNullOrWhiteSpace(strXLSXFileName)
				|| !File.Exists(strXLSXFileName))
			{
				Message.ShowMessage(this, "Data View File From XLSX", (App.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
				return;
			}

			// The version line is checked first because its model part is combined with each
			// sheet's suffix when files are written.
			if (!VersionLine.IsValid(strVersionLine))
			{
				Message.ShowMessage(this, "Data View File From XLSX", (App.Current as App).FindStringResource("InvalidVersionLine"), MessageBoxButton.OK);
				return;
			}

			// The wait cursor is reset on every exit path: the early return at the parameter
			// check, and the end of the method after the catch.
			Mouse.OverrideCursor = Cursors.Wait;

			try
			{
				// The parameter list comes from ForceParam.xml in the application directory. If it
				// cannot be read, the message shown reuses the InvalidVersionLine text.
				pil = ParamInfoList.Read(App.strAppDirectory + "\\" + "ForceParam.xml");
				if (null == pil)
				{
					Mouse.OverrideCursor = null;
					Message.ShowMessage(this, "Data View File From XLSX", (App.Current as App).FindStringResource("InvalidVersionLine"), MessageBoxButton.OK);
					return;
				}

				using (epkg = new ExcelPackage(new FileInfo(strXLSXFileName)))
				{
					for (i = 0; i < epkg.Workbook.Worksheets.Count; i++)
					{
						ews = epkg.Workbook.Worksheets.ElementAt<ExcelWorksheet>(i);
						// Sheet names are compared in upper case, so "Model A" and "MODEL A" both
						// match. Sheets with any other name are skipped.
						if (null != ews
							&& ews.Name.ToUpper().StartsWith("MODEL"))
						{
							// The text after the five-character prefix is trimmed. For example,
							// "Model A" gives the model name "A".
							strModelName = ews.Name.Substring("MODEL".Length).Trim();

							vw = new DataView();
							// Cell A1 holds the view string. This is the same cell the export
							// writes vw.View into.
							vw.View = ews.Cells[1, 1].Value == null ? string.Empty : ews.Cells[1, 1].Value.ToString();

							// The scan for pages starts at row 2, just under the caption row.
							i32Row = NextAvailablePageXLSXRow(ews, 2);
							while (2 <= i32Row
								&& i32Row <= ews.Dimension.End.Row
								&& ews.Cells[i32Row, 1].Value != null
								&& string.Equals(ews.Cells[i32Row, 1].Value.ToString(), "Param Page"))
							{
								vw.PageViewList.Add(new PageView());
								i32Row = CreatePageViewFromXLSX(pil, vw.PageViewList[vw.PageViewList.Count - 1], ews, i32Row);

								i32Row = NextAvailablePageXLSXRow(ews, i32Row);
							}

							// After the last page, the current row may start the status block. Its
							// header row is skipped before reading the status tables in the same
							// way as page tables.
							if (null != ews.Cells[i32Row, 1].Value
								&& string.Equals(ews.Cells[i32Row, 1].Value.ToString(), "Status Page"))
							{
								i32Row++;

								i32Row = NextAvailableTableXLSXRow(ews, i32Row);
								while (2 <= i32Row
									&& i32Row <= ews.Dimension.End.Row
									&& ews.Cells[i32Row, 1].Value != null
									&& string.Equals(ews.Cells[i32Row, 1].Value.ToString(), "Table"))
								{
									vw.StatusTableViewList.Add(new TableView());
									i32Row = CreateTableViewFromXLSX(pil, vw.StatusTableViewList[vw.StatusTableViewList.Count - 1], ews, i32Row);

									i32Row = NextAvailableTableXLSXRow(ews, i32Row);
								}
							}

							// Ten log tables are always created, because the sheet contains no log
							// data. The tenth has its capacity set to 124, and the others keep the
							// LogTableView default.
							for (j = 0; j < 10; j++)
							{
								vw.LogTableViewList.Add(new LogTableView());
							}
							vw.LogTableViewList[9].Capacity = 124;

							// i32Row is reset and reused as a running record counter, so record
							// indexes continue from one table to the next. For example, if the
							// first table holds 10 records, the second starts at index 11.
							for (j = 0, i32Row = 0; j < vw.LogTableViewList.Count; j++)
							{
								while (vw.LogTableViewList[j].LogRecordViewList.Count < vw.LogTableViewList[j].Capacity)
								{
									vw.LogTableViewList[j].LogRecordViewList.Add(new LogRecordView() { Index = i32Row + 1, Record = string.Empty });
									i32Row++;
								}
							}

							// The file is written next to the XLSX file. Its version line is the
							// model part of strVersionLine, a "|", and the sheet's model name.
							DataView.Write(vw,
								VersionLine.FromModelPipeModification(VersionLine.Model(strVersionLine) + "|" + strModelName),
								Path.GetDirectoryName(strXLSXFileName));

							vw = null;
						}
					}

					// strModelName is set only when a sheet matched. A blank value therefore means
					// no MODEL sheet was found, or the only match had an empty suffix.
					if (string.IsNullOrWhiteSpace(strModelName))
					{
						Message.ShowMessage(this, "Data View File From XLSX", (App.Current as App).FindStringResource("InvalidFile"), MessageBoxButton.OK);
					}
				}
			}
			catch (Exception ex)
			{
				Message.ShowMessage(this, "Data View File From XLSX", ex.Message, MessageBoxButton.OK);
			}

			Mouse.OverrideCursor = null;
		}

		
		/// <summary>
		/// 데이터의 테이블 뷰에 대한 XLSX를 생성합니다.
		/// </summary>
		private int CreateXLSXFromTableView(ParamInfoList pil, bool blEnableParamIdentifier, TableView tblvw, ExcelWorksheet ews, int i32Row)
		{
			int a = 0;
			int b = 0;
			ParamInfo pi = null;
			CellMetadata cmd = null;
			RowView rvw = null;

			// A null argument throws. Unlike import, the row is not range-checked here.
			if (null == pil
				|| null == tblvw
				|| null == ews)
			{
				throw new ArgumentNullException();
			}

			// The table row holds "Table" in A, the title in B and the frozen column count in C.
			// Import reads these with CreateTableViewFromXLSX.
			ews.Cells[i32Row, 1].Value = "Table";
			ews.Cells[i32Row, 2].Value = tblvw.Title;
			ews.Cells[i32Row, 3].Value = tblvw.FrozenColumnCount.ToString();
			i32Row++;

			// Each column uses a block of nine cells starting at column 6, so block b covers
			// columns 6+9b to 14+9b. For example, b = 1 covers columns 15 to 23. The first cell of
			// each block, under the "Param" caption, is left empty.
			ews.Cells[i32Row, 2].Value = "Header";
			for (b = 0; b < tblvw.ColHeaderList.Count; b++)
			{
				cmd = tblvw.ColHeaderList[b];

				ews.Cells[i32Row, 6 + b * 9 + 0].Value = string.Empty;
				ews.Cells[i32Row, 6 + b * 9 + 1].Value = cmd.Type.ToString();
				ews.Cells[i32Row, 6 + b * 9 + 2].Value = cmd.SelectorList;
				ews.Cells[i32Row, 6 + b * 9 + 3].Value = cmd.IsReadOnly.ToString();
				ews.Cells[i32Row, 6 + b * 9 + 4].Value = cmd.IsNumberedByOrder.ToString();
				ews.Cells[i32Row, 6 + b * 9 + 5].Value = cmd.DefaultValue;
				// With the flag set, the raw identifier is written. Otherwise the parameter name
				// from pil is written, and an unknown identifier gives an empty cell.
				if (blEnableParamIdentifier)
				{
					ews.Cells[i32Row, 6 + b * 9 + 6].Value = cmd.Identifier.ToString();
				}
				else
				{
					pi = pil.GetParamInfo(cmd.Identifier);
					ews.Cells[i32Row, 6 + b * 9 + 6].Value = pi == null ? string.Empty : pi.Name;
				}
				ews.Cells[i32Row, 6 + b * 9 + 7].Value = cmd.Order.ToString();
				ews.Cells[i32Row, 6 + b * 9 + 8].Value = cmd.BitNumber.ToString();
			}
			i32Row++;

			// Each RowView becomes one "Row" line. Columns D and E, under the Start Order and Stop
			// Order captions, are always written as "0".
			for (a = 0; a < tblvw.RowViewList.Count; a++)
			{
				rvw = tblvw.RowViewList[a];

				ews.Cells[i32Row, 2].Value = "Row";
				ews.Cells[i32Row, 4].Value = "0";
				ews.Cells[i32Row, 5].Value = "0";
				for (b = 0; b < rvw.CellMetadataList.Count; b++)
				{
					cmd = rvw.CellMetadataList[b];

					ews.Cells[i32Row, 6 + b * 9 + 0].Value = string.Empty;
					ews.Cells[i32Row, 6 + b * 9 + 1].Value = cmd.Type.ToString();
					ews.Cells[i32Row, 6 + b * 9 + 2].Value = cmd.SelectorList;
					ews.Cells[i32Row, 6 + b * 9 + 3].Value = cmd.IsReadOnly.ToString();
					ews.Cells[i32Row, 6 + b * 9 + 4].Value = cmd.IsNumberedByOrder.ToString();
					ews.Cells[i32Row, 6 + b * 9 + 5].Value = cmd.DefaultValue;
					if (blEnableParamIdentifier)
					{
						ews.Cells[i32Row, 6 + b * 9 + 6].Value = cmd.Identifier.ToString();
					}
					else
					{
						pi = pil.GetParamInfo(cmd.Identifier);
						ews.Cells[i32Row, 6 + b * 9 + 6].Value = pi == null ? string.Empty : pi.Name;
					}
					ews.Cells[i32Row, 6 + b * 9 + 7].Value = cmd.Order.ToString();
					ews.Cells[i32Row, 6 + b * 9 + 8].Value = cmd.BitNumber.ToString();
				}
				i32Row++;
			}

			// Returns the row just after the table's last row. No blank row is left between
			// tables.
			return i32Row;
		}

		/// <summary>
		/// 데이터의 페이지 뷰에 대한 XLSX를 생성합니다.
		/// </summary>
		private int CreateXLSXFromPageView(ParamInfoList pil, bool blEnableParamIdentifier, PageView pgvw, ExcelWorksheet ews, int i32Row)
		{
			int b = 0;

			if (null == pil
				|| null == pgvw
				|| null == ews)
			{
				throw new ArgumentNullException();
			}

			// The page row is followed at once by its tables, each placed at the row returned by
			// the one before it.
			ews.Cells[i32Row, 1].Value = "Param Page";
			ews.Cells[i32Row, 2].Value = pgvw.Title;
			i32Row++;

			for (b = 0; b < pgvw.TableViewList.Count; b++)
			{
				i32Row = CreateXLSXFromTableView(pil, blEnableParamIdentifier, pgvw.TableViewList[b], ews, i32Row);
			}

			return i32Row;
		}

		/// <summary>
		/// 데이터의 뷰 파일에 대한 XLSX 파일을 생성합니다.
		/// </summary>
		private void CreateXLSXFileFromDataView(string strXLSXFileName, string strVersionLine, bool blEnableParamIdentifier = false)
		{
			int i = 0, j = 0, k = 0, l = 0, i32Row = 0;
			ParamInfoList pil = null;
			DataView vw = null;
			PageView pgvw = null;
			TableView tblvw = null;
			ExcelPackage epkg = null;
			ExcelWorksheet ews = null;

			if (string.IsNullOrWhiteSpace(strXLSXFileName))
			{
				Message.ShowMessage(this, "XLSX File From Data View", (App.Current as App).FindStringResource("InvalidFileName"), MessageBoxButton.OK);
				return;
			}

			if (!VersionLine.IsValid(strVersionLine))
			{
				Message.ShowMessage(this, "XLSX File From Data View", (App.Current as App).FindStringResource("InvalidVersionLine"), MessageBoxButton.OK);
				return;
			}

			// The view is read by version line, not from the file name. If either the view or the
			// parameter list is missing, the export stops with the same message.
			pil = ParamInfoList.Read(App.strAppDirectory + "\\" + "ForceParam.xml");
			vw = DataView.Read(strVersionLine);
			if (null == vw
				|| null == pil)
			{
				Message.ShowMessage(this, "XLSX File From Data View", (App.Current as App).FindStringResource("InvalidVersionLine"), MessageBoxButton.OK);
				return;
			}

			// An existing file is deleted so the package starts with an empty workbook. If the
			// delete fails, the export is aborted.
			if (File.Exists(strXLSXFileName))
			{
				try
				{
					File.Delete(strXLSXFileName);
				}
				catch (Exception ex)
				{
					Message.ShowMessage(this, "XLSX File From Data View", ex.Message, MessageBoxButton.OK);
					return;
				}
			}

			Mouse.OverrideCursor = Cursors.Wait;

			try
			{
				using (epkg = new ExcelPackage(new FileInfo(strXLSXFileName)))
				{
					ews = epkg.Workbook.Worksheets.Add("Source");

					// i ends as the largest column-header count over all page and status tables.
					// For example, tables with 3 and 5 columns give 5 caption blocks in row 1.
					for (i = 0, j = 0; j < vw.PageViewList.Count; j++)
					{
						pgvw = vw.PageViewList[j];
						for (k = 0; k < pgvw.TableViewList.Count; k++)
						{
							tblvw = pgvw.TableViewList[k];

							if (i < tblvw.ColHeaderList.Count)
							{
								i = tblvw.ColHeaderList.Count;
							}
						}
					}
					for (k = 0; k < vw.StatusTableViewList.Count; k++)
					{
						tblvw = vw.StatusTableViewList[k];

						if (i < tblvw.ColHeaderList.Count)
						{
							i = tblvw.ColHeaderList.Count;
						}
					}

					// A1 holds vw.View, and B1 to E1 label the fixed columns that the table rows
					// use.
					ews.Cells[1, 1].Value = vw.View;
					ews.Cells[1, 2].Value = "Title";
					ews.Cells[1, 3].Value = "Frozen";
					ews.Cells[1, 4].Value = "Start Order";
					ews.Cells[1, 5].Value = "Stop Order";
					for (l = 0; l < i; l++)
					{
						ews.Cells[1, 6 + l * 9 + 0].Value = "Param";
						ews.Cells[1, 6 + l * 9 + 1].Value = "Type";
						ews.Cells[1, 6 + l * 9 + 2].Value = "Selector";
						ews.Cells[1, 6 + l * 9 + 3].Value = "Read Only";
						ews.Cells[1, 6 + l * 9 + 4].Value = "Numbered";
						ews.Cells[1, 6 + l * 9 + 5].Value = "Default";
						ews.Cells[1, 6 + l * 9 + 6].Value = "Identifier";
						ews.Cells[1, 6 + l * 9 + 7].Value = "Order";
						ews.Cells[1, 6 + l * 9 + 8].Value = "Bit Number";
					}

					// Pages are written from row 2, and each call continues at the row returned by
					// the previous one.
					for (j = 0, i32Row = 2; j < vw.PageViewList.Count; j++)
					{
						i32Row = CreateXLSXFromPageView(pil, blEnableParamIdentifier, vw.PageViewList[j], ews, i32Row);
					}

					// The status page row is always written, even when there are no status tables.
					// Log tables are not exported, and import recreates them empty.
					ews.Cells[i32Row, 1].Value = "Status Page";
					ews.Cells[i32Row, 2].Value = "SystemStatus";
					i32Row++;
					for (k = 0; k < vw.StatusTableViewList.Count; k++)
					{
						i32Row = CreateXLSXFromTableView(pil, blEnableParamIdentifier, vw.StatusTableViewList[k], ews, i32Row);
					}

					// Nothing reaches the disk until Save is called inside the using block.
					epkg.Save();
				}
			}
			catch (Exception ex)
			{
				Mouse.OverrideCursor = null;
				Message.ShowMessage(this, "XLSX File From Data View", ex.Message, MessageBoxButton.OK);

				return;
			}

			Mouse.OverrideCursor = null;
		}
		
		/// <summary>
		/// 데이터의 뷰에 대해 초기화를 수행합니다.
		/// </summary>
		private void InitDataView()
		{
			int j = 0, k = 0, l = 0;
			string strTemplateKey = string.Empty;

			TabItem tbitem = null;
			TabItem tbitemSub = null;
			Grid gdContainer = null;
			Grid gdParamContainer = null;

			TabControl tbcntrlContainer = null;

			DataGridColumn dtgrdclm = null;

			Button bttnLogFilter = null;

			PageView vw = null;
			TableView tblvw = null;
			LogTableView ltblvw = null;

			// Existing tabs are cleared first. If there is no account, or its view cannot be read,
			// the method returns and the tab area stays empty.
			ClearDataView();

			if (null == AccntForceManager)
			{
				return;
			}
			AccntInfView.Set(AccntForceManager.AccntInfo, (App.Current as App).SttngsForceManager);

			AccntForceManagerDataView = ReadDataView(AccntForceManager.AccntInfo.strVersionLine);
			if (null == AccntForceManagerDataView)
			{
				return;
			}

			// Tooltips and data binding run before any grid is built, so the grids are created
			// over a view that already holds the account's data.
			VersionToolTips();
			DataToView(AccntForceManager, AccntForceManagerDataView);

			for (j = 0; j < AccntForceManagerDataView.PageViewList.Count; j++)
			{
				vw = AccntForceManagerDataView.PageViewList[j];

				// Comment: 데이터의 뷰에 대한 아이템을 생성합니다.
				tbitem = new TabItem();
				tbitem.Style = (Style)this.FindResource("ConfigTabItemStyle");
				tbitem.Header = (App.Current as App).FindStringResource(vw.Title);

				gdContainer = new Grid();
				gdContainer.Background = (Brush)this.FindResource("VeryLightGrayColor");
				gdContainer.Margin = new Thickness(-1);

				// A page with exactly one table places its grid directly, with a 50-pixel top
				// margin. Two or more tables, or none, get a nested tab control with one tab per
				// table.
				if (1 == vw.TableViewList.Count)
				{
					gdParamContainer = new Grid();
					gdParamContainer.Margin = new Thickness(-1, 50, -1, -1);
					vw.TableViewList[0].dtgrd = InitTableView(vw.TableViewList[0]);
					gdParamContainer.Children.Add(vw.TableViewList[0].dtgrd);

					gdContainer.Children.Add(gdParamContainer);
				}
				else
				{
					// Comment: 테이블의 뷰에 대한 아이템을 생성합니다.
					tbcntrlContainer = new TabControl();
					tbcntrlContainer.Background = Brushes.White;
					tbcntrlContainer.TabStripPlacement = Dock.Top;
					tbcntrlContainer.Style = (Style)this.FindResource("HorizontalScrollableTabControlStyle");
					tbcntrlContainer.Tag = "Hidden";

					for (k = 0; k < vw.TableViewList.Count; k++)
					{
						tblvw = vw.TableViewList[k];
						tbitemSub = new TabItem();
						// Items.Count is the index of the tab being added. The first tab gets the
						// left style, the last the right style, and the rest the middle style.
						// With three tables this gives Left, Param, Right. A single table gets
						// Left, because the first test is checked first.
						strTemplateKey = (0 == tbcntrlContainer.Items.Count) ?
							"ParamLeftTabItemStyle" : ((vw.TableViewList.Count - 1 == tbcntrlContainer.Items.Count) ?
							"ParamRightTabItemStyle" : "ParamTabItemStyle");
						tbitemSub.Style = (Style)this.FindResource(strTemplateKey);
						// The tab's DataContext is the table view, so bindings in the tab style
						// resolve against it.
						tbitemSub.DataContext = tblvw;
						tbitemSub.Header = (App.Current as App).FindStringResource(tblvw.Title);

						tblvw.dtgrd = InitTableView(tblvw);
						tbitemSub.Content = tblvw.dtgrd;

						tbcntrlContainer.Items.Add(tbitemSub);
					}

					gdContainer.Children.Add(tbcntrlContainer);
				}

				tbitem.Content = gdContainer;
				tbConfig.Items.Add(tbitem);
			}

			// Comment: 시스템 상태에 대한 아이템을 생성합니다.
			if (null != AccntForceManagerDataView.StatusTableViewList
				&& 0 < AccntForceManagerDataView.StatusTableViewList.Count)
			{
				tbitem = new TabItem();
				tbitem.Style = (Style)this.FindResource("ConfigTabItemStyle");
				tbitem.Header = (App.Current as App).FindStringResource("SystemStatus");

				gdContainer = new Grid();
				gdContainer.Background = (Brush)this.FindResource("VeryLightGrayColor");
				gdContainer.Margin = new Thickness(-1);

				tbcntrlContainer = new TabControl();
				tbcntrlContainer.Background = Brushes.White;
				tbcntrlContainer.TabStripPlacement = Dock.Top;
				tbcntrlContainer.Style = (Style)this.FindResource("HorizontalScrollableTabControlStyle");
				tbcntrlContainer.Tag = "Hidden";

				for (k = 0; k < AccntForceManagerDataView.StatusTableViewList.Count; k++)
				{
					tblvw = AccntForceManagerDataView.StatusTableViewList[k];
					tbitemSub = new TabItem();
					strTemplateKey = (0 == tbcntrlContainer.Items.Count) ?
						"ParamLeftTabItemStyle" : ((AccntForceManagerDataView.StatusTableViewList.Count - 1 == tbcntrlContainer.Items.Count) ?
						"ParamRightTabItemStyle" : "ParamTabItemStyle");
					tbitemSub.Style = (Style)this.FindResource(strTemplateKey);
					tbitemSub.DataContext = tblvw;
					tbitemSub.Header = (App.Current as App).FindStringResource(tblvw.Title);

					// Status grids are built like page grids, then made read-only with full-row
					// selection. They start with no row selected.
					tblvw.dtgrd = InitTableView(tblvw);
					tblvw.dtgrd.SelectionUnit = DataGridSelectionUnit.FullRow;
					tblvw.dtgrd.IsReadOnly = true;
					tblvw.dtgrd.SelectedIndex = -1;	// Comment: 선택 항목을 없앱니다.
					tbitemSub.Content = tblvw.dtgrd;

					tbcntrlContainer.Items.Add(tbitemSub);
				}

				gdContainer.Children.Add(tbcntrlContainer);

				tbitem.Content = gdContainer;
				tbConfig.Items.Add(tbitem);
			}

			// Comment: 로그에 대한 아이템을 생성합니다.
			if (null != AccntForceManagerDataView.LogTableViewList
				&& 0 < AccntForceManagerDataView.LogTableViewList.Count)
			{
				tbitem = new TabItem();
				tbitem.Style = (Style)this.FindResource("ConfigTabItemStyle");
				tbitem.Header = (App.Current as App).FindStringResource("Log");

				gdContainer = new Grid();
				gdContainer.Background = (Brush)this.FindResource("VeryLightGrayColor");
				gdContainer.Margin = new Thickness(-1);

				tbcntrlContainer = new TabControl();
				tbcntrlContainer.Background = Brushes.White;
				tbcntrlContainer.TabStripPlacement = Dock.Top;
				tbcntrlContainer.Tag = "Hidden";

				// l counts the records already labelled, so each tab header shows its record
				// range. For example, capacities of 10 and 20 give the headers "1 - 10" and "11 -
				// 30".
				for (k = 0, l=0; k < AccntForceManagerDataView.LogTableViewList.Count; k++)
				{
					ltblvw = AccntForceManagerDataView.LogTableViewList[k];
					tbitemSub = new TabItem();
					strTemplateKey = (0 == tbcntrlContainer.Items.Count) ?
						"ParamLeftTabItemStyle" : ((AccntForceManagerDataView.LogTableViewList.Count - 1 == tbcntrlContainer.Items.Count) ?
							"ParamRightTabItemStyle" : "ParamTabItemStyle");
					tbitemSub.Style = (Style)this.FindResource(strTemplateKey);

					tbitemSub.Header = string.Format("{0:D} - {1:D}", l + 1, l + ltblvw.Capacity);

					// Log grids are built directly instead of through InitTableView. Each has one
					// read-only, star-width text column bound to Record, so it fills the width.
					ltblvw.dtgrd = new DataGrid();
					ltblvw.dtgrd.Style = (Style)this.FindResource("ParamDataGridStyle");
					ltblvw.dtgrd.SelectionUnit = DataGridSelectionUnit.FullRow;
					ltblvw.dtgrd.IsReadOnly = true;
					ltblvw.dtgrd.ItemsSource = ltblvw.LogRecordViewList;

					dtgrdclm = new DataGridTextColumn();
					dtgrdclm.Header = (App.Current as App).FindStringResource("LogHeader");
					(dtgrdclm as DataGridTextColumn).Binding = new Binding("Record");
					dtgrdclm.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
					dtgrdclm.IsReadOnly = true;
					ltblvw.dtgrd.Columns.Add(dtgrdclm);

					tbitemSub.Content = ltblvw.dtgrd;

					tbcntrlContainer.Items.Add(tbitemSub);

					l += ltblvw.Capacity;
				}

				gdContainer.Children.Add(tbcntrlContainer);

				// The filter button starts disabled and sits at the top right, over the log tab
				// strip. Clicks go to bttnLogFilter_Click.
				bttnLogFilter = new Button();
				bttnLogFilter.Tag = "LogFilter";
				bttnLogFilter.IsEnabled = false;
				bttnLogFilter.Style = (Style)this.FindResource("LogFilterButtonStyle");
				bttnLogFilter.VerticalAlignment = VerticalAlignment.Top;
				bttnLogFilter.HorizontalAlignment = HorizontalAlignment.Right;
				bttnLogFilter.Margin = new Thickness(0, 2, 4, 0);
				bttnLogFilter.Click += new RoutedEventHandler(bttnLogFilter_Click);
				gdContainer.Children.Add(bttnLogFilter);

				tbitem.Content = gdContainer;
				tbConfig.Items.Add(tbitem);
			}
		}
	}
}
