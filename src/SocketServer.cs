using System;
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;

namespace jp
{
	internal class SocketServer
	{
		/// <summary>
		/// Chunk size in bytes for the plain-socket readers; the TLS readers use their own 256- and
		/// 1024-byte buffers instead.
		/// </summary>
		private const int BUFF_SIZE = 64;
		/// <summary>
		/// Prefixes put in front of a server reply before it is shown in the status control, one
		/// for accepted replies and one for rejected ones.
		/// </summary>
		private const string STRING_SUCCESS = "Success: ";
		private const string STRING_ERROR = "Error: ";
		private const string CRLF = "\r\n";
		/// <summary>
		/// Final home of each message file under PROGRAM_FOLDER, optionally in a subfolder named by
		/// SettingInfo.Imap4FolderLocal.
		/// </summary>
		private const string MESSAGE_FOLDER = "messages";
		/// <summary>
		/// Scratch folder under PROGRAM_FOLDER where SaveMail and SaveMailImap4 write each new
		/// message for MailKaiseki to read back within the same run.
		/// </summary>
		private const string TEMP_FOLDER = "tmp";
		/// <summary>
		/// Prefix and suffix together give names such as M0.TXT in the tmp folder and M57.TXT in
		/// the messages folder.
		/// </summary>
		private const string MAIL_PREFIX = "M";
		private const string MAIL_SUFFIX = ".TXT";
		private const string QUIT = "QUIT";
		/// <summary>
		/// Tab-separated list of received mail, one line per message; field 6 holds the server's
		/// unique ID and field 4 the IMAP folder, as written by MailKaiseki and read back by
		/// ConnectToServer.
		/// </summary>
		private const string ICHIRAN_FILE = "maillist.txt";
		/// <summary>
		/// Format string for IMAP command tags: an IMAPComCount of 3 formats as "0003", which is
		/// also the prefix the readers search for to find the tagged completion line.
		/// </summary>
		private const string IMAP4NUMSTRING = "0000";
		private const string ERROR = "エラー：";
		/// <summary>
		/// POP3 positive status indicator; every POP3 reply check here is an ordinal StartsWith on
		/// it.
		/// </summary>
		private const string PL_OK = "+OK";

		private readonly char SEPARATOR = Path.DirectorySeparatorChar;

		/// <summary>
		/// Folder containing the running assembly; the list file, tmp and messages paths are all
		/// built on it.
		/// </summary>
		internal string PROGRAM_FOLDER;
		/// <summary>
		/// Chooses the control types that setStatusMessage and the progress helpers cast to. It is
		/// instance state shared across calls and re-set by each public entry point, with
		/// SaveMailToIMAP4 forcing it to false.
		/// </summary>
		private bool isStatus;

