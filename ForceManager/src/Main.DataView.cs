/*
 * Moves parameter values between an account and the grid-based settings view, and builds and
 * updates the WPF grids that show them. InitTableView makes one DataGrid per table and binds each
 * column to the row's CellValueList by column position. DataToView fills the page, status and log
 * views from an account, and ViewToData writes editable page cells and log records back into
 * AccntForceManager. Both resolve each cell through its Identifier and Order, using the code page
 * read from the account's version line. SetCellsNewValue and GetParamCellValue find cells by
 * Identifier, Order and BitNumber, so one parameter bit can appear in several tables.
 * RefreshDataView and ResetStatusView run their work through the window's Dispatcher.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Data;
using System.Windows.Threading;
using System.Reflection;
using ForceManagerAccount;
using ForceParameter;
using Newtonsoft.Json;

namespace ForceManager
{
    public partial class Main : Window
    {
        #region 設定値表示メソッド

        /// <summary>
        /// テーブル情報からデータグリッドを作成します。
        /// </summary>
        /// <param name="tblvw">テーブル情報</param>
        /// <returns>作成したデータグリッド</returns>
        private DataGrid InitTableView(TableView tblvw)
        {
            int i32Index = 0;
            int i32Identifier = 0;
            string[] strSelector = null;
            DataGridColumn column = null;
            DataGrid dtgrd = null;

            // The grid is created and styled before the empty check. A null or row-less table
            // therefore still yields a styled grid with no columns, never null.
            dtgrd = new DataGrid();
            dtgrd.Style = (Style)FindResource("ParamDataGridStyle");

            if ((null == tblvw) || (0 == tblvw.RowViewList.Count))
            {
                return dtgrd;
            }

            dtgrd.FrozenColumnCount = tblvw.FrozenColumnCount;
            // ItemsSource and DataContext point at the same row list, so values edited in the grid
            // land in the RowView objects that ViewToData later reads.
            dtgrd.ItemsSource = tblvw.RowViewList;
            dtgrd.DataContext = tblvw.RowViewList;

            // Column i binds to CellValueList[i], so each RowView needs at least as many cell
            // values as there are headers. For example, the third header binds to
            // CellValueList[2].
            for (i32Index = 0; i32Index < tblvw.ColHeaderList.Count; i32Index++)
            {
                switch (tblvw.ColHeaderList[i32Index].Type)
                {
                    // TextBox
                    default:
                    // An unrecognised column type falls through to a plain text column.
                    case CellViewType.Text:
                        column = new DataGridTextColumn();
                        (column as DataGridTextColumn).Binding = new Binding(string.Format("CellValueList[{0:D}]", i32Index));
                        (column as DataGridTextColumn).EditingElementStyle = (Style)FindResource("ParamDataGridTextBoxCellElementStyle");
                        break;
                    // CheckBox
                    case CellViewType.Flag:
                        // Flag and Status cells hold text values. CellValueToBoolean converts them
                        // to and from the check box's bool, and TwoWay mode writes a click back
                        // into the row.
                        column = new DataGridCheckBoxColumn();
                        (column as DataGridCheckBoxColumn).Binding = new Binding(string.Format("CellValueList[{0:D}]", i32Index)) { Converter = new CellValueToBoolean(), Mode = BindingMode.TwoWay };
                        (column as DataGridCheckBoxColumn).ElementStyle = (Style)FindResource("ParamDataGridCheckBoxCellElementStyle");
                        (column as DataGridCheckBoxColumn).EditingElementStyle = (Style)FindResource("ParamDataGridCheckBoxCellElementStyle");
                        break;
                    // ComboBox
                    case CellViewType.Selector:
                        column = new DataGridComboBoxColumn();
                        // SelectorList is first looked up as a window resource holding a string
                        // array. FindResource throws when the key is missing, and the catch then
                        // tries the parameter list.
                        try
                        {
                            strSelector = (string[])FindResource(tblvw.ColHeaderList[i32Index].SelectorList);
                        }
                        catch
                        {
                            // The text after the first seven characters of SelectorList is parsed
                            // as a parameter identifier, and the account's parameter info list
                            // supplies that parameter's choice strings. For example, a remainder
                            // of 42 calls GetSelector(42).
                            if (int.TryParse(tblvw.ColHeaderList[i32Index].SelectorList.Substring(7), out i32Identifier))
                            {
                                strSelector = AccntForceManager.PrmInfLst.GetSelector(i32Identifier);
                            }
                        }
                        // With no choices, the combo column is still added below, but only its
                        // header and width are set.
                        if ((null == strSelector) || (0 == strSelector.Length))
                        {
                            break;
                        }
                        (column as DataGridComboBoxColumn).SelectedValueBinding = new Binding(string.Format("CellValueList[{0:D}]", i32Index));
                        (column as DataGridComboBoxColumn).ItemsSource = strSelector;
                        (column as DataGridComboBoxColumn).EditingElementStyle = (Style)FindResource("ParamDataGridComboBoxCellElementStyle");
                        break;
                    // StatusCheckBox
                    case CellViewType.Status:
                        column = new DataGridCheckBoxColumn();
                        (column as DataGridCheckBoxColumn).Binding = new Binding(string.Format("CellValueList[{0:D}]", i32Index)) { Converter = new CellValueToBoolean(), Mode = BindingMode.TwoWay };
                        (column as DataGridCheckBoxColumn).ElementStyle = (Style)FindResource("ParamDataGridStatusCellElementStyle");
                        (column as DataGridCheckBoxColumn).EditingElementStyle = (Style)FindResource("ParamDataGridStatusCellElementStyle");
                        break;
                }
                // Every column gets its header text from the header metadata and a minimum width
                // of 40.
                column.Header = tblvw.ColHeaderList[i32Index].HeaderDefaultValueToView();
                column.MinWidth = 40;
                dtgrd.Columns.Add(column);
            }
            // Selection and edit events from every grid built here go to the same ParamDataGrid_
            // handlers of this window.
            dtgrd.SelectedCellsChanged += new SelectedCellsChangedEventHandler(ParamDataGrid_SelectedCellsChanged);
            dtgrd.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(ParamDataGrid_BeginningEdit);
            dtgrd.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(ParamDataGrid_CellEditEnding);
            // -1 leaves no row selected when the grid first appears.
            dtgrd.SelectedIndex = -1;

            return dtgrd;
        }

        /// <summary>
        /// 設定値画面を更新します。
        /// </summary>
        public void RefreshDataView()
        {
            // With no loaded data view there is nothing to redraw, so no dispatcher call is made.
            if (null == AccntForceManagerDataView)
            {
                return;
            }
            
            // Invoke is synchronous, so the grids are redrawn before this method returns, even
            // when it is called off the UI thread. The grids are bound to the view's rows, so a
            // refresh shows the values just put there; the tabs and the account form stay as they
            // are.
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(new TableRefresher() { mnwndw = this }.Refresh));
        }

        /// <summary>
        /// 設定値画面をクリアします。
        /// </summary>
        private void ClearDataView()
        {
            // Tab 0 of tbConfig is kept and every later tab is removed. The loop stops when one
            // item is left and does nothing when there are one or zero tabs.
            AccntInfView.Clear();
            while (1 < tbConfig.Items.Count)
            {
                tbConfig.Items.RemoveAt(1);
            }
            // Once the view is null, RefreshDataView, ResetStatusView, ViewToData,
            // SetCellsNewValue and GetParamCellValue all return early until a new view is
            // assigned.
            AccntForceManagerDataView = null;
            VersionToolTips();
            tgglMark.IsChecked = false;
        }

        #endregion

        #region データ変換メソッド

        /// <summary>
        /// 設定値情報をアカウントファイル情報に変換します。
        /// </summary>
        public void ViewToData()
        {
            ushort wCodePage = 1252;
            int i32Index = 0;
            int i32PgIndex = 0;
            int i32TblIndex = 0;
            int i32RwIndex = 0;
            string str = string.Empty;
            PageView pgvw = null;
            TableView tblvw = null;
            LogTableView logvw = null;
            RowView rwvw = null;
            CellMetadata cllmtdt = null;
            LogRecordView rcrdvw = null;

            // The account receives the values, the data view supplies them, and AccntInfView must
            // also be present before anything is written.
            if ((null == AccntForceManager) || (null == AccntForceManagerDataView) || (null == AccntInfView))
            {
                return;
            }

            // コードページを取得
            wCodePage = (ushort)ForceParameter.VersionLine.CodePage(AccntForceManager.AccntInfo.strVersionLine);

            // ページ内容からアカウントファイル情報に変換
            for (i32PgIndex = 0; i32PgIndex < AccntForceManagerDataView.PageViewList.Count; i32PgIndex++)
            {
                // Pages, tables, rows and cells are walked in list order. A later cell with the
                // same Identifier and Order is written after an earlier one.
                pgvw = AccntForceManagerDataView.PageViewList[i32PgIndex];
                for (i32TblIndex = 0; i32TblIndex < pgvw.TableViewList.Count; i32TblIndex++)
                {
                    tblvw = pgvw.TableViewList[i32TblIndex];
                    for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                    {
                        rwvw = tblvw.RowViewList[i32RwIndex];
                        for (i32Index = 0; i32Index < rwvw.CellValueList.Count; i32Index++)
                        {
                            cllmtdt = rwvw.CellMetadataList[i32Index];
                            // Only cells that can be edited and that map to a parameter are
                            // written back. Read-only cells, Status cells, cells of the enum's
                            // zero type, and cells with Order 0 or Identifier 0 are skipped.
                            if (cllmtdt.IsReadOnly || (CellViewType.Status == cllmtdt.Type) || (default(CellViewType) == cllmtdt.Type) || (0 == cllmtdt.Order) || (0 == cllmtdt.Identifier))
                            {
                                continue;
                            }
                            // アカウントパラメータ情報に変換
                            CellValueToAccountParam(cllmtdt, rwvw.CellValueList[i32Index], wCodePage, AccntForceManager);
                        }
                    }
                }
            }

            // ログをインスタンス情報に変換
            // ログ行データのクリア
            AccntForceManager.LogList.Clear();
            // ログ行データの作成
            for (i32TblIndex = 0; i32TblIndex < AccntForceManagerDataView.LogTableViewList.Count; i32TblIndex++)
            {
                // LogList was emptied just before this loop, so it is rebuilt only from the log
                // tables, in table order.
                logvw = AccntForceManagerDataView.LogTableViewList[i32TblIndex];
                for (i32Index = 0; i32Index < logvw.LogRecordViewList.Count; i32Index++)
                {
                    rcrdvw = logvw.LogRecordViewList[i32Index];
                    // An empty record ends copying for this log table only. The outer loop moves
                    // on to the next table, so records after a blank one in the same table are not
                    // copied.
                    if (string.IsNullOrEmpty(rcrdvw.Record))
                    {
                        break;
                    }
                    AccntForceManager.LogList.Add(rcrdvw.Record);
                }
            }
        }

        /// <summary>
        /// アカウントファイル情報を設定値情報に変換します。
        /// </summary>
        /// <param name="accnt">アカウントファイル情報</param>
        /// <param name="dtvw">設定値情報</param>
        /// <returns>更新済みの場合はTrueを、失敗した場合はFalseを返します。</returns>
        public bool DataToView(ForceManagerAccount.Account accnt, DataView dtvw)
        {
            ushort wCodePage = 1252;
            int i32Index = 0;
            int i32PgIndex = 0;
            int i32TblIndex = 0;
            int i32RwIndex = 0;
            string str = string.Empty;
            PageView pgvw = null;
            TableView tblvw = null;
            LogTableView logvw = null;
            RowView rwvw = null;
            LogRecordView rcrdvw = null;
            ParamInfo prminf = null;

            // This is the only false return. When both arguments are present the method returns
            // true, even if single cells resolve to empty strings.
            if ((null == accnt) || (null == dtvw))
            {
                return false;
            }

            // コードページを取得
            wCodePage = (ushort)ForceParameter.VersionLine.CodePage(accnt.AccntInfo.strVersionLine);

            // アカウントファイル情報からページ内容に変換
            for (i32PgIndex = 0; i32PgIndex < dtvw.PageViewList.Count; i32PgIndex++)
            {
                pgvw = dtvw.PageViewList[i32PgIndex];
                for (i32TblIndex = 0; i32TblIndex < pgvw.TableViewList.Count; i32TblIndex++)
                {
                    tblvw = pgvw.TableViewList[i32TblIndex];
                    for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                    {
                        rwvw = tblvw.RowViewList[i32RwIndex];
                        for (i32Index = 0; i32Index < rwvw.CellValueList.Count; i32Index++)
                        {
                            // Cells with Identifier 0 are not tied to a parameter and keep their
                            // current text. Every other page cell is overwritten, so a parameter
                            // that cannot be resolved shows as an empty string.
                            if (0 != rwvw.CellMetadataList[i32Index].Identifier)
                            {
                                // アカウントパラメータ情報から変換
                                rwvw.CellValueList[i32Index] = AccountParamToCellValue(rwvw.CellMetadataList[i32Index], wCodePage, accnt);
                            }
                        }
                    }
                }
            }

            // ステータスをインスタンス情報に変換
            for (i32TblIndex = 0; i32TblIndex < dtvw.StatusTableViewList.Count; i32TblIndex++)
            {
                // Status tables are filled after the pages, from the same account and code page.
                tblvw = dtvw.StatusTableViewList[i32TblIndex];
                for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                {
                    rwvw = tblvw.RowViewList[i32RwIndex];
                    for (i32Index = 0; i32Index < rwvw.CellValueList.Count; i32Index++)
                    {
                        if (0 != rwvw.CellMetadataList[i32Index].Identifier)
                        {
                            prminf = accnt.PrmInfLst.GetParamInfo(rwvw.CellMetadataList[i32Index].Identifier);
                            // Only state parameters (no Config attribute) are refreshed in the
                            // status tables. Other status cells keep their current value.
                            if ((null != prminf) && (ForceParameter.ParameterAttributes.None == prminf.Attributes))
                            {
                                // アカウントパラメータ情報から変換
                                rwvw.CellValueList[i32Index] = AccountParamToCellValue(rwvw.CellMetadataList[i32Index], wCodePage, accnt);
                            }
                        }
                    }
                }
            }

            // ログをインスタンス情報に変換
            for (i32TblIndex = 0; i32TblIndex < dtvw.LogTableViewList.Count; i32TblIndex++)
            {
                // Each log record view holds a 1-based Index into the account's LogList.
                logvw = dtvw.LogTableViewList[i32TblIndex];
                for (i32Index = 0; i32Index < logvw.LogRecordViewList.Count; i32Index++)
                {
                    rcrdvw = logvw.LogRecordViewList[i32Index];
                    // With three log entries, Index 3 reads LogList[2] and Index 4 gets an empty
                    // string, which clears any text shown before.
                    rcrdvw.Record = (rcrdvw.Index <= accnt.LogList.Count) ? accnt.LogList[logvw.LogRecordViewList[i32Index].Index - 1] : string.Empty;
                }
            }

            return true;
        }

        /// <summary>
        /// ステータス表示を更新します。
        /// </summary>
        public void ResetStatusView()
        {
            int i32 = 0;
            int i32TblIndex = 0;
            int i32RwIndex = 0;
            TableView tblvw = null;
            RowView rwvw = null;

            if (null == AccntForceManagerDataView)
            {
                return;
            }

            // The loop runs on the UI thread, and Invoke waits for it, so a caller on a worker
            // thread sees the reset finished on return. The delegate uses the method's own local
            // counters.
            Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                for (i32TblIndex = 0; i32TblIndex < AccntForceManagerDataView.StatusTableViewList.Count; i32TblIndex++)
                {
                    tblvw = AccntForceManagerDataView.StatusTableViewList[i32TblIndex];
                    for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                    {
                        rwvw = tblvw.RowViewList[i32RwIndex];
                        for (i32 = 0; i32 < rwvw.CellValueList.Count; i32++)
                        {
                            // ParamToView(null) gives each status cell the display form its
                            // metadata produces for no value. This applies to every status cell,
                            // whatever its Identifier.
                            rwvw.CellValueList[i32] = rwvw.CellMetadataList[i32].ParamToView(null);
                        }
                    }
                }

            }));
        }

        /// <summary>
        /// アカウントのパラメータ情報から変換
        /// </summary>
        /// <param name="cllmtdt">セルのメタデータ</param>
        /// <param name="wCodePage">コードページ番号</param>
        /// <param name="accnt">アカウントファイル情報</param>
        /// <returns>表示形式の文字列</returns>
        private string AccountParamToCellValue(CellMetadata cllmtdt, ushort wCodePage, ForceManagerAccount.Account accnt)
        {
            ParamInfo prminf = null;
            AccountParameter accntprm = null;

            if ((null == cllmtdt) || (null == accnt))
            {
                return string.Empty;
            }
            // Any exception while reading or formatting the parameter is caught and shown as an
            // empty cell, so DataToView still fills the remaining cells.
            try
            {
                prminf = accnt.PrmInfLst.GetParamInfo(cllmtdt.Identifier);
                accntprm = accnt.GetAccountParameter(cllmtdt.Identifier);
                if ((null == prminf) || (null == accntprm))
                {
                    return string.Empty;
                }
                // Order selects which element of the parameter is formatted as text. ParamToView
                // then turns that text into this cell's display form.
                return cllmtdt.ParamToView(accntprm.ToString(cllmtdt.Order, prminf, wCodePage, null));
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// アカウントのパラメータ情報に変換
        /// </summary>
        /// <param name="cllmtdt">セルのメタデータ</param>
        /// <param name="strCellValue">表示形式の文字列</param>
        /// <param name="wCodePage">コードページ番号</param>
        /// <param name="accnt">アカウントファイル情報</param>
        /// <returns>更新済みの場合はTrueを、失敗した場合はFalseを返します。</returns>
        private bool CellValueToAccountParam(CellMetadata cllmtdt, string strCellValue, ushort wCodePage, ForceManagerAccount.Account accnt)
        {
            string str = string.Empty;
            ParamInfo prminf = null;
            AccountParameter accntprm = null;

            // Returns false when the cell or account is missing or the parameter cannot be found.
            // Exceptions from the calls below are not caught here, unlike in
            // AccountParamToCellValue.
            if ((null == cllmtdt) || (null == accnt))
            {
                return false;
            }
            prminf = accnt.PrmInfLst.GetParamInfo(cllmtdt.Identifier);
            accntprm = accnt.GetAccountParameter(cllmtdt.Identifier);
            if ((null == prminf) || (null == accntprm))
            {
                return false;
            }
            // The parameter's current text is read first, so ViewToParam receives both the stored
            // value and the cell's display value.
            str = accntprm.ToString(cllmtdt.Order, prminf, wCodePage, null);
            if ((ForceParameter.ParameterType.BitField == prminf.Type) || (ForceParameter.ParameterType.BitArray == prminf.Type) || (ForceParameter.ParameterType.Text == prminf.Type))
            {
                // A blank bit or text value is replaced by a string of '0' characters, Length × 8
                // long. For example, Length 2 gives 16 zeros. This gives ViewToParam a full-width
                // base to merge the cell into.
                if (string.IsNullOrWhiteSpace(str))
                {
                    str = new string('0', prminf.Length * 8);
                }
            }
            // The merged text is written back through FromString with the same Order and code
            // page, and FromString's result is returned.
            return accntprm.FromString(cllmtdt.ViewToParam(strCellValue, str), cllmtdt.Order, prminf, wCodePage, null);
        }

        /// <summary>
        /// セル情報を全て対象セルに書き換えます。
        /// </summary>
        /// <param name="strNewValue">書き換え値</param>
        /// <param name="cllmtdt">書き換えセルのメタデータ</param>
        public void SetCellsNewValue(string strNewValue, CellMetadata cllmtdt)
        {
            bool bAccepted = false;
            int i32Index = 0;
            int i32PgIndex = 0;
            int i32TblIndex = 0;
            int i32RwIndex = 0;
            PageView pgvw = null;
            TableView tblvw = null;
            RowView rwvw = null;

            // Without a data view there are no cells to update.
            if (null == AccntForceManagerDataView)
            {
                return;
            }

            // 設定値に対して、変更対象の場合値を変更する(変更したセルのメタデータは上書きしない)
            for (i32PgIndex = 0; i32PgIndex < AccntForceManagerDataView.PageViewList.Count; i32PgIndex++)
            {
                pgvw = AccntForceManagerDataView.PageViewList[i32PgIndex];
                for (i32TblIndex = 0; i32TblIndex < pgvw.TableViewList.Count; i32TblIndex++)
                {
                    tblvw = pgvw.TableViewList[i32TblIndex];
                    // bAccepted is reset once per table here but once per row in the status loop,
                    // so a page grid is refreshed once per table and a status grid once per
                    // matching row.
                    bAccepted = false;
                    for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                    {
                        rwvw = tblvw.RowViewList[i32RwIndex];
                        // A cell matches when its Identifier, Order and BitNumber all equal those
                        // of cllmtdt. The cell passed in is excluded through Equals and keeps its
                        // own value.
                        for (i32Index = 0; i32Index < rwvw.CellValueList.Count; i32Index++)
                        {
                            // 自身でなく、パラメータ識別子/パラメータ番号/ビット番号が等しい場合は、値を書き換え
                            if (cllmtdt.Equals(rwvw.CellMetadataList[i32Index]) ||
                                (cllmtdt.Identifier != rwvw.CellMetadataList[i32Index].Identifier) ||
                                (cllmtdt.Order != rwvw.CellMetadataList[i32Index].Order) ||
                                (cllmtdt.BitNumber != rwvw.CellMetadataList[i32Index].BitNumber))
                            {
                                continue;
                            }
                            // Each target converts strNewValue through its own metadata, so the
                            // same value can appear in a different display form in text and
                            // check-box cells.
                            rwvw.CellValueList[i32Index] = rwvw.CellMetadataList[i32Index].ParamToView(strNewValue);
                            bAccepted = true;
                        }
                    }
                    if (bAccepted && (null != tblvw.dtgrd))
                    {
                        // CancelEdit ends any open edit first, because ItemCollection.Refresh
                        // throws while an edit transaction is in progress. Refresh then redraws
                        // the rows with the new values.
                        tblvw.dtgrd.CancelEdit();
                        tblvw.dtgrd.Items.Refresh();
                    }
                }
            }
            // ステータスに対して、変更対象の場合値を変更する(変更したセルのメタデータは上書きしない)
            for (i32TblIndex = 0; i32TblIndex < AccntForceManagerDataView.StatusTableViewList.Count; i32TblIndex++)
            {
                tblvw = AccntForceManagerDataView.StatusTableViewList[i32TblIndex];
                for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                {
                    rwvw = tblvw.RowViewList[i32RwIndex];
                    bAccepted = false;
                    // Unlike the page loop, there is no Equals check here, so a status cell equal
                    // to cllmtdt is rewritten too. The loop bound is CellMetadataList.Count rather
                    // than CellValueList.Count.
                    for (i32Index = 0; i32Index < rwvw.CellMetadataList.Count; i32Index++)
                    {
                        // パラメータ識別子/パラメータ番号/ビット番号が等しい場合は、値を書き換え
                        if ((cllmtdt.Identifier != rwvw.CellMetadataList[i32Index].Identifier) ||
                            (cllmtdt.Order != rwvw.CellMetadataList[i32Index].Order) ||
                            (cllmtdt.BitNumber != rwvw.CellMetadataList[i32Index].BitNumber))
                        {
                            continue;
                        }
                        rwvw.CellValueList[i32Index] = rwvw.CellMetadataList[i32Index].ParamToView(strNewValue);
                        bAccepted = true;
                    }
                    // Only grids whose rows actually changed are refreshed. Tables not yet given a
                    // grid are skipped.
                    if (bAccepted && (null != tblvw.dtgrd))
                    {
                        tblvw.dtgrd.CancelEdit();
                        tblvw.dtgrd.Items.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// 番号指定のセル情報を取得し、表示値を返却します。
        /// </summary>
        /// <param name="ui16Identifier">パラメータ識別子</param>
        /// <param name="bOrder">パラメータ番号</param>
        /// <param name="bBitNumber">ビット番号</param>
        /// <returns>セルの表示値</returns>
        public string GetParamCellValue(ushort ui16Identifier, byte bOrder, byte bBitNumber)
        {
            int i32Index = 0;
            int i32PgIndex = 0;
            int i32TblIndex = 0;
            int i32RwIndex = 0;
            PageView pgvw = null;
            TableView tblvw = null;
            RowView rwvw = null;

            // Identifier 0 or Order 0 means no parameter, so the method returns null at once.
            // BitNumber 0 is still searched for.
            if ((null == AccntForceManagerDataView) || (0 == ui16Identifier) || (0 == bOrder))
            {
                return null;
            }

            // 設定値に対して、パラメータ識別子/パラメータ番号/ビット番号が合致したら対象セルの表示値を返却する
            for (i32PgIndex = 0; i32PgIndex < AccntForceManagerDataView.PageViewList.Count; i32PgIndex++)
            {
                pgvw = AccntForceManagerDataView.PageViewList[i32PgIndex];
                for (i32TblIndex = 0; i32TblIndex < pgvw.TableViewList.Count; i32TblIndex++)
                {
                    tblvw = pgvw.TableViewList[i32TblIndex];
                    for (i32RwIndex = 0; i32RwIndex < tblvw.RowViewList.Count; i32RwIndex++)
                    {
                        rwvw = tblvw.RowViewList[i32RwIndex];
                        for (i32Index = 0; i32Index < rwvw.CellMetadataList.Count; i32Index++)
                        {
                            // The first match in page, table, row and cell order is returned.
                            // Status tables are not searched.
                            if ((ui16Identifier == rwvw.CellMetadataList[i32Index].Identifier) && (bOrder == rwvw.CellMetadataList[i32Index].Order) && (bBitNumber == rwvw.CellMetadataList[i32Index].BitNumber))
                            {
                                return rwvw.CellValueList[i32Index];
                            }
                        }
                    }
                }
            }
            // Null, not an empty string, means no page cell carries this Identifier, Order and
            // BitNumber.
            return null;
        }

        #endregion
    }
}
