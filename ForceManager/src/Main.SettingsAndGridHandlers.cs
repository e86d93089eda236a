/*
 * Event handlers for the main window's settings pages, log filter, connection status, parameter
 * grids and account unlocking. Each settings page has a view object with an IsChanged flag. Edits
 * made from the keyboard set that flag. The Apply button's IsEnabled is bound to the flag of
 * whichever settings toggle is checked. Apply reads the view back into the application's settings,
 * writes them and clears the flag. The parameter grid handlers ask IsCellEditable before any edit,
 * turn Flag cells over on click or Space, and copy committed values into the current RowView
 * through SetCellsNewValue. They also set blAccntForceManagerChanged, which Apply checks before it
 * closes an open account.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;

using ForceParameter;
using ForceManagerAccount;
using Microsoft.Win32;

namespace ForceManager
{
    /// <summary>
    /// Lógica interna para Main.xaml
    /// </summary>
    public partial class Main : Window
    {
        #region Event Handlers

        /// <summary>
        /// Opens the log-view filter popup just below the button. It passes five choices and the
        /// current i32FilterLogView as the selection. Example: a button whose top-left is at screen
        /// point (500, 300) and whose height is 24 gives left 500 - 101 = 399 and top 2 + 24 + 300
        /// = 326.
        /// </summary>
        private void bttnLogFilter_Click(object sender, RoutedEventArgs e)
        {
            int             i32Left                 = 0;
            int             i32Top                  = 0;
            int             i32Selected             = 0;
            string[]        LogViewOptions          = null;
            System.Windows.Point         pntView = new System.Windows.Point();
            Button          bttnLogFilter           = (Button)sender;
            
            // The popup is positioned in screen terms, so the button's top-left corner is
            // converted from window coordinates rather than taken from its layout position.
            pntView                                     = (sender as ContentControl).PointToScreen(new System.Windows.Point(0, 0));
            i32Left                                     = Convert.ToInt32(pntView.X) - 101;
            i32Top                                      = 2 + Convert.ToInt32(bttnLogFilter.Height) + Convert.ToInt32(pntView.Y);

            // Only "All" is looked up as a string resource. The other four entries are passed as
            // fixed text, in this order, alongside i32Selected.
            LogViewOptions                              = new string[5]
                                                          {
                                                              ((App)System.Windows.Application.Current).FindStringResource("All")     ,
                                                              "Alarm"                                                                 ,
                                                              "Arm"                                                                   ,
                                                              "Fail"                                                                  ,
                                                              "General"
                                                          };

            i32Selected                                 = i32FilterLogView;
            FilterOptions.ShowFilterOptions(this, FilterType.LogView, i32Left, i32Top, LogViewOptions, i32Selected);
        }

        /// <summary>
        /// Shows "Online - &lt;type&gt;" in the toggle's Tag, resolving the type name as a string
        /// resource. A nonzero bOrder is appended in decimal: bOrder 0 gives "Online -
        /// &lt;type&gt;", and bOrder 3 gives "Online - &lt;type&gt; 3".
        /// </summary>
        private void tggleConnectionStatus_Connected(object sender, RoutedEventArgs e)
        {
            if (0 == athntinf.bOrder)
            {
                (sender as ToggleButton).Tag            = ((App)Application.Current).FindStringResource("Online") + " - " + ((App)Application.Current).FindStringResource(athntinf.Type.ToString());
            }
            else
            {
                (sender as ToggleButton).Tag            = ((App)Application.Current).FindStringResource("Online") + " - " + ((App)Application.Current).FindStringResource(athntinf.Type.ToString()) + " " + athntinf.bOrder.ToString("d");
            }

            // Asks any progress display to close and disables the cloud button while the
            // connection is reported as up.
            blCloseProgress                             = true;
            bttnCloud.IsEnabled                         = false;

            // Puts the view-progress fields back to idle: flag off, both counters at zero, start
            // time at DateTime.MinValue. Apply uses the same reset when it stops a running
            // operation.
            blViewProgress                              = false;
            bViewProgress                               = 0;
            bViewProgressStep                           = 0;
            dttmViewProgressStart                       = DateTime.MinValue;
        }

        /// <summary>
        /// Applies whichever settings page is checked. IsDefault is set while the handler runs and
        /// cleared on every way out, including both early returns.
        /// </summary>
        private void bttnApplySettings_Click(object sender, RoutedEventArgs e)
        {
            bool            blSameLanguage          = false;
            string          strMessage              = string.Empty;
            MessageBoxResult msgbxresultSaveAccount = MessageBoxResult.None;
            Button          bttn                    = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault                              = true;

            // General settings are copied from the view into the application's SttngsForceManager
            // by reference, then written together with the current user and account file name.
            // Clearing IsChanged disables Apply through its binding.
            if (true == tgglGeneralSettings.IsChecked)
            {
                Mouse.OverrideCursor                        = Cursors.Wait;
                GeneralSttngsView.Get(ref ((App)System.Windows.Application.Current).SttngsForceManager);
                Settings.Write(((App)System.Windows.Application.Current).SttngsForceManager, ((App)System.Windows.Application.Current).UserForceManager, ((App)System.Windows.Application.Current).LocalSttngsForceManager.GetAccountFileName());
                GeneralSttngsView.IsChanged                 = false;
                Mouse.OverrideCursor                        = null;
            }

            // Local settings can change which account file is used. An open account is therefore
            // disconnected and closed first, and the new settings are written only once no account
            // remains open.
            if (true == tgglLocalSettings.IsChecked)
            {
                if (null != AccntForceManager)
                {
                    // The OR keeps an edit already flagged by the grid or text handlers. It adds
                    // any difference between the account-info view and the account's stored info.
                    blAccntForceManagerChanged                 |= !AccntInfView.Equal(AccntForceManager.AccntInfo);

                    if (blAccntForceManagerChanged)
                    {
                        // Yes means the account is saved while it closes, No closes it without
                        // saving, and Cancel stops Apply with nothing written.
                        msgbxresultSaveAccount                      = Message.ShowMessage(this, ((App)System.Windows.Application.Current).FindStringResource("Apply"), ((App)System.Windows.Application.Current).FindStringResource("AccountNotSaved") + "\r\n" + ((App)System.Windows.Application.Current).FindStringResource("Saveit"), MessageBoxButton.YesNoCancel);
                        if (MessageBoxResult.Cancel == msgbxresultSaveAccount)
                        {
                            bttn.IsDefault                              = false;
                            return;
                        }
                    }

                    // A running operation is told to cancel, and its progress state is cleared
                    // before the channel is closed under it.
                    if (blInProgress)
                    {
                        blCloseProgress                             = true;
                        blCancelOperation                           = true;
                        blInProgress                                = false;

                        blViewProgress                              = false;
                        bViewProgress                               = 0;
                        bViewProgressStep                           = 0;
                        dttmViewProgressStart                       = DateTime.MinValue;
                    }

                    // A non-empty return is an error text to show. Apply goes on to close the
                    // account even when disconnecting reported a problem.
                    strMessage                                  = this.DisconnectAndCloseChannel();
                    if (0 < strMessage.Length)
                    {
                        Message.ShowMessage(this, ((App)System.Windows.Application.Current).FindStringResource("Apply"), strMessage, MessageBoxButton.OK);
                    }

                    // Saving is requested only for an explicit Yes. When nothing had changed, the
                    // result is still None, so the account closes without saving.
                    strMessage                                  = CloseAccount(MessageBoxResult.Yes == msgbxresultSaveAccount);
                    if (0 < strMessage.Length)
                    {
                        Message.ShowMessage(this, ((App)System.Windows.Application.Current).FindStringResource("Apply"), strMessage, MessageBoxButton.OK);
                    }

                    // A failed save leaves the account open, so its edits are not lost.
                    if (null != AccntForceManager)
                    {
                        bttn.IsDefault                              = false;
                        return;
                    }
                }

                // The local settings write runs under the wait cursor and is reached only with no
                // account open.
                Mouse.OverrideCursor                        = Cursors.Wait;

                // The language comparison must happen before Get, because Get overwrites the
                // stored language with the view's value.
                blSameLanguage                              = ((App)Application.Current).LocalSttngsForceManager.Language.Equals(LocalSttngsView.Language);
                LocalSttngsView.Get(ref ((App)Application.Current).LocalSttngsForceManager);
                // The languages differed, but Get has now copied the view's language into the
                // stored settings. In that case the view's Language is cleared, the view is
                // reloaded from the stored settings, and blSameLanguage is set true, so the header
                // refresh below is skipped.
                if (!blSameLanguage && ((App)Application.Current).LocalSttngsForceManager.Language.Equals(LocalSttngsView.Language))
                {
                    LocalSttngsView.Language                    = string.Empty;
                    LocalSttngsView.Set(((App)Application.Current).LocalSttngsForceManager);
                    blSameLanguage                              = true;
                }
                LocalSettings.Write(((App)Application.Current).LocalSttngsForceManager);
                LocalSttngsView.IsChanged                   = false;

                // The account list is rebuilt from the file named by the settings just written,
                // and the list control is pointed at the new collection.
                AccountInfoCollection                       = new ObservableCollection<AccountInfo>(Account.GetAccountInfoList(((App)Application.Current).UserForceManager, ((App)Application.Current).LocalSttngsForceManager.GetAccountFileName()));
                lstAccountInfo.ItemsSource                  = AccountInfoCollection;

                // The first five log columns get their headers again from string resources. The
                // grid must have at least five columns, and those five must be DataGridTextColumn.
                if (!blSameLanguage)
                {
                    (dgrdApplicationLog.Columns[0] as DataGridTextColumn).Header                = ((App)Application.Current).FindStringResource("NumberSymbol");
                    (dgrdApplicationLog.Columns[1] as DataGridTextColumn).Header                = ((App)Application.Current).FindStringResource("Date");
                    (dgrdApplicationLog.Columns[2] as DataGridTextColumn).Header                = ((App)Application.Current).FindStringResource("Time");
                    (dgrdApplicationLog.Columns[3] as DataGridTextColumn).Header                = ((App)Application.Current).FindStringResource("User");
                    (dgrdApplicationLog.Columns[4] as DataGridTextColumn).Header                = ((App)Application.Current).FindStringResource("Record");
                }

                Mouse.OverrideCursor                        = null;
            }

            bttn.IsDefault                              = false;
        }

        /// <summary>
        /// Restores defaults in the active settings view only; the users page has nothing to reset.
        /// IsDefault is set for the duration, as in Apply.
        /// </summary>
        private void bttnResetToDefaultSettings_Click(object sender, RoutedEventArgs e)
        {
            Button          bttn                    = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault                              = true;

            if (true == tgglGeneralSettings.IsChecked)
            {
                GeneralSttngsView.Clear();
                // PasswordBox.Password is not a dependency property and cannot be bound. The
                // cleared codes are therefore copied into both boxes by hand. Those boxes are not
                // keyboard-focused at this point, so their change handlers do not mark the view as
                // changed.
                psswrdRemoteCode.Password                   = GeneralSttngsView.RemoteCode;
                psswrdInstallerCode.Password                = GeneralSttngsView.InstallerCode;
            }

            if (true == tgglLocalSettings.IsChecked)
            {
                LocalSttngsView.Clear();
            }

            bttn.IsDefault = false;
        }

        /// <summary>
        /// Keeps exactly one settings toggle checked and rebinds Apply's IsEnabled to the selected
        /// view's IsChanged. The users page clears the binding instead.
        /// </summary>
        private void tgglSettings_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while the window is still being built, before all three toggles
            // exist. Nothing is done until they do.
            if (null == tgglGeneralSettings || null == tgglLocalSettings || null == tgglUsersSettings)
            {
                return;
            }

            switch ((sender as ToggleButton).Name)
            {
                // Any name not matched below is treated as the general page. Setting the other
                // toggles to false raises their Unchecked events, not Checked, so this handler is
                // not re-entered.
                case "tgglGeneralSettings":
                default:
                    BindingOperations.SetBinding(bttnApplySettings, Button.IsEnabledProperty, new Binding("IsChanged") { Source = GeneralSttngsView });

                    tgglLocalSettings.IsChecked                 = false;
                    tgglUsersSettings.IsChecked                 = false;

                    break;

                case "tgglLocalSettings":
                    BindingOperations.SetBinding(bttnApplySettings, Button.IsEnabledProperty, new Binding("IsChanged") { Source = LocalSttngsView });

                    tgglGeneralSettings.IsChecked               = false;
                    tgglUsersSettings.IsChecked                 = false;

                    break;

                case "tgglUsersSettings":
                    BindingOperations.ClearBinding(bttnApplySettings, Button.IsEnabledProperty);

                    tgglGeneralSettings.IsChecked               = false;
                    tgglLocalSettings.IsChecked                 = false;

                    break;
            }
        }

        /// <summary>
        /// A click on the toggle that is already checked unchecks it first. Re-checking it here
        /// means one page always stays selected. That raises Checked again, which rebinds Apply to
        /// the same view.
        /// </summary>
        private void tgglSettings_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton    tggle                   = null;

            if (null == sender)
            {
                return;
            }

            tggle                                       = (ToggleButton)sender;
            if (false == tggle.IsChecked)
            {
                tggle.IsChecked                             = true;
            }
        }

        /// <summary>
        /// Return or Escape moves focus from the text box to the current tab, so the text box loses
        /// focus.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (System.Windows.Input.Key.Return == e.Key || System.Windows.Input.Key.Escape == e.Key)
            {
                (tbMain.SelectedItem as TabItem).Focus();
            }
        }

        /// <summary>
        /// Clicking a label focuses the text box whose name is the label's name minus its first
        /// seven characters, prefixed with "txt". For example, "txtblckLanguage" becomes "Language"
        /// and then "txtLanguage". If no such element exists, nothing happens.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock       txtblck                 = null;
            TextBox         txt                     = null;

            if (null == sender)
            {
                return;
            }

            txtblck                                     = (TextBlock)sender;
            txt                                         = (TextBox)FindName("txt" + txtblck.Name.Substring(7));
            if (null == txt)
            {
                return;
            }

            txt.Focus();
        }

        /// <summary>
        /// txtLanguage only displays the chosen language. On focus it hides itself and hands focus
        /// to the combo box underneath. LostFocus and SelectionChanged on the combo show it again.
        /// </summary>
        private void txtLanguage_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox         txt                     = null;

            if (null == sender)
            {
                return;
            }

            txt = (TextBox)sender;
            txt.Visibility = Visibility.Hidden;
            cmbLanguage.Focus();
        }

        /// <summary>
        /// Fills the language list with "English" plus one full language name for each language
        /// resource file found in the application directory.
        /// </summary>
        private void cmbLanguage_Initialized(object sender, EventArgs e)
        {
            string          strLanguage             = string.Empty;
            ComboBox        cmb                     = null;

            if (null == sender)
            {
                return;
            }

            cmb                                         = (ComboBox)sender;
            cmb.Items.Add("English");

            // Files are found by the pattern "ForceManager.??.xaml". The Contains check stops the
            // same full name from being added twice, including "English".
            foreach (string strFilename in Directory.GetFiles(App.strAppDirectory, "ForceManager.??.xaml"))
            {
                // The two characters before ".xaml" are the short code. For example,
                // "ForceManager.es.xaml" ends in "es.xaml", so "es" is passed to
                // LanguageShortToFull.
                strLanguage                                 = ((App)Application.Current).LanguageShortToFull(strFilename.Substring(strFilename.Length - 7, 2));
                if (!cmb.Items.Contains(strLanguage))
                {
                    cmb.Items.Add(strLanguage);
                }
            }
        }

        private void cmbLanguage_LostFocus(object sender, RoutedEventArgs e)
        {
            ComboBox        cmb                     = (ComboBox)sender;

            if (null == cmb)
            {
                return;
            }

            // While the drop-down is open the display box stays hidden, so it does not cover the
            // combo during a selection.
            if (cmb.IsDropDownOpen)
            {
                return;
            }

            txtLanguage.Visibility      = Visibility.Visible;
        }

        /// <summary>
        /// SelectionChanged can run before txtLanguage is assigned, or with nothing selected. In
        /// both cases it is ignored. Otherwise the selection's text is shown in the display box.
        /// </summary>
        private void cmbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox        cmb                     = (ComboBox)sender;

            if (null == cmb || null == txtLanguage || null == cmb.SelectedValue)
            {
                return;
            }

            txtLanguage.Text                            = cmb.SelectedValue.ToString();
            txtLanguage.Visibility                      = Visibility.Visible;
        }

        /// <summary>
        /// Password cannot be bound, so the box is filled from the view when it loads. A missing
        /// view leaves the box empty.
        /// </summary>
        private void RemoteCode_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != sender && null != GeneralSttngsView)
            {
                (sender as PasswordBox).Password            = GeneralSttngsView.RemoteCode;
            }
        }

        /// <summary>
        /// Only changes typed while the box has keyboard focus count as edits. Values set by Loaded
        /// or by Reset therefore do not mark the general settings as changed.
        /// </summary>
        private void RemoteCode_Changed(object sender, RoutedEventArgs e)
        {
            if (null != sender && (sender as PasswordBox).IsKeyboardFocused)
            {
                GeneralSttngsView.RemoteCode                = (sender as PasswordBox).Password;
                GeneralSttngsView.IsChanged                 = true;
            }
        }

        private void InstallerCode_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != sender && null != GeneralSttngsView)
            {
                (sender as PasswordBox).Password            = GeneralSttngsView.InstallerCode;
            }
        }

        /// <summary>
        /// Same focus rule as the remote code: only typed changes update InstallerCode and mark the
        /// view as changed.
        /// </summary>
        private void InstallerCode_Changed(object sender, RoutedEventArgs e)
        {
            if (null != sender && (sender as PasswordBox).IsKeyboardFocused)
            {
                GeneralSttngsView.InstallerCode             = (sender as PasswordBox).Password;
                GeneralSttngsView.IsChanged                 = true;
            }
        }

        /// <summary>
        /// Character filtering for the code boxes is done by the application object, so every
        /// window applies the same rule.
        /// </summary>
        private void Code_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            ((App)Application.Current).Code_PreviewTextInput(sender, e);
        }

        /// <summary>
        /// The keyboard-focus test separates typing from values written into the box by code. Only
        /// typing enables Apply.
        /// </summary>
        private void GeneralSettings_Changed(object sender, TextChangedEventArgs e)
        {
            if (null != sender && (sender as TextBox).IsKeyboardFocused)
            {
                GeneralSttngsView.IsChanged                 = true;
            }
        }

        /// <summary>
        /// Same rule for local settings: programmatic text changes leave IsChanged untouched.
        /// </summary>
        private void LocalSettings_Changed(object sender, TextChangedEventArgs e)
        {
            if (null != sender && (sender as TextBox).IsKeyboardFocused)
            {
                LocalSttngsView.IsChanged                   = true;
            }
        }

        /// <summary>
        /// A typed change to account info marks the account as modified. Apply and closing the
        /// account check that flag and offer to save.
        /// </summary>
        private void AccntInfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (null != sender && (sender as TextBox).IsKeyboardFocused)
            {
                blAccntForceManagerChanged                  = true;
            }
        }

        /// <summary>
        /// Clears the marking on every table grid of every page: pending edits are cancelled, rows
        /// are refreshed and selections emptied. The toggle is disabled even when no data view is
        /// loaded.
        /// </summary>
        private void tgglMark_Unchecked(object sender, RoutedEventArgs e)
        {
            int             i;
            int             j;
            PageView        pv                      = null;

            if (null == tgglMark || null == tbMain)
            {
                return;
            }

            (tbMain.SelectedItem as TabItem).Focus();
            tgglMark.IsEnabled          = false;

            if (null == AccntForceManagerDataView)
            {
                return;
            }

            // Grids that have not been created yet (dtgrd null) are skipped. Walking every page
            // and table is needed because marking can span several grids.
            for (i = 0; i < AccntForceManagerDataView.PageViewList.Count; i++)
            {
                pv                          = AccntForceManagerDataView.PageViewList[i];
                for (j = 0; j < pv.TableViewList.Count; j++)
                {
                    if (null != pv.TableViewList[j].dtgrd)
                    {
                        pv.TableViewList[j].dtgrd.CancelEdit();
                        pv.TableViewList[j].dtgrd.Items.Refresh();
                        pv.TableViewList[j].dtgrd.SelectedItems.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Log records are read into the bound list only while the log page is shown, and released
        /// again when it is hidden.
        /// </summary>
        private void tgglApplicationLog_Checked(object sender, RoutedEventArgs e)
        {
            AppLogRecord.ReadAll(AppLogRecordList);
        }

        private void tgglApplicationLog_Unchecked(object sender, RoutedEventArgs e)
        {
            AppLogRecordList.Clear();
        }

        /// <summary>
        /// Commits any pending edit when the current cell moves. The guards return early when there
        /// is no current column or item, or the column has a negative display index.
        /// </summary>
        private void ParamDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            int             i32DisplayIndex         = -1;
            DataGrid        dtgrd                   = (DataGrid)sender;
            RowView         rwvValue                = null;

            if (null == dtgrd || null == dtgrd.CurrentCell.Column || null == dtgrd.CurrentItem)
            {
                return;
            }

            if (0 > dtgrd.CurrentCell.Column.DisplayIndex)
            {
                return;
            }

            i32DisplayIndex                             = dtgrd.CurrentCell.Column.DisplayIndex;
            rwvValue                                    = (RowView)dtgrd.CurrentItem;
            dtgrd.CommitEdit();
        }

        /// <summary>
        /// The mark toggle mirrors selection across all grids. It is checked and enabled as soon as
        /// any grid has a selected cell, and it is turned off and disabled only when none has.
        /// </summary>
        private void ParamDataGrid_SelectedCellsChanged(object sender, System.Windows.Controls.SelectedCellsChangedEventArgs e)
        {
            int             i32Index            = 0;
            int             i32TblIndex         = 0;
            PageView        pv                  = null;
            DataGrid        dtgrd               = null;

            if (null == AccntForceManagerDataView || null == tgglMark)
            {
                return;
            }

            for (i32Index = 0; i32Index < AccntForceManagerDataView.PageViewList.Count; i32Index++)
            {
                pv                              = AccntForceManagerDataView.PageViewList[i32Index];
                for (i32TblIndex = 0; i32TblIndex < pv.TableViewList.Count; i32TblIndex++)
                {
                    dtgrd                           = pv.TableViewList[i32TblIndex].dtgrd;
                    if (null != dtgrd && null != dtgrd.SelectedCells && 0 < dtgrd.SelectedCells.Count)
                    {
                        tgglMark.IsChecked              = true;
                        tgglMark.IsEnabled              = true;
                        return;
                    }
                }
            }

            tgglMark.IsChecked              = false;
            tgglMark.IsEnabled              = false;
        }

        /// <summary>
        /// A click on an editable Flag cell turns its value over and pushes the new value through
        /// SetCellsNewValue. The comparison with "True" is exact. "True" becomes "False", and any
        /// other text, including an empty one, becomes "True".
        /// </summary>
        private void ParamDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int             i32DisplayIndex         = -1;
            DataGrid        dtgrd                   = (DataGrid)sender;
            RowView         rwvValue                = null;

            if (null == dtgrd || null == dtgrd.CurrentCell.Column || null == dtgrd.CurrentItem)
            {
                return;
            }

            if (0 > dtgrd.CurrentCell.Column.DisplayIndex)
            {
                return;
            }

            i32DisplayIndex                             = dtgrd.CurrentCell.Column.DisplayIndex;
            rwvValue                                    = (RowView)dtgrd.CurrentItem;
            // The display index picks the metadata and value of the clicked column inside the row.
            // These lists are indexed the same way as the grid's displayed columns.
            if (((Main)Application.Current.MainWindow).IsCellEditable(rwvValue.CellMetadataList[i32DisplayIndex]) && CellViewType.Flag == rwvValue.CellMetadataList[i32DisplayIndex].Type)
            {
                blAccntForceManagerChanged  = true;

                rwvValue.CellValueList[i32DisplayIndex]     = string.Equals(rwvValue.CellValueList[i32DisplayIndex], "True") ? "False" : "True";
                SetCellsNewValue(rwvValue.CellValueList[i32DisplayIndex], rwvValue.CellMetadataList[i32DisplayIndex]);

                dtgrd.CommitEdit();
            }
        }

        /// <summary>
        /// Keyboard counterpart of the click toggle. It runs only when e.SystemKey is Space and the
        /// current cell is an editable Flag cell, and it uses the same "True"/"False" flip.
        /// </summary>
        private void ParamDataGrid_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            int             i32DisplayIndex         = -1;
            DataGrid        dtgrd                   = (DataGrid)sender;
            RowView         rwvValue                = null;

            if (null == dtgrd || null == dtgrd.CurrentCell.Column || null == dtgrd.CurrentItem)
            {
                return;
            }

            if (0 > dtgrd.CurrentCell.Column.DisplayIndex)
            {
                return;
            }

            i32DisplayIndex                             = dtgrd.CurrentCell.Column.DisplayIndex;
            rwvValue                                    = (RowView)dtgrd.CurrentItem;
            if (Key.Space == e.SystemKey && IsCellEditable(rwvValue.CellMetadataList[i32DisplayIndex]) && CellViewType.Flag == rwvValue.CellMetadataList[i32DisplayIndex].Type)
            {
                blAccntForceManagerChanged  = true;

                rwvValue.CellValueList[i32DisplayIndex]     = string.Equals(rwvValue.CellValueList[i32DisplayIndex], "True") ? "False" : "True";
                SetCellsNewValue(rwvValue.CellValueList[i32DisplayIndex], rwvValue.CellMetadataList[i32DisplayIndex]);

                dtgrd.CommitEdit();
            }
        }

        /// <summary>
        /// Stops the grid from entering edit mode on any cell that IsCellEditable rejects.
        /// Read-only, Empty and Status cells are refused there as well.
        /// </summary>
        private void ParamDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int             i32DisplayIndex         = -1;
            DataGrid        dtgrd                   = (DataGrid)sender;
            RowView         rwvValue                = null;

            if (null == dtgrd || null == dtgrd.CurrentCell.Column || null == dtgrd.CurrentItem)
            {
                return;
            }

            if (0 > dtgrd.CurrentCell.Column.DisplayIndex)
            {
                return;
            }

            i32DisplayIndex                             = dtgrd.CurrentCell.Column.DisplayIndex;
            rwvValue                                    = (RowView)dtgrd.CurrentItem;
            e.Cancel                                    = !IsCellEditable(rwvValue.CellMetadataList[i32DisplayIndex]);
        }

        private void ParamDataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            int             i32DisplayIndex         = -1;
            DataGrid        dtgrd                   = (DataGrid)sender;
            RowView         rwvValue                = null;

            if (null == dtgrd || null == dtgrd.CurrentCell.Column || null == dtgrd.CurrentItem)
            {
                return;
            }

            if (0 > dtgrd.CurrentCell.Column.DisplayIndex)
            {
                return;
            }

            i32DisplayIndex                             = dtgrd.CurrentCell.Column.DisplayIndex;
            rwvValue                                    = (RowView)dtgrd.CurrentItem;
        }

        /// <summary>
        /// Reads the committed value from the editor that matches the cell's type. It updates the
        /// row only when the value differs from the stored one.
        /// </summary>
        private void ParamDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            string          strNewValue             = string.Empty;
            DataGrid        dtgrd                   = (DataGrid)sender;
            int             i32DisplayIndex         = -1;
            RowView         rwvValue                = null;

            if (null == dtgrd || null == dtgrd.CurrentCell.Column || null == dtgrd.CurrentItem)
            {
                return;
            }

            if (0 > dtgrd.CurrentCell.Column.DisplayIndex)
            {
                return;
            }

            i32DisplayIndex                             = dtgrd.CurrentCell.Column.DisplayIndex;
            rwvValue                                    = (RowView)dtgrd.CurrentItem;
            switch (rwvValue.CellMetadataList[i32DisplayIndex].Type)
            {
                // Unknown types are handled as text. A blank or whitespace-only entry is replaced
                // by ParamToView applied to that text, and the result is written back into the
                // editor so the cell shows it.
                case CellViewType.Text:
                default:
                    if (!(e.EditingElement is TextBox))
                    {
                        return;
                    }

                    strNewValue                                 = ((TextBox)e.EditingElement).Text;
                    if (string.IsNullOrWhiteSpace(strNewValue))
                    {
                        strNewValue                                 = rwvValue.CellMetadataList[i32DisplayIndex].ParamToView(strNewValue);
                        ((TextBox)e.EditingElement).Text            = strNewValue;
                    }

                    break;

                // A selector with nothing selected, or an editor of an unexpected type, leaves the
                // stored value as it was.
                case CellViewType.Selector:
                    if (!(e.EditingElement is ComboBox) || null == ((ComboBox)e.EditingElement).SelectedValue)
                    {
                        return;
                    }

                    strNewValue                                 = ((ComboBox)e.EditingElement).SelectedValue.ToString();

                    break;

                // Flag and Status editors are check boxes. A null (indeterminate) IsChecked is
                // stored as "False".
                case CellViewType.Flag:
                case CellViewType.Status:
                    if (!(e.EditingElement is CheckBox))
                    {
                        return;
                    }

                    strNewValue                                 = (true == ((CheckBox)e.EditingElement).IsChecked) ? "True" : "False";

                    break;
            }

            // The ordinal comparison means re-committing identical text neither marks the account
            // as changed nor calls SetCellsNewValue.
            if (!string.Equals(strNewValue, rwvValue.CellValueList[i32DisplayIndex]))
            {
                blAccntForceManagerChanged                  = true;
                rwvValue.CellValueList[i32DisplayIndex]     = strNewValue;
                SetCellsNewValue(rwvValue.CellValueList[i32DisplayIndex], rwvValue.CellMetadataList[i32DisplayIndex]);
            }
        }

        /// <summary>
        /// Sets every listed account's i32CurrentUserIndex to -1 and writes each one to the account
        /// file.
        /// </summary>
        private void bttnUnlockAccounts_Click(object sender, RoutedEventArgs e)
        {
            string          strMessage              = string.Empty;
            Button          bttn                    = (Button)sender;

            (tbMain.SelectedItem as TabItem).Focus();
            bttn.IsDefault                              = true;

            Mouse.OverrideCursor                        = Cursors.Wait;

            foreach (AccountInfo acntinf in AccountInfoCollection)
            {
                acntinf.i32CurrentUserIndex                 = -1;

                // A failed write does not stop the loop. Only the last error message is kept and
                // shown once, after the cursor is restored. The in-memory index stays -1 even for
                // accounts whose write failed.
                try
                {
                    AccountInfo.Write(acntinf, ((App)Application.Current).UserForceManager, ((App)Application.Current).LocalSttngsForceManager.GetAccountFileName());
                }
                catch (Exception ex)
                {
                    strMessage                                  = ex.Message;
                }
            }

            Mouse.OverrideCursor                        = null;

            bttn.IsDefault                              = false;
            if (0 < strMessage.Length)
            {
                Message.ShowMessage(this, ((App)Application.Current).FindStringResource("Close"), strMessage, MessageBoxButton.OK);
            }
        }
        #endregion
        #region " Overridable Handlers "

        /// <summary>
        /// Decides whether a parameter cell may be changed. Read-only, Empty and Status cells and
        /// identifier 0 are never editable. With no account or no authentication info loaded, every
        /// other cell is editable. Otherwise the parameter must exist in the account's list and
        /// grant write permission for the current authentication.
        /// </summary>
        public bool IsCellEditable(CellMetadata cllmtdt)
        {
            ParamInfo       prmnf                   = null;

            if (cllmtdt.IsReadOnly || CellViewType.Empty == cllmtdt.Type || CellViewType.Status == cllmtdt.Type || 0 == cllmtdt.Identifier)
            {
                return false;
            }

            if (null == AccntForceManager || null == athntinf)
            {
                return true;
            }

            // Once an account and authentication info are loaded, an identifier missing from the
            // account's parameter list makes the cell read-only.
            prmnf                                       = AccntForceManager.PrmInfLst.GetParamInfo(cllmtdt.Identifier);
            if (null == prmnf)
            {
                return false;
            }

            // Flag cells are checked bit by bit through BitNumber. Every other type passes 255 in
            // that position.
            if (CellViewType.Flag == cllmtdt.Type)
            {
                return prmnf.IsWriteEnable(athntinf, cllmtdt.Order, cllmtdt.BitNumber);
            }
            else
            {
                return prmnf.IsWriteEnable(athntinf, cllmtdt.Order, 255);
            }
        }

        /// <summary>
        /// Stores a new pair identifier in the open account and, if it has a record in the account
        /// file, in that record as well. Null or whitespace is stored as an empty string.
        /// </summary>
        private void WritePairIdentifier(string strNewPairIdentifier)
        {
            AccountInfo     acntinf             = null;

            if (null == AccntForceManager)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(strNewPairIdentifier))
            {
                strNewPairIdentifier                        = string.Empty;
            }

            AccntForceManager.AccntInfo.strPairIdentifier = strNewPairIdentifier;
            // An index of -1 means the account has no record in the file, so only the in-memory
            // info is changed.
            if (-1 != AccntForceManager.AccntInfo.i32Index)
            {
                try
                {
                    // The record is read fresh and only its pair identifier is replaced. Other
                    // fields keep their file values rather than taking unsaved edits from memory.
                    acntinf = AccountInfo.Read(AccntForceManager.AccntInfo.i32Index, ((App)Application.Current).UserForceManager, ((App)Application.Current).LocalSttngsForceManager.GetAccountFileName());
                    acntinf.strPairIdentifier = strNewPairIdentifier;
                    AccountInfo.Write(acntinf, ((App)Application.Current).UserForceManager, ((App)Application.Current).LocalSttngsForceManager.GetAccountFileName());
                }
                catch (Exception ex)
                {
                    // A read or write error is shown under the unpair title. The in-memory
                    // identifier stays changed even then.
                    Message.ShowMessage(this, ((App)Application.Current).FindStringResource("CloudUnPairTitle"), ex.Message, MessageBoxButton.OK);
                }
            }
        }

        #endregion
    }
}