		public SocketServer()
		{
			PROGRAM_FOLDER = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// Receives new mail and returns the value the protocol method left in result: the number
		/// of messages saved, -1 where a failure path set it, or 0 when the Passworddi dialog is
		/// cancelled or a SocketException escapes the connect code.
		/// </summary>
		public int ReceiveMail(object receive, object progress)
		{
			try
			{
				int port;
				string hostName;
				string user;
				string pass;
				int result;

				SetParameters(out port, out hostName, out user, out pass, out result);
				// Must be set before the first setStatusMessage call below, because that call
				// casts receive according to it.
				isStatus = SettingInfo.IsReceiveStatus;

				setStatusMessage(receive, "受信準備中0");

				// Processes pending window messages so the new status text is painted before the
				// blocking network work starts.
				Application.DoEvents();

				// With no stored password the user is asked through Passworddi; Cancel returns 0
				// without connecting, and OK uses the typed text as a local value for this call.
				if (string.IsNullOrEmpty(pass))
				{
					using (Passworddi pp = new Passworddi())
					{
						if (pp.ShowDialog() != DialogResult.OK)
						{
							return 0;
						}
						else
						{
							pass = pp.textBox1.Text;
						}
					}
				}

				// A null deleteUidl tells ConnectToServer to read the known-ID list and receive
				// rather than delete.
				ConnectToServer(receive, progress, port, hostName, user, pass, null, ref result);
				return result;
			}
			catch (SocketException se)
			{
				// Only SocketException is caught here; a failed TcpClient connect, such as an
				// unknown host or refused port, arrives this way, while other exception types
				// propagate to the caller.
				setStatusMessage(receive, se.Message);
				return 0;
			}
		}

		/// <summary>
		/// Copies the stored connection settings into locals and starts result at 0; the password
		/// may come back null or empty, which each caller handles with the dialog.
		/// </summary>
		private static void SetParameters(out int port, out string hostName, out string user, out string pass, out int result)
		{
			port = SettingInfo.Pop3Port;
			hostName = SettingInfo.PopServer;
			user = SettingInfo.UserName;
			pass = SettingInfo.Password;
			result = 0;
		}

		/// <summary>
		/// receive must be a ToolStripStatusLabel when isStatus is set and a Label otherwise;
		/// unlike the progress helpers it is not checked for null. In status-strip mode the text is
		/// put on one line: LF becomes a space and CR is dropped, so "a\r\nb" shows as "a b".
		/// </summary>
		private void setStatusMessage(object receive, string message)
		{
			if (isStatus)
			{
				(receive as ToolStripStatusLabel).Text = message.Replace('\n', ' ').Replace("\r", string.Empty);
			}
			else
			{
				(receive as Label).Text = message;
			}
		}

		/// <summary>
		/// Each of the four progress helpers does nothing when progress is null, so a caller may
		/// pass null to run without a bar; otherwise the object must match isStatus as for
		/// setStatusMessage.
		/// </summary>
		private void setStatusMaximum(object progress, int n)
		{
			if (progress != null)
			{
				if (isStatus)
				{
					(progress as ToolStripProgressBar).Maximum = n;
				}
				else
				{
					(progress as ProgressBar).Maximum = n;
				}
			}
		}

		/// <summary>
		/// The receive loops set the minimum to 0 before setting the maximum to the number of reply
		/// lines, so the index they pass as the value stays in range.
		/// </summary>
		private void setStatusMinimum(object progress, int n)
		{
			if (progress != null)
			{
				if (isStatus)
				{
					(progress as ToolStripProgressBar).Minimum = n;
				}
				else
				{
					(progress as ProgressBar).Minimum = n;
				}
			}
		}

		/// <summary>
		/// Fills the bar by copying Maximum into Value; used when a delete or a whole receive
		/// finishes.
		/// </summary>
		private void setMaxProgress(object progress)
		{
			if (progress != null)
			{
				if (isStatus)
				{
					(progress as ToolStripProgressBar).Value = (progress as ToolStripProgressBar).Maximum;
				}
				else
				{
					(progress as ProgressBar).Value = (progress as ProgressBar).Maximum;
				}
			}
		}

		/// <summary>
		/// n must lie between the bar's Minimum and Maximum or the control throws
		/// ArgumentOutOfRangeException; the loops pass a line index below lines.Length, which they
		/// set as Maximum.
		/// </summary>
		private void setStatusProgress(object progress, int n)
		{
			if (progress != null)
			{
				if (isStatus)
				{
					(progress as ToolStripProgressBar).Value = n;
				}
				else
				{
					(progress as ProgressBar).Value = n;
				}
			}
		}

		/// <summary>
		/// サーバからメールを指定して削除
		/// </summary>
		/// <param name="receive"></param>
		/// <param name="progress"></param>
		/// <param name="deleteUidl"></param>
		/// <returns></returns>
		public int DeleteMail(object receive, object progress, string deleteUidl)
		{
			// Same setup as ReceiveMail, but the non-null deleteUidl makes ConnectToServer skip
			// the list file and makes the protocol method delete only the message with that ID.
			// Each confirmed delete lowers result from 0, and the IMAP logout step sets it to -1,
			// so a successful delete returns a negative value.
			try
			{
				int port;
				string hostName;
				string user;
				string pass;
				int result;

				SetParameters(out port, out hostName, out user, out pass, out result);
				isStatus = SettingInfo.IsReceiveStatus;

				setStatusMessage(receive, "受信準備中0");

				Application.DoEvents();

				if (string.IsNullOrEmpty(pass))
				{
					using (Passworddi pp = new Passworddi())
					{
						if (pp.ShowDialog() != DialogResult.OK)
						{
							return 0;
						}
						else
						{
							pass = pp.textBox1.Text;
						}
					}
				}

				ConnectToServer(receive, progress, port, hostName, user, pass, deleteUidl, ref result);
				return result;
			}
			catch (SocketException se)
			{
				setStatusMessage(receive, se.Message);
				return 0;
			}
		}

		/// <summary>
		/// Appends body to the IMAP folder SettingInfo.Imap4SentFolder. Only Pop3Type 3 or 4 (plain
		/// socket) and 5 or 6 (TLS) connect; for any other type the method returns 0 without
		/// touching the network.
		/// </summary>
		public int SaveMailToIMAP4(object receive, object progress, string deleteUidl, byte[] body)
		{
			// Forced off before anything is shown, so for this call receive must be a Label and
			// progress a ProgressBar or null.
			isStatus = false;
			try
			{
				int port;
				string hostName;
				string user;
				string pass;
				int result;

				SetParameters(out port, out hostName, out user, out pass, out result);

				setStatusMessage(receive, "送信準備中0");

				Application.DoEvents();

				if (string.IsNullOrEmpty(pass))
				{
					using (Passworddi pp = new Passworddi())
					{
						if (pp.ShowDialog() != DialogResult.OK)
						{
							return 0;
						}
						else
						{
							pass = pp.textBox1.Text;
						}
					}
				}

				if (SettingInfo.Pop3Type == 3 || SettingInfo.Pop3Type == 4)
				{
					// Empty ID lists are enough because the append branch in IMAP4Connect returns
					// before any unique-ID comparison; passing body is what selects that branch.
					IMAP4Connect(receive, progress, port, hostName, user, pass, new ArrayList(), new ArrayList(), deleteUidl, body, ref result);
				}
				else if (SettingInfo.Pop3Type == 5 || SettingInfo.Pop3Type == 6)
				{
					IMAP4SSLConnect(receive, progress, port, hostName, user, pass, new ArrayList(), new ArrayList(), deleteUidl, body, ref result);
				}
				return result;
			}
			catch (SocketException se)
			{
				setStatusMessage(receive, se.Message);
				return 0;
			}
		}

		/// <summary>
		/// Builds the list of unique IDs already received, then hands it to the protocol method
		/// chosen by SettingInfo.Pop3Type: 2 goes to SSLConnect, 3 and 4 to IMAP4Connect, 5 and 6
		/// to IMAP4SSLConnect, and any other value to POP3Connect.
		/// </summary>
		private void ConnectToServer(object receive, object progress, int port, string hostName, string user, string pass, string deleteUidl, ref int result)
		{
			// Creating an empty list file first lets the StreamReader below open it on a first run
			// instead of throwing FileNotFoundException.
			if (!File.Exists(PROGRAM_FOLDER + SEPARATOR + ICHIRAN_FILE))
			{
				File.Create(PROGRAM_FOLDER + SEPARATOR + ICHIRAN_FILE).Close();
			}
			ArrayList uidlArray = new ArrayList();
			ArrayList imap4FolderArray = new ArrayList();
			// The lists only matter for receiving, so a delete call leaves both empty.
			if (deleteUidl == null)
			{
				// Read as UTF-16, the same encoding as the Encoding.Unicode writer in MailKaiseki.
				using (StreamReader sr = new StreamReader(PROGRAM_FOLDER + SEPARATOR + ICHIRAN_FILE, Encoding.GetEncoding("UTF-16")))
				{
					string line;
					// For POP3 types only the unique ID is collected; the IMAP branch also keeps
					// field 4, the folder, at the same index so the IMAP methods can require both
					// to match.
					if (SettingInfo.Pop3Type < 3)//POP3
					{
						do
						{
							line = sr.ReadLine();
							if (line != null)
							{
								// Example: a line
								// "12\tHi\tsender\tdate\tWork\t<id>\t587767\t3401\ttext/plain"
								// gives "587767" as field 6 and "Work" as field 4. Every line
								// needs at least seven tab-separated fields for items[6] to exist.
								string[] items = line.Split(new char[] { '\t' });
								// itemsは、一覧の行を、\tコードで分割した配列
								// items[6]にUIDL情報が入っている。
								if (!string.IsNullOrEmpty(items[6]))
								{
									uidlArray.Add(items[6]);
								}
							}
						}
						while (line != null);
					}
					else
					{
						do
						{
							line = sr.ReadLine();
							if (line != null)
							{
								string[] items = line.Split(new char[] { '\t' });
								// itemsは、一覧の行を、\tコードで分割した配列
								// items[6]にUIDL情報が入っている。
								if (!string.IsNullOrEmpty(items[6]))
								{
									uidlArray.Add(items[6]);
									// Added together with the ID, so uidlArray[k] and
									// imap4FolderArray[k] describe the same stored message; a row
									// for INBOX holds an empty folder field.
									imap4FolderArray.Add(items[4]);
								}
							}
						}
						while (line != null);
					}
				}
			}

			if (SettingInfo.Pop3Type == 2)
			{
				SSLConnect(receive, progress, port, hostName, user, pass, uidlArray, deleteUidl, ref result);
			}
			else if (SettingInfo.Pop3Type == 3 || SettingInfo.Pop3Type == 4)
			{
				IMAP4Connect(receive, progress, port, hostName, user, pass, uidlArray, imap4FolderArray, deleteUidl, null, ref result);
			}
			else if (SettingInfo.Pop3Type == 5 || SettingInfo.Pop3Type == 6)
			{
				IMAP4SSLConnect(receive, progress, port, hostName, user, pass, uidlArray, imap4FolderArray, deleteUidl, null, ref result);
			}
			else
			{
				POP3Connect(receive, progress, port, hostName, user, pass, uidlArray, deleteUidl, ref result);
			}
		}

		/// <summary>
		/// Plain-socket POP3 session: greeting, authentication (APOP for type 1, USER and PASS for
		/// type 0), STAT, UIDL, then either DELE of the one matching message or RETR of each
		/// message whose unique ID is not in uidls, and finally QUIT. Saved messages go to the tmp
		/// folder numbered from 0 and are handed to MailKaiseki with their IDs. Most failures show
		/// the error and return early, leaving result as it stood.
		/// </summary>
		private void POP3Connect(object receive, object progress, int port, string hostName, string user, string pass, ArrayList uidls, string deleteUidl, ref int result)
		{
			TcpClient client = new TcpClient();
			// Two-second socket timeouts: a server that stays silent makes a Read throw, which the
			// reader helpers turn into a message box and an empty string.
			client.ReceiveTimeout = 2000;
			client.SendTimeout = 2000;
			// A failed connect throws SocketException here, outside any try in this method, and
			// reaches the catch in the public caller.
			client.Connect(hostName, port);
			NetworkStream stream;

			Encoding asciiencode;
			asciiencode = Encoding.ASCII;
			setStatusMessage(receive, "接続されました");

			Application.DoEvents();

			string inputStr = string.Empty;
			byte[] bytes = new byte[256];

			// ReadStreams returns once no further bytes are pending, which suffices for the
			// one-line greeting.
			try
			{
				// ネットワーク ストリームを取得
				stream = client.GetStream();
				// 通信開始を示す応答を読み込む
				inputStr = ReadStreams(stream);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}

			// Captures the bracketed timestamp at the end of the greeting for APOP. Example: "+OK
			// ready <abc.def>\r\n" gives group 1 "<abc.def>"; with no angle brackets the match
			// fails and Value is empty.
			Match result_date = Regex.Match(inputStr, "^.+(<.+>).*$");
			// Only APOP needs the greeting's timestamp; USER and PASS go on without one.
			if (!result_date.Success && SettingInfo.Pop3Type == 1)
			{
				setStatusMessage(receive, result_date.Value);
				try
				{
					// quitを送信する
					if (stream.CanWrite)
					{
						bytes = asciiencode.GetBytes(QUIT + CRLF);
						// 切断（QUIT）メッセージを送信
						stream.Write(bytes, 0, bytes.Length);
					}
					// 切断（QUIT）メッセージを受信
					inputStr = string.Empty;
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
			}
			setStatusMessage(receive, result_date.Value);
			if (SettingInfo.Pop3Type == 1)// APOP
			{
				// APOP digest: lowercase hex MD5 of the timestamp, brackets included, followed by
				// the password; with timestamp "<abc.def>" and password "pw" the hashed text is
				// "<abc.def>pw".
				string password = CreateMD5AsStr(result_date.Groups[1].Value + pass);
				try
				{
					WriteStream(stream, "APOP " + user + " " + password + CRLF);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				try
				{
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				// A rejected APOP login ends the session through SendQuit, which sends QUIT and
				// closes the client.
				if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					setStatusMessage(receive, STRING_ERROR + inputStr);
					SendQuit(receive, stream, client, asciiencode, ref inputStr, ref bytes);
					return;
				}
			}
			else if (SettingInfo.Pop3Type == 0)//USER PASS
			{
				try
				{
					WriteStream(stream, "USER " + user + CRLF);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				try
				{
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				// A rejected user name sets result to -1, but the code still goes on to send PASS;
				// the PASS reply then decides whether the session continues.
				if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					setStatusMessage(receive, STRING_ERROR + inputStr);
					result = -1;
				}
			}

			// Passwordを送信し正常に受理されたかどうかを確認する
			if (SettingInfo.Pop3Type == 0)//USER PASS
			{
				try
				{
					WriteStream(stream, "PASS " + pass + CRLF);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				try
				{
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				// On a rejected password QUIT is sent, its reply read, and the client closed
				// before returning.
				if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					setStatusMessage(receive, STRING_ERROR + inputStr);
					try
					{// ストリームに書き込む
						if (stream.CanWrite)
						{
							// 切断（QUIT）メッセージをバイト配列に変換
							bytes = asciiencode.GetBytes(QUIT + CRLF);
							// 切断（QUIT）メッセージを送信
							stream.Write(bytes, 0, bytes.Length);
							// 切断（QUIT）メッセージを受信
							inputStr = "";
							inputStr = ReadStream(stream);
						}
						// 通信を切断
						client.Close();
					}
					catch (Exception error)
					{
						setStatusMessage(receive, ERROR + error.Message.ToString());
					}
					return;
				}
			}
			else if (SettingInfo.Pop3Type == 3)
			{
				try
				{
					WriteStream(stream, "LOGIN " + user + " " + pass + CRLF);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				try
				{
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					setStatusMessage(receive, STRING_ERROR + inputStr);
					result = -1;
				}
			}
			else if (SettingInfo.Pop3Type == 4)
			{
				try
				{
					WriteStream(stream, "AUTHENTICATE CRAM-MD5" + CRLF);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				try
				{
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					setStatusMessage(receive, STRING_ERROR + inputStr);
					result = -1;
				}
			}

			// STATでメール件数を取得する
			try
			{
				// STAT answers with the message count and total size, for example "+OK 3 5120".
				WriteStream(stream, "STAT" + CRLF);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
			// Outside any try: ReadStream catches its own errors and returns an empty string,
			// which then fails the +OK test below.
			inputStr = ReadStream(stream);
			if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
			{
				setStatusMessage(receive, inputStr.Split(' ')[1]);
				// Example: "+OK 3 5120\r\n" splits on spaces into "+OK", "3" and "5120\r\n", so
				// mailCount is 3. A count of 0 skips UIDL and RETR and goes straight to the finish
				// message and QUIT.
				int mailCount = int.Parse(inputStr.Split(' ')[1]);
				int newCountRetr = 0;
				if (mailCount > 0)
				{
					// UIDL取得
					try
					{
						WriteStream(stream, "UIDL" + CRLF);
					}
					catch (Exception error)
					{
						setStatusMessage(receive, ERROR + error.Message.ToString());
						return;
					}
					// UIDL is a multi-line reply, so ReadStreamsByte keeps reading until the
					// CRLF.CRLF terminator; the bytes are decoded as ASCII.
					string recv = ASCIIEncoding.ASCII.GetString(ReadStreamsByte(stream));
					setStatusMessage(receive, recv);
					// Splitting on LF leaves each line with its CR and adds pieces for the "+OK"
					// header, the closing "." and an empty tail; "+OK\r\n1 aaa\r\n2 bbb\r\n.\r\n"
					// gives five pieces, of which only "1 aaa\r" and "2 bbb\r" start with a
					// number.
					string[] lines = recv.Split('\n');
					ArrayList uidlArray = new ArrayList();
					// A reply without any line break gives a single piece and skips both the
					// delete and the receive loops.
					if (lines.Length > 1)
					{
						//意図しないリストを削除する為、全てのメールのユニークIDを取得する
						if (deleteUidl != null)
						{
							// Delete mode scans every UIDL line and sends DELE with the message
							// number of the one whose ID equals deleteUidl. In POP3 a DELE only
							// marks the message, and the server removes it when QUIT ends the
							// session, so QUIT follows the scan; MailKaiseki is not called in this
							// mode.
							try
							{
								for (int i = 0; i < lines.Length; i++)
								{
									string num = lines[i].Split(' ')[0].Trim();
									if (!string.IsNullOrEmpty(num))
									{
										// Trim removes the trailing CR before splitting, so "1
										// aaa\r" compares "aaa" with deleteUidl; a line with no
										// space, such as ".\r", fails the length check.
										if (lines[i].Trim().Split(' ').Length > 1 && lines[i].Trim().Split(' ')[1] == deleteUidl)
										{
											WriteStream(stream, "DELE " + num + CRLF);
											inputStr = ReadStream(stream);
											if (inputStr.StartsWith(PL_OK, StringComparison.Ordinal))
											{
												// result counts confirmed deletions downward from 0,
												// so one deleted message returns -1 to DeleteMail.
												result--;
												setStatusMessage(receive, "削除終了" + "\n" + deleteUidl);
											}
											// The bar is filled after each matching delete,
											// whether or not the server confirmed it.
											setMaxProgress(progress);
											Application.DoEvents();
										}
									}
								}
								if (stream.CanWrite)
								{
									// 切断（QUIT）メッセージをバイト配列に変換
									bytes = asciiencode.GetBytes(QUIT + CRLF);
									// 切断（QUIT）メッセージを送信
									stream.Write(bytes, 0, bytes.Length);
									// 切断（QUIT）メッセージを受信
									inputStr = "";
									inputStr = ReadStream(stream);
								}
								// 通信を切断
								client.Close();
							}
							catch (Exception error)
							{
								setStatusMessage(receive, ERROR + error.Message.ToString());
							}
							return;
						}
						setStatusMinimum(progress, 0);
						// The maximum is the number of split lines rather than the message count,
						// because the loop index i, which also covers the header and terminator
						// lines, is what the bar shows.
						setStatusMaximum(progress, lines.Length);

						try
						{
							for (int i = 0; i < lines.Length; i++)
							{
								// 新着メール1通ずつをユニークIDが未登録かを判定する
								bool saveFlg = false;
								// Before each line the status shows how many messages have been
								// saved so far.
								showReceiveCount(receive, progress, newCountRetr, lines, i);
								Application.DoEvents();
								// The first field must parse as an integer; the "+OK" header, the
								// "." terminator and the empty tail fail here and are skipped.
								string num = lines[i].Split(' ')[0].Trim();
								if (!string.IsNullOrEmpty(num))
								{
									int numNum;
									if (int.TryParse(num, out numNum))
									{
										// A message counts as known when its ID equals any ID from
										// the list file; the loop does not stop at the first
										// match.
										foreach (string recvuidl in uidls)
										{
											if (lines[i].Split(' ')[1].Trim() == recvuidl)
											{
												saveFlg = true;
											}
										}
										if (!saveFlg)
										{
											// 未登録なら全文取得し保存する
											// 保存処理後、新着メール件数に+1する
											WriteStream(stream, "RETR " + num + CRLF);
											// RETR replies are multi-line and read up to the
											// CRLF.CRLF terminator; ReadStreamsByte returns null
											// only after an exception, and such a message is
											// neither saved nor counted.
											byte[] data = ReadStreamsByte(stream);
											if (data != null)
											{
												// newCountRetr is both the temp file number and the
												// index of this ID in uidlArray, so M0.TXT pairs
												// with uidlArray[0]; MailKaiseki depends on that
												// pairing.
												SaveMail(newCountRetr, data);
												newCountRetr++;
												result++;
												uidlArray.Add(lines[i].Split(' ')[1].Trim());
											}
										}
									}
								}
							}
						}
						catch (Exception error)
						{
							setStatusMessage(receive, ERROR + error.Message.ToString());
							return;
						}
						//受信した新着メールの分割など処理を行う
						MailKaiseki(newCountRetr, uidlArray);
					}
				}
				setStatusMessage(receive, "受信終了" + "\n" + newCountRetr.ToString() + "通");
				setMaxProgress(progress);
				Application.DoEvents();
			}
			else
			{
				try
				{			// エラーメッセージを受け取る
					setStatusMessage(receive, STRING_ERROR + inputStr);
					// ストリームに書き込む
					if (stream.CanWrite)
					{
						// 切断（QUIT）メッセージをバイト配列に変換
						bytes = asciiencode.GetBytes(QUIT + CRLF);
						// 切断（QUIT）メッセージを送信
						stream.Write(bytes, 0, bytes.Length);
						// 切断（QUIT）メッセージを受信
						inputStr = "";
						inputStr = ReadStream(stream);
					}
					// 通信を切断
					client.Close();
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
				}
				return;
			}
			// Normal end of the session: QUIT is sent, its reply read, and the client closed.
			try
			{
				// ストリームに書き込む
				if (stream.CanWrite)
				{
					// 切断（QUIT）メッセージをバイト配列に変換
					bytes = asciiencode.GetBytes(QUIT + CRLF);
					// 切断（QUIT）メッセージを送信
					stream.Write(bytes, 0, bytes.Length);
					// 切断（QUIT）メッセージを受信
					inputStr = string.Empty;
					inputStr = ReadStream(stream);
				}
				// 通信を切断
				client.Close();
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
		}

		/// <summary>
		/// 受信件数を表示
		/// </summary>
		/// <param name="receive"></param>
		/// <param name="newjushin"></param>
		/// <param name="lines"></param>
		/// <param name="n"></param>
		private void showReceiveCount(object receive, object progress, int newjushin, string[] lines, int n)
		{
			// Shows saved-so-far over the number of reply lines, e.g. 2 saved out of 7 lines reads
			// "2 / 7" after the label, and moves the bar to the current line index n.
			setStatusMessage(receive, "受信中" + "\n" + newjushin.ToString() + " / " + lines.Length);
			setStatusProgress(progress, n);
		}

		/// <summary>
		/// サーバに切断メッセージを送信しソケットなどを閉じる
		/// </summary>
		/// <param name="receive">Lavelコントロールを受けるオブジェクト</param>
		/// <param name="stream">ReadStream(stream)で良い。ソケットを閉じる</param>
		/// <param name="client">COntollerの1行目で宣言しているのでその変数</param>
		/// <param name="asciiencode">Encoding asciiencode; asciiencode = Encoding.ASCII;</param>
		/// <param name="inputStr">string型なので、ref inputStr。省略不可。</param>
		/// <param name="bytes">byte[]型なので、ref bytes。省略不可。</param>
		private void SendQuit(object receive, NetworkStream stream, TcpClient client, Encoding asciiencode, ref string inputStr, ref byte[] bytes)
		{
			// QUIT is sent only while the stream is writable; the client is closed after a
			// successful exchange or when the stream cannot be written.
			if (stream.CanWrite)
			{
				// 切断（QUIT）メッセージをバイト配列に変換
				bytes = asciiencode.GetBytes(QUIT + CRLF);
				try
				{
					// 切断（QUIT）メッセージを送信
					stream.Write(bytes, 0, bytes.Length);
					// 切断（QUIT）メッセージを受信
					inputStr = string.Empty;
					inputStr = ReadStream(stream);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
			}
			client.Close();
		}

		/// <summary>
		/// IMAP4の受信と保存をして、
		/// エラーならエラーメッセージを表示してコネクションを切る。
		/// （さらなる処理が必要ならwhile等で次の処理を続ける）
		/// </summary>
		/// <param name="receive"></param>
		/// <param name="progress"></param>
		/// <param name="port"></param>
		/// <param name="hostName"></param>
		/// <param name="user"></param>
		/// <param name="pass"></param>
		/// <param name="uidls"></param>
		/// <param name="deleteUidl"></param>
		/// <param name="result"></param>
		private void IMAP4Connect(object receive, object progress, int port, string hostName, string user, string pass, ArrayList uidls, ArrayList imap4folders, string deleteUidl, byte[] body, ref int result)
		{
			// Plain-socket IMAP4 session. Commands are tagged with IMAPComCount through
			// IMAP4NUMSTRING, so a receive runs LOGIN or AUTHENTICATE 0001, LIST 0002, SELECT
			// 0003, FETCH 0004, one UID FETCH per new message from 0005 up, and LOGOUT. With body
			// set it appends to the sent folder instead; with deleteUidl set it flags and expunges
			// one message; otherwise it saves new messages and calls MailKaiseki.
			TcpClient client = new TcpClient();
			client.ReceiveTimeout = 2000;
			client.SendTimeout = 2000;
			client.Connect(hostName, port);
			NetworkStream stream;

			Encoding asciiencode;
			asciiencode = Encoding.ASCII;
			setStatusMessage(receive, "接続されました");

			Application.DoEvents();

			string inputStr = string.Empty;
			byte[] bytes = new byte[256];

			try
			{
				// ネットワーク ストリームを取得
				stream = client.GetStream();
				// 通信開始を示す応答を読み込む
				inputStr = ReadStreams(stream);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
			// Tag counter: imap4Login uses 1 as it stands, and most later commands increment it
			// before use, so the tag of each command is one higher than the one before.
			int IMAPComCount = 1;
			// The greeting must begin with "* OK"; anything else is shown as an error, logged out
			// and closed with result -1.
			if (!inputStr.StartsWith("* OK", StringComparison.Ordinal))
			{
				Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, inputStr);
				return;
			}

			setStatusMessage(receive, inputStr);

			// imap4Login returns true on failure, after it has already logged out and closed the
			// client, so returning is all that is left.
			bool err = imap4Login(receive, user, pass, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount);
			if (err)
			{
				return;
			}


			IMAPComCount++;
			// LIST with an empty reference and "*" asks for every mailbox name; the reply is read
			// with ReadStreams, which stops when no more bytes are pending.
			WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " LIST \"\" \"*\"" + CRLF);

			//IMAPのリストの取得
			string folders;
			string inputStrLIST;
			inputStrLIST = ReadStreams(stream);
			// The LIST reply is accepted if it contains the tagged OK or any untagged "* OK".
			if (inputStrLIST.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", System.StringComparison.Ordinal) >= 0 || inputStrLIST.IndexOf("* OK", StringComparison.Ordinal) >= 0)
			{
				string[] lists = inputStrLIST.Split('\n');

				// The folder list in SettingInfo is replaced on every connect, not merged with the
				// previous one.
				SettingInfo.Imap4List = new ArrayList();
				// Groups: 1 the parenthesised flags, 2 the hierarchy delimiter, 3 the mailbox
				// name, each either quoted or bare. For "* LIST (\HasNoChildren) "/" "Work"" group
				// 1 is "(\HasNoChildren)" and group 3 is "\"Work\"", stored as Work once the
				// quotes are trimmed.
				Regex r = new Regex("\\*\\sLIST\\s(\\((?:[^\\)])*\\))\\s(\"(?:[^\"]|\"\")*\"|[^\\s]*)\\s(\"(?:[^\"]|\"\")*\"|[^\\s]*)", RegexOptions.None);
				foreach (string listItem in lists)
				{
					Match m = r.Match(listItem.TrimEnd('\r'));
					// Mailboxes carrying the \Noselect flag, in any letter case, cannot be
					// selected and are left out of the list.
					if (m.Groups.Count > 2 && m.Groups[1].Value.IndexOf("noselect", StringComparison.OrdinalIgnoreCase) < 0)
					{
						SettingInfo.Imap4List.Add(m.Groups[3].Value.Trim().TrimEnd('"').TrimStart('"'));
					}
				}
			}

			IMAPComCount++;
			// The configured folder, or INBOX when the setting is empty.
			folders = GetImap4Folder();

			//メール送信
			if (body != null)
			{
				// Append mode: SELECT the sent folder (tag 0003 in the usual sequence), then
				// APPEND with the body length as a literal, so a 1200-byte body sends {1200}. The
				// server must answer with a "+ ready" or "+ OK" continuation before the raw bytes
				// are written; any other answer skips the body. The session then logs out and
				// returns without receiving.
				WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " SELECT \"" + SettingInfo.Imap4SentFolder + "\"" + CRLF);
				inputStr = ReadStreams(stream);

				if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0 || inputStr.IndexOf("* OK", StringComparison.Ordinal) >= 0)
				{
					IMAPComCount++;
					try
					{
						// The (\Seen) flag stores the copy as already read.
						WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " APPEND \"" + SettingInfo.Imap4SentFolder + "\" (\\Seen) {" + body.Length.ToString() + "}" + CRLF);
						inputStr = ReadStreams(stream);

						if (inputStr.StartsWith("+ ready", StringComparison.Ordinal) ||
						   inputStr.StartsWith("+ OK", StringComparison.Ordinal))
						{
							//メール本文を挿入
							WriteStream(stream, body);
							// The CRLF after the literal bytes ends the APPEND command line.
							WriteStream(stream, CRLF);
							inputStr = ReadStreams(stream);
						}
					}
					catch (Exception error)
					{
						setStatusMessage(receive, ERROR + error.Message.ToString());
						return;
					}
				}
				// ストリームに書き込む
				if (stream.CanWrite)
				{
					IMAPComCount++;
					// 切断（QUIT）メッセージをバイト配列に変換
					bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
					// 切断（QUIT）メッセージを送信
					stream.Write(bytes, 0, bytes.Length);
					// 切断（QUIT）メッセージを受信
					inputStr = ReadStream(stream);
				}
				// 通信を切断
				client.Close();
				return;
			}

			// The SELECT names INBOX in full, but afterwards INBOX becomes the empty string, which
			// is how MailKaiseki writes INBOX into field 4 of the list file, so the folder
			// comparison below lines up.
			WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " SELECT \"" + folders + "\"" + CRLF);
			if (folders == "INBOX")
			{
				folders = string.Empty;
			}
			inputStr = ReadStreams(stream);

			if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0 || inputStr.IndexOf("* OK", StringComparison.Ordinal) >= 0)
			{
				//受信メールをSELECTする
				IMAPComCount++;
				try
				{
					// Asks for the UID and size of every message in the folder, each answered as a
					// line like "* 574 FETCH (UID 587767 RFC822.SIZE 169167)".
					WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " FETCH 1:* (UID RFC822.SIZE)" + CRLF);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				// Reads until the tagged completion line appears, whether after the untagged lines
				// or, for an empty folder, as the first line.
				string recv = ReadStreamsList(stream, IMAPComCount.ToString(IMAP4NUMSTRING));
				//受信したメール件数を取得する
				int newCountList = 0;
				// Only a tagged OK counts; a NO or BAD skips straight to the finish message with 0
				// received.
				if (recv.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
				{
					string[] lines = recv.Split('\n');
					ArrayList uidlArray = new ArrayList();
					if (lines.Length > 1)
					{
						// Delete mode compares field 4 of each FETCH line with deleteUidl, sends
						// UID STORE +FLAGS (\Deleted) for a match, then EXPUNGE, which removes
						// flagged messages from the folder, and logs out.
						if (!string.IsNullOrEmpty(deleteUidl))
						{
							//削除するメール「のみ」を指定した処理
							try
							{
								for (int i = 0; i < lines.Length; i++)
								{
									// More than five space-separated fields is the minimum for
									// field 4, the UID, to exist.
									if (lines[i].Split(' ').Length > 5)
									{
										// For "* 574 FETCH (UID 587767 RFC822.SIZE 169167)" field
										// 4 is "587767".
										string uidNum = lines[i].Split(' ')[4].Trim().Trim(')');
										if (!string.IsNullOrEmpty(uidNum))
										{
											if (uidNum == deleteUidl)//Delete指定
											{
												WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " UID STORE " + deleteUidl + " +FLAGS (\\Deleted)" + CRLF);
												inputStr = ReadStreams(stream);
												if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
												{
													// result drops by one per confirmed flag, but the
													// Imap4LogOut overload called below then sets it to
													// -1, which is what DeleteMail returns on this path.
													result--;
													setStatusMessage(receive, "削除終了" + "\n" + deleteUidl);
												}
												//delete指定の場合は削除後１通なので、Max(1)を設定する
												setMaxProgress(progress);
												Application.DoEvents();
											}
										}
									}
								}
								if (stream.CanWrite)
								{
									IMAPComCount++;
									WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " EXPUNGE" + CRLF);
									inputStr = ReadStreams(stream);
									IMAPComCount++;
									Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount);
								}
								else
								{
									client.Close();
								}
							}
							catch (Exception error)
							{
								setStatusMessage(receive, ERROR + error.Message.ToString());
							}
							return;
						}
						//受信メールをフェッチする
						setStatusMinimum(progress, 0);
						setStatusMaximum(progress, lines.Length);
						try
						{
							for (int i = 0; i < lines.Length; i++)
							{
								bool saveFlg = false;
								showReceiveCount(receive, progress, newCountList, lines, i);
								Application.DoEvents();
								//* 574 FETCH (UID 587767 RFC822.SIZE 169167)
								if (lines[i].Length < 2)
								{
									// A line under two characters, such as the empty piece after
									// the final LF, ends the scan.
									break;
								}
								// Field 1 is the message sequence number; the tagged line "0004 OK
								// ..." has "OK" there, fails TryParse and is skipped.
								string num = lines[i].Split(' ')[1].Trim();
								//行頭ナンバーが同じなら、受信データなので、
								if (!string.IsNullOrEmpty(num))
								{
									int numNum;
									if (int.TryParse(num, out numNum))
									{
										string uidNum = lines[i].Split(' ')[4].Trim().Trim(')');
										// A message is known only if the same index in both lists
										// matches the UID and the current folder, so the same UID
										// stored for another folder is still fetched.
										for (int fImap4 = 0; fImap4 < uidls.Count; fImap4++)
										{
											if (uidNum == (string)uidls[fImap4] && folders == (string)imap4folders[fImap4])
											{
												saveFlg = true;
											}
										}
										if (!saveFlg)
										{
											//取り込んでいない場合
											IMAPComCount++;
											// UID FETCH with RFC822 asks for the full raw message
											// under a fresh tag, and the reader waits for that
											// tag's completion line.
											WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " UID FETCH " + uidNum + " (RFC822)" + CRLF);
											byte[] data = ReadStreamsByteImap4(stream, IMAPComCount.ToString(IMAP4NUMSTRING));

											if (data != null)
											{
												// Field 6 is the RFC822.SIZE value, "169167)\r"
												// trimmed to "169167"; SaveMailImap4 uses it to cap
												// how many bytes it copies.
												string mailSize = lines[i].Split(' ')[6].Trim().Trim(')');
												SaveMailImap4(newCountList, data, mailSize);
												newCountList++;
												result++;
												uidlArray.Add(lines[i].Split(' ')[4].Trim().Trim(')'));
											}
										}
									}
								}
							}
						}
						catch (Exception error)
						{
							setStatusMessage(receive, ERROR + error.Message.ToString());
							return;
						}
						//受信した新着メールの分割など処理を行う
						MailKaiseki(newCountList, uidlArray);
					}
				}
				// The finish message reports only messages saved in this run; known ones are not
				// counted.
				setStatusMessage(receive, "受信終了" + "\n" + newCountList.ToString() + "通");
				setMaxProgress(progress);
				Application.DoEvents();
			}
			else
			{
				try
				{// エラーメッセージを受け取る
					Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, inputStr);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
				}
				return;
			}
			try
			{
				// ストリームに書き込む
				if (stream.CanWrite)
				{
					IMAPComCount++;
					// 切断（QUIT）メッセージをバイト配列に変換
					bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
					// 切断（QUIT）メッセージを送信
					stream.Write(bytes, 0, bytes.Length);
					// 切断（QUIT）メッセージを受信
					inputStr = "";
					inputStr = ReadStream(stream);
				}
				// 通信を切断
				client.Close();
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
		}

		private bool imap4Login(object receive, string user, string pass, ref int result, NetworkStream stream, TcpClient client, Encoding asciiencode, ref string inputStr, ref byte[] bytes, ref int IMAPComCount)
		{
			// Authenticates with the current tag and returns true on failure; every failure path
			// has already logged out and closed the client.
			bool err = false;
			// USERとPASSを送信し正常に受理されたかどうかを確認する
			if (SettingInfo.Pop3Type == 3)//LOGIN
			{
				WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGIN " + user + " " + pass + CRLF);
				// Passwordを送信し正常に受理されたかどうかを確認する

				inputStr = ReadStreams(stream);
				// LOGIN needs the reply to start with the tagged OK, so untagged lines ahead of it
				// count as a failure.
				if (inputStr.StartsWith(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal))
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, inputStr);
					err = true;
				}
			}
			else
			{
				WriteStream(stream, IMAPComCount.ToString(IMAP4NUMSTRING) + " AUTHENTICATE CRAM-MD5" + CRLF);
				// Passwordを送信し正常に受理されたかどうかを確認する
				string authStr = ReadStreams(stream);
				// Only a "+" continuation carries the challenge; a tagged NO or BAD refuses it.
				if (!authStr.StartsWith("+", StringComparison.Ordinal))
				{
					Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, authStr);
					err = true;
				}
				else
				{

					// Drops the two-character "+ " prefix; the trailing LF and then CR are
					// trimmed, so "+ XYZ\r\n" leaves "XYZ" for base64 decoding.
					string base64 = authStr.Substring(2, authStr.Length - 2);

					byte[] from = Convert.FromBase64String(base64.Trim('\n').Trim('\r'));

					// The answer is base64 of the user name, a space, and the lowercase hex
					// HMAC-MD5 of the challenge bytes.
					string tempstr = CramMD5(from, user, pass);

					WriteStream(stream, tempstr + CRLF);
					string authResult = ReadStreams(stream);
					// Here the tagged OK may appear anywhere in the reply; the success message
					// shows authStr, the challenge line.
					if (authResult.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
					{
						setStatusMessage(receive, STRING_SUCCESS + authStr);
					}
					else
					{
						Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, authResult);
						err = true;
					}
				}
			}

