/*
 * Runs a remote auto-configuration session with a receiver over an External channel. The
 * constructor routes every outgoing channel frame through the caller's AutoConfigSend delegate,
 * tagged with ui32AutoConfigID, and Receive feeds the receiver's replies back into the same
 * channel. SetAutoConfig copies the request into private buffers and starts a background thread.
 * That thread connects, reads authentication info, writes the key, CMS addresses, ports and
 * intervals, collects partition accounts and partition, zone and user names, and saves them as an
 * XML file. The thread sets blCompletionResult whether it succeeds or fails; GetAutoConfig then
 * hands out the accounts once, and Clear (from Dispose or the finalizer) aborts the thread and
 * disposes the channel.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Xml.Serialization;
using ForceParameter;

namespace ForceCom
{
	/// <summary>
	/// Deriving from CriticalFinalizerObject makes the runtime treat the finalizer as critical;
	/// both Dispose and the finalizer end up in Clear.
	/// </summary>
	public class AutoConfig : System.Runtime.ConstrainedExecution.CriticalFinalizerObject, System.IDisposable
	{
		// 수신기에 AUTOCONFIG 을 요청하기 위해 수신기에 보낼 명령 데이타를 수신하고 처리하기 위한 함수를 설정한다.
		public AutoConfig(AutoConfigSend snd)
		{
			// snd is wrapped in a new delegate below, so a null delegate is rejected here before
			// any resources are created.
			if (snd == null)
			{
				throw new System.ArgumentNullException();
			}

			try
			{
				// AUTOCONFIG 을 위한 기본 값 설정
				this.PrmInfLst = ForceParameter.ParamInfoList.Read(System.IO.Path.Combine(ForceComManager.strAppDirectory, "ForceParam.xml"));

				// AUTOCONFIG 인터페이스 초기화 및 FORCECOM External Port 초기화

				this.Send = new AutoConfigSend(snd.Invoke);

				// Each frame the channel wants to transmit reaches SendDataCallback, which
				// forwards it through Send with this instance's ID.
				this.extChnnl = new External(new DataTransfer(SendDataCallback));

				// Buffer size is 1000, with a wait timeout of 3 and a retry count of 1, all taken
				// from the field defaults.
				this.extChnnl.SetBufferSize(this.wForceComBufferSize);

				// The timeout and the retry count are both registered under the MONITOR_PASSWORD
				// key.
				this.extChnnl.SetWaitTimeout(MONITOR_PASSWORD, this.wForceComWaitTimeout);
				this.extChnnl.SetRetryNumber(MONITOR_PASSWORD, this.wForceComRetryNumber);
			}
			catch
			{
				// A bare rethrow keeps the original stack trace, so a constructor failure reaches
				// the caller unchanged.
				throw;
			}
		}


		~AutoConfig()
		{
			// Dispose does not suppress finalization, so Clear can run twice; because Clear nulls
			// each field it releases, the second run does nothing.
			this.Clear();
		}

		public void Dispose()
		{
			this.Clear();
		}

		private void Clear()
		{
			// A worker thread that is still running is aborted, and any exception from the abort
			// is swallowed.
			if (this.thrd != null)
			{
				if (this.thrd.IsAlive)
				{
					try
					{
						this.thrd.Abort();
					}
					catch
					{
					}
				}
				this.thrd = null;
			}

			if (this.extChnnl != null)
			{
				// The worker also disposes and nulls extChnnl when it finishes, so the channel may
				// already be gone by the time Clear runs.
				this.extChnnl.Dispose();
				this.extChnnl = null;
			}

			// With Send cleared, SendDataCallback stops forwarding frames.
			this.Send = null;
		}

		private void SendDataCallback(byte[] bData)
		{
			// Frames that are null or empty are dropped without calling the delegate.
			if (this.Send == null || bData == null || bData.Length == 0)
			{
				return;
			}

			try
			{
				// The byte count is passed as a uint next to the array; exceptions thrown by the
				// caller's delegate are swallowed so they never reach the channel.
				this.Send(this.ui32AutoConfigID, bData, (uint) bData.Length);
			}
			catch
			{
			}
		}


		// AUTOCONFIG 요청에 대한 수신기의 응답 처리
		public void Receive(byte[] bData)
		{
			// Replies that arrive after the worker has disposed the channel, when extChnnl is
			// null, are ignored.
			if (this.extChnnl == null || bData == null || bData.Length == 0)
			{
				return;
			}

			try
			{
				// Reply bytes are handed to the channel to parse, and any exception from parsing
				// is swallowed.
				this.extChnnl.Read(bData);
			}
			catch
			{
			}

			return;
		}

		// AUTOCONFIG 시작
		public bool SetAutoConfig(byte[] bKey, AUTOCONFIG atcfg, ushort wFlag)
		{
			// 파라미터를 체크한다.
			if (this.extChnnl == null || bKey == null || atcfg == null)
			{
				// Returns false without starting a thread and leaves blCompletionResult unchanged.
				return false;
			}
		
			// 수행 결과를 초기화 한다.
			this.blCompletionResult = false;

			// AUTOCONFIG 데이타를 업데이트한다.
			System.Buffer.BlockCopy(bKey, 0, this.bAESKey, 0, 16);

			// The copy widths are fixed at 17, 17, 21, 49, 49 and 256 bytes; a source array
			// shorter than its width makes BlockCopy throw before any thread starts.
			System.Buffer.BlockCopy(atcfg.szRemoteCode, 0, this.autocfg.szRemoteCode, 0, 17);
			System.Buffer.BlockCopy(atcfg.szInstallerCode, 0, this.autocfg.szInstallerCode, 0, 17);
			System.Buffer.BlockCopy(atcfg.szCMSName, 0, this.autocfg.szCMSName, 0, 21);

			System.Buffer.BlockCopy(atcfg.szFirstCMSAddress, 0, this.autocfg.szFirstCMSAddress, 0, 49);
			this.autocfg.wFirstCMSPort = atcfg.wFirstCMSPort;

			System.Buffer.BlockCopy(atcfg.szSecondCMSAddress, 0, this.autocfg.szSecondCMSAddress, 0, 49);
			this.autocfg.wSecondCMSPort = atcfg.wSecondCMSPort;

			this.autocfg.wCellularIdleInterval = atcfg.wCellularIdleInterval;
			this.autocfg.wEthernetIdleInterval = atcfg.wEthernetIdleInterval;

			this.autocfg.bCellularAutoTestInterval = atcfg.bCellularAutoTestInterval;
			this.autocfg.bEthernetAutoTestInterval = atcfg.bEthernetAutoTestInterval;

			System.Buffer.BlockCopy(atcfg.szInfoFolder, 0, this.autocfg.szInfoFolder, 0, 256);

			// Only the named flags, alone or together, are accepted. Any other value keeps the
			// previous flag.
			if (0 == (wFlag & ~(ushort)(AutoConfigFlag.Cellular | AutoConfigFlag.Ethernet)))
			{
				this.AtCfgFlag = (AutoConfigFlag) wFlag;
			}


			// The whole session runs on this background thread. Every error path jumps to FAILURE,
			// and both outcomes end at COMPLETION.
			this.thrd = new System.Threading.Thread(delegate()
			{
				// 로컬 변수 선언 및 초기화
				ushort wCodePage = 1252;

				int nParameterGroup = 0;
				int nPartition = 0;

				// x receives the length of the authentication reply.
				uint x = 0;

				long i64Tick = 0;

				byte[] bData = null;

				string strTitle = System.String.Empty;
				string strLocalSetupCode = System.String.Empty;

				string strRemoteSetupCode = System.String.Empty;

				ForceParameter.ParamInfo pi_prm = null;

				ConfigInfo config = null;

				AuthenticationInfo rcv_auth = null;

				System.IO.FileStream fstrm = null;
				System.Xml.Serialization.XmlSerializer serializer = null;

				System.Collections.Generic.Dictionary<int, string> names = null;
				System.Collections.Generic.Dictionary<int, bool> users = null;

				#region AUTOCONFIG TASK
				// AUTOCONFIG FLAG 체크
				if (AutoConfigFlag.None == this.AtCfgFlag)
				{
					// With no link flag set, the session fails at once: the accounts are zeroed
					// and completion is still signalled.
					System.Diagnostics.Debug.Print("AUTOCONFIG DISABLE...\n");
					goto FAILURE;
				}


				// 로컬 설치코드를 구한다.
				int nTemp = System.Array.IndexOf<byte>(this.autocfg.szRemoteCode, 0x00, 0, this.autocfg.szRemoteCode.Length);
				// If there is no NUL terminator, the whole 17-byte field is used.
				if (-1 == nTemp)
				{
					nTemp = this.autocfg.szRemoteCode.Length;
				}

				if (0 < nTemp)
				{
					// strTitle, the trimmed remote code, is later written back as the remote setup
					// code parameter, and the variable is then reused for the folder path.
					strTitle = System.Text.Encoding.ASCII.GetString(this.autocfg.szRemoteCode, 0, nTemp).Trim();
				}

				nTemp = System.Array.IndexOf<byte>(this.autocfg.szInstallerCode, 0x00, 0, this.autocfg.szInstallerCode.Length);
				if (-1 == nTemp)
				{
					nTemp = this.autocfg.szInstallerCode.Length;
				}

				// Example: a remote code of "ABC" and an installer code of "1234" give "ABC 1234";
				// an empty installer code gives just "ABC".
				if (0 == nTemp)
				{
					strLocalSetupCode = strTitle;
				}
				else
				{
					strLocalSetupCode = (strTitle + " " + System.Text.Encoding.ASCII.GetString(this.autocfg.szInstallerCode, 0, nTemp)).Trim();
				}

				// The local code is empty when both fields are empty or consist only of spaces.
				if (System.String.IsNullOrEmpty(strLocalSetupCode))
				{
					System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: INVALID LOCAL CODE...\n");
					goto FAILURE;
				}

				// AUTOCONFIG RING 을 한다.
				if (this.extChnnl.IsChannelInSession())
				{
					// Any open session is stopped first so that the connection starts fresh.
					this.extChnnl.StopSession();
				}

				// Connects using the combined local setup code and application type 5.
				if (!this.extChnnl.ConnectChannel(System.String.Empty, strLocalSetupCode, 0, this.bApplicationType, null, null))
				{
					System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: CHANNEL CONNECTION...\n");

					goto FAILURE;
				}


				// 인증 정보를 구한다.
				bData = ForceParameter.AuthenticationInfo.GetRequest(this.PrmInfLst);

				// bData is replaced by the reply, and x receives its length, which bounds the
				// parse below.
				if (!this.extChnnl.ReadChannel(ref bData, 32, 0, ref x, null, null))
				{
					System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: AAA 인증 정보를 요청에 실패하였다.\n");
					goto FAILURE;
				}

				// Returns null when the record cannot be parsed.
				rcv_auth = ForceParameter.AuthenticationInfo.FromRecord(bData, 0, (int)x, this.PrmInfLst);

				if (null == rcv_auth)
				{
					System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 인증 정보 파싱에 실패하였다.\n");
					goto FAILURE;
				}

				config = new ConfigInfo();

				// Each link's settings below are written only when its flag is set.
				config.IsEthernetEnable = this.AtCfgFlag.HasFlag(AutoConfigFlag.Ethernet);
				config.IsCellularEnable = this.AtCfgFlag.HasFlag(AutoConfigFlag.Cellular);

				config.SystemVersion = ForceParameter.VersionLine.ToDisplay(rcv_auth.strSystemVersion);
				config.SystemName	 = rcv_auth.strSystemName;

				// Only installer and upload code types are accepted. Master types use channel
				// order 1; channel types use 2 only when bOrder is 2, and 1 otherwise.
				switch (rcv_auth.Type)
				{
					// A-A-A 계정 인증을 수행하기 위한 MASTER 설정 코드인가?
					case CodeType.MasterInstaller:
					case CodeType.ZendavexSupport:
					case CodeType.DefaultMasterInstaller:
					case CodeType.MasterUpload:
						config.Channel	= 1;
						strRemoteSetupCode = "Master Upload Code";

						break;

					// A-A-A 계정 인증을 수행하기 위한 CHANNEL 설정 코드인가?
					case CodeType.ChannelInstaller:
					case CodeType.DefaultChannelInstaller:
					case CodeType.ChannelUpload:
						// Dual Channel 제어기인가?
						config.Channel	= (2 == rcv_auth.bOrder) ? (byte)2 : (byte)1;
						strRemoteSetupCode = "Channel Upload Code";
						break;

					case CodeType.None:
					case CodeType.MasterUser:
					case CodeType.DefaultMasterUser:
					case CodeType.User:
					case CodeType.Duress:
					case CodeType.Control:
					case CodeType.Short:
					case CodeType.SystemDefault:
					case CodeType.HomeAutomation:
					case CodeType.WebUser:
					case CodeType.DefaultUser1Code:
					case CodeType.FirmwareUpgradeCode:
					case CodeType.DefaultFirmwareUpgradeCode:
					case CodeType.NoFreeChannel:
					default:
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 사용할 수 없는 SETUP 코드이다.\n");
						goto FAILURE;
				}

				// The code page used to encode the remote code and decode names comes from the
				// reported system version.
				wCodePage = (ushort)ForceParameter.VersionLine.CodePage(rcv_auth.strSystemVersion);

				// 파티션 번호와 계정 번호를 구한다.
				nParameterGroup = 0;

				// Counts the set bits running up from bit 0, so a map of 0b0111 gives 3 partitions
				// and 0b0101 gives 1, because the gap ends the count. The result is then capped at
				// 16, the length of dwPartAccnt.
				while (0 != ((long)rcv_auth.ui32PartitionMap & (1L << nParameterGroup))) { nParameterGroup++; }

				// 파티션 계정번호는 16 개 이상 구할수 없으므로 최대 값으로 제한
				nParameterGroup = (PartitionMax < nParameterGroup) ? PartitionMax : nParameterGroup;

				nPartition = 0;

				if (config.IsEthernetEnable)
				{
					// Ethernet accounts start at this parameter, and each following partition uses
					// the next identifier.
					pi_prm = this.PrmInfLst.GetParamInfo("Channel  Partition1 Accounts Network Ip");

					for (; nPartition < nParameterGroup; nPartition++)
					{
						// A zero account ends the scan, and partitions after it get no entry.
						this.dwPartAccnt[nPartition] = this.GetAccnt(pi_prm, config.Channel);

						if (0 == this.dwPartAccnt[nPartition])
						{
							break;
						}

						// Number is 1-based and Account is upper-case hex, so account 0x1A2B is
						// stored as "1A2B".
						config.PartitionList.Add(new ConfigInfo.PartitionInfo() { Number = (byte)(nPartition + 1), Account = this.dwPartAccnt[nPartition].ToString("X") });

						// If this lookup yields null, the next GetAccnt returns 0, which ends the
						// loop.
						pi_prm = this.PrmInfLst.GetParamInfo((ushort)(pi_prm.Identifier + 1));
					}
				}

				// The cellular scan resumes at the partition where the Ethernet scan stopped.
				// Example: after two Ethernet accounts, it begins at partition 3 using the GPRS
				// identifier + 2.
				if (config.IsCellularEnable && nPartition < this.dwPartAccnt.Length)
				{
					pi_prm = this.PrmInfLst.GetParamInfo("Channel  Partition1 Accounts GPRS");
					if (null != pi_prm && 0 < nPartition)
					{
						pi_prm = this.PrmInfLst.GetParamInfo((ushort)(pi_prm.Identifier + nPartition));
					}

					for (; nPartition < nParameterGroup; nPartition++)
					{
						this.dwPartAccnt[nPartition] = this.GetAccnt(pi_prm, config.Channel);

						if (0 == this.dwPartAccnt[nPartition])
						{
							break;
						}

						config.PartitionList.Add(new ConfigInfo.PartitionInfo() { Number = (byte)(nPartition + 1), Account = this.dwPartAccnt[nPartition].ToString("X") });

						pi_prm = this.PrmInfLst.GetParamInfo((ushort)(pi_prm.Identifier + 1));
					}
				}

				// 원격 설치코드 파라미터를 인증정보의 원격 설치 코드로 변경
				if (!System.String.IsNullOrEmpty(strRemoteSetupCode) && !System.String.IsNullOrEmpty(strTitle))
				{
					// strRemoteSetupCode holds the parameter name chosen by the switch above.
					pi_prm = this.PrmInfLst.GetParamInfo(strRemoteSetupCode);
					if (null == pi_prm)
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 원격 설치코드 파라미터를 처리할 수 없다.\n");
						goto FAILURE;
					}

					// The remote code is encoded to the parameter's length and type in the
					// receiver's code page.
					bData = ForceParameter.Parameter.StringToData(strTitle, pi_prm.Length, pi_prm.Type, wCodePage, null);
					if (null == bData || !this.SetParam(pi_prm, config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 원격 설치코드 파라미터를 처리할 수 없다.\n");
						goto FAILURE;
					}
				}

				// 이더넷 또는 이동통신 AAA 시스템 BLOCK 암호화 사용 
				//
				// 사용하지 않아도 AES128 을 설정하여 AAA 통신에 대비하자
				if ((config.IsEthernetEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Encryption Key"), config.Channel, this.bAESKey))
					|| (config.IsCellularEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("GPRS-IP Encryption Key"), config.Channel, this.bAESKey)))
				{
					System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 원격지 시스템 AES128 KEY을 설정에 실패하였다.\n");
					goto FAILURE;
				}

				// CMS NAME
				if (null != this.autocfg.szCMSName && 0 != this.autocfg.szCMSName[0])
				{
					// The length includes the terminator: "CMS\0" gives IndexOf 3 and nTemp 4. A
					// field with no NUL gives IndexOf -1, so nTemp is 0 and the write is skipped.
					nTemp = 1 + System.Array.IndexOf<byte>(this.autocfg.szCMSName, 0x00, 0, this.autocfg.szCMSName.Length);
					if (0 < nTemp)
					{
						bData = new byte[nTemp];
						System.Buffer.BlockCopy(this.autocfg.szCMSName, 0, bData, 0, bData.Length);
						if (!this.SetParam(this.PrmInfLst.GetParamInfo("Channel N Name"), config.Channel, bData))
						{
							System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: CMS NAME 설정에 실패하였다.\n");
							goto FAILURE;
						}
					}
				}

				// CMS IP ADDRESS1
				if (null != this.autocfg.szFirstCMSAddress && 0 != this.autocfg.szFirstCMSAddress[0])
				{
					nTemp = 1 + System.Array.IndexOf<byte>(this.autocfg.szFirstCMSAddress, 0x00, 0, this.autocfg.szFirstCMSAddress.Length);
					if (0 < nTemp)
					{
						bData = new byte[nTemp];
						System.Buffer.BlockCopy(this.autocfg.szFirstCMSAddress, 0, bData, 0, bData.Length);
						// The same address is written to each enabled link.
						if ((config.IsEthernetEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Link URL/ IP Address 1"), config.Channel, bData))
							|| (config.IsCellularEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("GPRS Link URL/ IP Address 1"), config.Channel, bData)))
						{
							System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: CMS IP ADDRESS1 설정에 실패하였다.\n");
							goto FAILURE;
						}
					}
				}

				// CMS IP PORT 설정 값 확인
				if (0 != this.autocfg.wFirstCMSPort)
				{
					// The port is sent as two bytes in machine byte order.
					bData = System.BitConverter.GetBytes(this.autocfg.wFirstCMSPort);
					if ((config.IsEthernetEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Link Port Number 1"), config.Channel, bData))
						|| (config.IsCellularEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("GPRS Link Port Number 1"), config.Channel, bData)))
					{
						System.Diagnostics.Debug.Print("FORCECOM' AUTOCONFIG FAIL: CMS IP PORT1 설정에 실패하였다.\n");
						goto FAILURE;
					}
				}

				// CMS IP ADDRESS2 설정 값 확인
				if (null != this.autocfg.szSecondCMSAddress && 0 != this.autocfg.szSecondCMSAddress[0])
				{
					nTemp = 1 + System.Array.IndexOf<byte>(this.autocfg.szSecondCMSAddress, 0x00, 0, this.autocfg.szSecondCMSAddress.Length);
					if (0 < nTemp)
					{
						bData = new byte[nTemp];
						System.Buffer.BlockCopy(this.autocfg.szSecondCMSAddress, 0, bData, 0, bData.Length);
						if ((config.IsEthernetEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Link URL/ IP Address 2"), config.Channel, bData))
							|| (config.IsCellularEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("GPRS Link URL/ IP Address 2"), config.Channel, bData)))
						{
							System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: CMS IP ADDRESS2 설정에 실패하였다.\n");
							goto FAILURE;

						}
					}
				}

				// CMS IP PORT 설정 값 확인
				if (0 != this.autocfg.wSecondCMSPort)
				{
					bData = System.BitConverter.GetBytes(this.autocfg.wSecondCMSPort);
					if ((config.IsEthernetEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Link Port Number 2"), config.Channel, bData))
						|| (config.IsCellularEnable && !this.SetParam(this.PrmInfLst.GetParamInfo("GPRS Link Port Number 2"), config.Channel, bData)))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: CMS IP PORT2 설정에 실패하였다.\n");
						goto FAILURE;
					}
				}

				// 이더넷 AAA 네트워크 연결 유지 모니터 시간 값이 있는가?
				if (config.IsEthernetEnable && 0 != this.autocfg.wEthernetIdleInterval)
				{
					bData = new byte[1];
					// Seconds are split into minutes and seconds, so 125 gives minutes 2 and
					// seconds 5. A minute count above 255 wraps in the byte cast.
					bData[0] = (byte)(this.autocfg.wEthernetIdleInterval / 60);
					if (!this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Server Monitoring Interval Minutes"), config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 이더넷 AAA 네트워크 연결 유지 모니터 시간 설정에 실패하였다.\n");
						goto FAILURE;
					}

					bData = new byte[1];
					bData[0] = (byte)(this.autocfg.wEthernetIdleInterval % 60);
					if (!this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet Server Monitoring Interval Seconds"), config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("FORCECOM' AUTOCONFIG FAIL: 이더넷 AAA 네트워크 연결 유지 모니터 시간 설정에 실패하였다.\n");
						goto FAILURE;
					}
				}

				// 이동통신 AAA 네트워크 모니터 시간 값이 있는가?
				if (config.IsCellularEnable && 0 != this.autocfg.wCellularIdleInterval)
				{
					bData = new byte[1];
					bData[0] = (byte)(this.autocfg.wCellularIdleInterval / 60);
					if (!this.SetParam(this.PrmInfLst.GetParamInfo("GPRS Server Monitoring Interval Minutes"), config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 이동통신 AAA 네트워크 연결 유지 모니터 시간 설정에 실패하였다.\n");
						goto FAILURE;
					}

					bData = new byte[1];
					bData[0] = (byte)(this.autocfg.wCellularIdleInterval % 60);
					if (!this.SetParam(this.PrmInfLst.GetParamInfo("GPRS Server Monitoring Interval Seconds"), config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 이동통신 AAA 네트워크 연결 유지 모니터 시간 설정에 실패하였다.\n");
						goto FAILURE;
					}
				}

				// 이더넷 서비스 테스트 리포트 시간 값이 있는가?
				if (config.IsEthernetEnable && 0 != this.autocfg.bEthernetAutoTestInterval)
				{
					bData = new byte[1];
					// The test interval is sent as a single byte, unchanged.
					bData[0] = this.autocfg.bEthernetAutoTestInterval;
					if (!this.SetParam(this.PrmInfLst.GetParamInfo("Ethernet  Auto Test Report Interval"), config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 이더넷 서비스 테스트 리포트 시간 설정에 실패하였다.\n");
						goto FAILURE;
					}
				}

				// 이동통신 서비스 테스트 리포트 시간 값이 있는가?
				if (config.IsCellularEnable && 0 != this.autocfg.bCellularAutoTestInterval)
				{
					bData = new byte[1];
					bData[0] = this.autocfg.bCellularAutoTestInterval;
					if (!this.SetParam(this.PrmInfLst.GetParamInfo("GPRS  Auto Test Report Interval"), config.Channel, bData))
					{
						System.Diagnostics.Debug.Print("AUTOCONFIG FAIL: 이동통신 서비스 테스트 리포트 시간 설정에 실패하였다.\n");
						goto FAILURE;
					}
				}


				// 파티션의 이름 파라미터 값을 구한다.
				names = GetNames(this.PrmInfLst.GetParamInfo("Partition Names"), (byte)1, (byte)nParameterGroup, wCodePage);
				if (null != names && 0 < names.Count)
				{
					foreach (KeyValuePair<int, string> entry in names)
					{
						// Names are attached only to partitions that received an account; GetNames
						// never returns key 0, so Key - 1 is never negative.
						if (entry.Key <= config.PartitionList.Count)
						{
							config.PartitionList[entry.Key - 1].Name = entry.Value;
						}
					}
				}

				// Zone names are read in blocks of 24, clipped to bZoneNumber. Example: with 30
				// zones, block 0 reads zones 1-24 and block 1 reads 25-30, then the loop stops.
				// With 0 zones, the first GetNames fails and the loop breaks.
				for (nParameterGroup = 0; nParameterGroup < 6; nParameterGroup++)
				{
					nPartition = (nParameterGroup * 24) + 24;
					if (nPartition > rcv_auth.bZoneNumber)
					{
						nPartition = rcv_auth.bZoneNumber;
					}

					names = GetNames(this.PrmInfLst.GetParamInfo("Zone Names"), (byte)((nParameterGroup * 24) + 1), (byte)nPartition, wCodePage);
					if (null == names || 0 == names.Count)
					{
						break;
					}

					foreach (KeyValuePair<int, string> entry in names)
					{
						config.ZoneList.Add(new ConfigInfo.ZoneInfo() { Number = (byte)entry.Key, Name = entry.Value });
					}

					if (nPartition == rcv_auth.bZoneNumber)
					{
						break;
					}
				}

				// USER1 존재 리스트를 구한다.
				users = GetUserExists();
				if (null != users && 0 < users.Count)
				{
					// (48 * 3) = 144 
					for (nParameterGroup = 0; nParameterGroup < 3; nParameterGroup++)
					{
						// Each block covers 48 users, and only names of users marked true in users
						// are kept.
						names = GetNames(this.PrmInfLst.GetParamInfo("User Names"), (byte)((nParameterGroup * 48) + 1), (byte)((nParameterGroup * 48) + 48), wCodePage);
						if (null == names || 0 == names.Count)
						{
							break;
						}

						foreach (KeyValuePair<int, string> entry in names)
						{
							if (users.ContainsKey(entry.Key) && users[entry.Key])
							{
								config.UserList.Add(new ConfigInfo.UserInfo() { Number = (byte)entry.Key, Name = entry.Value });
							}
						}
					}
				}

				// Disconnection is started here, and the loop below waits up to about one second
				// for it.
				this.extChnnl.BeginDisconnectChannel();

				// 약 1 초 후에 채널 연결이 해제 되면 파일을 저장한다....
				System.DateTime dt_1 = System.DateTime.Now;
				System.DateTime dt_2 = dt_1.AddMilliseconds(1000);

				i64Tick = dt_2.Ticks;
				// The loop busy-waits with Yield until the deadline passes or the channel is no
				// longer both connected and in session.
				while (i64Tick > System.DateTime.Now.Ticks)
				{
					Thread.Yield();

					if (!this.extChnnl.IsChannelConnected() || !this.extChnnl.IsChannelInSession())
					{
						break;
					}
				}


				// 폴더 정보가 있는가?
				if (null != this.autocfg.szInfoFolder && 0 != this.autocfg.szInfoFolder[0])
				{
					// The folder name is the text up to the first NUL; when the field is empty,
					// ACCNTINFO under the application directory is used.
					strTitle = System.Text.Encoding.ASCII.GetString(this.autocfg.szInfoFolder).Split('\0')[0];
				}
				else
				{
					strTitle = System.IO.Path.Combine(ForceComManager.strAppDirectory, "ACCNTINFO");
				}

				try
				{
					// 폴더가 없으면 폴더를 생성한다.
					if (!System.IO.Directory.Exists(strTitle))
					{
						System.IO.Directory.CreateDirectory(strTitle);
					}

					serializer = new XmlSerializer(typeof(ConfigInfo));
					// The file is named from the first partition account as 8 hex digits, so
					// 0x1A2B gives Accnt-#00001A2B-Info.xml; File.Create overwrites an existing
					// file, and errors are swallowed.
					using (fstrm = System.IO.File.Create(System.IO.Path.Combine(strTitle, System.String.Format("Accnt-#{0:X8}-Info.xml", this.dwPartAccnt[0]))))
					{
						serializer.Serialize(fstrm, config);
					}
				}
				catch
				{
				}
				finally
				{
					fstrm = null;
					serializer = null;
				}

			// Both success and failure end here, so blCompletionResult being true means only that
			// the session finished.
			COMPLETION:

				this.extChnnl.Dispose();
				this.extChnnl = null;

				// 일반적으로 수행해야할 후처리
				config = null;
				rcv_auth = null;
				names = null;
				users = null;
				this.thrd = null;

				this.blCompletionResult = true;
				return;

			FAILURE:

				// 실패하면 계정번호를 초기화 한다.
				System.Array.Clear(this.dwPartAccnt, 0, this.dwPartAccnt.Length);
				goto COMPLETION;
				#endregion
			});

			this.thrd.IsBackground = true;
			this.thrd.Start();

			return true;
		}

		// AUTOCONFIG 완료 및 계정번호 확인
		public bool GetAutoConfig(ref uint[] rdwAccnt)
		{
			// Returns false until the worker finishes; the result is consumed once because the
			// flag is then reset.
			if (!this.blCompletionResult)
			{
				return false;
			}

			// 수행 결과를 초기화 한다.
			this.blCompletionResult = false;

			// Copies as many accounts as the shorter array holds; rdwAccnt must not be null.
			System.Array.Copy(this.dwPartAccnt, rdwAccnt, System.Math.Min(this.dwPartAccnt.Length, rdwAccnt.Length));

			return true;
		}

		// AUTOCONFIG 용 WRITE CHANNEL 함수
		private bool SetParam(ForceParameter.ParamInfo pi, byte bOrder, byte[] bData)
		{
			int nIndex		= 0;
			uint ui32Length	= 0;

			byte[] bCommand = null;

			if (null == pi || null == this.extChnnl)
			{
				return false;
			}

			// Text parameters may be one byte longer than Length to hold a terminator, so Length
			// 20 accepts 21 bytes for Text and 20 bytes for other types.
			if (((ForceParameter.ParameterType.Text == pi.Type) && (bData.Length > (pi.Length + 1))) || ((ForceParameter.ParameterType.Text != pi.Type) && (bData.Length > pi.Length)))
			{
				return false;
			}

			// 보낼 데이타 길이 계산 및 메모리 할당
			ui32Length = (uint)(((1 == pi.Order) ? 3 : 4) + bData.Length);

			bCommand = new byte[ui32Length];

			nIndex = 0;
			// For a single-entry parameter the frame is id low, id high, length, then data.
			if (1 == pi.Order)
			{
				bCommand[nIndex++] = (byte)(pi.Identifier & 0x00FF);
				bCommand[nIndex++] = (byte)(pi.Identifier >> 8);
				bCommand[nIndex++] = (byte)(bData.Length);
			}
			else
			{
				// Indexed writes set bit 15 of the identifier, so identifier 0x0123 is sent as
				// 0x23, 0x81.
				bCommand[nIndex++] = (byte)((0x8000 | pi.Identifier) & 0x00FF);
				bCommand[nIndex++] = (byte)((0x8000 | pi.Identifier) >> 8);
				bCommand[nIndex++] = (byte)(bData.Length);
				bCommand[nIndex++] = (byte) bOrder;
			}

			// 데이타 복사
			System.Buffer.BlockCopy(bData, 0, bCommand, nIndex, bData.Length);

			// ui32Length serves as both the frame length and the ref result.
			return this.extChnnl.WriteChannel(bCommand, ui32Length, 0, 1, ref ui32Length, null, null);
		}

		// AUTOCONFIG 용 READ CHANNEL 함수
		private byte[] GetParam(ForceParameter.ParamInfo pi, byte bOrder)
		{
			ushort wREQ_IDENTIFIER	= 0;
			ushort wACK_IDENTIFIER	= 4;

			uint ui32Length = 0;

			byte[] bData = null;

			if (null == pi || null == this.extChnnl)
			{
				return null;
			}

			// The reply header stripped below is 3 bytes for a single-entry parameter and 4 for an
			// indexed one.
			if (1 == pi.Order)
			{
				wREQ_IDENTIFIER	= (ushort)(pi.Identifier);
				wACK_IDENTIFIER = 3;
			}
			else
			{
				wREQ_IDENTIFIER = (ushort)(0x8000 | pi.Identifier);
				wACK_IDENTIFIER = 4;
			}

			// The 8-byte request carries the identifier twice and bOrder as both start and end;
			// the buffer is sized for a reply of 4 + Length bytes, with a minimum of 8.
			bData = new byte[System.Math.Max(4 + 4, 4 + pi.Length)];

			bData[0] = (byte)(pi.Identifier & 0x00FF);
			bData[1] = (byte)(pi.Identifier >> 8);

			bData[2] = (byte)(pi.Identifier & 0x00FF);
			bData[3] = (byte)(pi.Identifier >> 8);

			bData[4] = bOrder;
			bData[5] = 0;

			bData[6] = bOrder;
			bData[7] = 0;

			if (!this.extChnnl.ReadChannel(ref bData, 4 + 4, 0, ref ui32Length, null, null))
			{
				return null;
			}

			// 수신한 데이타에 오류는 없는가?
			if (5 > ui32Length || wREQ_IDENTIFIER != System.BitConverter.ToUInt16(bData, 0) || 0x00 == bData[2] || 0xFE == bData[2] || 0xFF == bData[2])
			{
				return null;
			}

			// The header is removed: an 8-byte indexed reply leaves 4 data bytes.
			System.Array.Copy(bData, wACK_IDENTIFIER, bData, 0, ui32Length - wACK_IDENTIFIER);

			System.Array.Resize<byte>(ref bData, (int)(ui32Length - wACK_IDENTIFIER));


			return bData;
		}

		private uint GetAccnt(ForceParameter.ParamInfo pi, byte bChannelOrder)
		{
			byte[] bData = null;

			if (null == pi || null == this.extChnnl)
			{
				return 0;
			}

			// Rejects parameters whose Order is below the channel order and any type other than
			// HexNumber.
			if ((pi.Order < bChannelOrder) || (ForceParameter.ParameterType.HexNumber != pi.Type))
			{
				return 0;
			}

			// 계정 번호 길이는 4 바이트로 고정한다.
			bData = this.GetParam(pi, bChannelOrder);
			if ((null == bData) || (0 == bData.Length))
			{
				return 0;
			}

			// Resizing to 4 pads with zeros or truncates, so the reply 0x34, 0x12 reads as 0x1234
			// on a little-endian machine.
			System.Array.Resize<byte>(ref bData, 4);

			return System.BitConverter.ToUInt32(bData, 0);
		}

		private System.Collections.Generic.Dictionary<int, string> GetNames(ForceParameter.ParamInfo pi, byte bOrderStart, byte bOrderEnd, ushort wCodePage)
		{
			uint ui32Length		= 0;
			uint ui32Index		= 0;

			byte[] bData			= null;
			System.Collections.Generic.Dictionary<int, string> names = null;

			// The range must satisfy 1 ≤ start ≤ end ≤ pi.Order.
			if (null == pi || null == this.extChnnl || 1 > bOrderStart || pi.Order < bOrderStart || bOrderStart > bOrderEnd || pi.Order < bOrderEnd)
			{
				return null;
			}

			int nMIN = 4 + 4;
			int nMUL = 4 + pi.Length;

			// The buffer holds every entry, (4 + Length) × Order bytes with a minimum of 8; Length
			// 16 and Order 24 give 480 bytes.
			bData = new byte[System.Math.Max(nMIN, nMUL * ((0 != pi.Order) ? pi.Order : 1))];

			bData[0] = (byte)(pi.Identifier & 0x00FF);
			bData[1] = (byte)(pi.Identifier >> 8);

			bData[2] = (byte)(pi.Identifier & 0x00FF);
			bData[3] = (byte)(pi.Identifier >> 8);

			bData[4] = bOrderStart;
			bData[5] = 0x00;

			bData[6] = bOrderEnd;
			bData[7] = 0x00;

			if (!this.extChnnl.ReadChannel(ref bData, 4 + 4, 0, ref ui32Length, null, null))
			{
				return null;
			}

			names = new System.Collections.Generic.Dictionary<int, string>();

			ui32Index = 0;
			while (ui32Index < ui32Length)
			{
				// 오류 확인
				if (((0x8000 | pi.Identifier) != System.BitConverter.ToUInt16(bData, (int)ui32Index)))
				{
					return null;
				}

				// Records with length 0x00, 0xFE or 0xFF, or with index 0, are skipped by their 4
				// header bytes.
				if (0x00 == bData[ui32Index + 2] || 0xFE == bData[ui32Index + 2] || 0xFF == bData[ui32Index + 2] || 0x00 == bData[ui32Index + 3])
				{
					ui32Index += (ushort)(4);
					continue;
				}

				// 데이타 중복 ?
				if (names.ContainsKey(bData[ui32Index + 3]) || (bData[ui32Index + 2] > pi.Length) || ((4 + ui32Index + bData[ui32Index + 2]) > ui32Length))
				{
					return null;
				}

				// The length includes the terminator, so length 6 decodes 5 bytes.
				names.Add(bData[ui32Index + 3], System.Text.Encoding.GetEncoding(ForceParameter.Parameter.CodePageName(wCodePage)).GetString(bData, (int)(ui32Index + 4), bData[ui32Index + 2] - 1));

				// The index advances past the header and payload, so length 6 moves it 10 bytes.
				ui32Index += (ushort)(4 + bData[ui32Index + 2]);
			}

			// A reply with no usable records is treated the same as a failed read.
			if (0 == names.Count)
			{
				return null;
			}

			return names;
		}

		/// <summary>
		/// Builds the presence map from two reads: a user is present when it has a valid code
		/// record or a keyfob ESN whose first four bytes are non-zero.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, bool> GetUserExists()
		{
			bool blResult			= false;

			uint ui32Length			= 0;
			uint ui32Index			= 0;

			byte[] bData			= null;

			ForceParameter.ParamInfo pi	= null;
			System.Collections.Generic.Dictionary<int, bool> users = new System.Collections.Generic.Dictionary<int, bool>();

			if (null == this.extChnnl)
			{
				return null;
			}

			// USER1 코드 정의를 구한다. 
			if (null != (pi = this.PrmInfLst.GetParamInfo("User Codes")))
			{
				int nMUL = 4 + pi.Length;
				int nMIN = 4 + 4;

				// The buffer size, (4 + Length) × Order, is truncated to 16 bits by the cast and
				// raised to at least 8.
				ui32Length = (ushort)(nMUL * ((0 != pi.Order) ? pi.Order : 1));
				ui32Length = System.Math.Max((uint)nMIN, ui32Length);

				bData = new byte[ui32Length];

				bData[0] = (byte)(pi.Identifier & 0x00FF);
				bData[1] = (byte)(pi.Identifier >> 8);

				bData[2] = (byte)(pi.Identifier & 0x00FF);
				bData[3] = (byte)(pi.Identifier >> 8);

				// Requests the full range, from 1 to pi.Order.
				bData[4] = 0x01;
				bData[5] = 0x00;

				bData[6] = pi.Order;
				bData[7] = 0x00;


				blResult = this.extChnnl.ReadChannel(ref bData, 4 + 4, 0, ref ui32Length, null, null);
				if (blResult)
				{
					ui32Index = 0;
					while (ui32Index < ui32Length)
					{
						// 오류 확인
						if (((0x8000 | pi.Identifier) != System.BitConverter.ToUInt16(bData, (int)ui32Index)))
						{
							// Unlike GetNames, a bad record stops the scan but keeps the entries
							// already collected.
							break;
						}

						if (0x00 == bData[ui32Index + 2] || 0xFE == bData[ui32Index + 2] || 0xFF == bData[ui32Index + 2] || 0x00 == bData[ui32Index + 3])
						{
							ui32Index += (ushort)(4);
							continue;
						}

						if ((bData[ui32Index + 2] > pi.Length) || ((4 + ui32Index + bData[ui32Index + 2]) > ui32Length))
						{
							break;
						}

						// 데이타 저장
						if (!users.ContainsKey(bData[ui32Index + 3]))
						{
							users.Add(bData[ui32Index + 3], false);
						}

						// Any valid code record marks the user present.
						users[bData[ui32Index + 3]] = true;

						// 다음 번호 처리를 위해 설정
						ui32Index += (ushort)(4 + bData[ui32Index + 2]);
					}
				}
			}

			// 무선키폽 ESN 정의를 구한다.
			if (null != (pi = this.PrmInfLst.GetParamInfo("Wireless Keyfob ESN")))
			{
				int nMUL = 4 + pi.Length;
				int nMIN = 4 + 4;

				ui32Length = (ushort)(nMUL * ((0 != pi.Order) ? pi.Order : 1));
				ui32Length = System.Math.Max((uint)nMIN, ui32Length);

				bData = new byte[ui32Length];

				bData[0] = (byte)(pi.Identifier & 0x00FF);
				bData[1] = (byte)(pi.Identifier >> 8);

				bData[2] = (byte)(pi.Identifier & 0x00FF);
				bData[3] = (byte)(pi.Identifier >> 8);

				bData[4] = 0x01;
				bData[5] = 0x00;

				bData[6] = pi.Order;
				bData[7] = 0x00;


				blResult = this.extChnnl.ReadChannel(ref bData, 4 + 4, 0, ref ui32Length, null, null);
				if (blResult)
				{
					ui32Index = 0;
					while (ui32Index < ui32Length)
					{
						// 오류 확인
						if (((0x8000 | pi.Identifier) != System.BitConverter.ToUInt16(bData, (int)ui32Index)))
						{
							break;
						}

						if (0x00 == bData[ui32Index + 2] || 0xFE == bData[ui32Index + 2] || 0xFF == bData[ui32Index + 2] || 0x00 == bData[ui32Index + 3])
						{
							ui32Index += (ushort)(4);
							continue;
						}

						if ((bData[ui32Index + 2] > pi.Length) || ((4 + ui32Index + bData[ui32Index + 2]) > ui32Length))
						{
							break;
						}

						// 데이타 저장
						if (!users.ContainsKey(bData[ui32Index + 3]))
						{
							users.Add(bData[ui32Index + 3], false);
						}

						// A zero ESN leaves the user false unless a code record has already set it
						// true.
						if (0 < System.BitConverter.ToUInt32(bData, (int)ui32Index + 4))
						{
							users[bData[ui32Index + 3]] = true;
						}

						// 다음 번호 처리를 위해 설정
						ui32Index += (ushort)(4 + bData[ui32Index + 2]);
					}
				}
			}

			// An empty map is returned as null, and the caller then skips user names.
			if (0 == users.Count)
			{
				return null;
			}

			return users;
		}

		/// <summary>
		/// Set by AutoConfigManager.AddAutoConfig, and sent with every outgoing frame.
		/// </summary>
		internal uint ui32AutoConfigID = 0;

		/// <summary>
		/// The channel timeout and retry count are registered under this key.
		/// </summary>
		private const string MONITOR_PASSWORD = "D70DB174-B2BB-4765-871C-1811BDA221E5";

		/// <summary>
		/// Holds the 16-byte key copied from the caller, which is written to each enabled link.
		/// </summary>
		byte[] bAESKey = new byte[16];
		AUTOCONFIG autocfg = new AUTOCONFIG();

		private External extChnnl = null;

		private System.Threading.Thread thrd = null;

		private ushort wForceComBufferSize	= 1000;
		private ushort wForceComWaitTimeout	= 3;
		private ushort wForceComRetryNumber	= 1;

		/// <summary>
		/// The application type passed to ConnectChannel.
		/// </summary>
		private byte bApplicationType		= 5;

		const int PartitionMax = 16;

		/// <summary>
		/// Written by the worker thread and read by GetAutoConfig; a failed session clears every
		/// entry to zero.
		/// </summary>
		public uint[] dwPartAccnt = new uint[PartitionMax];
						
		private ForceParameter.ParamInfoList PrmInfLst = null;
		public ForceCom.AutoConfigSend Send = null;

		/// <summary>
		/// Stays None, which makes the session fail at once, until SetAutoConfig accepts a flag
		/// value.
		/// </summary>
		private AutoConfigFlag AtCfgFlag = AutoConfigFlag.None;

		/// <summary>
		/// Set true by the worker when it finishes, and reset by both SetAutoConfig and
		/// GetAutoConfig.
		/// </summary>
		public bool blCompletionResult = false;
	}
}
