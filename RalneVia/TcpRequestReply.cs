/*
 * Exchanges line-oriented Shift_JIS text messages over one TCP connection, and reports most
 * outcomes as RESULT codes rather than exceptions. A caller initializes once with InitializeClient
 * or InitializeServer. It then gets a connection from ConnectService or SetTcpClient, sends with
 * SendRequest or SendReply, and reads one line per RecvData call. Each connect, write and read
 * starts asynchronously and is waited on together with the shared cancel event and a timeout.
 * Between calls, recvBuf holds bytes read past a line end and pendingRecv holds a read that timed
 * out or was cancelled, so data already arriving is kept for the next call.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;

namespace RalneVia
{
	/// <summary>
	/// TcpRequestReply の概要の説明です。
	/// </summary>
	public class TcpRequestReply : IDisposable
	{
		//----------------------------------------
		//	定数.
		//----------------------------------------
		private const int DATA_MAX = 4096;	// 受信バッファサイズ
		/// <summary>
		/// LF ends a line. CR is dropped when a line is assembled, so both CRLF and a bare LF
		/// terminate a line.
		/// </summary>
		private const byte CMD_END = 0x0A;	// 終端文字（LF）
		private const byte CMD_CR = 0x0D;	// CR
		private const string CHAR_CODE = "Shift_JIS";	// 文字コード

		//----------------------------------------
		//	private 情報.
		//----------------------------------------
		private string ipAddress;
		private int portNumber;
		private ManualResetEvent endSignal;
		private TcpClient client;
		private NetworkStream stream;
		private byte[] recvBuf;
		/// <summary>
		/// AsyncRecv sets this when a wait ends on timeout or cancel while the read is still
		/// outstanding. The next AsyncRecv resumes this read instead of starting another one.
		/// </summary>
		private IAsyncResult pendingRecv;	// タイムアウト・キャンセル後も続いている受信
		/// <summary>
		/// The outstanding read writes into this buffer, so the resumed call must hand this same
		/// buffer back to its caller.
		/// </summary>
		private byte[] pendingRecvBuf;	// その受信先バッファ

		private int connectTimeout = LicenseDefine.CONNECT_TIMEOUT;	// 接続タイムアウト（ミリ秒）
		private int sendTimeout = LicenseDefine.SEND_TIMEOUT;	// 送信タイムアウト（ミリ秒）
		private int recvTimeout = LicenseDefine.RECV_TIMEOUT;	// 受信タイムアウト（ミリ秒）

		private bool connected;	// 接続状態.
		private bool initialized;	// 初期化状態.

		// ************************************************************
		//
		//	クライアント用初期化.
		//
		// ************************************************************
		public int InitializeClient
		(
			string ipAddress,	// 接続先IPアドレス
			int portNumber,		// 接続先ポート番号
			ref ManualResetEvent endSignal,	// キャンセル用イベント
			int connectTimeout,	// 接続タイムアウト（ミリ秒）
			int sendTimeout,	// 送信タイムアウト（ミリ秒）
			int recvTimeout		// 受信タイムアウト（ミリ秒）
		)
		{
			int retValue = 0;
			// Only the first initialization takes effect. Any later call to either initializer
			// returns ERROR_USING and leaves the settings unchanged.
			if (!initialized)
			{
				this.ipAddress = ipAddress;
				this.portNumber = portNumber;

				this.endSignal = endSignal;
				this.connectTimeout = connectTimeout;
				this.sendTimeout = sendTimeout;
				this.recvTimeout = recvTimeout;

				this.recvBuf = null;

				// Without a caller event, a private unsignaled event is created and stored only in
				// the field, so WaitAny still has a handle at index 0.
				if (endSignal == null)
				{
					this.endSignal = new System.Threading.ManualResetEvent(false);
				}

				initialized = true;
			}
			else
			{
				retValue = (int)RESULT.ERROR_USING;
			}

			return (retValue);
		}

		// ************************************************************
		//
		//	サーバー用初期化.
		//
		// ************************************************************
		public int InitializeServer
		(
			ref ManualResetEvent endSignal,	// キャンセル用イベント
			int sendTimeout,	// 送信タイムアウト（ミリ秒）
			int recvTimeout		// 受信タイムアウト（ミリ秒）
		)
		{
			int retValue = 0;
			if (!initialized)
			{
				ipAddress = string.Empty;
				portNumber = 0;

				this.endSignal = endSignal;
				// The server side receives an already connected client through SetTcpClient, so no
				// connect timeout is used.
				this.connectTimeout = 0;
				this.sendTimeout = sendTimeout;
				this.recvTimeout = recvTimeout;

				this.recvBuf = null;

				if (endSignal == null)
				{
					this.endSignal = new System.Threading.ManualResetEvent(false);
				}

				initialized = true;
			}
			else
			{
				retValue = (int)RESULT.ERROR_USING;
			}

			return (retValue);
		}

		// ************************************************************
		//
		//	接続処理.
		//
		// ************************************************************
		public int ConnectService ()
		{
			IAsyncResult aresult = null;
			int result = 0;
			int retValue = (int)RESULT.OK;

			if (retValue == (int)RESULT.OK)
			{
				// Any previous connection is closed and leftover line bytes are dropped before a
				// new client is created.
				Close();
				this.recvBuf = null;

				try
				{
					client = new TcpClient();
					aresult = client.BeginConnect (ipAddress, portNumber, null, null);
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_CONNECT;
				}
			}

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					// If the connect has already finished, the wait is skipped, and EndConnect
					// below reports success or failure.
					if (aresult.IsCompleted == false)
					{
						// The event comes first in the array and WaitAny returns the lowest
						// signaled index, so a cancel wins over a simultaneous completion. Index 1
						// means the connect finished, and the code falls through as OK.
						result = WaitHandle.WaitAny (new WaitHandle[]{endSignal, aresult.AsyncWaitHandle}, connectTimeout, false);
						switch (result)
						{
							case 0:
								client.Close();
								retValue = (int)RESULT.ERROR_CONNECT_CANCEL;
								break;
							case (int)WaitHandle.WaitTimeout:
								client.Close();
								retValue = (int)RESULT.ERROR_CONNECT_TIMEOUT;
								break;
						}
					}
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_CONNECT;
				}
			}

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					// EndConnect throws if the connection attempt failed, and that maps to
					// ERROR_CONNECT.
					client.EndConnect (aresult);

					stream = client.GetStream();

					connected = true;
				}
				catch (Exception)
				{
					client.Close();
					retValue = (int)RESULT.ERROR_CONNECT;
				}
			}
			return (retValue);
		}

		// ************************************************************
		//
		//	接続済設定処理.
		//
		// ************************************************************
		public void SetTcpClient (ref TcpClient client)
		{
			// The passed client replaces the current one. This object then closes it in Close.
			Close();
			this.client = client;
			stream = client.GetStream();
			this.recvBuf = null;
			connected = true;
		}
		// ************************************************************
		//
		//	解放処理.
		//
		// ************************************************************
		public void Dispose()
		{
			Close();
			GC.SuppressFinalize(this);
		}

		// ************************************************************
		//
		//	クローズ処理.
		//
		// ************************************************************
		public void Close()
		{
			// Close does nothing unless connected, so calling it twice or before connecting has no
			// effect.
			if (connected == true)
			{
				stream.Close();
				client.Close();
				this.recvBuf = null;
				pendingRecv = null;
				client = null;
				stream = null;
				connected = false;
			}
		}

		// ************************************************************
		//
		//	指定されたTcpClientに対応するストリームを停止する.
		//
		// ************************************************************
		public void PurgeTcpClient (TcpClient client)
		{
			// Drops the references without closing the stream or the client, so closing them is
			// left to the caller, who still holds the client.
			if (connected && this.client.Equals(client))
			{
				this.client = null;
				stream = null;
				this.recvBuf = null;
				pendingRecv = null;
				connected = false;
			}
		}

		// ************************************************************
		//
		//	リクエスト送信処理.
		//
		// ************************************************************
		public int SendRequest (string sendStr)
		{
			string cmdStr;
			byte[] sendData = null;
			int retValue = (int)RESULT.OK;

			if (!initialized || !connected)
			{
				return (int)RESULT.ERROR_USING;
			}

			// A request is a "Type: Request" header line followed by sendStr unchanged. A null or
			// empty sendStr sends the header alone.
			cmdStr = "Type: Request\r\n";
			if ((sendStr != null) && (0 < sendStr.Length))
			{
				cmdStr += sendStr;
			}

			retValue = StringToShiftJisByte(cmdStr, ref sendData);

			if (retValue == (int)RESULT.OK)
			{
				retValue = AsyncSend (sendData);
			}

			return retValue;
		}

		// ************************************************************
		//
		//	リプライ送信処理.
		//
		// ************************************************************
		public int SendReply (int statusNum, string sendStr)
		{
			string cmdStr;
			byte[] sendData = null;
			int retValue = (int)RESULT.OK;

			if (!initialized || !connected)
			{
				return (int)RESULT.ERROR_USING;
			}

			cmdStr = "Type: Reply\r\n";
			// Example: SendReply(0, null) sends the bytes of "Type: Reply\r\nStatus: 0\r\n".
			cmdStr += "Status: " + statusNum.ToString() + "\r\n";
			if ((sendStr != null) && (0 < sendStr.Length))
			{
				cmdStr += sendStr;
			}

			retValue = StringToShiftJisByte(cmdStr, ref sendData);

			if (retValue == (int)RESULT.OK)
			{
				retValue = AsyncSend (sendData);
			}

			return retValue;
		}

		// ************************************************************
		//
		//	送信処理.
		//
		// ************************************************************
		private int AsyncSend (byte[] sendData)
		{
			IAsyncResult aresult = null;
			int result = 0;
			int retValue = (int)RESULT.OK;

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					aresult = stream.BeginWrite (sendData, 0, sendData.Length, null, null);
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_SENDDATA;
				}
			}

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					// Index 0 is the cancel event and 258 is WaitHandle.WaitTimeout. In both cases
					// EndWrite is not called and the error code is returned.
					result = WaitHandle.WaitAny (new WaitHandle[]{endSignal, aresult.AsyncWaitHandle}, sendTimeout, false);
					switch (result)
					{
						case 0:	//0
							retValue = (int)RESULT.ERROR_SENDDATA_CANCEL;
							break;
						case (int)WaitHandle.WaitTimeout:	//258
							retValue = (int)RESULT.ERROR_SENDDATA_TIMEOUT;
							break;
					}
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_SENDDATA;
				}
			}

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					stream.EndWrite (aresult);
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_SENDDATA;
				}
			}
			return (retValue);
		}

		// ************************************************************
		//
		//	受信処理.
		//
		// ************************************************************
		public int RecvData (ref String[] cmdStrList)
		{
			byte[] buffer = null;
			byte[] bufferTmp = new byte[DATA_MAX];
			byte[] recvByte = new byte[DATA_MAX];
			byte recvData = 0;
			string recvStr = string.Empty;

			int pos = 0;
			int j = 0;
			int size = 0;
			int colon = 0;
			int retValue = (int)RESULT.OK;

			cmdStrList = null;

			if (!initialized || !connected)
			{
				retValue = (int)RESULT.ERROR_USING;
			}

			// Loops until an LF has been consumed. Each pass takes bytes either from the leftover
			// of an earlier call or from a fresh network read.
			while ((retValue == (int)RESULT.OK) && (recvData != CMD_END))
			{
				if (recvBuf == null)
				{
					// bufferTmp is passed by ref because a resumed read substitutes the buffer it
					// was originally reading into.
					retValue = AsyncRecv(ref bufferTmp, ref size);

					if (retValue == (int)RESULT.OK)
					{
						buffer = bufferTmp;
					}
				}
				else
				{
					buffer = recvBuf;
					size = recvBuf.Length;
					recvBuf = null;
				}

				if (retValue == (int)RESULT.OK)
				{
					recvData = (byte)0;
					// Scans up to the first LF and appends every byte except CR and LF to recvByte
					// at position j. j persists across passes, so one line may span several reads.
					for (int index=0; (index < size)&&(recvData != CMD_END); index++)
					{
						recvData = buffer[index];
						if ((recvData != CMD_END) && (recvData != CMD_CR))
						{
							recvByte[j] = recvData;
							j++;

							// recvByte doubles when full: 4096 bytes become 8192 once the 4096th
							// byte is stored.
							if (recvByte.Length == j)
							{
								try
								{
									Array.Resize(ref recvByte, recvByte.Length*2);
								}
								catch (Exception)
								{
									retValue = (int)RESULT.ERROR_RECVDATE_MEMORY;
								}
							}
						}

						if (recvData == CMD_END)
						{
							// Bytes after the LF are saved for the next RecvData call. Example: a
							// 5-byte buffer "AB\nCD" has LF at index 2, so recvBuf gets size -
							// index - 1 = 2 bytes, "CD".
							if ((size-1) != index)
							{
								try
								{
									recvBuf = new byte[size - index - 1];
									Array.Copy (buffer, index + 1, recvBuf, 0, size - index - 1);
								}
								catch (Exception)
								{
									retValue = (int)RESULT.ERROR_RECVDATE_MEMORY;
								}
							}

							// An empty line leaves recvStr empty, so the call returns OK with
							// cmdStrList null.
							if (0 < j)
							{
								retValue = ShiftJisByteToString(ref recvByte, j, ref recvStr);
							}
						}
					}
				}
			}

			if (retValue == (int)RESULT.OK)
			{
				if (0 < recvStr.Length)
				{
					// Splits at the first colon only, and the value keeps any following space:
					// "Status: 0" becomes "Status" and " 0". A line with no colon is returned as a
					// single element.
					if ((colon = recvStr.IndexOf(':')) != -1)
					{
						cmdStrList = new String[2];
						cmdStrList[0] = recvStr.Substring (0, colon);
						cmdStrList[1] = recvStr.Substring (colon);
						cmdStrList[1] = cmdStrList[1].Remove (0, 1);
					}
					else
					{
						cmdStrList = new String[1];
						cmdStrList[0] = recvStr;
					}
				}
				else
				{
					cmdStrList = null;
				}
			}

			return (retValue);
		}

		public int AsyncRecv (ref byte[] recvByte, ref int recvLen)
		{
			IAsyncResult aresult = null;
			int result = 0;
			int retValue = (int)RESULT.OK;

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					if (pendingRecv != null)
					{
						// 前回タイムアウト・キャンセルした受信を引き継ぐ.
						aresult = pendingRecv;
						recvByte = pendingRecvBuf;
						pendingRecv = null;
					}
					else
					{
						aresult = stream.BeginRead (recvByte, 0, recvByte.Length, null, null);
					}
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_RECVDATA;
				}
			}

			if (retValue == (int)RESULT.OK)
			{
				try
				{
					// A read that already completed, including a resumed one, goes straight to
					// EndRead without waiting.
					if (aresult.IsCompleted == false)
					{
						result = WaitHandle.WaitAny (new WaitHandle[]{endSignal, aresult.AsyncWaitHandle}, recvTimeout, false);

						switch (result)
						{
							case 0:	//0
								retValue = (int)RESULT.ERROR_RECVDATA_CANCEL;
								break;
							case (int)WaitHandle.WaitTimeout:	//258
								retValue = (int)RESULT.ERROR_RECVDATA_TIMEOUT;
								break;
						}

						if (retValue != (int)RESULT.OK)
						{
							// Keeping the unfinished read means no second BeginRead is issued on
							// the stream while the first one may still deliver data.
							pendingRecv = aresult;
							pendingRecvBuf = recvByte;
						}
					}
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_RECVDATA;
				}
			}
			if (retValue == (int)RESULT.OK)
			{
				try
				{
					recvLen = stream.EndRead (aresult);
					// EndRead returns 0 when the remote side has closed the connection, and this
					// is reported as a receive error.
					if (recvLen == 0)
					{
						retValue = (int)RESULT.ERROR_RECVDATA;
					}
				}
				catch (Exception)
				{
					retValue = (int)RESULT.ERROR_RECVDATA;
				}
			}

			return (retValue);
		}

		// ************************************************************
		//
		//	文字コード変換処理.
		//
		// ************************************************************
		public static int StringToShiftJisByte (string src, ref byte[] dest)
		{
			try
			{
				// Any failure to obtain the Shift_JIS encoding or to convert the text becomes
				// ERROR_ENCODING.
				dest = Encoding.GetEncoding (CHAR_CODE).GetBytes(src);
			}
			catch (Exception)
			{
				return (int)RESULT.ERROR_ENCODING;
			}

			return (int)RESULT.OK;
		}

		public static int ShiftJisByteToString (ref byte[] src, int length, ref string dest)
		{
			try
			{
				dest = Encoding.GetEncoding(CHAR_CODE).GetString(src, 0, length);
			}
			catch (Exception)
			{
				return (int)RESULT.ERROR_ENCODING;
			}

			return ((int)RESULT.OK);
		}
	}
}