			return err;
		}

		private static string GetImap4Folder()
		{
			// MailKaiseki makes the same choice, so both sides agree on which folder counts as
			// INBOX.
			string folders = string.IsNullOrEmpty(SettingInfo.Imap4Folder) ? "INBOX" : SettingInfo.Imap4Folder;
			return folders;
		}

		private void Imap4LogOut(object receive, ref int result, NetworkStream stream, TcpClient client, Encoding asciiencode, ref string inputStr, ref byte[] bytes, ref int IMAPComCount, string errorMessage)
		{
			// Error exit shared by the plain IMAP paths: the message is shown, result becomes -1,
			// and while the stream is writable LOGOUT goes out with the next tag and its reply is
			// read before the client is closed.
			setStatusMessage(receive, STRING_ERROR + errorMessage);
			result = -1;

			if (stream.CanWrite)
			{
				IMAPComCount++;
				bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
				stream.Write(bytes, 0, bytes.Length);
				inputStr = string.Empty;
				inputStr = ReadStreams(stream);
			}
			client.Close();
		}

		private void Imap4LogOut(object receive, ref int result, NetworkStream stream, TcpClient client, Encoding asciiencode, ref string inputStr, ref byte[] bytes, ref int IMAPComCount)
		{
			// Same steps as the other overload but shows nothing; result still becomes -1,
			// including after a successful delete.
			result = -1;

			if (stream.CanWrite)
			{
				IMAPComCount++;
				bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
				stream.Write(bytes, 0, bytes.Length);
				inputStr = string.Empty;
				inputStr = ReadStreams(stream);
			}
			client.Close();
		}

