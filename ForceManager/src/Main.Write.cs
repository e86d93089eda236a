using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using ForceParameter;

namespace ForceManager
{
	/// <summary>
	/// The write side of the panel operations, the wrappers that run the reads and writes with the
	/// progress window, and the end of the channel.
	/// </summary>
	public partial class Main : Window
	{
		/// <summary>
		/// Set by CancelOperation for the wrapper: the routines clear blCancelOperation once they
		/// have seen it, so this one tells the wrapper to run no further routine.
		/// </summary>
		private bool blOperationCancelled = false;

		/// <summary>
		/// Hangs up and closes the channel, then shows the window as offline. Returns the text of
		/// what went wrong (its callers show it as it is), empty when nothing did or there was no channel.
		/// </summary>
		private string DisconnectAndCloseChannel()
		{
			uint					ui32;

			string					str;

			ui32 = ui32Chnnl;

			str = string.Empty;

			if ( 0 == ui32 )
			{
				return ( str );
			}

			// Zeroed first: the session loop of the connect thread and a running operation see the
			// channel gone, and neither closes it a second time.
			ui32Chnnl = 0;

			try
			{
				// Only a channel still connected is told to hang up; a lost link is just closed.
				if ( ForceCom.ForceComManager.IsChannelConnected( ui32 ) && ( false == ForceCom.ForceComManager.DisconnectChannel( ui32 ) ) )
				{
					str = ForceCom.ForceComManager.GetLastResultText( ui32 );
					if ( string.IsNullOrWhiteSpace( str ) )
					{
						str = ForceCom.LastResult.Error.ToString();
					}
				}

				ForceCom.ForceComManager.CloseChannel( ui32 );
			}
			catch ( Exception exc )
			{
				str = exc.Message;
			}

			Dispatcher.Invoke( DispatcherPriority.Normal, new ThreadStart( () =>
			{
				tggleConnectionStatus.IsChecked = false;
				bttnFirmwareUpgrade.IsEnabled = false;
				bttnCloudIsEnabled();
			} ) );

			return ( ( Application.Current as App ).FindStringResource( str ) );
		}

		/// <summary>
		/// The channel's last result as a resource key; never empty, so a failed step never reads
		/// as a success.
		/// </summary>
		private string GetLastResultText()
		{
			string					str;

			str = ForceCom.ForceComManager.GetLastResultText( ui32Chnnl );
			if ( string.IsNullOrWhiteSpace( str ) )
			{
				str = ForceCom.LastResult.Error.ToString();
			}

			return ( str );
		}

		/// <summary>
		/// The progress text the Progress window polls: a read or write that counts its own steps
		/// shows them with the time it has run, any other step the channel's progress through
		/// its transaction.
		/// </summary>
		public string GetProgress()
		{
			byte					bProgress;

			TimeSpan				tmspn;

			bProgress = 0;

			if ( blViewProgress )
			{
				tmspn = DateTime.Now - dttmViewProgressStart;

				return ( string.Format( "{0:D}%  {1:D2}:{2:D2}", Math.Min( (int)(bViewProgress), 100 ), (int)(tmspn.TotalMinutes), tmspn.Seconds ) );
			}

			if ( 0 == ui32Chnnl )
			{
				return ( string.Empty );
			}

			ForceCom.ForceComManager.GetTransactionProgress( ui32Chnnl, ref bProgress );

			return ( ( 0 == bProgress ) ? string.Empty : string.Format( "{0:D}%", bProgress ) );
		}

		/// <summary>
		/// The Progress window's Cancel: the running routine stops at its next check, and the
		/// channel's current exchange is aborted so that it does not wait for it.
		/// </summary>
		public void CancelOperation()
		{
			blOperationCancelled = true;
			blCancelOperation = true;

			if ( 0 != ui32Chnnl )
			{
				ForceCom.ForceComManager.AbortOperation( ui32Chnnl );
			}
		}

