/*
 * Runs authentication on a worker thread and holds small callback objects that update the window's
 * grids and connection controls. AuthenticationThread shows progress through cl's Dispatcher,
 * calls cl.Authentication and resets the progress state. On failure it reports the error and
 * closes the channel; on success it marks the connection active, logs the session, then polls each
 * second until the session ends and disconnects. CellValueSetter, LastResultHandler,
 * TableRefresher and StatusTableReset take their inputs from public fields that must be set before
 * their parameterless method runs.
 */
using System;
using System.Linq;
using System.Windows;

namespace ForceManager
{
    public partial class Main
    {
        private sealed partial class AuthenticationThreadArgs
        {
            /// <summary>
            /// Reads its inputs from this object's fields; an empty result string together with a
            /// non-zero cl.ui32Chnnl counts as success, anything else as failure.
            /// </summary>
            public void AuthenticationThread()
            {
                // A background thread does not keep the process running, so a session still being
                // polled below cannot hold the application open.
                System.Threading.Thread.CurrentThread.IsBackground = true;

                cl.blCloseProgress = false;
                cl.blCancelOperation = false;
                cl.blInProgress = true;

                // Dispatcher.Invoke is synchronous, so the progress view is shown on the UI thread
                // before authentication starts.
                cl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() => { Progress.ShowProgress(cl, strTitle, strMessage, ((App)System.Windows.Application.Current).FindStringResource("InProgress")); }));

                try {
                    // Exceptions become the result string, so they reach the same failure branch
                    // and resource lookup as error codes returned by Authentication.
                    try {
                        str = cl.Authentication(bChannelType, strSettings, strInit, strRemoteAddress, strPassword, bConnectMode);
                    } catch(Exception exc) {
                        str = exc.Message;
                    }
                } finally {
                    // Runs however authentication ends, so the progress flags and view counters
                    // are back at idle values before any message is shown.
                    cl.blCloseProgress = true;
                    cl.blInProgress = false;

                    cl.blViewProgress = false;
                    cl.bViewProgress = 0;
                    cl.bViewProgressStep = 0;
                    cl.dttmViewProgressStart = DateTime.MinValue;
                }

                // Failure when no channel was opened or a text came back; a result of
                // "CancelOperation" shows no message but still closes an open channel.
                if(0 == cl.ui32Chnnl || 0 < str.Length) { // error, operation canceled
                    if(false == string.Equals(str, "CancelOperation")) {
                        // The result string is used as a resource key, and the dialog shows the
                        // text stored under it.
                        strMessage = ((App)System.Windows.Application.Current).FindStringResource(str);
                        cl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() => { Message.ShowMessage(cl, strTitle, strMessage, MessageBoxButton.OK); }));
                    }