		private void Imap4SSLLogOut(object receive, ref int result, SslStream stream, NetworkStream nstream, TcpClient client, Encoding asciiencode, ref string inputStr, ref byte[] bytes, ref int IMAPComCount, string errorMessage)
		{
			// TLS counterpart: writability is checked on the SslStream and LOGOUT is written
			// through it before the client is closed.
			setStatusMessage(receive, STRING_ERROR + errorMessage);
			result = -1;

			if (stream.CanWrite)
			{
				IMAPComCount++;
				bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
				stream.Write(bytes, 0, bytes.Length);
				inputStr = string.Empty;
				inputStr = ReadStreams(nstream);
			}
			client.Close();
		}

		private void IMAP4SSLConnect(object receive, object progress, int port, string hostName, string user, string pass, ArrayList uidls, ArrayList imap4folders, string deleteUidl, byte[] body, ref int result)
		{
			// IMAP4 over TLS with the same command sequence, tag numbering and three modes as
			// IMAP4Connect. Reads go through the SslStream, while DataAvailable on the underlying
			// NetworkStream decides when a reply looks complete. result is reset to 0 first.
			result = 0;
			// This constructor connects at once; a failure throws SocketException, which the
			// public caller catches.
			System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(hostName, port);
			RemoteCertificateValidationCallback certValidation = new RemoteCertificateValidationCallback(OnCertificateValidation);

			// ネットワーク ストリームを取得
			NetworkStream nstream = client.GetStream();

			// Passing false closes the network stream together with the SslStream; certValidation
			// decides whether the server certificate is accepted.
			SslStream sslStream = new SslStream(nstream, false, certValidation);

			// Five-second read and write timeouts for the TLS stream.
			sslStream.ReadTimeout = 5000;
			sslStream.WriteTimeout = 5000;

			try
			{
				// The host name is what the server certificate is matched against; a rejection by
				// OnCertificateValidation throws here and is shown as an error.
				sslStream.AuthenticateAsClient(hostName);
				if (!sslStream.IsAuthenticated)
				{
					if (sslStream != null)
					{
						sslStream.Close();
					}
					return;
				}
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}

			Encoding asciiencode;
			asciiencode = Encoding.ASCII;
			setStatusMessage(receive, "接続されました");

			Application.DoEvents();

			string inputStr = string.Empty;
			byte[] bytes = new byte[256];
			int getSize;
			string res;

			try
			{
				// The greeting is taken from a single Read of up to 256 bytes.
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				res = asciiencode.GetString(bytes, 0, getSize);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
			int IMAPComCount = 1;
			if (!res.StartsWith("* OK", StringComparison.Ordinal))
			{
				Imap4LogOut(receive, ref result, nstream, client, asciiencode, ref res, ref bytes, ref IMAPComCount, inputStr);
				return;
			}

			setStatusMessage(receive, inputStr);

			bool err = imap4SSLLogin(receive, user, pass, ref result, client, nstream, sslStream, asciiencode, ref inputStr, ref bytes, ref getSize, ref IMAPComCount);
			if (err)
			{
				return;
			}
			IMAPComCount++;
			sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LIST \"\" \"*\"" + CRLF));
			// The pause lets more of the LIST reply arrive, because ReadStreamsSSL stops as soon
			// as the network stream has nothing pending.
			System.Threading.Thread.Sleep(1000);

			//IMAPのリストの取得
			string folders;
			string inputStrLIST = ReadStreamsSSL(sslStream, nstream);
			if (inputStrLIST.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", System.StringComparison.Ordinal) >= 0 || inputStrLIST.IndexOf("* OK", StringComparison.Ordinal) >= 0)
			{
				string[] lists = inputStrLIST.Split('\n');

				SettingInfo.Imap4List = new ArrayList();
				Regex r = new Regex("\\*\\sLIST\\s(\\((?:[^\\)])*\\))\\s(\"(?:[^\"]|\"\")*\"|[^\\s]*)\\s(\"(?:[^\"]|\"\")*\"|[^\\s]*)", RegexOptions.None);
				foreach (string listItem in lists)
				{
					Match m = r.Match(listItem.TrimEnd('\r'));
					if (m.Groups.Count > 2 && m.Groups[1].Value.IndexOf("noselect", StringComparison.OrdinalIgnoreCase) < 0)
					{
						SettingInfo.Imap4List.Add(m.Groups[3].Value.Trim().TrimEnd('"').TrimStart('"'));
					}
				}
			}

			IMAPComCount++;
			folders = GetImap4Folder();

			//メール送信
			if (body != null)
			{
				// Append mode over TLS follows the plain path: SELECT, APPEND with a literal, body
				// after a continuation, then LOGOUT.
				sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " SELECT \"" + SettingInfo.Imap4SentFolder + "\"" + CRLF));
				inputStr = ReadStreamsSSL(sslStream, nstream);