		/// <summary>
		/// Runs the routines one after the other with the progress window open (strTitle,
		/// strMessage and strStatus are resource keys), as AuthenticationThread runs
		/// Authentication. The first error, a cancel or a channel closed meanwhile ends the
		/// routines left; an error is shown. Returns true when every routine ran to its end.
		/// </summary>
		private bool ReadWriteWrapper( string strTitle, string strMessage, string strStatus, ReadWriteRoutine[] rdwrrtn )
		{
			int					i;

			string					str;

			i = 0;

			str = string.Empty;

			// The flags are reset before the progress window opens, so a cancel or close left
			// over from an earlier operation does not end this one at once.
			blCloseProgress = false;
			blCancelOperation = false;
			blOperationCancelled = false;
			blInProgress = true;

			strTitle = ((App)(App.Current)).FindStringResource( strTitle );
			strMessage = ((App)(App.Current)).FindStringResource( strMessage );
			strStatus = ((App)(App.Current)).FindStringResource( strStatus );

			Dispatcher.Invoke( DispatcherPriority.Normal, new ThreadStart( () => { Progress.ShowProgress( this, strTitle, strMessage, strStatus ); } ) );

			for ( i = 0 ; ( i < rdwrrtn.Length ) && ( 0 == str.Length ) && ( false == blOperationCancelled ) && (( 0 == i ) || ( 0 != ui32Chnnl )) ; i++ )
			{
				// Any exception becomes its message text, as in AuthenticationThread.
				try
				{
					str = rdwrrtn[i]();
				}
				catch ( Exception exc )
				{
					str = exc.Message;
				}
			}

			blCloseProgress = true;
			blInProgress = false;

			blViewProgress = false;
			bViewProgress = 0;
			bViewProgressStep = 0;
			dttmViewProgressStart = DateTime.MinValue;

			if ( 0 < str.Length )
			{
				str = ((App)(App.Current)).FindStringResource( str );
				Dispatcher.Invoke( DispatcherPriority.Normal, new ThreadStart( () => { Message.ShowMessage( this, strTitle, str, MessageBoxButton.OK ); } ) );

				return ( false );
			}

			return (( false == blOperationCancelled ) && ( 0 != ui32Chnnl ));
		}

		/// <summary>
		/// Runs one operation with its arguments as ReadWriteWrapper runs a routine. An operation
		/// leaves nothing new on screen, so its success is told.
		/// </summary>
		private bool OperationWraper( string strTitle, string strMessage, string strStatus, OperationRoutine oprtnrtn, object[] oArgs )
		{
			if ( false == ReadWriteWrapper( strTitle, strMessage, strStatus, new ReadWriteRoutine[] { new ReadWriteRoutine( () => oprtnrtn( oArgs ) ) } ) )
			{
				return ( false );
			}

			Dispatcher.Invoke( DispatcherPriority.Normal, new ThreadStart( () => { Message.ShowMessage( this, ((App)(App.Current)).FindStringResource( strTitle ), ((App)(App.Current)).FindStringResource( "SuccessfullyCompleted" ), MessageBoxButton.OK ); } ) );

			return ( true );
		}

		/// <summary>
		/// Sends a firmware file to the panel (bttnFirmwareUpgrade_Click, on its own thread).
		/// </summary>
		private void WriteFirmwareWrapper( byte[] bFrmwr )
		{
			OperationWraper( "FirmwareUpgrade", "FirmwareUpgrade", "InProgress", new OperationRoutine( WriteFirmware ), new object[] { bFrmwr } );
		}

