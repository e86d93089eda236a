/*
 * Reads data from a connected device over a ForceCom channel into the window's account model and
 * refreshes the grids that show it. Authentication must run first: it opens and connects the
 * channel, stores the channel handle, the authentication info, the device buffer size and the
 * compression mode in fields that the other readers depend on. ReadConfig reads every parameter in
 * ranges, ReadSelected reads only the cells selected in the grids, ReadStatus reads each status
 * parameter through ReadStatusParameter, and ReadLog reads the user log in batches. Each reader
 * returns an empty string on success or cancellation, or a result key on failure.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Controls = System.Windows.Controls;

using ForceManager;
using ForceManagerAccount;

namespace ForceManager
{
	/// <summary>
	/// Interaction logic for Main.xaml
	/// </summary>
	public partial class Main : Window
	{
		/// <summary>
		/// Opens and connects a channel, then reads the authentication, range-access and, for newer
		/// firmware, bit-access records into the account's parameter info list. Returns an empty
		/// string on success, otherwise a result key. On a failure after the channel was created,
		/// ui32Chnnl keeps its non-zero value.
		/// </summary>
		string Authentication( byte bChannelType, string strSettings, string strInit, string strRemoteAddress, string strPassword, byte bConnectMode )
		{
			byte					i;

			uint					ui32Ln;

			bool					bl;

			string					str;
			string					str1;
			string					str2;
			string					str3;

			byte[]					pr;

			ForceParameter.FirmwareVersion	ntf;

			ForceManagerAccount.AccountInfo		accntinf;
			List<ForceParameter.ParamInfo>		lstprminf;
			List<ForceParameter.AccountParameter>	lstaccntparm;

			i = 0;
			ui32Ln = 0;

			bl = false;

			str = string.Empty;
			str1 = string.Empty;
			str2 = string.Empty;
			str3 = string.Empty;

			pr = null;

			ntf = null;

			accntinf = null;
			lstprminf = null;
			lstaccntparm = null;

			// Exits before blInProgress is set, but the Exit label still sets it back to false.
			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ))
			{
				str = "InternalError";
				goto Exit;
			}

			// Copies the account-info view into the account before any channel work, so the
			// version line compared later is the one being edited.
			AccntInfView.Get( ref AccntForceManager.AccntInfo );

			ViewToData();

			// A non-zero handle means a channel is already open, so a second connection is
			// refused.
			if ( 0 != ui32Chnnl )
			{
				str = "AlreadyAuthenticated";
				goto Exit;
			}

			blInProgress = true;

			// A zero handle means creation failed. blCancelOperation tells a user cancel apart
			// from a real failure and is reset so the next operation starts clean.
			ui32Chnnl = ForceCom.ForceComManager.CreateChannel( bChannelType, strSettings, strInit );
			if ( 0 == ui32Chnnl )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					str = "CancelOperation";
				}
				else
				{
					str = "FailedCreateChannel";
				}

				goto Exit;
			}

			// Modem channels get their own buffer size and wait timeout; every other channel type
			// uses the network values.
			if ( (byte)ForceCom.ChannelType.MODEM == bChannelType )
			{
				ForceCom.ForceComManager.SetBufferSize( ui32Chnnl, ui16ForceComModemBufferSize );
				ForceCom.ForceComManager.SetWaitTimeout( ui32Chnnl, MONITOR_PASSWORD, ui16ForceComModemWaitTimeout );
			}
			else
			{
				ForceCom.ForceComManager.SetBufferSize( ui32Chnnl, ui16ForceComNetBufferSize );
				ForceCom.ForceComManager.SetWaitTimeout( ui32Chnnl, MONITOR_PASSWORD, ui16ForceComNetWaitTimeout );
			}

			// On failure, a last-result text that contains either pairing-related key clears the
			// stored pair identifier.
			bl = ForceCom.ForceComManager.ConnectChannel( ui32Chnnl, strRemoteAddress, strPassword, bConnectMode, 0, string.Empty, null );
			if ( false == bl )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					str = "CancelOperation";
				}
				else
				{
					str = GetLastResultText();
					if (( 0 <= str.IndexOf( "InvalidPairEntityID" ) ) || ( 0 <= str.IndexOf( "InvalidPanel" ) ))
					{
						WritePairIdentifier( string.Empty );
					}
				}

				goto Exit;
			}

			// The device may negotiate a different buffer size, so it is read back here;
			// ReadConfig and ReadSelected size their request chunks from it.
			ui16ForceComBufferSize = ForceCom.ForceComManager.GetBufferSize( ui32Chnnl );

			pr = ForceParameter.AuthenticationInfo.GetRequest( AccntForceManager.PrmInfLst );

			// ReadChannel sends the first 32 bytes of pr as the request, overwrites pr with the
			// reply and reports its length in ui32Ln.
			bl = ForceCom.ForceComManager.ReadChannel( ui32Chnnl, pr, (uint)(32), 0, ref ui32Ln, string.Empty, null );
			if ( false == bl )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					str = "CancelOperation";
				}
				else
				{
					str = GetLastResultText();
				}

				goto Exit;
			}

			// The parsed record is kept in athntinf, which every later read passes to the request
			// builders and parsers.
			athntinf = ForceParameter.AuthenticationInfo.FromRecord( pr, 0, (int)(ui32Ln), AccntForceManager.PrmInfLst );
			if ( null == athntinf )
			{
				str = "InvalidRecord";
				goto Exit;
			}

			ntf = new ForceParameter.FirmwareVersion( ForceParameter.VersionLine.FirmwareVersion( athntinf.strSystemVersion ) );
			// LZ77 compression is chosen for modem channels or firmware older than 1.1.0. For
			// example, a network channel at 1.0.5 gets LZ77, and a network channel at 1.2.0 gets
			// None.
			if (( ForceCom.ChannelType.MODEM == ForceCom.ForceComManager.GetChannelType( ui32Chnnl ) ) || ( 0 > ntf.CompareTo( "1.1.0" ) ))
			{
				cmprsmd = ForceCom.CompressionMode.LZ77;
			}
			else
			{
				cmprsmd = ForceCom.CompressionMode.None;
			}

			// Parameter range access is read for every firmware version, using an 8-byte request.
			pr = ForceParameter.ParameterRangeAccess.GetRequest( AccntForceManager.PrmInfLst );

			bl = ForceCom.ForceComManager.ReadChannel( ui32Chnnl, pr, (uint)(8), 0, ref ui32Ln, string.Empty, null );
			if ( false == bl )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					str = "CancelOperation";
				}
				else
				{
					str = GetLastResultText();
				}

				goto Exit;
			}

			bl = ForceParameter.ParameterRangeAccess.FromRecord( pr, 0, (int)(ui32Ln), AccntForceManager.PrmInfLst );
			if ( false == bl )
			{
				str = "InvalidRecord";
				goto Exit;
			}

			// Only firmware 1.1.0 or newer is asked for per-bit access.
			if ( 0 <= ntf.CompareTo( "1.1.0" ) )
			{
				pr = ForceParameter.ParameterBitAccess.GetRequest( AccntForceManager.PrmInfLst );

				bl = ForceCom.ForceComManager.ReadChannel( ui32Chnnl, pr, (uint)(8), 0, ref ui32Ln, string.Empty, null );
				if ( false == bl )
				{
					if ( blCancelOperation )
					{
						blCancelOperation = false;

						str = "CancelOperation";
					}
					else
					{
						str = GetLastResultText();
					}

					goto Exit;
				}

				bl = ForceParameter.ParameterBitAccess.FromRecord( pr, 0, (int)(ui32Ln), AccntForceManager.PrmInfLst);
				if ( false == bl )
				{
					str = "InvalidRecord";
					goto Exit;
				}
			}

			// For older firmware, the six listed identifiers lose bit 0x02 of their access flags,
			// both the overall value and each per-order value.
			if ( 0 > ntf.CompareTo( "1.1.0" ) )
			{
				foreach( ForceParameter.ParamInfo prminf in AccntForceManager.PrmInfLst.PrmInfoList )
				{
					if ( ( 74 == prminf.Identifier ) || ( 78 == prminf.Identifier ) || ( 2133 == prminf.Identifier ) || ( 2134 == prminf.Identifier ) || ( 2140 == prminf.Identifier ) || ( 2141 == prminf.Identifier ) )
					{
						// Masking with 0xFD clears only bit 1; for example, access 0x03 becomes
						// 0x01, and all other bits are kept.
						prminf.Access = (ForceParameter.ParameterAccess)(byte)(((int)(prminf.Access)) & 0xFD);

						if (( null != prminf.OrderAccess ) && ( 0 < prminf.OrderAccess.Count ))
						{
							// The keys are copied into a new list because assigning to the
							// dictionary while enumerating its Keys would throw.
							foreach ( byte bOrder in new List<byte>( prminf.OrderAccess.Keys ) )
							{
								prminf.OrderAccess[bOrder] = (ForceParameter.ParameterAccess)((byte)(((int)(prminf.OrderAccess[bOrder])) & 0xFD));
							}
						}
					}

					// Attributes of these two identifiers are cleared for older firmware.
					if (( 2142 == prminf.Identifier ) || ( 2143 == prminf.Identifier ))
					{
						prminf.Attributes = 0;
					}
				}
			}

			// Each version line is mapped to a compatibility key, and its value is looked up in
			// the compatibility XML file. Equal values mean the current account layout fits the
			// device.
			str1 = ForceParameter.Compatibility.Read( App.strAppDirectory + "\\" + "ForceManagerCompatibility.xml" ).Find( (ForceParameter.Compatible c) => ( c.Key == ForceParameter.VersionLine.CompatibleKey( AccntForceManager.AccntInfo.strVersionLine ) ) ).Value;
			str2 = ForceParameter.Compatibility.Read( App.strAppDirectory + "\\" + "ForceManagerCompatibility.xml" ).Find( (ForceParameter.Compatible c) => ( c.Key == ForceParameter.VersionLine.CompatibleKey( athntinf.strSystemVersion ) ) ).Value;
			if ( string.Equals( str1, str2 ) )
			{
				// When compatible, only the version line is updated and the window title is
				// refreshed on the UI thread.
				AccntForceManager.AccntInfo.strVersionLine = athntinf.strSystemVersion;
				blAccntForceManagerChanged = true;

				Dispatcher.Invoke(
					DispatcherPriority.Normal,
					new ThreadStart(
						() =>
						{
							if ( string.IsNullOrWhiteSpace( App.strAppRevision ) )
							{
								this.Title = App.strAppName + " " + App.strAppVersion + " - " + ForceParameter.VersionLine.ToDisplay( athntinf.strSystemVersion );
							}
							else
							{
								this.Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision + " - " + ForceParameter.VersionLine.ToDisplay( athntinf.strSystemVersion );
							}
							this.lblTitle.Content = this.Title;
						} ) );
			}
			else
			{
				// When not compatible, a new Account is built for the device's version. The old
				// account info, parameter info list and parameter values are moved onto it, and
				// the data view is rebuilt.
				accntinf = AccntForceManager.AccntInfo;
				accntinf.strVersionLine = athntinf.strSystemVersion;

				lstprminf = AccntForceManager.PrmInfLst.PrmInfoList;
				lstaccntparm = AccntForceManager.ParamList;

				AccntForceManager = new Account( athntinf.strSystemVersion );
				AccntForceManager.AccntInfo = accntinf;
				AccntForceManager.PrmInfLst.PrmInfoList = lstprminf;
				AccntForceManager.ParamList = lstaccntparm;

				blAccntForceManagerChanged = true;

				// Dispatcher.Invoke is synchronous, so InitDataView and the title update finish
				// before Authentication returns.
				Dispatcher.Invoke(
					DispatcherPriority.Normal, 
					new ThreadStart( 
						() => 
						{
							InitDataView();
							if ( string.IsNullOrWhiteSpace( App.strAppRevision ) )
							{
								this.Title = App.strAppName + " " + App.strAppVersion + " - " + ForceParameter.VersionLine.ToDisplay( athntinf.strSystemVersion );
							}
							else
							{
								this.Title = App.strAppName + " " + App.strAppVersion + "-" + App.strAppRevision + " - " + ForceParameter.VersionLine.ToDisplay( athntinf.strSystemVersion );
							}

							this.lblTitle.Content = this.Title;
						} ) );
			}

// Every path ends here; on success str is still empty.
Exit:

			pr = null;

			blInProgress = false;

			return str;
		}

		/// <summary>
		/// Reads all parameters from the device, merges the replies into one buffer and replaces
		/// the account's parameter list with the parsed result. It needs an authenticated channel
		/// and returns an empty string on success or cancel.
		/// </summary>
		private string ReadConfig()
		{
			byte					n;

			bool					bl;

			int					ln;
			int					ind;
			int					o;

			uint					ui32Ln1;

			string					str;

			byte[]					pr;
			byte[]					pr1;
			byte[]					pr2;

            ForceParameter.FirmwareVersion ntf;

			List<ForceParameter.AccountParameter>	lstaccntparm;

			n = 0;

			bl = false;

			ln = 0;
			ind = 0;
			o = 0;

			ui32Ln1 = 0;

			str = string.Empty;

			pr = null;
			pr1 = null;
			pr2 = null;

			lstaccntparm = null;
			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( 0 == ui32Chnnl ))
			{
				str = "InternalError";
				goto Exit;
			}
            // This firmware-version object is built but not used later in this method.
            ntf = new ForceParameter.FirmwareVersion(ForceParameter.VersionLine.FirmwareVersion(athntinf.strSystemVersion));

			ViewToData();

			// pr collects all replies and pr1 receives each single reply, so the total reply data
			// is bounded by the 65536-byte arrays.
			pr = new byte[65536];
			pr1 = new byte[65536];

			// The request range length and the progress step depend on the link: 4096 and 6 for
			// modem, 760 and 1 with LZ77, and 65536 with no step for uncompressed network links,
			// where progress jumps straight to 100.
			if ( ForceCom.ChannelType.MODEM == ForceCom.ForceComManager.GetChannelType( ui32Chnnl ) )
			{
				ln = 4096;
				bViewProgressStep = 6;
			}
			else if ( ForceCom.CompressionMode.LZ77 == cmprsmd )
			{
				ln = 760;
				bViewProgressStep = 1;
			}
			else
			{
				ln = 65536;
				bViewProgressStep = 0;
			}

			blViewProgress = true;

			bViewProgress = 0;
			dttmViewProgressStart = DateTime.Now;

			ind = 0;
			n = 1;

			// ForceComRequestRange advances ind and the order counter n through its ref
			// parameters, so the loop ends once ind passes the last parameter info entry.
			while ( ind < AccntForceManager.PrmInfLst.PrmInfoList.Count )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					goto Exit;
				}

				// The chunk limit is 4/5 of the buffer less 94; for example, a buffer of 1024
				// gives (4 × 930) / 5 = 744 bytes.
				pr2 = AccntForceManager.PrmInfLst.ForceComRequestRange( athntinf, ref ind, ref n, ln, ( 4 * ( ui16ForceComBufferSize - 94 ) ) / 5 );
				// An empty request ends the loop normally only when ind has reached the parameter
				// list count; otherwise it is an internal error.
				if (( null == pr2 ) || ( 0 == pr2.Length ))
				{
					if ( ind >= AccntForceManager.ParamList.Count )
					{
						break;
					}

					str = "InternalError";
					goto Exit;
				}

				// The request is copied into pr1 because ReadChannel overwrites its buffer with
				// the reply.
				Buffer.BlockCopy( pr2, 0, pr1, 0, pr2.Length );

				ui32Ln1 = 0;

				// A failed read after a user cancel returns an empty string and not an error key.
				bl = ForceCom.ForceComManager.ReadChannel( ui32Chnnl, pr1, (uint)(pr2.Length), 0, ref ui32Ln1, string.Empty, null );
				if ( false == bl )
				{
					pr = null;
					pr1 = null;

					if ( blCancelOperation )
					{
						blCancelOperation = false;

						str = string.Empty;
					}
					else
					{
						str = GetLastResultText();
					}

					goto Exit;
				}
				// An empty reply is treated as an internal error, not as the end of the data.
				if ( 0 == ui32Ln1 )
				{
					pr = null;
					pr1 = null;

					str = "InternalError";
					goto Exit;
				}

                // The reply is appended at offset o, and pr1 is zeroed over the copied length so
                // the next request starts from a clean buffer.
                Buffer.BlockCopy(pr1, 0, pr, o, (int)ui32Ln1);
                Array.Clear(pr1, 0, (int)ui32Ln1);
				o += (int)ui32Ln1;

				if ( 65536 > ln )
				{
					bViewProgress += bViewProgressStep;
				}
				else
				{
					bViewProgress = 100;
				}
			}

			bViewProgress = 100;

			// Waits one second with progress at 100 before the parse starts.
			Thread.Sleep(1000);

			// Trims pr to the bytes actually received, so the parser sees no trailing zeros.
			Array.Resize( ref pr, o );

            // The parser returns a result key and outputs the new parameter list; a null list or
            // an InternalError key aborts without touching ParamList.
            str = Account.AccntParamListFromForceComRecord(pr, AccntForceManager.PrmInfLst, athntinf, out lstaccntparm);
            if ((null == lstaccntparm) || string.Equals( str, "InternalError" ))
			{
				pr = null;
				pr1 = null;

				str = "InternalError";
				goto Exit;
			}

			// The account's parameter list is replaced only after a successful parse, then pushed
			// to the view and logged.
			AccntForceManager.ParamList = lstaccntparm;

			DataToView( AccntForceManager, AccntForceManagerDataView );
			RefreshDataView();

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "ReadConfig" )  });

			blAccntForceManagerChanged = true;

        Exit:

			pr = null;
			pr1 = null;

			return str;
		}

		/// <summary>
		/// Reads only the parameters behind the selected grid cells. It builds 8-byte requests,
		/// sends them in chunks and merges the replies into the existing parameter list. Returns
		/// NoParametersSelected when nothing valid is selected.
		/// </summary>
		private string ReadSelected()
		{
			bool					bl;

			uint					ui32Ln;

			int					i;
			int					ln;
			int					o;
			int					ind;
			int					ind1;
			int					ind2;
			int					ind3;

			ushort					chrst;

			string					str;


			PageView				pg;

			RowView					rw;

			TabControl				tbCntrl;

			TabItem					tbi;
			TabItem					tbi1;

			Controls.DataGrid		dtgrd;

			Grid					grd;

			byte[]					pr;
			byte[]					pr1;
			byte[]					pr2;

			bl = false;

			ui32Ln = 0;
            Int64 ui32Ln1 = 0;

			i = 0;
			ln = 0;
			o = 0;
			ind = 0;
			ind1 = 0;
			ind2 = 0;
			ind3 = 0;

			chrst = 1252;

			str = string.Empty;


			pg = null;

			rw = null;

			tbCntrl = null;

			tbi = null;
			tbi1 = null;

			dtgrd = null;

			grd = null;

			pr = null;
			pr1 = null;
			pr2 = null;

			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( 0 == ui32Chnnl ))
			{
				str = "InternalError";
				goto Exit;
			}

			// The code page is taken from the account's version line and used when cell values are
			// written back to parameters.
			chrst = ForceParameter.VersionLine.CodePage( AccntForceManager.AccntInfo.strVersionLine );

			ViewToData();

			// Every selected cell adds 8 bytes of request, so at most 8192 cells fit in this
			// buffer.
			pr = new byte[65536];

			//For uploading selected rows only.
			ind = 0;
			for ( ind = 0 ; ind < AccntForceManagerDataView.PageViewList.Count ; ind++ )
			{
				// Page tabs start at index 1 of tbConfig, so page ind sits at tab ind + 1.
				tbi = (TabItem)(tbConfig.Items[ind + 1]);
				pg = AccntForceManagerDataView.PageViewList[ind];

                // A one-table page holds its DataGrid at Grid/Grid/DataGrid; a page with several
                // tables holds a TabControl with one DataGrid per tab.
                if (1 == pg.TableViewList.Count)
                {
                    grd = (Grid)tbi.Content;
                    grd = (Grid)(grd.Children[0]);
                    dtgrd = (Controls.DataGrid)(grd.Children[0]);

                    //first table: use the selected cells in the datagrid
                    for (ind1 = 0; ind1 < dtgrd.SelectedCells.Count; ind1++)
                    {
                        rw = (RowView)(dtgrd.SelectedCells[ind1].Item);

                        ind3 = dtgrd.SelectedCells[ind1].Column.DisplayIndex;

                        //skips header and undefined identifier cells
                        if ((null != rw.CellMetadataList[ind3]) && (CellViewType.Empty != rw.CellMetadataList[ind3].Type) && (0 != rw.CellMetadataList[ind3].Identifier))
                        {
                            // Checks for room for one more 8-byte request before ForceComRequest
                            // writes it and returns the new offset.
                            if ((o + (8)) > (pr.Length))
                            {
                                pr = null;
                                pr1 = null;
                                str = "InternalError";
                                goto Exit;
                            }
                            // Each cell's parameter value is given an empty string, so a parameter
                            // that gets no reply is left empty rather than keeping its old value.
                            o = AccntForceManager.PrmInfLst.ForceComRequest(pr, o, athntinf, rw.CellMetadataList[ind3].Identifier, rw.CellMetadataList[ind3].Order);
                            CellValueToAccountParam(rw.CellMetadataList[ind3], string.Empty, chrst, AccntForceManager);
                        }
                    }
                }
                else
                {
                    grd = (Grid)tbi.Content;
                    tbCntrl = (TabControl)(grd.Children[0]);

                    //multiple tables: use the multiselection feature
                    for (i = 0; i < pg.TableViewList.Count; i++)
                    {
                        tbi1 = (TabItem)(tbCntrl.Items[i]);
                        dtgrd = (Controls.DataGrid)(tbi1.Content);

                        for (ind1 = 0; ind1 < dtgrd.SelectedCells.Count; ind1++)
                        {
                            ind3 = dtgrd.SelectedCells[ind1].Column.DisplayIndex;

                            rw = (RowView)(dtgrd.SelectedCells[ind1].Item);

                            //skips header and undefined identifier cells
                            if ((null != rw.CellMetadataList[ind3]) && (CellViewType.Empty != rw.CellMetadataList[ind3].Type) && (0 != rw.CellMetadataList[ind3].Identifier))
                            {
                                if ((o + (8)) > (pr.Length))
                                {
                                    pr = null;
                                    pr1 = null;
                                    str = "InternalError";
                                    goto Exit;
                                }
                                o = AccntForceManager.PrmInfLst.ForceComRequest(pr, o, athntinf, rw.CellMetadataList[ind3].Identifier, rw.CellMetadataList[ind3].Order);
                                CellValueToAccountParam(rw.CellMetadataList[ind3], string.Empty, chrst, AccntForceManager);
                            }
                        }
                    }
                }
			}

			// An offset of 0 means no selected cell had a non-empty type and a non-zero
			// identifier.
			if ( 0 == o )
			{
				pr = null;
				pr1 = null;

				str = "NoParametersSelected";
				goto Exit;
			}


			ln = ( 4 * ( ui16ForceComBufferSize - 94 ) ) / 5;
			pr2 = new byte[65536];
			pr1 = new byte[65536];

			ind = 0;
			ind1 = 0;
			while ( ind < o )
			{
				ln = ( 4 * ( ui16ForceComBufferSize - 94 ) ) / 5;
				// The chunk is rounded down to a multiple of 8 so no request is split; for
				// example, a buffer of 1000 gives 724, rounded down to 720.
				ln -= ( ln % 8 );

				// The last chunk takes only the remaining bytes; for example, with o = 1000 and ln
				// = 720, the second chunk is 280.
				if ( ( ind + ln ) > o )
				{
					ln = o - ind;
				}

				Buffer.BlockCopy( pr, ind, pr2, 0, ln );
                ind += ln;

				// The chunk is copied into pr2 first, because the reply overwrites the buffer that
				// ReadChannel receives.
				bl = ForceCom.ForceComManager.ReadChannel( ui32Chnnl, pr2, (uint)(ln), 0, ref ui32Ln, string.Empty, null );
				if ( false == bl )
				{
					pr = null;

					if (( 0 == ui32Chnnl ) || blCancelOperation )
					{
						blCancelOperation = false;

						pr = null;
						pr1 = null;
						pr2 = null;

						str = string.Empty;
					}
					else
					{
						str = GetLastResultText();
					}

					goto Exit;
				}
                // Checks that the accumulated replies still fit the 65536-byte pr1 before this
                // reply is appended.
                if (ui32Ln1 + ui32Ln > pr1.Length)
				{
					pr = null;
					pr1 = null;
					pr2 = null;

					str = "InternalError";
					goto Exit;
				}
				
				Buffer.BlockCopy(pr2, 0, pr1, (int)ui32Ln1, (int)ui32Ln);
                ui32Ln1 += ui32Ln;
			}

			// pr1 is trimmed to the total reply length before parsing.
			Array.Resize( ref pr1, (int)ui32Ln1 );

            // Unlike ReadConfig, the replies are merged into the existing ParamList rather than
            // replacing it.
            Account.AccntParamDataFromForceComRecord(AccntForceManager.ParamList, pr1, AccntForceManager.PrmInfLst, athntinf);

			DataToView( AccntForceManager, AccntForceManagerDataView );
			RefreshDataView();

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "ReadSelected" )  });

			blAccntForceManagerChanged = true;

        Exit:

			pr = null;
			pr1 = null;
			pr2 = null;

			return str;
		}

		/// <summary>
		/// Collects the distinct identifiers used by the status tables and reads each one from the
		/// device in first-seen order. It stops at the first error, or on cancel, in which case it
		/// refreshes the view and returns an empty string.
		/// </summary>
		private string ReadStatus()
		{
			ushort					chrst;
			int					i;
			int					ln;
			int					ind;

			string					returnedRes = string.Empty;

			TableView				tblVw;

			RowView					rw;

			List<ushort>			lstidstatus = new List<ushort>();

            if ((null == AccntForceManagerDataView) || (null == AccntForceManagerDataView.StatusTableViewList) || (0 == AccntForceManagerDataView.StatusTableViewList.Count))
			{
				return "InternalError";
			}

			// Only non-null, non-empty cells with a non-zero identifier count; a repeat of an
			// identifier is skipped.
			for ( ln = 0 ; ln < AccntForceManagerDataView.StatusTableViewList.Count ; ln++ )
			{
				tblVw = AccntForceManagerDataView.StatusTableViewList[ln];

				for ( i = 0 ; i < tblVw.RowViewList.Count ; i++ )
				{
					rw = tblVw.RowViewList[i];
					for ( ind = 0 ; ind < rw.CellMetadataList.Count ; ind++ )
					{
						if ((rw.CellMetadataList[ind] != null) && (CellViewType.Empty != rw.CellMetadataList[ind].Type) && (0 != rw.CellMetadataList[ind].Identifier) && (!lstidstatus.Contains(rw.CellMetadataList[ind].Identifier)))
						{
							lstidstatus.Add( rw.CellMetadataList[ind].Identifier );
						}
					}
				}
			}

			// With no status identifiers, nothing is sent and the status view is not reset.
			if ( 0 == lstidstatus.Count )
			{
				return string.Empty;
			}

			// The status view is reset only once there is something to read, so cells that get no
			// reply are left reset.
			ResetStatusView();

			chrst = ForceParameter.VersionLine.CodePage( AccntForceManager.AccntInfo.strVersionLine );


			for ( i = 0 ; i < lstidstatus.Count ; i++ )
			{
				returnedRes = ReadStatusParameter(lstidstatus[i].ToString(), chrst);
				if (returnedRes.Length > 0)
				{
					return returnedRes;
				}

                if (blCancelOperation)
				{
					blCancelOperation = false;
					DataToView( AccntForceManager, AccntForceManagerDataView );

					return string.Empty;
				}
			}

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "ReadStatus" )  });
			return string.Empty;
		}

		/// <summary>
		/// Reads one parameter by numeric identifier or by name and writes each decoded value into
		/// the matching status cells on the UI thread. For identifiers 2083 and 2084, it brackets
		/// the read with two fixed 8-byte write commands.
		/// </summary>
		private string ReadStatusParameter( string strNameOrIdentifier, ushort wCodePage = 1252 )
		{
			byte					n;

			bool					bl;

			bool					blRestore = false;

			ushort					chnghead;
			ushort					ui16Id;

			uint					ui32Ln;
			uint					ui32Ln1;

			int					o;
			int					ln;
			int					i;
			int					ind;

			string					str;

			byte[]					pr;

			ForceParameter.ParamInfo	prmnf;

			CellMetadata metadata;

			n = 0;

			bl = false;

			chnghead = 0;
			ui16Id = 0;

			ui32Ln = 0;
			ui32Ln1 = 0;

			o = 0;
			ln = 0;
			i = 0;
			ind = 0;

			str = string.Empty;

			pr = null;

			prmnf = null;

			metadata = null;

			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( null == athntinf ) || ( 0 == ui32Chnnl ))
			{
				return "InternalError";
			}

			// A string that parses as a ushort is looked up as an identifier, and any other string
			// by name.
			if ( ushort.TryParse( strNameOrIdentifier, out ui16Id ) )
			{
				prmnf = AccntForceManager.PrmInfLst.GetParamInfo( ui16Id );
			}
			else
			{
				prmnf = AccntForceManager.PrmInfLst.GetParamInfo( strNameOrIdentifier );
			}
			if ( null == prmnf )
			{
				str = "ParameterNotFound";
			}
			else
			{
				// For these two identifiers a fixed command is written first; blRestore records
				// that its counterpart must be sent even on an error exit.
				if ( ( 2083 == prmnf.Identifier ) || ( 2084 == prmnf.Identifier ) )
				{
					pr = new byte[8];

					pr[0] = (byte)( 64 );
					pr[1] = (byte)( 2 );
					pr[2] = (byte)( 255 );
					pr[3] = (byte)( 255 );
					pr[4] = (byte)( 255 );
					pr[5] = (byte)( 255 );
					pr[6] = (byte)( 0 );
					pr[7] = (byte)( 0 );

					bl = ForceCom.ForceComManager.WriteChannel( ui32Chnnl, pr, (uint)(8), (byte)(3), (byte)cmprsmd, ref ui32Ln, string.Empty, null );
					if ( false == bl )
					{
						pr = null;
						prmnf = null;

						if ( blCancelOperation )
						{
							blCancelOperation = false;

							str = string.Empty;
						}
						else
						{
							str = GetLastResultText();
						}

						goto Exit;
					}

					blRestore = true;

					// Waits two seconds after the first command before the read request is sent.
					Thread.Sleep( 2000 );
				}

				// Each order needs up to 4 header bytes plus the value, and Order 0 counts as one.
				// For example, Length 2 and Order 10 give 60 bytes, and the minimum is 8.
				ln = 4 + prmnf.Length;

				if ( 0 == prmnf.Order )
				{
					i = 1;
				}
				else
				{
					i = prmnf.Order;
				}

				ui32Ln = (uint)(ln * i);
				ui32Ln = Math.Max( 8, ui32Ln );

				pr = new byte[ui32Ln];

				// The request holds the identifier twice as the first and last in little-endian
				// order, orders 1 through prmnf.Order, and is 8 bytes long.
				pr[0] = (byte)( prmnf.Identifier & 0xFF );
				pr[1] = (byte)( prmnf.Identifier >> 8 );
				pr[2] = (byte)( prmnf.Identifier & 0xFF );
				pr[3] = (byte)( prmnf.Identifier >> 8 );
				pr[4] = (byte)( 1 );
				pr[5] = (byte)( 0 );
				pr[6] = (byte)( prmnf.Order );
				pr[7] = (byte)( 0 );

				// ui32Ln first held the buffer size; ReadChannel now replaces it with the reply
				// length.
				bl = ForceCom.ForceComManager.ReadChannel( ui32Chnnl, pr, (uint)(8), 0, ref ui32Ln, string.Empty, null );
				if ( false == bl )
				{
					pr = null;
					prmnf = null;

					if ( blCancelOperation )
					{
						blCancelOperation = false;

						str = string.Empty;
					}
					else
					{
						str = GetLastResultText();
					}

					goto Exit;
				}

				if ( ui32Ln > (uint)pr.Length )
				{
					str = "InvalidRecord";
					goto Exit;
				}

				metadata = new CellMetadata();
				metadata.Identifier = prmnf.Identifier;

				ui32Ln1 = 0;
				// Walks the reply record by record. Each record has a 2-byte identifier whose top
				// bit 0x8000 marks a stored order byte, then a length byte, an optional order byte
				// and the value.
				while ( ui32Ln1 < ui32Ln )
				{
					// At least three header bytes must remain, and the identifier without its top
					// bit must match the requested one.
					if (( ui32Ln1 + 3 ) > ui32Ln )
					{
						str = "InvalidRecord";
						goto Exit;
					}

					ui16Id = BitConverter.ToUInt16( pr, (int)ui32Ln1 );

					chnghead = (ushort)( ui16Id & 0x7fff );

					if ( chnghead != prmnf.Identifier )
					{
						str = "InvalidRecord";
						goto Exit;
					}

					if (( 0x8000 == ( ui16Id & 0x8000 ) ) && (( ui32Ln1 + 4 ) > ui32Ln ))
					{
						str = "InvalidRecord";
						goto Exit;
					}

					//Reserved record
					if (( 0 == pr[ui32Ln1 + 2] ) || ( 254 == pr[ui32Ln1 + 2] ) || ( 255 == pr[ui32Ln1 + 2] ))
					{
						// Lengths of 0, 254 and 255 carry no value, so only the 3- or 4-byte
						// header is skipped.
						ui32Ln1 += (uint)(( 0x8000 == ( ui16Id & 0x8000 ) ) ? 4 : 3 );
					}
					else
					{
						// With the order flag the value starts at offset + 4 and byte 3 gives the
						// order; without it the order is 1 and the value starts at offset + 3.
						if ( 0x8000 == ( ui16Id & 0x8000 ) )
						{
							metadata.Order = pr[ui32Ln1 + 3];
							o = (int)ui32Ln1 + 4;
						}
						else
						{
							metadata.Order = 1;
							o = (int)ui32Ln1 + 4 - 1;
						}

						// Moves to the next record; for example, a flagged record at offset 0 with
						// length 5 puts its value at 4 and the next record at 9.
						ui32Ln1 = (uint)( o + pr[ui32Ln1 + 2] );

						// Rejects a record that runs past the reply or whose value of prmnf.Length
						// bytes would pass the buffer end.
						if (( ui32Ln1 > ui32Ln ) || (( o + prmnf.Length ) > pr.Length ))
						{
							str = "InvalidRecord";
							goto Exit;
						}

						// Non-bit types are turned into one string using the code page; bit types
						// send one boolean per bit.
						if (( ForceParameter.ParameterType.BitField != prmnf.Type ) && ( ForceParameter.ParameterType.BitArray != prmnf.Type ))
						{
							str = ForceParameter.Parameter.DataToString( pr, o, prmnf.Length, prmnf.Type, wCodePage, null );
							// Dispatcher.Invoke runs synchronously, so the shared metadata and str
							// hold the values meant for this call.
							Dispatcher.Invoke( DispatcherPriority.Normal, new ThreadStart( () => { SetCellsNewValue( str, metadata ); } ) );
						}
						else
						{
							// For identifier 2149 the first value byte is the order, and only the
							// remaining Length − 1 bytes are bits.
							if ( 2149 == prmnf.Identifier )
							{
								metadata.Order = pr[o];
								o++;

								ind = ( prmnf.Length - 1 ) * 8;
							}
							else
							{
								ind = prmnf.Length * 8;
							}

							for ( n = 0 ; n < ind ; n++ )
							{
								metadata.BitNumber = n;

								// Bit 2 of identifier 2149 reads true when either bit 2 or bit 3
								// (mask 0x0C) of the first bit byte is set.
								if (( 2149 == prmnf.Identifier ) && ( 2 == metadata.BitNumber ))
								{
									bl = !( 0 == ( pr[o] & 0x0C ) );
								}
								else
								{
									// Bit n is taken from byte n / 8 at position n % 8, least
									// significant bit first.
									bl = !( 0 == ( pr[o + ( n / 8 )] & ( 1 << ( n % 8 ) ) ) );
								}

								Dispatcher.Invoke( DispatcherPriority.Normal, new ThreadStart( () => { SetCellsNewValue( bl.ToString(), metadata ); } ) );
							}
						}
					}
				}

				// The counterpart command (second byte 3) is sent on the normal path, and
				// blRestore is cleared first so Exit does not send it twice.
				if ( ( 2083 == prmnf.Identifier ) || ( 2084 == prmnf.Identifier ) )
				{
					pr = new byte[8];

					pr[0] = (byte)( 64 );
					pr[1] = (byte)( 3 );
					pr[2] = (byte)( 255 );
					pr[3] = (byte)( 255 );
					pr[4] = (byte)( 255 );
					pr[5] = (byte)( 255 );
					pr[6] = (byte)( 0 );
					pr[7] = (byte)( 0 );

					blRestore = false;

					if (ui32Chnnl != 0)
					{
						bl = ForceCom.ForceComManager.WriteChannel(ui32Chnnl, pr, (uint)(8), (byte)(3), (byte)cmprsmd, ref ui32Ln, string.Empty, null);
						if (false == bl)
						{
							pr = null;
							prmnf = null;

							if (blCancelOperation)
							{
								blCancelOperation = false;

								str = string.Empty;
							}
							else
							{
								str = GetLastResultText();
							}

							goto Exit;
						}
					}
				}
				str = string.Empty;
			}

        Exit:

			pr = null;

			prmnf = null;

			metadata = null;

			// Sends the counterpart command when an earlier exit skipped it, as long as the
			// channel is still open; its result is ignored.
			if (( blRestore ) && ( 0 != ui32Chnnl ))
			{
				pr = new byte[8] { 64, 3, 255, 255, 255, 255, 0, 0 };
				ForceCom.ForceComManager.WriteChannel( ui32Chnnl, pr, (uint)(8), (byte)(3), (byte)cmprsmd, ref ui32Ln, string.Empty, null );
				pr = null;
			}

			return str;
		}

		/// <summary>
		/// Reads the User Log parameter in batches of orders into AccntForceManager.LogList,
		/// refreshing the view after each batch. It stops on cancel, on an empty or reserved
		/// record, at 1024 entries, or after order 250.
		/// </summary>
		private string ReadLog()
		{
			byte					n;
			byte					inc;

			ushort					ln;

			bool					bl;

			ushort					chrst;

			uint					ui32Ln;
			uint					ui32Ln1;

			string					str;

			byte[]					pr;

			ForceParameter.ParamInfo	prmnf;

			n = 0;
			inc = 0;

			ln = 0;

			bl = false;

			chrst = 1252;

			ui32Ln = 0;
			ui32Ln1 = 0;

			str = string.Empty;

			pr = null;

			prmnf = null;

			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( 0 == ui32Chnnl ))
			{
				return "InternalError";
			}

			ViewToData();

			prmnf = AccntForceManager.PrmInfLst.GetParamInfo( "User Log" );
			if ( null == prmnf )
			{
				prmnf = null;
				return "ParameterNotFound";
			}

			pr = new byte[65536];

			// Modem channels ask for 64 orders per request, other channels for 12.
			if ( ForceCom.ChannelType.MODEM == ForceCom.ForceComManager.GetChannelType( ui32Chnnl ) )
			{
				inc = 64;
			}
			else
			{
				inc = 12;
			}
            
			// The old log is cleared and the account marked changed before any reply arrives, so a
			// failed read leaves an empty log.
			AccntForceManager.LogList.Clear();
			blAccntForceManagerChanged = true;

			n = 1;

			// n is the first order of the batch and is capped at 250, which also ends the loop.
			while ( 250 > n )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					break;
				}

                Array.Clear( pr, 0, pr.Length );

				// Request: identifier twice, first order n and last order n + inc − 1, capped at
				// 250. For modem: 1–64, 65–128, 129–192, then 193–250.
				pr[0] = (byte)( prmnf.Identifier & 0xFF );
				pr[1] = (byte)( prmnf.Identifier >> 8 );
				pr[2] = (byte)( prmnf.Identifier & 0xFF );
				pr[3] = (byte)( prmnf.Identifier >> 8 );
				pr[4] = (byte)( n );
				pr[5] = (byte)( 0 );
				ln = (ushort)( n + inc );
                pr[6] = (byte)(250 > ln ? (ln - 1) : 250);
				pr[7] = (byte)( 0 );
                bl = ForceCom.ForceComManager.ReadChannel(ui32Chnnl, pr, (uint)(8), 0, ref ui32Ln, string.Empty, null);
				if ( false == bl )
				{
					pr = null;
					prmnf = null;

					if ( blCancelOperation )
					{
						blCancelOperation = false;

						return string.Empty;
					}

					return GetLastResultText();
				}

				if ( ui32Ln > (uint)pr.Length )
				{
					pr = null;
					prmnf = null;

					return "InvalidRecord";
				}

				chrst = ForceParameter.VersionLine.CodePage( AccntForceManager.AccntInfo.strVersionLine );

				ui32Ln1 = 0;
				// Each log record has a 2-byte identifier, a length byte at +2, a byte at +3 and
				// text from +4.
				while ( ui32Ln1 < ui32Ln )
				{
					if (( ui32Ln1 + 4 ) > ui32Ln )
					{
						pr = null;
						prmnf = null;

						return "InvalidRecord";
					}

					// The identifier is masked with 0x1BFF before it is compared, so bits outside
					// that mask are ignored.
					ln = BitConverter.ToUInt16( pr, (int)ui32Ln1 );
                    ln = (ushort)(ln & 0x1BFF);
					if ( ln != prmnf.Identifier )
					{
						pr = null;
						prmnf = null;

						return "InvalidRecord";
					}

					// A reserved length or a zero byte at +3 marks the end of the log and jumps to
					// the final refresh.
					if (( 0 == pr[ui32Ln1 + 2] ) || ( 254 == pr[ui32Ln1 + 2] ) || ( 255 == pr[ui32Ln1 + 2] ) || ( 0 == pr[ui32Ln1 + 3]))
                    {
                        goto LogEnd;
                    }

					if (( ui32Ln1 + 4 + pr[ui32Ln1 + 2] ) > ui32Ln )
					{
						pr = null;
						prmnf = null;

						return "InvalidRecord";
					}

					// Records read under code page 1255 are passed through HebrewLogRecordPatch
					// before decoding.
					if ( 1255 == chrst )
					{
						ForceParameter.Parameter.HebrewLogRecordPatch( ref pr, (int)ui32Ln1 );
					}

					// The text is decoded with the account's code page, each newline becomes two
					// tabs and NUL characters are removed.
					AccntForceManager.LogList.Add(
						Encoding.GetEncoding( ForceParameter.Parameter.CodePageName( chrst ) ).GetString( pr, (int)ui32Ln1 + 4, (int)(pr[ui32Ln1 + 2]) ).Replace( "\n", "\t\t" ).Replace( "\0", string.Empty ) );

					if ( 1024 == AccntForceManager.LogList.Count )
					{
                        goto LogEnd;
					}

					ui32Ln1 += (uint)( 4 + pr[ui32Ln1 + 2] );
				}

				DataToView( AccntForceManager, AccntForceManagerDataView );
				RefreshDataView();

				Thread.Sleep( 100 );

				// The next batch starts at n + inc, capped at 250. For example, with inc = 64, n
				// goes 1, 65, 129, 193 and then 250, which ends the loop.
				n = ( 250 > ( n + inc ) ) ? (byte)( n + inc ) : (byte)( 250 );
			}

// Cancel, end of log and the 1024-entry limit all reach here, so the view is refreshed and the
// read is logged in each case.
LogEnd:

            DataToView(AccntForceManager, AccntForceManagerDataView);
            RefreshDataView();

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "ReadLog" )  });

			pr = null;
			prmnf = null;

			return string.Empty;
		}
	}
}