				if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0 || inputStr.IndexOf("* OK", StringComparison.Ordinal) >= 0)
				{
					IMAPComCount++;
					try
					{
						sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " APPEND \"" + SettingInfo.Imap4SentFolder + "\" (\\Seen) {" + body.Length.ToString() + "}" + CRLF));
						inputStr = ReadStreamsSSL(sslStream, nstream);

						if (inputStr.StartsWith("+ ready", StringComparison.Ordinal) ||
						   inputStr.StartsWith("+ OK", StringComparison.Ordinal))
						{
							//メール本文を挿入
							sslStream.Write(body);
							sslStream.Write(asciiencode.GetBytes(CRLF));
							inputStr = ReadStreamsSSL(sslStream, nstream);
						}
					}
					catch (Exception error)
					{
						setStatusMessage(receive, ERROR + error.Message.ToString());
						return;
					}
				}
				// ストリームに書き込む
				if (nstream.CanWrite)
				{
					IMAPComCount++;
					// 切断（QUIT）メッセージをバイト配列に変換
					bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
					// 切断（QUIT）メッセージを送信
					sslStream.Write(bytes, 0, bytes.Length);
					// 切断（QUIT）メッセージを受信
					inputStr = ReadStreamsSSL(sslStream, nstream);
				}
				// 通信を切断
				client.Close();
				return;
			}

			// Same INBOX-to-empty mapping as the plain path, so the folder comparison matches
			// field 4 of the list file.
			sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " SELECT \"" + folders + "\"" + CRLF));
			if (folders == "INBOX")
			{
				folders = string.Empty;
			}
			inputStr = ReadStreamsSSL(sslStream, nstream);

			if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0 || inputStr.IndexOf("* OK", StringComparison.Ordinal) >= 0)
			{
				//受信メールをSELECTする
				IMAPComCount++;
				try
				{
					sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " FETCH 1:* (UID RFC822.SIZE)" + CRLF));
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				// Reads until the completion line carrying the FETCH tag.
				string recv = ReadStreamsSSLList(sslStream, nstream, IMAPComCount.ToString(IMAP4NUMSTRING));
				//受信したメール件数を取得する

				int newCountList = 0;
				if (recv.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
				{
					string[] lines = recv.Split('\n');

					ArrayList uidlArray = new ArrayList();
					if (lines.Length > 1)
					{
						if (!string.IsNullOrEmpty(deleteUidl))
						{
							//削除するメール「のみ」を指定した処理
							try
							{
								for (int i = 0; i < lines.Length; i++)
								{
									if (lines[i].Split(' ').Length > 5)
									{
										string uidNum = lines[i].Split(' ')[4].Trim().Trim(')');
										if (!string.IsNullOrEmpty(uidNum))
										{
											if (uidNum == deleteUidl)//Delete指定
											{
												sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " UID STORE " + deleteUidl + " +FLAGS (\\Deleted)" + CRLF));
												bytes = new byte[256];

												inputStr = ReadStreamsSSL(sslStream, nstream);
												if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
												{
													result--;
													setStatusMessage(receive, "削除終了" + "\n" + deleteUidl);
												}
												//delete指定の場合は削除後１通なので、Max(1)を設定する
												setMaxProgress(progress);
												Application.DoEvents();
											}
										}
									}
								}
								if (nstream.CanWrite)
								{
									IMAPComCount++;
									sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " EXPUNGE" + CRLF));
									inputStr = ReadStreamsSSL(sslStream, nstream);
									IMAPComCount++;
									// LOGOUT is written inline here rather than through
									// Imap4LogOut, so result keeps the count of confirmed flags
									// below zero.
									sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF));
									inputStr = ReadStreamsSSL(sslStream, nstream);
									client.Close();
								}
								else
								{
									client.Close();
								}
							}
							catch (Exception error)
							{
								setStatusMessage(receive, ERROR + error.Message.ToString());
							}
							return;
						}
						//受信メールをフェッチする
						setStatusMinimum(progress, 0);
						setStatusMaximum(progress, lines.Length);
						try
						{
							for (int i = 0; i < lines.Length; i++)
							{
								//新着メール1通ずつをユニークIDが未登録かを判定する
								bool saveFlg = false;

								showReceiveCount(receive, progress, newCountList, lines, i);
								Application.DoEvents();
								//* 929 FETCH (UID 11265 RFC822.SIZE 3401)
								if (lines[i].Length < 2)
								{
									break;
								}
								string num = lines[i].Split(' ')[1].Trim();
								//行頭ナンバーが同じなら、受信データなので、
								if (!string.IsNullOrEmpty(num))
								{
									int numNum;
									if (int.TryParse(num, out numNum))
									{
										string uidNum = lines[i].Split(' ')[4].Trim().Trim(')');
										for (int fImap4 = 0; fImap4 < uidls.Count; fImap4++)
										{
											if (uidNum == (string)uidls[fImap4] && folders == (string)imap4folders[fImap4])
											{
												saveFlg = true;
											}
										}
										if (!saveFlg)
										{
											//取り込んでいない場合
											IMAPComCount++;
											string mailSize = lines[i].Split(' ')[6].Trim().Trim(')');
											sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " UID FETCH " + uidNum + " (RFC822)" + CRLF));

											// Returns null if the connection closes before the
											// tagged line or any error occurs, and such a message
											// is not saved.
											byte[] data = ReadStreamsByteImap4SSL(sslStream, nstream, IMAPComCount.ToString(IMAP4NUMSTRING));

											if (data != null)
											{
												SaveMailImap4(newCountList, data, mailSize);
												newCountList++;
												result++;
												uidlArray.Add(lines[i].Split(' ')[4].Trim().Trim(')'));
											}
										}
									}
								}
							}
						}
						catch (Exception error)
						{
							setStatusMessage(receive, ERROR + error.Message.ToString());
							return;
						}
						//受信した新着メールの分割など処理を行う
						MailKaiseki(newCountList, uidlArray);
					}
				}
				setStatusMessage(receive, "受信終了" + "\n" + newCountList.ToString() + "通");
				setMaxProgress(progress);
				Application.DoEvents();
			}
			else
			{
				try
				{// エラーメッセージを受け取る
					Imap4SSLLogOut(receive, ref result, sslStream, nstream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, inputStr);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
				}
				return;
			}
			try
			{
				// ストリームに書き込む
				if (nstream.CanWrite)
				{
					IMAPComCount++;
					// 切断（QUIT）メッセージをバイト配列に変換
					bytes = asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGOUT" + CRLF);
					// 切断（QUIT）メッセージを送信
					sslStream.Write(bytes, 0, bytes.Length);
					// 切断（QUIT）メッセージを受信
					inputStr = "";
					inputStr = ReadStreamsSSL(sslStream, nstream);
				}
				// 通信を切断
				client.Close();
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
		}

		private bool imap4SSLLogin(object receive, string user, string pass, ref int result, TcpClient client, NetworkStream stream, SslStream sslStream, Encoding asciiencode, ref string inputStr, ref byte[] bytes, ref int getSize, ref int IMAPComCount)
		{
			// TLS counterpart of imap4Login: each reply is one Read of up to 256 bytes, and LOGIN
			// succeeds when the tagged OK appears anywhere in it. Returns true on failure.
			bool err = false;
			// USERとPASSを送信し正常に受理されたかどうかを確認する
			if (SettingInfo.Pop3Type == 5)//LOGIN
			{
				sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " LOGIN " + user + " " + pass + CRLF));
				// Passwordを送信し正常に受理されたかどうかを確認する
				bytes = new byte[256];
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				inputStr = asciiencode.GetString(bytes, 0, getSize);

				if (inputStr.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
				{
					setStatusMessage(receive, STRING_SUCCESS + inputStr);
				}
				else
				{
					Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, inputStr);
					err = true;
				}
			}
			else
			{
				sslStream.Write(asciiencode.GetBytes(IMAPComCount.ToString(IMAP4NUMSTRING) + " AUTHENTICATE CRAM-MD5" + CRLF));
				// Passwordを送信し正常に受理されたかどうかを確認する
				bytes = new byte[256];
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				string authStr = asciiencode.GetString(bytes, 0, getSize);

				if (!authStr.StartsWith("+", StringComparison.Ordinal))
				{
					Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, authStr);
					err = true;
				}
				else
				{

					// Same "+ " stripping and trimming as the plain path before base64 decoding.
					string base64 = authStr.Substring(2, authStr.Length - 2);

					byte[] from = Convert.FromBase64String(base64.Trim('\n').Trim('\r'));

					string tempstr = CramMD5(from, user, pass);

					sslStream.Write(asciiencode.GetBytes(tempstr + CRLF));
					// Passwordを送信し正常に受理されたかどうかを確認する
					bytes = new byte[256];
					getSize = sslStream.Read(bytes, 0, bytes.Length);
					string authResult = asciiencode.GetString(bytes, 0, getSize);
					if (authResult.IndexOf(IMAPComCount.ToString(IMAP4NUMSTRING) + " OK", StringComparison.Ordinal) >= 0)
					{
						setStatusMessage(receive, STRING_SUCCESS + authStr);
					}
					else
					{
						Imap4LogOut(receive, ref result, stream, client, asciiencode, ref inputStr, ref bytes, ref IMAPComCount, authResult);
						err = true;
					}
				}
			}

			return err;
		}

		/// <summary>
		/// （一連の処理の流れを見て、エラー対処を記載）
		/// POP3の受信と保存をして、
		/// エラーならエラーメッセージを表示してコネクションを切る。
		/// （さらなる処理が必要ならwhile等で次の処理を続ける）
		/// </summary>
		/// <param name="receive"></param>
		/// <param name="progress"></param>
		/// <param name="port"></param>
		/// <param name="hostName"></param>
		/// <param name="user"></param>
		/// <param name="pass"></param>
		/// <param name="uidlArray"></param>
		/// <param name="deleteUidl"></param>
		/// <param name="result"></param>
		private void SSLConnect(object receive, object progress, int port, string hostName, string user, string pass, ArrayList uidlArray, string deleteUidl, ref int result)
		{
			// POP3 over TLS using USER and PASS: greeting, USER, PASS, STAT, UIDL, then the same
			// delete or receive loops as POP3Connect, closing with QUIT through QuitServerSSL.
			// result is reset to 0 first.
			result = 0;
			System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient(hostName, port);
			RemoteCertificateValidationCallback certValidation = new RemoteCertificateValidationCallback(OnCertificateValidation);

			// ネットワーク ストリームを取得
			NetworkStream nstream = client.GetStream();

			SslStream sslStream = new SslStream(nstream, false, certValidation);

			sslStream.ReadTimeout = 5000;
			sslStream.WriteTimeout = 5000;
			try
			{
				sslStream.AuthenticateAsClient(hostName);
				if (!sslStream.IsAuthenticated)
				{
					if (sslStream != null)
					{
						sslStream.Close();
					}
					return;
				}
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
			Encoding asciiencode;
			asciiencode = Encoding.ASCII;
			setStatusMessage(receive, "接続されました");

			Application.DoEvents();

			byte[] bytes = new byte[256];
			int getSize;
			string res;


			try
			{
				// The greeting and USER replies are read but not checked; only the PASS reply,
				// left in res, decides whether login succeeded. Each reply is one Read of at most
				// 256 bytes.
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				res = asciiencode.GetString(bytes, 0, getSize);
				sslStream.Write(asciiencode.GetBytes("USER " + user + CRLF));
				bytes = new byte[256];
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				res = asciiencode.GetString(bytes, 0, getSize);
				sslStream.Write(asciiencode.GetBytes("PASS " + pass + CRLF));
				bytes = new byte[256];
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				res = asciiencode.GetString(bytes, 0, getSize);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
			if (res.StartsWith(PL_OK, StringComparison.Ordinal))
			{
				setStatusMessage(receive, STRING_SUCCESS + res);
			}
			else
			{
				setStatusMessage(receive, STRING_ERROR + res);
				// A rejected password sends QUIT and closes the TLS stream, leaving result at 0.
				QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
				return;
			}

			try
			{
				sslStream.Write(asciiencode.GetBytes("STAT" + CRLF));
				bytes = new byte[256];
				getSize = sslStream.Read(bytes, 0, bytes.Length);
				res = asciiencode.GetString(bytes, 0, getSize);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}
			if (res.StartsWith(PL_OK, StringComparison.Ordinal))
			{
				setStatusMessage(receive, STRING_SUCCESS + res);
			}
			else
			{
				setStatusMessage(receive, STRING_ERROR + res);
				try
				{
					QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				return;
			}

			if (res.StartsWith(PL_OK, StringComparison.Ordinal))
			{
				setStatusMessage(receive, res.Split(' ')[1]);
				// Example: "+OK 3 5120\r\n" gives mailCount 3; with 0 the UIDL step is skipped.
				int mailCount = int.Parse(res.Split(' ')[1]);
				int newCountRetr = 0;
				if (mailCount > 0)
				{
					try
					{
						// UIDL取得
						sslStream.Write(asciiencode.GetBytes("UIDL" + CRLF));
						bytes = new byte[256];
						// Read until CRLF.CRLF; a null result from an early close or error makes
						// Encoding.GetString throw ArgumentNullException, which the catch below
						// reports.
						res = asciiencode.GetString(ReadStreamsByteSSL(sslStream, nstream));
					}
					catch (Exception error)
					{
						setStatusMessage(receive, ERROR + error.Message.ToString());
						return;
					}
					string[] lines = res.Split('\n');
					ArrayList uidlArray2 = new ArrayList();
					if (lines.Length > 1)
					{
						if (deleteUidl != null)
						{
							//意図しないリストを削除する為、全てのメールのユニークIDを取得する
							try
							{
								for (int i = 0; i < lines.Length; i++)
								{
									string num = lines[i].Split(' ')[0].Trim();
									if (!string.IsNullOrEmpty(num))
									{
										if (lines[i].Trim().Split(' ').Length > 1 && lines[i].Trim().Split(' ')[1] == deleteUidl)
										{
											// Each DELE reply is taken from a single Read; the
											// matching DELE is committed by the QUIT that follows
											// the scan.
											sslStream.Write(asciiencode.GetBytes("DELE " + num + CRLF));
											bytes = new byte[256];
											getSize = sslStream.Read(bytes, 0, bytes.Length);
											res = asciiencode.GetString(bytes, 0, getSize);
											if (res.StartsWith(PL_OK, StringComparison.Ordinal))
											{
												setStatusMessage(receive, "削除終了" + "\n" + deleteUidl);
												result--;
											}
											setMaxProgress(progress);
											Application.DoEvents();
										}
									}
								}
								// QUITを送信し切断する
								QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
							}
							catch (Exception error)
							{
								// QUITを送信し切断する
								QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
								setStatusMessage(receive, ERROR + error.Message.ToString());
								return;
							}
							return;
						}
						setStatusMinimum(progress, 0);
						setStatusMaximum(progress, lines.Length);
						// The scan has no try of its own; the RETR step below has one that sends
						// QUIT and ends the run on error.
						for (int i = 0; i < lines.Length; i++)
						{
							bool saveFlg = false;
							showReceiveCount(receive, progress, newCountRetr, lines, i);
							Application.DoEvents();
							string num = lines[i].Split(' ')[0].Trim();
							if (!string.IsNullOrEmpty(num))
							{
								int numNum;
								if (int.TryParse(num, out numNum))
								{
									// uidlArray here is the known-ID list from the file, while the
									// IDs of newly saved messages go into uidlArray2.
									foreach (string recvuidl in uidlArray)
									{
										if (lines[i].Split(' ')[1].Trim() == recvuidl)
										{
											saveFlg = true;
										}
									}
									if (!saveFlg)
									{
										// 未受信メールなら取得する
										try
										{
											sslStream.Write(asciiencode.GetBytes("RETR " + num + CRLF));
											bytes = new byte[256];
											// ReadStreamsByteSSL returns null on an early close or
											// error, and such a message is skipped; an exception
											// from Write instead reaches the catch, which sends
											// QUIT and returns without MailKaiseki.
											byte[] data = ReadStreamsByteSSL(sslStream, nstream);
											if (data != null)
											{
												SaveMail(newCountRetr, data);
												newCountRetr++;
												result++;
												uidlArray2.Add(lines[i].Split(' ')[1].Trim());
											}
										}
										catch (Exception error)
										{
											QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
											setStatusMessage(receive, ERROR + error.Message.ToString());
											return;
										}
									}
								}
							}
						}
						//受信した新着メールの分割など処理を行う
						MailKaiseki(newCountRetr, uidlArray2);
					}
				}
				setStatusMessage(receive, "受信終了" + "\n" + newCountRetr.ToString() + "通");
				setMaxProgress(progress);
				Application.DoEvents();
			}
			else
			{
				try
				{// QUITを送信し切断する
					QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
				}
				catch (Exception error)
				{
					setStatusMessage(receive, ERROR + error.Message.ToString());
					return;
				}
				return;
			}
			try
			{
				// QUITを送信し切断する
				QuitServerSSL(sslStream, asciiencode, ref bytes, ref getSize, ref res);
			}
			catch (Exception error)
			{
				setStatusMessage(receive, ERROR + error.Message.ToString());
				return;
			}

		}

		private void QuitServerSSL(SslStream sslStream, Encoding asciiencode, ref byte[] bytes, ref int getSize, ref string res)
		{
			// Sends QUIT and reads one reply when the stream allows, then closes the SslStream,
			// which also closes the network stream because it was created with
			// leaveInnerStreamOpen false.
			if (sslStream != null)
			{
				if (sslStream.CanWrite)
				{
					sslStream.Write(asciiencode.GetBytes(QUIT + CRLF));
					if (sslStream.CanRead)
					{
						bytes = new byte[256];
						getSize = sslStream.Read(bytes, 0, bytes.Length);
						res = asciiencode.GetString(bytes, 0, getSize);
					}
				}
				sslStream.Close();
			}
		}

		/// <summary>
		/// 受信した新着メールの分割など処理を行う
		/// １通ずつの分割、メールデータのフォルダ訂正、
		/// メール一覧メモ帳の作成
		/// </summary>
		private void MailKaiseki(int mailCount, ArrayList uidlArray)
		{
			// Handles the mailCount messages just saved as tmp M0.TXT to M{mailCount-1}.TXT: each
			// gets the next SettingInfo.mailsosu number, its headers are parsed, it is copied into
			// the messages folder under that number, and a list line is built. All lines are
			// appended to maillist.txt in one write at the end. Zero or fewer messages returns at
			// once.
			if (mailCount < 1)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			byte[] maildata;
			string sfield;
			string myMessageID;
			// INBOX or no folder puts files straight into messages and leaves field 4 empty; any
			// other folder puts them in a subfolder named by SettingInfo.Imap4FolderLocal, created
			// if absent, while field 4 holds the server folder name.
			string targetFolder = GetImap4Folder();
			string lastFolder;
			if (string.IsNullOrEmpty(targetFolder) || targetFolder == "INBOX")
			{
				targetFolder = string.Empty;
				lastFolder = targetFolder;

			}
			else
			{
				lastFolder = SettingInfo.Imap4FolderLocal + SEPARATOR;
				if (!Directory.Exists(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + lastFolder))
				{
					Directory.CreateDirectory(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + lastFolder);
				}
			}

			// Each pass reads tmp M{k}.TXT, parses its header block, copies it with overwrite to
			// the messages folder as M{mailsosu}.TXT and adds one line to sb.
			for (int mailFileNum = 0; mailFileNum < mailCount; mailFileNum++)
			{
				// The counter is raised before use, so if it stood at 56 the first message becomes
				// M57.TXT.
				SettingInfo.mailsosu++;
				try
				{
					// A temp file that cannot be read is rethrown, ending the method before
					// SaveSette and the list write.
					maildata = File.ReadAllBytes(PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + MAIL_PREFIX + mailFileNum.ToString() + MAIL_SUFFIX);
				}
				catch (Exception)
				{
					throw;
				}

				//初期化
				int next = 0;
				// All header values restart empty for each message, so a header absent from one
				// mail never carries over from the previous one.
				sfield = string.Empty;
				string mailFromstr = string.Empty;
				string mailSubjectstr = string.Empty;
				string mailDate = string.Empty;
				string mailMessageID = string.Empty;
				// uidlArray must hold at least mailCount entries in temp-file order; entry k is
				// the server ID for M{k}.TXT and ends up in field 6.
				myMessageID = uidlArray[mailFileNum] as string;
				string mailLayout = string.Empty;
				// tMail, fMail and layoutmail mark that the last header was Subject, From or
				// Content-Type, so a following line that starts with a space or tab is folded into
				// it.
				bool tMail = false;
				bool fMail = false;
				bool layoutmail = false;

				while (true)
				{
					// Remembers which byte ended the current line, LF or CR, for the LF skip at
					// the bottom of the loop.
					byte CR_LF = 10;//\n

					// Lines are found by byte search from next for the first LF and the first CR.
					// If either is absent, or found at index 0, header parsing stops, so a file
					// with no CR at all yields no header fields.
					int cr_lf = Array.IndexOf(maildata, (byte)10, next);
					int cr = Array.IndexOf(maildata, (byte)13, next);
					// Latin-1 maps bytes 0 to 255 one to one, so header names compare as text
					// whatever charset the values use.
					Encoding enc = Encoding.GetEncoding("ISO-8859-1");
					if (cr_lf < 1 || cr < 1)
					{
						break;
					}
					//終了位置を見つける；\r\n or \n
					// 終了位置が \r\n でないとき
					int end;
					// The earlier of the two bytes ends the line: an LF before any CR gives a
					// bare-LF line; otherwise the line ends at the CR and a following LF is
					// skipped further down. Example: "Subject: Hi\r\nFrom: x\r\n\r\n" gives
					// "Subject: Hi", then "From: x", then an empty line that ends the headers.
					if (cr_lf >= 1 && cr_lf < cr)
					{
						end = cr_lf;
						CR_LF = 10;
					}
					else
					{
						end = cr;
						CR_LF = 13;
					}

					//行位置が見つかったら、処理にとりかかる
					if (end - next > 0)
					{
						// データを１行取り出す
						byte[] mailString = new byte[(end - next)];

						// データを１行コピーする
						System.Buffer.BlockCopy(maildata, next, mailString, 0, (end - next));
						// メールの先頭と繋げる箇所はここから
						if (tMail)
						{
							// 先頭がスペースかタブかチェック
							if ((mailString[0] == 0x20) || (mailString[0] == 0x09))
							{
								// スペースとタブを除いた部分を抜き出す

								byte[] mailString2 = new byte[(end - next - 1)];

								// Subject continuation: the single leading space or tab is dropped
								// and the rest is passed to mimedec.DecodeHeaderText and appended.
								System.Buffer.BlockCopy(mailString, 1, mailString2, 0, ((end - next) - 1));
								mailSubjectstr += mimedec.DecodeHeaderText(mailString2).Replace('\t', ' ').TrimStart(' ');

							}
							else
							{
								// メールの件名の分割終了
								tMail = false;
							}
						}
						if (fMail)
						{
							if ((mailString[0] == 0x20) || (mailString[0] == 0x09))
							{
								// スペースとタブを除いた部分を抜き出す
								byte[] mailString2 = new byte[(end - next - 1)];
								System.Buffer.BlockCopy(mailString, 1, mailString2, 0, ((end - next) - 1));
								mailFromstr += mimedec.DecodeHeaderText(mailString2).Replace('\t', ' ').TrimStart(' ');

							}
							else
							{
								// メールの分割終了
								fMail = false;
							}
						}
						// Content-Type continuation lines are collected in mailLayout, not in
						// sfield.
						if (layoutmail)
						{
							if ((mailString[0] == 0x20) || (mailString[0] == 0x09))
							{

								// スペースとタブを除いた部分を抜き出す
								mailLayout += enc.GetString(mailString, 1, ((end - next) - 1)).Replace('\t', ' ').TrimStart(' ');

							}
							else
							{
								// メールの分割終了
								layoutmail = false;
							}
						}


						//「From :」で始まるか チェックして作者情報として取り出す
						if ((5 < (end - next)) && (enc.GetString(mailString, 0, 5).ToUpper() == "FROM:"))
						{
							// 「From :」以降をコピーする

							byte[] mailString2 = new byte[(end - next) - 5];

							// Header names are matched case-insensitively on their upper-cased
							// Latin-1 bytes, so "from:" and "FROM:" both match. The value after
							// the colon goes through mimedec.DecodeHeaderText, then tab runs are
							// collapsed, tabs turned into spaces and leading spaces trimmed.
							System.Buffer.BlockCopy(mailString, 5, mailString2, 0, ((end - next) - 5));
							mailFromstr = mimedec.DecodeHeaderText(mailString2).Replace("\t\t", "\t").Replace("\t\t", "\t").Replace('\t', ' ').Trim('\r').Replace('\n', ' ').TrimStart(' ');
							fMail = true;
						}
						else if ((4 < (end - next)) && (enc.GetString(mailString, 0, 5).ToUpper() == "FROM:"))
						{
							// Reached only when the line is exactly "From:" with nothing after it;
							// the value starts empty and may come entirely from continuation
							// lines.
							mailFromstr = string.Empty;
							fMail = true;
						}
						// 「Subject:」で始まるか チェックして件名として取り出す
						else if ((8 < (end - next)) && (enc.GetString(mailString, 0, 8).ToUpper() == "SUBJECT:"))
						{
							// 「Subject :」以降をコピーする
							byte[] mailString2 = new byte[(end - next) - 8];
							System.Buffer.BlockCopy(mailString, 8, mailString2, 0, ((end - next) - 8));
							mailSubjectstr = mimedec.DecodeHeaderText(mailString2).Replace("\t\t", "\t").Replace("\t\t", "\t").Replace('\t', ' ').Trim('\r').Replace('\n', ' ').TrimStart(' ');
							tMail = true;
						}
						else if ((7 < (end - next)) && (enc.GetString(mailString, 0, 8).ToUpper() == "SUBJECT:"))
						{
							// Reached only for a bare "Subject:" line of exactly eight bytes;
							// continuation lines can still supply the text.
							mailSubjectstr = "";
							tMail = true;
						}
						// 「Date:」で始まるか チェックして日付として取り出す
						else if ((6 < (end - next)) && (enc.GetString(mailString, 0, 5).ToUpper() == "DATE:"))
						{
							// 「Date :」以降をコピーする
							string c = enc.GetString(mailString, 5, (end - next) - 5).TrimStart('\t').TrimStart(' ').TrimStart(' ').TrimEnd(' ');
							// The value is parsed against the fixed format list, including "r" and
							// variants ending in a zone name; any other form leaves mailDate empty
							// rather than failing the message. With DateTimeStyles.None, a value
							// carrying a zzz offset is converted to local time.
							try
							{
								DateTime dtm = DateTime.ParseExact(
									c, new string[]{"r"
									, "d MMM yyyy HH':'mm':'ss zzz"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz"
									, "ddd,  d MMM yyyy HH':'mm':'ss zzz"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(JST)'"
									, "ddd,  d MMM yyyy HH':'mm':'ss zzz '(JST)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz 'JST'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(PST)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(PDT)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(EDT)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(EST)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(CST)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(CDT)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(MDT)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(MST)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(UT)'"
									, "ddd, d MMM yyyy HH':'mm':'ss 'UT'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(GMT)'"
									, "ddd, d MMM yyyy HH':'mm':'ss zzz '(UTC)'"
									, "ddd, d MMM yyyy HH':'mm':'ss 'GMT'"
									, "ddd, d MMM yyyy HH':'mm':'ss"
								},
								  CultureInfo.InvariantCulture.DateTimeFormat,
								  DateTimeStyles.None);
								// No provider is given, so "/" and ":" in this pattern become the
								// current culture's date and time separators.
								mailDate = dtm.ToString("yyyy/MM/dd HH:mm:ss");
							}
							catch
							{
								mailDate = string.Empty;
							}
						}
						// 「Message-ID:」で始まるか チェックしてメッセージIDとして取り出す
						else if ((12 < (end - next)) && (enc.GetString(mailString, 0, 11).ToUpper() == "MESSAGE-ID:"))
						{
							// 「Message-ID:」以降をコピーする
							mailMessageID = enc.GetString(mailString, 11, (end - next) - 11).Replace('\t', ' ').TrimStart(' ');
						}
						// 「Content-Type:」で始まるか チェックして取り出す
						else if ((14 < (end - next)) && (enc.GetString(mailString, 0, 13).ToUpper() == "CONTENT-TYPE:"))
						{
							// 「Content-Type:」以降をコピーする
							sfield += enc.GetString(mailString, 13, (end - next) - 13).Replace('\t', ' ').TrimStart(' ');
							// Content-Type starts sfield and a Content-Transfer-Encoding header
							// adds ";encoding=" plus its value, so "Content-Type: text/plain" then
							// "Content-Transfer-Encoding: 7bit" give "text/plain;encoding=7bit",
							// which becomes field 8.
							layoutmail = true;
						}
						// 「Content-Transfer-Encoding:」で始まるか チェックして取り出す
						else if ((27 < (end - next)) && (enc.GetString(mailString, 0, 26).ToUpper() == "CONTENT-TRANSFER-ENCODING:"))
						{
							// 「Content-Transfer-Encoding:」以降をコピーする
							sfield += ";encoding=" + enc.GetString(mailString, 26, (end - next) - 26).Replace('\t', ' ').TrimStart(' ');
						}
					}
					else
					{
						// 空行でヘッダ終了
						break;
					}
					//次の行位置に変える
					next = end + 1;
					//\r\nの場合は\nも読み飛ばす
					if (CR_LF == 13)
					{
						// After a CR line end, an LF right behind it belongs to the same break and
						// is stepped over.
						if (maildata[next] == 10)
						{
							next++;
						}
					}
				}

				//メールを分割したファイルを今度は、該当のフォルダに保存し直す
				File.Copy(PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + MAIL_PREFIX + mailFileNum.ToString() + MAIL_SUFFIX, PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + lastFolder + MAIL_PREFIX + SettingInfo.mailsosu.ToString() + MAIL_SUFFIX, true);

				//メールアドレスの一覧を作成する
				sb.AppendLine(SettingInfo.mailsosu.ToString() + '\t' + fixString(mailSubjectstr) + '\t' + fixString(mailFromstr) + '\t' + fixString(mailDate) + '\t' + targetFolder + '\t' + fixString(mailMessageID) + '\t' + fixString(myMessageID) + '\t' + maildata.Length.ToString() + '\t' + fixString(sfield));
			}

			// SaveSette runs once all numbers are assigned and all files copied, before the list
			// lines are appended. Each list line has nine tab-separated fields: number, subject,
			// from, date, folder, Message-ID, server ID, byte length and content type, with
			// control characters removed from most of them so a tab or line break inside a header
			// cannot add fields or lines.
			SettingInfo.SaveSette();

			// ファイルを開く
			using (StreamWriter sw = new StreamWriter(PROGRAM_FOLDER + SEPARATOR + ICHIRAN_FILE, true, Encoding.Unicode))
			{
				// Appends in UTF-16, the encoding ConnectToServer reads the list with.
				sw.Write(sb.ToString());
			}
		}

		private string fixString(string st)
		{
			// Keeps only characters at or above U+0020, removing tab, CR, LF and other control
			// characters: "a\tb\r\n" becomes "ab".
			StringBuilder sb = new StringBuilder();
			foreach (char wr in st)
			{
				if (wr >= 0x0020)
				{
					sb.Append(wr);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// サーバから応答を読み込む
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private string ReadStream(NetworkStream stream)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// Reads one POP3 reply line: 64-byte chunks are appended until the text ends with LF
			// or Read returns 0 at end of stream. A read error or timeout shows a message box and
			// returns an empty string, which the callers' +OK checks treat as failure.
			string recv = string.Empty;

			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[BUFF_SIZE];

			try
			{
				// 引数のstreamが読み込み可能ならば、データを読み込む
				if (stream.CanRead)
				{
					// A reply longer than the buffer is read on to the end of its line.
					do
					{
						// ネットワーク ストリームから情報を読み込む バッファサイズはarrayにつき、byte型お	バイトとします
						resSize = stream.Read(resBytes, 0, BUFF_SIZE);
						// 受信したバイトを文字列に変換
						recv += ConvertBytesToStr(resBytes, resSize);
					}
					while (resSize > 0 && !recv.EndsWith("\n", StringComparison.Ordinal));

					return recv;
				}
				else
				{
					MessageBox.Show("Error: Can't Read NetworkStream ");
					return string.Empty;
				}

			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message.ToString());
				return string.Empty;
			}

		}


		/// <summary>
		/// IMAP4(途中で切れるので繋げる必要がある）
		/// サーバから応答を読み込む
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private string ReadStreams(NetworkStream stream)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// After each blocking 64-byte Read it continues only while DataAvailable reports bytes
			// already received, so the result is whatever had arrived by the first pause in the
			// data. A read error shows a message box and returns an empty string.
			string recv = string.Empty;

			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[BUFF_SIZE];

			try
			{
				// 全てのデータを受信
				do
				{
					// 引数のstreamが読み込み可能ならば、データを読み込む
					if (stream.CanRead)
					{
						// ネットワーク ストリームから情報を読み込む バッファサイズはarrayにつき、byte型お	バイトとします
						resSize = stream.Read(resBytes, 0, BUFF_SIZE);
						// 受信したバイトを文字列に変換
						recv += ConvertBytesToStr(resBytes, resSize);
					}
					else
					{
						MessageBox.Show("Error: Can't Read NetworkStream ");
						return string.Empty;
					}
				}
				// ループ条件1:データを全て受信しているか
				while (stream.DataAvailable);
				return recv;
			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message.ToString());
				return string.Empty;
			}
		}

		/// <summary>
		/// IMAPのSSL用
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private string ReadStreamsSSL(SslStream stream, NetworkStream nstream)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// TLS variant reading 1024 bytes at a time; SslStream has no DataAvailable, so the
			// underlying NetworkStream is asked whether more bytes are pending.
			string recv = string.Empty;

			// 受信データを格納する配列を初期化
			byte[] resBytes = new byte[1024];

			try
			{
				// 全てのデータを受信
				do
				{
					// 引数のstreamが読み込み可能ならば、データを読み込む
					if (stream.CanRead)
					{
						// ネットワーク ストリームから情報を読み込む
						resSize = stream.Read(resBytes, 0, 1024);
						// 受信したバイトを文字列に変換
						recv += ConvertBytesToStr(resBytes, resSize);
					}
					else
					{
						MessageBox.Show("Error: Can't Read NetworkStream ");
						return string.Empty;
					}
				}
				// ループ条件1:データを全て受信しているか
				while (nstream.DataAvailable);
				return recv;
			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message.ToString());
				return string.Empty;
			}
		}

		/// <summary>
		/// IMAPのLIST用
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private string ReadStreamsList(NetworkStream stream, string num)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// Keeps reading while bytes are pending or until the tagged completion line for num
			// has been seen. Example with num "0004": it can stop once recv contains "\r\n0004 "
			// or starts with "0004 ".
			string recv = string.Empty;

			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[BUFF_SIZE];

			try
			{
				// 全てのデータを受信
				do
				{
					// 引数のstreamが読み込み可能ならば、データを読み込む
					if (stream.CanRead)
					{
						// ネットワーク ストリームから情報を読み込む バッファサイズはarrayにつき、byte型お	バイトとします
						resSize = stream.Read(resBytes, 0, BUFF_SIZE);
						// 受信したバイトを文字列に変換
						recv += ConvertBytesToStr(resBytes, resSize);
					}
					else
					{
						MessageBox.Show("Error: Can't Read NetworkStream ");
						return string.Empty;
					}
				}
				// ループ条件1:データを全て受信しているか
				// ループ条件2:recvに\r\n0001 ←終端部分が含まれたら終了
				// (the tagged reply may also be the first line, as for an empty mailbox)
				while (stream.DataAvailable || recv.IndexOf(CRLF + num + " ") < 0 && !recv.StartsWith(num + " "));
				return recv;
			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message.ToString());
				return string.Empty;
			}
		}

		/// <summary>
		/// サーバからメールの本文を受け取る
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private byte[] ReadStreamsByte(NetworkStream stream)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[BUFF_SIZE];
			// Returns the raw bytes of a multi-line POP3 reply, reading until the buffer contains
			// CRLF.CRLF, the terminator line, and nothing more is pending. The whole buffer is
			// decoded again after each 64-byte chunk. A stream that cannot be read gives an empty
			// array; an exception shows a message box and gives null.
			MemoryStream memory = new MemoryStream();
			Encoding ascii;
			ascii = Encoding.ASCII;
			try
			{
				// 引数のstreamが読み込み可能ならば、データを読み込む
				if (stream.CanRead)
				{
					// 全てのデータを受信
					do
					{
						resSize = stream.Read(resBytes, 0, BUFF_SIZE);
						if (resSize > 0)
						{
							memory.Write(resBytes, 0, resSize);
						}
					}
					// ループ条件1:データを全て受信しているか
					// ループ条件2:データ末尾まで受信しているか
					while (stream.DataAvailable || ascii.GetString(memory.ToArray()).IndexOf(CRLF + "." + CRLF, StringComparison.Ordinal) < 0);
				}
				// 受信したデータを返す
				return memory.ToArray();
			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message.ToString());
				return null;
			}
		}

		/// <summary>
		/// サーバからメールの本文を受け取る
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private byte[] ReadStreamsByteImap4(NetworkStream stream, string num)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[BUFF_SIZE];
			// Reads until "\r\n" + num + " " appears, the tagged line that follows the message
			// literal; any exception yields null without a message box.
			MemoryStream memory = new MemoryStream();
			Encoding ascii;
			ascii = Encoding.ASCII;

			try
			{
				// 引数のstreamが読み込み可能ならば、データを読み込む
				if (stream.CanRead)
				{
					// 全てのデータを受信
					do
					{
						resSize = stream.Read(resBytes, 0, BUFF_SIZE);
						if (resSize > 0)
						{
							memory.Write(resBytes, 0, resSize);
						}
					}
					// ループ条件1:データを全て受信しているか
					// ループ条件2:num件のデータを全て受信しているか
					while (stream.DataAvailable || ascii.GetString(memory.ToArray()).IndexOf(CRLF + num + " ", StringComparison.Ordinal) < 0);
				}
				return memory.ToArray();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// IMAPのSSL用
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private string ReadStreamsSSLList(SslStream stream, NetworkStream nstream, string num)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// Same stop rule as ReadStreamsList, with 1024-byte reads over TLS; the bytes are kept
			// both in memory, for the stop test, and as text in recv, which is what is returned.
			string recv = string.Empty;
			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[1024];
			MemoryStream memory = new MemoryStream();
			Encoding ascii;
			ascii = Encoding.ASCII;
			try
			{
				// 引数のstreamが読み込み可能ならば、データを読み込む
				if (stream.CanRead)
				{
					// 全てのデータを受信
					do
					{
						resSize = stream.Read(resBytes, 0, resBytes.Length);
						if (resSize > 0)
						{
							memory.Write(resBytes, 0, resSize);
							recv += ConvertBytesToStr(resBytes, resSize);
						}
					}
					// ループ条件1:データを全て受信しているか
					// ループ条件2:num件のデータを全て受信しているか
					while (nstream.DataAvailable || ascii.GetString(memory.ToArray()).IndexOf(CRLF + num + " ") < 0 && !ascii.GetString(memory.ToArray()).StartsWith(num + " "));
				}
				return recv;
			}
			catch (Exception error)
			{
				MessageBox.Show(error.Message.ToString());
				return string.Empty;
			}
		}

		/// <summary>
		/// サーバからメールの本文を受け取る
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private byte[] ReadStreamsByteSSL(SslStream stream, NetworkStream nstream)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[1024];
			// TLS counterpart of ReadStreamsByte for UIDL and RETR replies: reads until CRLF.CRLF
			// is in the buffer and nothing is pending, and any exception yields null.
			MemoryStream memory = new MemoryStream();
			Encoding ascii = Encoding.ASCII;
			try
			{
				// 引数のstreamが読み込み可能ならば、データを読み込む
				if (stream.CanRead)
				{
					// 全てのデータを受信
					do
					{
						resSize = stream.Read(resBytes, 0, resBytes.Length);
						if (resSize > 0)
						{
							memory.Write(resBytes, 0, resSize);
						}
						else
						{
							// The connection closed before the message ended: nothing is kept.
							return null;
						}
					}
					// ループ条件1:データを全て受信しているか
					// ループ条件2:データ末尾まで受信しているか
					while (nstream.DataAvailable || ascii.GetString(memory.ToArray()).IndexOf(CRLF + "." + CRLF, StringComparison.Ordinal) < 0);
				}
				// 受信したデータを返す
				return memory.ToArray();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// サーバからメールの本文を受け取る
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		private byte[] ReadStreamsByteImap4SSL(SslStream stream, NetworkStream nstream, string num)
		{
			// 受信したデータサイズを格納する変数を初期化
			int resSize = 0;
			// 受信データサイズを格納する配列を、BUFF_SIZE個格納できる大きさで初期化
			byte[] resBytes = new byte[1024];
			// TLS counterpart of ReadStreamsByteImap4 with the same stop rule on the tag.
			MemoryStream memory = new MemoryStream();
			Encoding ascii;
			ascii = Encoding.ASCII;

			try
			{
				// 引数のstreamが読み込み可能ならば、データを読み込む
				if (stream.CanRead)
				{
					// 全てのデータを受信
					do
					{
						resSize = stream.Read(resBytes, 0, resBytes.Length);
						if (resSize > 0)
						{
							memory.Write(resBytes, 0, resSize);
						}
						else
						{
							// The connection closed before the message ended: nothing is kept.
							return null;
						}
					}
					// ループ条件1:データを全て受信しているか
					// ループ条件2:num件のデータを全て受信しているか
					while (nstream.DataAvailable || ascii.GetString(memory.ToArray()).IndexOf(CRLF + num + " ", StringComparison.Ordinal) < 0);
				}
				return memory.ToArray();
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// サーバにデータを送る
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		private bool WriteStream(NetworkStream stream, string str)
		{
			// Strings are sent one byte per character through ConvertStrToBytes. Failures come
			// back only as false; this method never throws.
			try
			{
				if (stream.CanWrite)
				{
					byte[] strbytes = ConvertStrToBytes(str);
					stream.Write(strbytes, 0, strbytes.Length);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Byte型配列のデータをサーバにデータを送る
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		private bool WriteStream(NetworkStream stream, byte[] bytes)
		{
			// Sends the bytes unchanged; used for the APPEND literal.
			try
			{
				if (stream.CanWrite)
				{
					stream.Write(bytes, 0, bytes.Length);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// バイト配列を文字列に変換
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public static string ConvertBytesToStr(byte[] bytes, int length)
		{
			// Maps each byte to the character with the same code, 0 to 255: bytes 0x2B 0x4F 0x4B
			// give "+OK". Only the first length bytes are read, so the reused read buffers add no
			// stale tail.
			char[] chr = new char[length];
			string str;

			for (int i = 0; i < length; i++)
			{
				chr[i] = Convert.ToChar(bytes[i]);
			}
			str = new string(chr);

			return str;
		}

		/// <summary>
		/// 文字列をバイト配列に変換
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private static byte[] ConvertStrToBytes(string str)
		{
			// One output byte per character: BitConverter.GetBytes yields two bytes per char and
			// only the first is copied, which on a little-endian machine is the low byte. "+OK"
			// gives 0x2B 0x4F 0x4B, and a character above U+00FF keeps only its low eight bits.
			byte[][] bData = new byte[str.Length][];
			byte[] bytes = new byte[str.Length];
			char[] chData = str.ToCharArray(0, str.Length);
			int j = 0;

			for (int i = 0; i < chData.Length; i++)
			{
				bData[i] = BitConverter.GetBytes(chData[i]);
				for (int m = 0; m < bData[i].Length - 1; m++)
				{
					bytes[j + m] = bData[i][m];
				}
				j = j + bData[i].Length - 1;
			}

			return bytes;
		}

		/// <summary>
		/// パスワードと応答メッセージからMD5を算出
		/// </summary>
		/// <param name="pass"></param>
		/// <param name="challenge"></param>
		/// <returns></returns>
		private string CreateHmacMD5(string pass, string challenge)
		{
			char[] key = new char[BUFF_SIZE];
			char[] ipad = new char[BUFF_SIZE];
			char[] opad = new char[BUFF_SIZE];
			int i;
			for (i = 0; i < pass.Length; i++)
			{
				key[i] = pass[i];
			}
			for (i = 0; i < BUFF_SIZE; i++)
			{
				ipad[i] = key[i];
				opad[i] = key[i];
				ipad[i] ^= (char)0x36;
				opad[i] ^= (char)0x5c;
			}
			byte[] bytedata = CreateMD5AsBytes(new string(ipad) + challenge);
			string result = CreateMD5AsStr(new string(opad) + ConvertBytesToStr(bytedata, bytedata.Length));

			return result;
		}

		/// <summary>
		/// 文字列からMD5を算出しバイト配列として返す
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public byte[] CreateMD5AsBytes(string str)
		{
			// Hashes the one-byte-per-character form of str, so characters above U+00FF contribute
			// only their low byte.
			byte[] bytesData = ConvertStrToBytes(str);
			MD5 md5 = new MD5CryptoServiceProvider();
			byte[] result = md5.ComputeHash(bytesData);
			return result;
		}

		/// <summary>
		/// 文字列からMD5を算出し文字列として返す
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public string CreateMD5AsStr(string str)
		{
			// Lowercase hex of the digest: BitConverter.ToString gives "9E-10-...", the dashes are
			// removed and each word run lowered to "9e10...", 32 characters for MD5.
			byte[] bytesComplete = CreateMD5AsBytes(str);
			string result = BitConverter.ToString(bytesComplete);
			result = Regex.Replace(result, "-", "");
			result = Regex.Replace(result, @"\w+", new MatchEvaluator(RegexToLower));

			//大文字から小文字に変える
			return result;
		}

		private string RegexToLower(Match m)
		{
			return m.Value.ToLower();
		}

		/// <summary>
		/// サーバから送られてきた新着1通ごとのメールを保存する
		/// </summary>
		/// <param name="unique"></param>
		/// <param name="maildata"></param>
		private void SaveMail(int fileNum, byte[] maildata)
		{
			// Strips POP3 framing from a RETR reply: output starts two bytes past the first CR,
			// skipping the "+OK" status line and its CRLF, and a '.' right after an LF is dropped,
			// which undoes dot-stuffing and removes the dot of the terminator. Example:
			// "+OK\r\nA\r\n..B\r\n.\r\n" is written as "A\r\n.B\r\n\r\n". The file is tmp
			// M{fileNum}.TXT, overwriting any earlier file with that number.
			int start_point;
			// メールの先頭を見つける;
			// データの中の 13を探し出す
			start_point = Array.IndexOf(maildata, (byte)13);
			// もし行位置が見つかったら
			if (start_point >= 0)
			{
				// メール書き出し用メモリークラス
				MemoryStream memory = new MemoryStream();

				// 行が先頭から0Dの次の行から書き出しを開始する
				bool flg = false;
				for (int i = start_point + 2; i < maildata.Length; i++)
				{
					//一行取り出す
					if (maildata[i] == 0x0A)
					{
						// もし、0A（改行）だった場合、メモリークラスに保存して根変える
						memory.WriteByte(0x0A);
						flg = true;
						continue;
					}
					//もし、行頭の (.) だった場合メモリに保存しない
					if (flg && maildata[i] == 0x2E)
					{
						flg = false;
						continue;
					}
					memory.WriteByte(maildata[i]);
					flg = false;
					continue;
				}
				File.WriteAllBytes(PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + MAIL_PREFIX + fileNum.ToString() + MAIL_SUFFIX, memory.ToArray());
			}
			else
			{
				File.WriteAllBytes(TEMP_FOLDER + SEPARATOR + MAIL_PREFIX + fileNum.ToString() + MAIL_SUFFIX, maildata);
			}
			return;
		}

		/// <summary>
		/// サーバから送られてきた新着1通ごとのメールを保存する
		/// </summary>
		/// <param name="unique"></param>
		/// <param name="maildata"></param>
		private void SaveMailImap4(int fileNum, byte[] maildata, string mailSize)
		{
			// Strips IMAP framing from a UID FETCH reply: output starts after the first CRLF,
			// which ends the "* n FETCH (... {size}" line, copies at most mailSize bytes, and
			// stops at a ')' that opens a line and is followed by CR. Example:
			// "...{7}\r\nab\r\nc\r\n)\r\n0005 OK" with size "7" writes the seven bytes
			// "ab\r\nc\r\n".
			int start_point;
			// メールサイズを使用して、メールの保存を調節する
			int ii;
			// メールの先頭を見つける;
			// データの中の 13を探し出す
			start_point = Array.IndexOf(maildata, (byte)13);
			// もし行位置が見つかったら
			if (start_point >= 0)
			{
				// A mailSize that is not a number, or is below 1, widens the cap to the whole
				// buffer, leaving the ')' rule to end the copy.
				if (!int.TryParse(mailSize, out ii))
				{
					ii = maildata.Length;
				}
				else if (ii < 1)
				{
					ii = maildata.Length;
				}

				// メール書き出し用メモリークラス
				MemoryStream memory = new MemoryStream();

				// 行が先頭から0Dの次の行から書き出しを開始する
				bool flg = false;
				bool flg2 = false;
				for (int i = start_point + 2; i < maildata.Length && i - (start_point + 2) < ii; i++)
				{
					//一行取り出す
					if (maildata[i] == 0x0A)
					{
						// もし、0A（改行）だった場合、メモリークラスに保存して根変える
						memory.WriteByte(0x0A);
						flg = true;
						continue;
					}
					//もし、行頭の ) だった場合メモリに保存しない
					if (flg && maildata[i] == 0x29)
					{
						flg = false;
						// A ')' at line start is held back; if CR comes next the copy ends,
						// otherwise that ')' stays dropped and copying goes on with the next byte.
						flg2 = true;
						continue;
					}
					if (flg2 && maildata[i] == 0x0D)
					{
						break;
					}
					memory.WriteByte(maildata[i]);
					if (flg)
					{
						flg = false;
					}
					if (flg2)
					{
						flg2 = false;
					}
					continue;
				}
				File.WriteAllBytes(PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + MAIL_PREFIX + fileNum.ToString() + MAIL_SUFFIX, memory.ToArray());
			}
			else
			{
				File.WriteAllBytes(TEMP_FOLDER + SEPARATOR + MAIL_PREFIX + fileNum.ToString() + MAIL_SUFFIX, maildata);
			}
		}

		/// <summary>
		/// SSLの証明書の検証
		///  Main: Certificate error: RemoteCertificateChainErrors
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="certificate"></param>
		/// <param name="chain"></param>
		/// <param name="policyErrors"></param>
		/// <returns></returns>
		private static bool OnCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			// Accepts the certificate when the handshake found no policy errors or when
			// SettingInfo.IsNotCheckSSL is set; returning false makes AuthenticateAsClient throw.
			if (errors != SslPolicyErrors.None && !SettingInfo.IsNotCheckSSL)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// emailのBase64文字列をbyte[]に変換して返す
		/// </summary>
		/// <param name="from"></param>
		/// <param name="index"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		private static byte[] base64dec(byte[] from, int index, int count)
		{
			Encoding Defenc = Encoding.GetEncoding("ISO-2022-JP");
			try
			{
				string Str = Defenc.GetString(from, index, count);
				byte[] Buff = Convert.FromBase64String(Str);
				return Buff;
			}
			catch
			{
				byte[] tmpstr = new byte[count];

				System.Buffer.BlockCopy(from, index, tmpstr, 0, count);

				return tmpstr;
			}
		}

		/// <summary>
		/// メールの日付を読みやすい形式に変更する
		/// </summary>
		/// <param name="maildate"></param>
		/// <returns></returns>
		private string Mail2Date(string maildate)
		{
			bool first_space = false;

			char c;
			string TempStr = maildate;
			// 文字列を1文字ずつ取り出す
			for (int i = 0; i < TempStr.Length; i++)
			{
				//1文字取り出す 
				c = TempStr[i];

				if (c != ' ' || first_space == false)
				{
					if (first_space)
					{
						first_space = true;
					}
					continue;
				}
			}

			return string.Empty;
		}

		private string CramMD5(byte[] challenge, string user, string pass)
		{

			// Keys HMAC-MD5 with the UTF-8 bytes of the password and hashes the raw challenge;
			// "x02" prints each digest byte as two lowercase hex digits, 32 in all. The result is
			// base64 of the user name, a space and that digest, the form the AUTHENTICATE CRAM-MD5
			// continuation expects.
			HMACMD5 MD5 = new HMACMD5(System.Text.Encoding.UTF8.GetBytes(pass));

			Byte[] hash = MD5.ComputeHash(challenge);

			string cram = "";
			foreach (byte item in hash)
			{
				cram += item.ToString("x02");
			}

			return Convert.ToBase64String(Encoding.ASCII.GetBytes(user + " " + cram));
		}
	}
}