		/// <summary>
		/// oArgs[0] is the firmware file. It goes as one Block write, which ForceCom carries as a
		/// transaction and never compresses.
		/// </summary>
		private string WriteFirmware( params object[] oArgs )
		{
			bool					bl;

			uint					ui32Ln;

			byte[]					pr;

			ui32Ln = 0;

			pr = (byte[])(oArgs[0]);

			if (( 0 == ui32Chnnl ) || ( null == pr ) || ( 0 == pr.Length ))
			{
				return ( "InternalError" );
			}

			bl = ForceCom.ForceComManager.WriteChannel( ui32Chnnl, pr, (uint)(pr.Length), (byte)(ForceCom.DataType.Block), (byte)(ForceCom.CompressionMode.None), ref ui32Ln, string.Empty, null );
			if ( false == bl )
			{
				if (( 0 == ui32Chnnl ) || blCancelOperation )
				{
					blCancelOperation = false;

					return ( string.Empty );
				}

				return ( GetLastResultText() );
			}

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "FirmwareUpgrade" ) });

			return ( string.Empty );
		}

		/// <summary>
		/// Writes every entry of the account that holds a value and that this session may write:
		/// the view's edits first go to the account, as ReadConfig does before it reads.
		/// </summary>
		private string WriteConfig()
		{
			int					i;
			int					ln;
			int					o;

			string					str;

			byte[]					pr;

			i = 0;
			ln = 0;
			o = 0;

			str = string.Empty;

			pr = null;

			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( 0 == ui32Chnnl ))
			{
				return ( "InternalError" );
			}

			ViewToData();

			foreach ( ParamInfo prminf in AccntForceManager.PrmInfLst.PrmInfoList )
			{
				ln += ( Parameter.wRecordParamHeaderSize + prminf.Length ) * Math.Max( 1, (int)(prminf.Order) );
			}

			pr = new byte[ln];

			foreach ( ParamInfo prminf in AccntForceManager.PrmInfLst.PrmInfoList )
			{
				for ( i = 1 ; i <= Math.Max( 1, (int)(prminf.Order) ) ; i++ )
				{
					o = AccountParamToWriteRecord( pr, o, prminf, (byte)(i) );
				}
			}

			// Nothing this session may write.
			if ( 0 == o )
			{
				return ( ForceCom.LastResult.UserNotAuthorized.ToString() );
			}

			str = WriteRecords( pr, o );
			if (( 0 < str.Length ) || blOperationCancelled || ( 0 == ui32Chnnl ))
			{
				return ( str );
			}

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "WriteConfig" ) });

			return ( string.Empty );
		}

		/// <summary>
		/// Writes the entries of the cells selected in the parameter grids, as ReadSelected reads
		/// them. It reads the grids, so it runs on the UI thread.
		/// </summary>
		private string WriteSelected()
		{
			int					o;
			int					ind;

			uint					ui32Key;

			string					str;

			RowView					rw;

			List<uint>				lstkey;

			byte[]					pr;

			o = 0;
			ind = 0;

			ui32Key = 0;

			str = string.Empty;

			rw = null;

			lstkey = new List<uint>();

			pr = null;

			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( 0 == ui32Chnnl ))
			{
				return ( "InternalError" );
			}

			ViewToData();

			// Each entry once, however many of its cells (bits) are selected.
			foreach ( PageView pg in AccntForceManagerDataView.PageViewList )
			{
				foreach ( TableView tblvw in pg.TableViewList )
				{
					if ( null == tblvw.dtgrd )
					{
						continue;
					}

					foreach ( DataGridCellInfo dtgrdcllinf in tblvw.dtgrd.SelectedCells )
					{
						rw = dtgrdcllinf.Item as RowView;
						if (( null == rw ) || ( null == dtgrdcllinf.Column ))
						{
							continue;
						}

						ind = dtgrdcllinf.Column.DisplayIndex;

						//skips header and undefined identifier cells
						if (( ind >= rw.CellMetadataList.Count ) || ( null == rw.CellMetadataList[ind] ) || ( CellViewType.Empty == rw.CellMetadataList[ind].Type ) || ( 0 == rw.CellMetadataList[ind].Identifier ))
						{
							continue;
						}

						ui32Key = ( (uint)(rw.CellMetadataList[ind].Identifier) << 8 ) | rw.CellMetadataList[ind].Order;
						if ( false == lstkey.Contains( ui32Key ) )
						{
							lstkey.Add( ui32Key );
						}
					}
				}
			}

			if ( 0 == lstkey.Count )
			{
				return ( "NoParametersSelected" );
			}

			pr = new byte[lstkey.Count * ( Parameter.wRecordParamHeaderSize + (int)(ParameterLength.MaxValue) )];

			foreach ( uint ui32 in lstkey )
			{
				o = AccountParamToWriteRecord( pr, o, AccntForceManager.PrmInfLst.GetParamInfo( (ushort)( ui32 >> 8 ) ), (byte)( ui32 & 0xFF ) );
			}

			if ( 0 == o )
			{
				return ( ForceCom.LastResult.UserNotAuthorized.ToString() );
			}

			str = WriteRecords( pr, o );
			if (( 0 < str.Length ) || blOperationCancelled || ( 0 == ui32Chnnl ))
			{
				return ( str );
			}

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "WriteSelected" ) });

			return ( string.Empty );
		}

		/// <summary>
		/// Sets the panel's clock. oArgs[0] is the date and time, oArgs[1] the cloud auto update
		/// flag (bit 15 of System Bits 2), which goes to the account and from there to the panel
		/// with System Time, System Date and System Year.
		/// </summary>
		private string WriteDateTime( params object[] oArgs )
		{
			int					o;

			ushort					chrst;

			bool					blCloudAutoUpdate;

			string					str;

			DateTime				dttm;

			ParamInfo				prminf;

			byte[]					pr;

			o = 0;

			str = string.Empty;

			dttm = (DateTime)(oArgs[0]);
			blCloudAutoUpdate = (bool)(oArgs[1]);

			pr = null;

			if (( null == AccntForceManager ) || ( null == AccntForceManagerDataView ) || ( 0 == ui32Chnnl ))
			{
				return ( "InternalError" );
			}

			chrst = VersionLine.CodePage( AccntForceManager.AccntInfo.strVersionLine );

			prminf = AccntForceManager.PrmInfLst.GetParamInfo( Parameter.SystemBits2ParamName );
			if ( null == prminf )
			{
				return ( "ParameterNotFound" );
			}

			// The flag goes into the account as its check box would put it there.
			CellValueToAccountParam( new CellMetadata() { Type = CellViewType.Flag, Identifier = prminf.Identifier, Order = 1, BitNumber = 15 }, blCloudAutoUpdate.ToString(), chrst, AccntForceManager );

			pr = new byte[4 * ( Parameter.wRecordParamHeaderSize + (int)(ParameterLength.MaxValue) )];

			o = AccountParamToWriteRecord( pr, o, prminf, 1 );

			prminf = AccntForceManager.PrmInfLst.GetParamInfo( Parameter.SystemTimeParamName );
			o = WriteRecord( pr, o, prminf, 1, ( null == prminf ) ? null : Parameter.StringToData( dttm.ToString( "HH:mm", CultureInfo.InvariantCulture ), prminf.Length, prminf.Type, chrst, null ), 0 );

			prminf = AccntForceManager.PrmInfLst.GetParamInfo( Parameter.SystemDateParamName );
			o = WriteRecord( pr, o, prminf, 1, ( null == prminf ) ? null : Parameter.StringToData( dttm.ToString( "dd/MM", CultureInfo.InvariantCulture ), prminf.Length, prminf.Type, chrst, null ), 0 );

			// A one-byte year holds the year of the century.
			prminf = AccntForceManager.PrmInfLst.GetParamInfo( Parameter.SystemYearParamName );
			o = WriteRecord( pr, o, prminf, 1, ( null == prminf ) ? null : Parameter.StringToData( ( ( 1 == prminf.Length ) ? ( dttm.Year % 100 ) : dttm.Year ).ToString( "D", CultureInfo.InvariantCulture ), prminf.Length, prminf.Type, chrst, null ), 0 );

			if ( 0 == o )
			{
				return ( ForceCom.LastResult.UserNotAuthorized.ToString() );
			}

			str = WriteRecords( pr, o );
			if (( 0 < str.Length ) || blOperationCancelled || ( 0 == ui32Chnnl ))
			{
				return ( str );
			}

			blAccntForceManagerChanged = true;

			AppLogRecord.Write( new AppLogRecord() { Index = -1, Timestamp = DateTime.Now, UserName=((App)(App.Current)).UserForceManager.strName, Record = ((App)(App.Current)).FindStringResource( "SetDateTime" ) + " " + dttm.ToString( "dd/MM/yy HH:mm", CultureInfo.InvariantCulture ) });

			return ( string.Empty );
		}

		/// <summary>
		/// Appends the write record of entry bOrder of the account's value of prminf.
		/// </summary>
		private int AccountParamToWriteRecord( byte[] pr, int o, ParamInfo prminf, byte bOrder )
		{
			AccountParameter		accntprm;

			accntprm = ( null == prminf ) ? null : AccntForceManager.GetAccountParameter( prminf.Identifier );
			if ( null == accntprm )
			{
				return ( o );
			}

			return ( WriteRecord( pr, o, prminf, bOrder, accntprm.Data, ( bOrder - 1 ) * prminf.Length ) );
		}

		/// <summary>
		/// Appends one write record at pr[o], laid out as AutoConfig's SetParam lays it: identifier
		/// (bit 15 set when the parameter is indexed), length, the entry when indexed, then the
		/// prminf.Length value bytes taken from bData at i32Index. Returns the offset after it, or
		/// o when the entry may not be written in this session, has no value or does not fit.
		/// </summary>
		private int WriteRecord( byte[] pr, int o, ParamInfo prminf, byte bOrder, byte[] bData, int i32Index )
		{
			bool					blIndexed;

			if (( null == prminf ) || ( null == bData ) || ( 0 == bOrder ) || ( Math.Max( (byte)1, prminf.Order ) < bOrder ) || ( 0 > i32Index ) || (( i32Index + prminf.Length ) > bData.Length ) || ( false == prminf.IsWriteEnable( athntinf, bOrder, 255 ) ))
			{
				return ( o );
			}

			blIndexed = ( 1 < prminf.Order );

			if (( o + ( blIndexed ? Parameter.wRecordParamHeaderSize : ( Parameter.wRecordParamHeaderSize - 1 ) ) + prminf.Length ) > pr.Length )
			{
				return ( o );
			}

			pr[o++] = (byte)(( blIndexed ? ( Parameter.RecordOrderMask | prminf.Identifier ) : prminf.Identifier ) & 0xFF );
			pr[o++] = (byte)(( blIndexed ? ( Parameter.RecordOrderMask | prminf.Identifier ) : prminf.Identifier ) >> 8 );
			pr[o++] = prminf.Length;
			if ( blIndexed )
			{
				pr[o++] = bOrder;
			}

			Buffer.BlockCopy( bData, i32Index, pr, o, prminf.Length );

			return ( o + prminf.Length );
		}

		/// <summary>
		/// Sends the write records pr[0..o) as Record writes of whole records, in pieces as large
		/// as ReadConfig asks for on this channel. The progress runs from 0 to 100 over them.
		/// Returns the resource key of an error; empty on success and on a cancel.
		/// </summary>
		private string WriteRecords( byte[] pr, int o )
		{
			bool					bl;

			int					ln;
			int					ind;
			int					ind1;
			int					i32Rcrd;

			uint					ui32Ln;

			byte[]					pr1;

			if ( ForceCom.ChannelType.MODEM == ForceCom.ForceComManager.GetChannelType( ui32Chnnl ) )
			{
				ln = 4096;
			}
			else if ( ForceCom.CompressionMode.LZ77 == cmprsmd )
			{
				ln = 760;
			}
			else
			{
				ln = 65536;
			}

			blViewProgress = true;

			bViewProgress = 0;
			dttmViewProgressStart = DateTime.Now;

			ind = 0;

			while ( ind < o )
			{
				if ( blCancelOperation )
				{
					blCancelOperation = false;

					return ( string.Empty );
				}

				// Whole records up to ln bytes; a record longer than ln goes alone.
				ind1 = ind;
				while ( ind1 < o )
				{
					i32Rcrd = ( ( 0 != ( pr[ind1 + 1] & 0x80 ) ) ? Parameter.wRecordParamHeaderSize : ( Parameter.wRecordParamHeaderSize - 1 ) ) + pr[ind1 + 2];
					if (( ind1 > ind ) && (( ind1 + i32Rcrd - ind ) > ln ))
					{
						break;
					}

					ind1 += i32Rcrd;
				}

				pr1 = new byte[ind1 - ind];
				Buffer.BlockCopy( pr, ind, pr1, 0, pr1.Length );

				ui32Ln = 0;

				bl = ForceCom.ForceComManager.WriteChannel( ui32Chnnl, pr1, (uint)(pr1.Length), (byte)(ForceCom.DataType.Record), (byte)cmprsmd, ref ui32Ln, string.Empty, null );
				if ( false == bl )
				{
					if (( 0 == ui32Chnnl ) || blCancelOperation )
					{
						blCancelOperation = false;

						return ( string.Empty );
					}

					return ( GetLastResultText() );
				}

				ind = ind1;

				bViewProgress = (byte)( ( 100L * ind ) / o );
			}

			return ( string.Empty );
		}
	}
}