                    // A failure can leave a channel number set; it is closed so no channel stays
                    // open.
                    if(0 != cl.ui32Chnnl) { // disconnect
                        cl.DisconnectAndCloseChannel();
                    }
                } else {
                    // Control properties are set on the UI thread; firmware upgrade stays disabled
                    // for MODEM channels.
                    cl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.ThreadStart(() => {
                                                                                                                                     cl.tggleConnectionStatus.IsChecked = true;
                                                                                                                                     cl.bttnFirmwareUpgrade.IsEnabled = !((byte)ForceCom.ChannelType.MODEM == bChannelType);
                                                                                                                                 }));

                    // The record reads as the SessionEstablished text, a colon, the system name, a
                    // dash and the version as ToDisplay formats it.
                    AppLogRecord.Write(new AppLogRecord () {
                                                               Index = -1,
                                                               Timestamp = DateTime.Now,
                                                               UserName = ((App)System.Windows.Application.Current).UserForceManager.strName,
                                                               Record = String.Concat(((App)System.Windows.Application.Current).FindStringResource("SessionEstablished"), ": ", cl.athntinf.strSystemName, " - ", ForceParameter.VersionLine.ToDisplay(cl.athntinf.strSystemVersion))
                                                           });

                    // Keeps this thread alive for the whole session; the loop also ends when other
                    // code sets cl.ui32Chnnl to 0, which is why the check below repeats.
                    while(0 != cl.ui32Chnnl && ForceCom.ForceComManager.IsChannelInSession(cl.ui32Chnnl)) {
                        System.Threading.Thread.Sleep(1000);
                    }

                    if(0 != cl.ui32Chnnl) { // disconnect
                        cl.DisconnectAndCloseChannel();
                    }
                }
            }
            /* -------------------------------- */
            /* end of private sealed class AuthenticationThreadArgs */
        }
        /// <summary>
        /// Carries one cell value and its metadata to SetCellsNewValue through a parameterless
        /// method.
        /// </summary>
        private sealed class CellValueSetter
        {
            public bool bl;
            public string str;
            public CellMetadata cllmtdt;
            public Main mnwndw;

            /* -------------------------------- */

            public void SetStringValue()
            {
                mnwndw.SetCellsNewValue(str, cllmtdt);
            }
            public void SetBoolValue()
            {
                // bool.ToString yields "True" or "False", so the cell receives that text.
                mnwndw.SetCellsNewValue(bl.ToString(), cllmtdt);
            }
            /* -------------------------------- */
            /* end of private sealed class CellValueSetter */
        }
        /// <summary>
        /// Maps the last ForceCom result to the connection toggle and the firmware upgrade button;
        /// results not listed leave the window untouched.
        /// </summary>
        private sealed class LastResultHandler
        {
            public ForceCom.LastResult LstRslt;
            public Main mnwndw;

            /* -------------------------------- */

            public void Handle()
            {
                switch (LstRslt)
                {
                    case ForceCom.LastResult.Disconnected:
                        mnwndw.tggleConnectionStatus.IsChecked = false;
                        mnwndw.bttnFirmwareUpgrade.IsEnabled = false;
                        // Errors from closing are discarded, and finally zeroes ui32Chnnl either
                        // way so later checks treat the channel as gone.
                        try
                        {
                            ForceCom.ForceComManager.CloseChannel(mnwndw.ui32Chnnl);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            mnwndw.ui32Chnnl = 0;
                        }
                        break;
                    // All nine numbered connected codes are handled exactly like Connected.
                    case ForceCom.LastResult.ConnectedCode1:
                    case ForceCom.LastResult.ConnectedCode2:
                    case ForceCom.LastResult.ConnectedCode3:
                    case ForceCom.LastResult.ConnectedCode4:
                    case ForceCom.LastResult.ConnectedCode5:
                    case ForceCom.LastResult.ConnectedCode6:
                    case ForceCom.LastResult.ConnectedCode7:
                    case ForceCom.LastResult.ConnectedCode8:
                    case ForceCom.LastResult.ConnectedCode9:
                    case ForceCom.LastResult.Connected:
                        mnwndw.tggleConnectionStatus.IsChecked = true;
                        // The channel type is read back from the manager for the current channel
                        // rather than stored here.
                        mnwndw.bttnFirmwareUpgrade.IsEnabled = !(ForceCom.ChannelType.MODEM == ForceCom.ForceComManager.GetChannelType(mnwndw.ui32Chnnl));
                        break;
                }
            }
            /* -------------------------------- */
            /* end of private sealed class LastResultHandler */
        }
        /// <summary>
        /// Redraws every data grid: each table of each page, then the status tables, then the log
        /// tables. Counters and the current page are fields rather than locals.
        /// </summary>
        private sealed class TableRefresher
        {
            public int i32PgIndex;
            public int i32TblIndex;
            public PageView pgvw;
            public Main mnwndw;

            /* -------------------------------- */

            public void Refresh()
            {
                i32PgIndex = 0;
                while(i32PgIndex < mnwndw.AccntForceManagerDataView.PageViewList.Count) {
                    pgvw = mnwndw.AccntForceManagerDataView.PageViewList[i32PgIndex];
                    i32TblIndex = 0;
                    while(i32TblIndex < pgvw.TableViewList.Count) {
                        // Tables without a grid are skipped; CancelEdit comes first because a
                        // DataGrid throws on Items.Refresh while an edit is pending.
                        if(null != pgvw.TableViewList[i32TblIndex].dtgrd) {
                            pgvw.TableViewList[i32TblIndex].dtgrd.CancelEdit();
                            pgvw.TableViewList[i32TblIndex].dtgrd.Items.Refresh();
                        }
                        i32TblIndex++;
                    }
                    i32PgIndex++;
                }
                i32TblIndex = 0;
                while(i32TblIndex < mnwndw.AccntForceManagerDataView.StatusTableViewList.Count) {
                    if(null != mnwndw.AccntForceManagerDataView.StatusTableViewList[i32TblIndex].dtgrd) {
                        mnwndw.AccntForceManagerDataView.StatusTableViewList[i32TblIndex].dtgrd.Items.Refresh();
                    }
                    i32TblIndex++;
                }
                i32TblIndex = 0;
                while(i32TblIndex < mnwndw.AccntForceManagerDataView.LogTableViewList.Count) {
                    if(null != mnwndw.AccntForceManagerDataView.LogTableViewList[i32TblIndex].dtgrd) {
                        mnwndw.AccntForceManagerDataView.LogTableViewList[i32TblIndex].dtgrd.Items.Refresh();
                    }
                    i32TblIndex++;
                }
            }
            /* -------------------------------- */
            /* end of private sealed class TableRefresher */
        }
        /// <summary>
        /// Puts every status cell back to its metadata's DefaultValueToView, then cancels edits and
        /// redraws each status grid.
        /// </summary>
        private sealed class StatusTableReset
        {
            public int i32;
            public int i32TblIndex;
            public int i32RwIndex;
            public TableView tblvw;
            public RowView rwvw;
            public Main mnwndw;

            /* -------------------------------- */

            public void Reset()
            {
                i32TblIndex = 0;
                while(i32TblIndex < mnwndw.AccntForceManagerDataView.StatusTableViewList.Count) {
                    tblvw = mnwndw.AccntForceManagerDataView.StatusTableViewList[i32TblIndex];
                    i32RwIndex = 0;
                    while(i32RwIndex < tblvw.RowViewList.Count) {
                        rwvw = tblvw.RowViewList[i32RwIndex];
                        i32 = 0;
                        // CellValueList is indexed by CellMetadataList's count, so each row needs
                        // at least as many values as metadata entries.
                        while(i32 < rwvw.CellMetadataList.Count) {
                            rwvw.CellValueList[i32] = rwvw.CellMetadataList[i32].DefaultValueToView();
                            i32++;
                        }
                        i32RwIndex++;
                    }
                    if(null != tblvw.dtgrd) {
                        tblvw.dtgrd.CancelEdit();
                        tblvw.dtgrd.Items.Refresh();
                    }
                    i32TblIndex++;
                }
            }
            /* -------------------------------- */
            /* end of private sealed class StatusTableReset */
        }

        public delegate string OperationRoutine(params object[] oArgs);
        public delegate string ReadWriteRoutine();
    }
}
