/*
 * Sends one mail message over SMTP, either on a plain TCP connection or on a connection that is
 * TLS from the first byte, and keeps a local copy once the server accepts it. SendMail copies
 * connection settings from SettingInfo into instance fields and splits the To, Cc and Bcc strings
 * into bare envelope addresses and header text with names as RFC 2047 encoded-words. It then hands
 * off through ConnectToServer to SSLConnect or SMTPConnect. Each runs greeting, HELO or EHLO,
 * optional CRAM-MD5 or PLAIN login, MAIL FROM, RCPT TO and DATA, sending the headers from
 * makeSendText, the body and the end marker. On a 250 reply the message is saved to a numbered
 * file, a line is appended to the sent list, and a copy may go to an IMAP folder; because the
 * connect methods read the fields set in SendMail, SendMail must be the entry point.
 */
using System;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.IO;

namespace jp
{
    /// <summary>
    /// One instance holds the settings for one send; the fields below are filled by SendMail and
    /// read by the connect methods and makeSendText, so none of those can be called on their own
    /// first.
    /// </summary>
    class Smtp
    {
        /// <summary>
        /// Bytes taken per read on the plain connection; a reply longer than this needs several
        /// reads, which ReadStreams does and ReadStream does not.
        /// </summary>
        private const int BUFF_SIZE = 64;
        /// <summary>
        /// Prefix put before the raw server reply in the status label when the reply code is the
        /// expected one.
        /// </summary>
        private const string STRING_SUCCESS = "Success: ";
        private const string STRING_ERROR = "Error: ";
        /// <summary>
        /// SMTP lines and the header block end in CR LF; the end-of-data marker is built from it as
        /// CR LF "." CR LF.
        /// </summary>
        private const string CRLF = "\r\n";
        /// <summary>
        /// The saved copy goes to PROGRAM_FOLDER/messages/sent/M{n}.TXT, where n is
        /// SettingInfo.mailssosu after it is incremented, so a counter of 7 gives M7.TXT.
        /// </summary>
        private const string MESSAGE_FOLDER = "messages";
        private const string SENT_FOLDER = "sent";
        private const string TEMP_FOLDER = "tmp";
        private const string MAIL_PREFIX = "M";
        private const string MAIL_SUFFIX = ".TXT";
        /// <summary>
        /// A bare file name, so it is opened relative to the current working directory and not
        /// under PROGRAM_FOLDER.
        /// </summary>
        private const string SENT_FILE = "sentlist.txt";

        /// <summary>
        /// Set at the start of every SendMail to the folder that holds the running assembly.
        /// </summary>
        private string PROGRAM_FOLDER;
        private int port;
        private string hostName;
        private string user;
        /// <summary>
        /// Used as the login password; both connect methods replace it with smtpPass when smtpPass
        /// is not empty.
        /// </summary>
        private string pass;
        private string mailaddress;
        private string fromName;
        /// <summary>
        /// Text that replaces "GMT" in the Date header; SendMail falls back to "+0900 (JST)" when
        /// the setting is empty.
        /// </summary>
        private string timeZone;
        private string replyTo;
        /// <summary>
        /// When not empty, takes the place of pass for the SMTP login in both SSLConnect and
        /// SMTPConnect.
        /// </summary>
        private string smtpPass;
        /// <summary>
        /// The sent-list line written by SMTPConnect reads this field; SSLConnect uses its own
        /// parameter, which SendMail fills with the same value.
        /// </summary>
        private string subject;
        /// <summary>
        /// Holds the recipient string exactly as given to SendMail; SMTPConnect writes it to the
        /// sent list, while SSLConnect writes the rebuilt To header text it received.
        /// </summary>
        private string rcptto;

        private readonly char SEPARATOR = Path.DirectorySeparatorChar;
        /// <summary>
        /// Charset names for the Content-Type and X-PGP-Content-Type headers and the sent list,
        /// indexed by mojicode; an index outside 0 to 5 throws IndexOutOfRangeException.
        /// </summary>
        private string[] hmojicode = new string[] { "iso-2022-jp", "iso-2022-jp-3", "iso-2022-jp-2004", "Shift_JIS-2004", "UTF-7", "UTF-8" };
        /// <summary>
        /// Charset labels inside encoded-words, kept at the same index as hmojicode so both headers
        /// name the same encoding for one mojicode.
        /// </summary>
        private string[] emojicode = new string[] { "ISO-2022-JP", "ISO-2022-JP-3", "ISO-2022-JP-2004", "Shift_JIS-2004", "UTF-7", "UTF-8" };

        /// <summary>
        /// メール送信
        /// </summary>
        public void SendMail(Label sending, string rcptTo, string subject, string cc, string bcc
            , byte[] body, string boundary, string resid, short mojicode, int pgptype)
        {
            // Taken from the assembly location so the saved copy lands beside the program,
            // whatever the working directory is.
            PROGRAM_FOLDER = Path.GetDirectoryName
                (System.Reflection.Assembly.GetExecutingAssembly().Location);

            // Only SocketException is caught here, for example when the host can't be reached;
            // other exceptions from the TLS layer or the file writes go up to the caller.
            try
            {
                port = SettingInfo.SmtpPort;
                hostName = SettingInfo.SmtpServer;
                user = SettingInfo.UserName;
                pass = SettingInfo.Password;
                mailaddress = SettingInfo.MailAddress;
                fromName = SettingInfo.MyName;

                int ret = 0;

                timeZone = SettingInfo.TimeZone;
                // An empty setting would leave a Date header with no zone after the time, so a
                // fixed default is used.
                if (timeZone == string.Empty)
                {
                    timeZone = "+0900 (JST)";
                }

                replyTo = SettingInfo.ReplyTo;
                smtpPass = SettingInfo.SMTPPass;

                // The label is the only progress channel; later steps overwrite or append to its
                // text with each server reply.
                sending.Text = "受信準備中0";

                this.subject = subject;
                this.rcptto = rcptTo;

                //宛先チェック
                string[] toks = rcptTo.Split(new Char[] { ',' });
                ArrayList mArray = new ArrayList();
                string toSimple = string.Empty;
                // For mojicode 1 or 2 the charset names at indexes 1 and 2 get an experimental
                // prefix, so "ISO-2022-JP-3" becomes "X-ISO-2022-JP-3" in encoded-words and
                // "x-iso-2022-jp-3" in Content-Type; the change is made to the instance arrays.
                if (SettingInfo.IsAddX)//X-ABAの場合
                {
                    if (mojicode == 1 || mojicode == 2)
                    {
                        hmojicode[1] = "x-" + hmojicode[1];
                        hmojicode[2] = "x-" + hmojicode[2];
                        emojicode[1] = "X-" + emojicode[1];
                        emojicode[2] = "X-" + emojicode[2];

                    }
                }
                // Each comma-separated token is tried against four forms in turn: name with angle
                // brackets, bare angle brackets, address with a parenthesized comment, then
                // anything else; the first match wins and continue skips the rest.
                foreach (string tok in toks)
                {
                    // Needs at least one character before "<", so " <addr>" alone falls through to
                    // the next pattern; group 1 is the text inside the angle brackets.
                    Match m = Regex.Match(tok, @"^.+<(.+)>.*$");
                    if (m.Success)
                    {
                        //< >付きの場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));

                        // Group 1 is the display name before "<", which is turned into bytes by
                        // Unicode2Jis.u2Jis for the chosen mojicode and Base64 encoded, giving
                        // "=?CHARSET?B?...?= <addr>, ".
                        Match m2 = Regex.Match(tok, @"^(.+) *<.+>.*$");
                        if (m2.Success && m2.Groups[1].Value.Length > 0)
                        {
                            //「名前 <アドレス>」
                            toSimple = toSimple + "=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(m2.Groups[1].Value, mojicode)) + "?= <" + m.Groups[1].Value + ">, ";
                        }
                        else
                        {
                            toSimple = toSimple + "<" + m.Groups[1].Value.TrimStart(' ') + ">, ";
                        }
                        // Ends handling of this token so it is not also added by the later forms.
                        continue;

                    }

                    // A token that is only "<addr>", with optional leading spaces; the address
                    // goes to the envelope list and the header keeps the brackets.
                    m = Regex.Match(tok, @"^ *<(.+)>.*$");
                    if (m.Success)
                    {
                        //< >の場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));
                        toSimple = toSimple + "<" + m.Groups[1].Value + ">, ";
                        continue;
                    }

                    // The "addr (comment)" form: group 1, the text before the last "(", is the
                    // envelope address and the parenthesized text is treated as a name.
                    m = Regex.Match(tok, @"^(.+) *\(.*\)$");
                    if (m.Success)
                    {
                        //()付きの場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));
                        Match m2 = Regex.Match(tok, @"^.+\((.*)\)$");
                        if (m2.Success && m2.Value.Length > 0)
                        {
                            // The comment text is encoded the same way as a display name and
                            // placed back inside the parentheses after the address.
                            toSimple = toSimple + m.Groups[1].Value + " (=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(m2.Groups[1].Value, mojicode)) + "?=), ";
                        }
                        else
                        {
                            toSimple = toSimple + m.Groups[1].Value.TrimStart(' ') + ", ";
                        }
                        continue;
                    }

                    // Anything else is taken as a plain address; unlike the Cc and Bcc loops there
                    // is no empty check here, so an empty token is still added to mArray.
                    mArray.Add(tok.TrimStart(' '));
                    toSimple = toSimple + tok + ", ";
                }

                // Drops the ", " left after the last entry, so "<a>, <b>, " becomes "<a>, <b>".
                toSimple = toSimple.TrimEnd(' ').TrimEnd(',');

                //CCチェック
                string[] ccs = cc.Split(new Char[] { ',' });
                // Cc tokens go through the same four forms and add to the same mArray, so Cc
                // recipients get their own RCPT TO after the To recipients.
                string ccSimple = string.Empty;
                foreach (string tok in ccs)
                {
                    Match m = Regex.Match(tok, @"^.+<(.+)>.*$");
                    if (m.Success)
                    {
                        //< >付きの場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));

                        Match m2 = Regex.Match(tok, @"^(.+) *<.+>.*$");
                        if (m2.Success && m2.Groups[1].Value.Length > 0)
                        {
                            ccSimple = ccSimple + "=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(m2.Groups[1].Value, mojicode)) + "?= <" + m.Groups[1].Value + ">, ";
                        }
                        else
                        {
                            ccSimple = ccSimple + "<" + m.Groups[1].Value.TrimStart(' ') + ">, ";
                        }
                        continue;
                    }

                    m = Regex.Match(tok, @"^ *<(.+)>.*$");
                    if (m.Success)
                    {
                        //< >の場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));
                        ccSimple = ccSimple + "<" + m.Groups[1].Value + ">, ";
                        continue;
                    }

                    //()付きの場合
                    m = Regex.Match(tok, @"^(.+) *\(.*\)$");
                    if (m.Success)
                    {
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));
                        Match m2 = Regex.Match(tok, @"^.+\((.*)\)$");
                        if (m2.Success && m2.Value.Length > 0)
                        {
                            ccSimple = ccSimple + m.Groups[1].Value + " (=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(m2.Groups[1].Value, mojicode)) + "?=), ";
                        }
                        else
                        {
                            ccSimple = ccSimple + m.Groups[1].Value.TrimStart(' ') + ", ";
                        }
                        continue;
                    }

                    // An empty Cc string splits into one empty token; this check keeps it out of
                    // mArray and the header.
                    if (!string.IsNullOrEmpty(tok))
                    {
                        mArray.Add(tok.TrimStart(' '));
                        ccSimple = ccSimple + tok + ", ";
                    }
                    
                    
                }

                // Same trailing ", " trim as for To; an empty result means makeSendText writes no
                // Cc header.
                ccSimple = ccSimple.TrimEnd(' ').TrimEnd(',');

                //BCCチェック
                string[] bccs = bcc.Split(new Char[] { ',' });
                // Bcc addresses join mArray and so get RCPT TO, but makeSendText has no bcc
                // parameter, so bccSimple never reaches the headers.
                string bccSimple = "";
                foreach (string tok in bccs)
                {
                    Match m = Regex.Match(tok, @"^.+<(.+)>.*$");
                    if (m.Success)
                    {
                        //< >付きの場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));

                        Match m2 = Regex.Match(tok, @"^(.+) *<.+>.*$");
                        if (m2.Success && m2.Groups[1].Value.Length > 0)
                        {
                            bccSimple = bccSimple + "=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(m2.Groups[1].Value, mojicode)) + "?= <" + m.Groups[1].Value + ">, ";
                        }
                        else
                        {
                            bccSimple = bccSimple + "<" + m.Groups[1].Value.TrimStart(' ') + ">, ";
                        }
                        continue;
                    }

                    m = Regex.Match(tok, @"^ *<(.+)>.*$");
                    if (m.Success)
                    {
                        //< >の場合
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));
                        bccSimple = bccSimple + "<" + m.Groups[1].Value + ">, ";
                        continue;
                    }

                    //()付きの場合
                    m = Regex.Match(tok, @"^(.+) *\(.*\)$");
                    if (m.Success)
                    {
                        mArray.Add(m.Groups[1].Value.TrimStart(' '));
                        Match m2 = Regex.Match(tok, @"^.+\((.*)\)$");
                        if (m2.Success && m2.Value.Length > 0)
                        {
                            bccSimple = bccSimple + m.Groups[1].Value + " (=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(m2.Groups[1].Value, mojicode)) + "?=), ";
                        }
                        else
                        {
                            bccSimple = bccSimple + m.Groups[1].Value.TrimStart(' ') + ", ";
                        }
                        continue;
                    }

                    // Skips the empty token that an empty Bcc string produces.
                    if (!string.IsNullOrEmpty(tok))
                    {
                        mArray.Add(tok.TrimStart(' '));
                        bccSimple = bccSimple + tok + ", ";
                    }
                    
                }

                bccSimple = bccSimple.TrimEnd(' ').TrimEnd(',');


                // toSimple becomes the To header text and mArray the envelope list, ordered To,
                // Cc, Bcc.
                ConnectToServer(sending, toSimple, mArray, subject, ccSimple, bccSimple, body
                    , boundary, resid, mojicode, pgptype, ref ret);
            }
            catch (SocketException se)
            {
                // The socket error text replaces the status in the label and nothing is sent or
                // saved.
                sending.Text = se.Message;
                return;
            }
        }

        /// <summary>
        /// コネクト
        /// </summary>
        private void ConnectToServer(Label sending, string rcptTo, ArrayList mArray, string subject, string cc, string bcc
            , byte[] body, string boundary, string resid, short mojicode, int pgpType, ref int result)
        {
            // SmtpType 0 to 3 use a plain connection and 4 and above TLS; within each, the lowest
            // value sends HELO, the next EHLO, the next EHLO with CRAM-MD5, and the rest EHLO with
            // AUTH PLAIN.
            if (SettingInfo.SmtpType >= 4)
            {
                SSLConnect(sending, rcptTo, mArray, subject, cc, bcc, body, boundary, resid, mojicode, pgpType, ref result);
                return;
            }
            SMTPConnect(sending, rcptTo, mArray, subject, cc, bcc, body, boundary, resid, mojicode, pgpType, ref result);
            return;
        }

        private string[] meadobunkatsu(string org)
        {
            return null;
        }

        /// <summary>
        /// SSL接続
        /// </summary>
        private void SSLConnect(Label sending, string rcptTo, ArrayList mArray, string subject, string cc, string bcc
            , byte[] body, string boundary, string resid, short mojicode, int pgpType, ref int result)
        {
            // The constructor connects at once and sets no socket timeouts; the 5 second limits
            // come from the SslStream below.
            TcpClient cl = new TcpClient(hostName, port);

            // Certificate errors are judged by OnCertificateValidation, which lets
            // SettingInfo.IsNotCheckSSL decide whether they are accepted.
            RemoteCertificateValidationCallback cert = new RemoteCertificateValidationCallback(OnCertificateValidation);

            NetworkStream tcpStream = cl.GetStream();

            if (!string.IsNullOrEmpty(smtpPass))
            {
                pass = smtpPass;
            }


            // The false argument means closing the SslStream also closes the NetworkStream under
            // it.
            SslStream ssl = new SslStream(tcpStream, false, cert);
            // Reads and writes on the TLS stream fail after 5 seconds with an exception that
            // SendMail's SocketException handler does not catch.
            ssl.ReadTimeout = 5000;
            ssl.WriteTimeout = 5000;


            // Runs the TLS handshake and checks the certificate against hostName; a failed
            // handshake throws before the IsAuthenticated check.
            ssl.AuthenticateAsClient(hostName);

            if (!ssl.IsAuthenticated)
            {
                if (ssl != null)
                {
                    ssl.Close();
                }
                return;
            }


            // Commands and replies are plain ASCII on the wire.
            Encoding enc = Encoding.GetEncoding("ASCII");

            sending.Text = "接続されました";

            string inputString = string.Empty;
            // A single read returns at most 256 bytes; only EHLO replies go through ReadReplySSL,
            // which keeps reading until the last line.
            byte[] bytes = new byte[256];
            int getSize;

            // Reads the server greeting; its text is not checked.
            getSize = ssl.Read(bytes, 0, bytes.Length);

            string str;
            // Type 4 sends HELO and goes straight to MAIL FROM without logging in.
            if (SettingInfo.SmtpType == 4)
            {
                ssl.Write(enc.GetBytes("HELO " + hostName + CRLF));
                getSize = ssl.Read(bytes, 0, bytes.Length);
                str = enc.GetString(bytes, 0, getSize);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    // Sends QUIT before closing so the server ends the session; the same pattern
                    // follows every refused step below.
                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);
                    
                    cl.Close();
                    return;
                }
            }
            else if (SettingInfo.SmtpType == 5)
            {
                // Type 5 sends EHLO and, like type 4, does not log in.
                ssl.Write(enc.GetBytes("EHLO " + hostName + CRLF));
                // EHLO replies span several "250-" lines ending with a "250 " line, so one read
                // may not hold the whole reply.
                str = ReadReplySSL(ssl, enc, bytes);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }
            }
            else if (SettingInfo.SmtpType == 6)
            {
                // Type 6 sends EHLO and then logs in with CRAM-MD5.
                ssl.Write(enc.GetBytes("EHLO " + hostName + CRLF));
                str = ReadReplySSL(ssl, enc, bytes);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }

                // The server answers a CRAM-MD5 request with 334 and a Base64 challenge; any reply
                // starting "33" is taken as that.
                ssl.Write(enc.GetBytes("AUTH CRAM-MD5\r\n"));
                getSize = ssl.Read(bytes, 0, bytes.Length);
                str = enc.GetString(bytes, 0, getSize);

                if (str.StartsWith("33"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }

                // Drops "334 " so only the Base64 challenge and its trailing CR LF remain;
                // Convert.FromBase64String skips the white space.
                string line = str.Substring(4, str.Length - 4);

                string auth_str = this.CramMD5(line, user, pass);
                ssl.Write(enc.GetBytes(auth_str + CRLF));

                getSize = ssl.Read(bytes, 0, bytes.Length);
                str = enc.GetString(bytes, 0, getSize);

                // 235 means the login was accepted; anything else ends the session.
                if (str.StartsWith("235"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }
            }
            else
            {
                // Any TLS type other than 4, 5 or 6 sends EHLO and then logs in with AUTH PLAIN.
                ssl.Write(enc.GetBytes("EHLO " + hostName + CRLF));
                str = ReadReplySSL(ssl, enc, bytes);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }

                // AUTH PLAIN takes authorization id, NUL, user name, NUL, password in UTF-8,
                // Base64 encoded; the user name fills both ids, so user "u" and password "p" give
                // bytes u 0 u 0 p and the string "dQB1AHA=".
                MemoryStream msPlainEnc = new MemoryStream();
                Encoding encodeUTF8 = Encoding.UTF8;

                msPlainEnc.Write(encodeUTF8.GetBytes(SettingInfo.UserName), 0
                    , encodeUTF8.GetBytes(SettingInfo.UserName).Length);
                msPlainEnc.WriteByte(0);
                msPlainEnc.Write(encodeUTF8.GetBytes(SettingInfo.UserName), 0
                    , encodeUTF8.GetBytes(SettingInfo.UserName).Length);
                msPlainEnc.WriteByte(0);
                msPlainEnc.Write(encodeUTF8.GetBytes(pass), 0
                    , encodeUTF8.GetBytes(pass).Length);

                string auth_str = Convert.ToBase64String(msPlainEnc.ToArray());
                ssl.Write(enc.GetBytes("AUTH PLAIN " + auth_str + CRLF));

                getSize = ssl.Read(bytes, 0, bytes.Length);
                str = enc.GetString(bytes, 0, getSize);

                if (str.StartsWith("235"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }
            }
            // The envelope sender is always the configured mail address, whatever From name is
            // set.
            ssl.Write(enc.GetBytes("MAIL FROM: <" + mailaddress + ">\r\n"));
            getSize = ssl.Read(bytes, 0, bytes.Length);
            str = enc.GetString(bytes, 0, getSize);

            if (str.StartsWith("250"))
            {
                sending.Text = STRING_SUCCESS + str;
            }
            else
            {
                sending.Text = STRING_ERROR + str;

                SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                cl.Close();
                return;
            }

            // One RCPT TO per collected address; replies starting "25" (250 or 251) count as
            // accepted, and the first refusal ends the session without sending anything.
            foreach (string tostr in mArray)
            {
                ssl.Write(enc.GetBytes("RCPT TO: <" + tostr + ">\r\n"));
                getSize = ssl.Read(bytes, 0, bytes.Length);
                str = enc.GetString(bytes, 0, getSize);

                if (str.StartsWith("25"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);

                    cl.Close();
                    return;
                }
            }

            // DATA must get 354 before any message text goes out; any other reply leads to the
            // else branch at the end.
            ssl.Write(enc.GetBytes("DATA\r\n"));
            getSize = ssl.Read(bytes, 0, bytes.Length);
            str = enc.GetString(bytes, 0, getSize);

            // The subject is sent as one encoded-word in the charset named by emojicode[mojicode].
            string base64Subject = "=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(subject, mojicode)) + "?=";
            DateTime now = System.DateTime.Now;
            // Milliseconds from 1970-01-01 to the local clock time, formatted as a double, so it
            // may carry a decimal fraction; it feeds the Message-Id header and the sent-list id.
            string UnixTime = (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds.ToString();

            if (str.StartsWith("354"))
            {
                // The "r" format prints the time as given and ends it with "GMT", which is
                // replaced, so "12:00:00 GMT" becomes "12:00:00 +0900 (JST)" with the default
                // zone.
                string dts = now.ToString("r").Replace("GMT", this.timeZone);

                byte[] SendMessage;
                string tt;
                // makeSendText returns the header block both as text and as bytes; the TLS path
                // writes the bytes, and the same bytes are saved to disk below.
                makeSendText(rcptTo, cc, boundary, resid, mojicode, pgpType, base64Subject, UnixTime, dts, out tt, out SendMessage);
                ssl.Write(SendMessage);

                // The body bytes go out unchanged; nothing here escapes lines in them that start
                // with a dot.
                ssl.Write(body);

                // The leading CR LF ends the body's last line before the lone "." that marks the
                // end of data.
                string dotcrlf = CRLF;
                dotcrlf += "." + CRLF;
                byte[] strbuf = ConvertStrToBytes(dotcrlf);
                ssl.Write(strbuf);
                getSize = ssl.Read(bytes, 0, bytes.Length);
                str = enc.GetString(bytes, 0, getSize);
                // A refused message is not kept or listed as sent.
                if (!str.StartsWith("250"))
                {
                    sending.Text = STRING_ERROR + str;
                    SendQuitCommandSSL(ssl, enc, ref inputString, ref bytes, ref getSize);
                    cl.Close();
                    return;
                }

                // The counter is only raised once the server has taken the message, so refused
                // sends use no file number.
                SettingInfo.mailssosu++;
                //ローカルへ保存
                using (FileStream fs = new FileStream
                    (PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + SENT_FOLDER + SEPARATOR + MAIL_PREFIX + SettingInfo.mailssosu + MAIL_SUFFIX
                    , FileMode.Create, FileAccess.Write))
                {
                    // The saved copy is the header block followed by the body, without the
                    // end-of-data marker; FileMode.Create overwrites a file that already has this
                    // number.
                    fs.Write(SendMessage, 0, SendMessage.Length);
                    fs.Write(body, 0, body.Length);
                }

                // QUIT is sent only on this success path after the file is written; its reply is
                // read into inputString and not used.
                if (ssl.CanWrite)
                {
                    bytes = enc.GetBytes("QUIT\r\n");
                    ssl.Write(bytes, 0, bytes.Length);
                    getSize = ssl.Read(bytes, 0, bytes.Length);
                    inputString = enc.GetString(bytes, 0, getSize);
                }
                //送信済みリストに追加
                StringBuilder sb = new StringBuilder();
                
                // Fields, tab-separated: counter, subject, To header text, local send time, folder
                // "sent" plus separator, an id "<UnixTime@hostName>", an empty field, header plus
                // body size in bytes, and the Content-Type line.
                sb.AppendLine(SettingInfo.mailssosu.ToString() + "\t"
                + subject + "\t"
                + rcptTo + "\t"
                + now.ToString("yyyy/MM/dd HH:mm:ss") + "\t"
                + SENT_FOLDER + SEPARATOR + "\t"
                + "<" + UnixTime + "@"
                + hostName + ">\t\t"
                + (SendMessage.Length + body.Length).ToString() + "\t"
                + "Content-Type: text/plain; charset=" 
                + hmojicode[mojicode]);

                // Appends in UTF-16; StreamWriter writes the byte order mark only when the file is
                // new or empty.
                using (StreamWriter sw = new StreamWriter(SENT_FILE, true, Encoding.Unicode))
                {
                    sw.Write(sb.ToString());
                }

                // Runs after mailssosu was raised.
                SettingInfo.SaveSette();
                
                // The SMTP connection is closed before the IMAP copy is made.
                cl.Close();

                // With saving on the server turned on and a sent folder named, the header block
                // and body are joined into one array and passed to SocketServer.SaveMailToIMAP4.
                if (SettingInfo.SaveSentServer && !string.IsNullOrEmpty(SettingInfo.Imap4SentFolder))
                {
                    byte[] mailData = new byte[SendMessage.Length + body.Length];
                    Buffer.BlockCopy(SendMessage, 0, mailData, 0, SendMessage.Length);
                    Buffer.BlockCopy(body, 0, mailData, SendMessage.Length, body.Length);

                    SocketServer sv = new SocketServer();
                    sv.SaveMailToIMAP4(sending, null, null, mailData);
                }
            }
            else
            {
                // DATA was not accepted: the connection is closed without QUIT and nothing is
                // saved.
                cl.Close();
            }
        }

        /// <summary>
        /// Reads a reply over TLS up to its last line, the one with a space after the code, so a
        /// multi-line reply that takes several reads is taken whole.
        /// </summary>
        private static string ReadReplySSL(SslStream ssl, Encoding enc, byte[] bytes)
        {
            // Appends each read to str, so "250-a\r\n" from one read and "250 b\r\n" from the next
            // give "250-a\r\n250 b\r\n" before the loop stops.
            string str = string.Empty;
            int getSize;
            do
            {
                getSize = ssl.Read(bytes, 0, bytes.Length);
                str += enc.GetString(bytes, 0, getSize);
            }
            while (getSize > 0 && !Regex.IsMatch(str, @"(^|\n)\d{3} [^\n]*\n$"));
            return str;
        }

        /// <summary>
        /// Sends QUIT and reads one reply into inputStr; bytes is replaced by the 6-byte QUIT
        /// array, so the caller's buffer is that array afterwards and the read takes at most 6
        /// bytes.
        /// </summary>
        private static void SendQuitCommandSSL(SslStream sslStream, Encoding asciiencode, 
            ref string inputStr, ref byte[] bytes, ref int getSize)
        {
            if (sslStream.CanWrite)
            {
                bytes = asciiencode.GetBytes("QUIT\r\n");
                sslStream.Write(bytes, 0, bytes.Length);
                getSize = sslStream.Read(bytes, 0, bytes.Length);
                inputStr = asciiencode.GetString(bytes, 0, getSize);
            }
        }


        /// <summary>
        /// SMMT接続開始
        /// </summary>
        private void SMTPConnect(Label sending, string rcptTo, ArrayList mArray, string subject, string cc, string bcc
            , byte[] body, string boundary, string resid, short mojicode, int pgpType, ref int result)
        {
            // The 2 second send and receive timeouts are set before Connect so they apply to every
            // read and write on this connection.
            TcpClient cl = new TcpClient();
            cl.ReceiveTimeout = 2000;
            cl.SendTimeout = 2000;
            cl.Connect(hostName, port);

            // Same password override as on the TLS path.
            if (!string.IsNullOrEmpty(smtpPass))
            {
                pass = smtpPass;
            }

            Encoding enc = Encoding.GetEncoding("ASCII");

            sending.Text = "接続されました";

            NetworkStream stream = cl.GetStream();

            string inputString = string.Empty;
            byte[] bytes = new byte[256];

            // Reads and discards the greeting.
            inputString = ReadStreams(stream);

            string str;
            // Type 0 sends HELO and does not log in.
            if (SettingInfo.SmtpType == 0)
            {
                WriteStream(stream, "HELO " + hostName + CRLF);
                str = ReadStreams(stream);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    // Each failure in this method appends a reason to the label after the server
                    // reply, and nothing is saved.
                    sending.Text += "\n接続失敗しました";
                    return;
                }
            }
            else if (SettingInfo.SmtpType == 1)
            {
                // Type 1 sends EHLO and does not log in.
                WriteStream(stream, "EHLO " + hostName + CRLF);
                // ReadStreams gathers every byte already waiting, so a multi-line EHLO reply is
                // taken whole when it has arrived.
                str = ReadStreams(stream);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n接続失敗しました";
                    return;
                }
            }
            else if (SettingInfo.SmtpType == 2)
            {
                // Type 2 sends EHLO and then logs in with CRAM-MD5.
                WriteStream(stream, "EHLO " + hostName + CRLF);
                str = ReadStreams(stream);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n接続失敗しました";
                    return;
                }

                // A reply not starting "33" is read as the server not offering CRAM-MD5.
                WriteStream(stream, "AUTH CRAM-MD5\r\n");
                str = ReadStreams(stream);

                if (str.StartsWith("33"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n認証未対応です";
                    return;
                }

                // Removes "334 " to leave the Base64 challenge for CramMD5.
                string line = str.Substring(4, str.Length - 4);

                string auth_str = this.CramMD5(line, user, pass);
                WriteStream(stream, auth_str + CRLF);

                str = ReadStreams(stream);

                if (str.StartsWith("235"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n認証失敗しました";
                    return;
                }
            }
            else
            {
                // Any plain type other than 0, 1 or 2 (that is, 3) sends EHLO and logs in with
                // AUTH PLAIN.
                WriteStream(stream, "EHLO " + hostName + CRLF);
                str = ReadStreams(stream);

                if (str.StartsWith("250"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n接続失敗しました";
                    return;
                }
                // Same authorization id, user name and password layout as the TLS PLAIN login.
                MemoryStream msPlainEnc = new MemoryStream();
                Encoding encodeUTF8 = Encoding.UTF8;

                msPlainEnc.Write(encodeUTF8.GetBytes(SettingInfo.UserName), 0
                    , encodeUTF8.GetBytes(SettingInfo.UserName).Length);
                msPlainEnc.WriteByte(0);
                msPlainEnc.Write(encodeUTF8.GetBytes(SettingInfo.UserName), 0
                    , encodeUTF8.GetBytes(SettingInfo.UserName).Length);
                msPlainEnc.WriteByte(0);
                msPlainEnc.Write(encodeUTF8.GetBytes(pass), 0
                    , encodeUTF8.GetBytes(pass).Length);

                string auth_str = Convert.ToBase64String(msPlainEnc.ToArray());
                WriteStream(stream, "AUTH PLAIN " + auth_str + CRLF);

                str = ReadStreams(stream);

                if (str.StartsWith("235"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n認証失敗しました";
                    return;
                }
            }

            // The envelope sender is the configured address.
            WriteStream(stream, "MAIL FROM: <" + mailaddress + ">\r\n");
            str = ReadStreams(stream);

            if (str.StartsWith("250"))
            {
                sending.Text = STRING_SUCCESS + str;
            }
            else
            {
                sending.Text = STRING_ERROR + str;

                SendQuitCommand(stream, enc, ref inputString, ref bytes);
                cl.Close();
                sending.Text += "\n送信元設定に失敗しました";
                return;
            }

            // Same per-address RCPT TO loop as on the TLS path.
            foreach (string tostr in mArray)
            {
                WriteStream(stream, "RCPT TO: <" + tostr + ">\r\n");
                str = ReadStreams(stream);

                if (str.StartsWith("25"))
                {
                    sending.Text = STRING_SUCCESS + str;
                }
                else
                {
                    sending.Text = STRING_ERROR + str;

                    SendQuitCommand(stream, enc, ref inputString, ref bytes);
                    cl.Close();
                    sending.Text += "\n送信失敗しました";
                    return;
                }
            }

            // DATA must get 354 before the message goes out.
            WriteStream(stream, "DATA\r\n");
            str = ReadStreams(stream);

            // Encoded-word subject, built the same way as on the TLS path.
            string base64Subject = "=?" + emojicode[mojicode] + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(subject, mojicode)) + "?=";
            DateTime now = System.DateTime.Now;
            string UnixTime = (DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds.ToString();

            if (str.StartsWith("354"))
            {
                // Date header text: local time with "GMT" replaced by the zone setting.
                string dts = now.ToString("r").Replace("GMT", this.timeZone);

                byte[] SendMessage;
                string tt;
                makeSendText(rcptTo, cc, boundary, resid, mojicode, pgpType, base64Subject, UnixTime, dts, out tt, out SendMessage);
                // Sends the header text; WriteStream turns it into bytes with ConvertStrToBytes,
                // giving the same bytes as SendMessage.
                WriteStream(stream, tt);
                // The byte overload writes the body unchanged.
                WriteStream(stream, body);
                string dotcrlf = CRLF;
                dotcrlf += "." + CRLF;
                WriteStream(stream, dotcrlf);
                // Reads the server's verdict on the whole message.
                str = ReadStreams(stream);
                
                // Here QUIT goes out before the verdict is checked, so the session ends on both
                // outcomes.
                SendQuitCommand(stream, enc, ref inputString, ref bytes);
                // A refused message is not kept or listed as sent.
                if (!str.StartsWith("250"))
                {
                    sending.Text = STRING_ERROR + str;
                    cl.Close();
                    sending.Text += "\n送信失敗しました";
                    return;
                }

                // Counter raised only after a 250 reply, the same as on the TLS path.
                SettingInfo.mailssosu++;
                //ローカルへ保存
                using (FileStream fs = new FileStream
                    (PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + SENT_FOLDER + SEPARATOR + MAIL_PREFIX + SettingInfo.mailssosu + MAIL_SUFFIX
                    , FileMode.Create, FileAccess.Write))
                {
                    // The saved file is the headers then the body, overwriting any file with the
                    // same number.
                    fs.Write(SendMessage, 0, SendMessage.Length);
                    fs.Write(body, 0, body.Length);
                }

                //送信済みリストに追加
                    StringBuilder sb = new StringBuilder();
                    
                // Same field layout as the TLS path, except subject and recipients come from the
                // fields set in SendMail.
                sb.AppendLine(SettingInfo.mailssosu.ToString() + "\t"
                    + this.subject + "\t"
                    + this.rcptto + "\t"
                    + now.ToString("yyyy/MM/dd HH:mm:ss") + "\t"
                    + SENT_FOLDER + SEPARATOR + "\t"
                    + "<" + UnixTime + "@"
                    + hostName + ">\t\t"
                    + (SendMessage.Length + body.Length).ToString() + "\t"
                    + "Content-Type: text/plain; charset=" 
                    + hmojicode[mojicode]);

                    // Appends in UTF-16 to the sent list in the current working directory.
                    using (StreamWriter sw = new StreamWriter(SENT_FILE, true, Encoding.Unicode))
                    {
                        sw.Write(sb.ToString());
                    }

                SettingInfo.SaveSette();
                // Closed before the optional IMAP copy.
                cl.Close();

                // Same IMAP copy as on the TLS path: headers and body joined into one array.
                if (SettingInfo.SaveSentServer && !string.IsNullOrEmpty(SettingInfo.Imap4SentFolder))
                {
                    byte[] mailData = new byte[SendMessage.Length + body.Length];
                    Buffer.BlockCopy(SendMessage, 0, mailData, 0, SendMessage.Length);
                    Buffer.BlockCopy(body, 0, mailData, SendMessage.Length, body.Length);

                    SocketServer sv = new SocketServer();
                    sv.SaveMailToIMAP4(sending, null, null, mailData);
                }
                // Appended after any text the IMAP step left in the label.
                sending.Text += "\n送信しました";
            }else
            {
                // DATA was not accepted, so the connection is closed with no QUIT and no copy is
                // saved.
                cl.Close();
                sending.Text += "\n送信失敗しました";
            }
        }


        /// <summary>
        /// QUITコマンド実行
        /// </summary>
        /// <param name="stream">NetworkStream</param>
        /// <param name="asciiencode">エンコード方式</param>
        /// <param name="inputStr">受け取り文字列</param>
        /// <param name="bytes">受け取ったバイト</param>
        private void SendQuitCommand(NetworkStream stream, Encoding asciiencode, 
            ref string inputStr, ref byte[] bytes)
        {
            // Sends QUIT and reads a single chunk of at most 64 bytes as the reply; bytes is
            // replaced with the QUIT bytes.
            if (stream.CanWrite)
            {
                bytes = asciiencode.GetBytes("QUIT\r\n");
                stream.Write(bytes, 0, bytes.Length);
                inputStr = string.Empty;
                inputStr = ReadStream(stream);
            }
        }

        /// <summary>
        /// 送信するメールを作成
        /// </summary>
        private void makeSendText(string rcptTo, string cc, string boundary
            , string resid, short mojicode, int pgpType, string base64Subject
            , string UnixTime, string dts, out string SendText, out byte[] SendByte)
        {
            // Builds the header block as one string ending with an empty line, then turns it into
            // bytes one byte per character.
            SendText = string.Empty;

            // With no name set, From is the bare address; otherwise the name becomes an
            // encoded-word before the address in angle brackets.
            if (string.IsNullOrEmpty(fromName))
            {
                SendText += "From: " + mailaddress + CRLF;
            }
            else
            {
                SendText += "From: =?" + emojicode[mojicode] + "?B?" + 
                Convert.ToBase64String(Unicode2Jis.u2Jis
                (fromName, mojicode)) + 
                "?= <" + mailaddress + ">\r\n";
            }
            // rcptTo is the header text from SendMail, with names already encoded, and is written
            // unchanged.
            SendText += "To: " + rcptTo + CRLF;
            SendText += "Subject: " + base64Subject + CRLF;
            // Cc is left out when SendMail produced no Cc text.
            if (!string.IsNullOrEmpty(cc))
            {
                SendText += "Cc: " + cc + CRLF;
            }

            SendText += "Mime-Version: 1.0\r\n";

            // dts is built by the caller from the local time and the zone setting.
            SendText += "Date: " + dts + CRLF;
            // UnixTime and the address are joined directly, so the "@" in the mail address is the
            // only one in the id.
            SendText += "Message-Id: <" + UnixTime + mailaddress + ">\r\n";

            // References is written only when a non-empty resid is given.
            if (resid != null && resid != "")
            {
                SendText += "References: " + resid + CRLF;
            }

            // With no boundary the message is single-part text in the charset named by
            // hmojicode[mojicode].
            if (string.IsNullOrEmpty(boundary))
            {
                SendText += "Content-Type: text/plain; charset=" + hmojicode[mojicode] + CRLF;
            }
            else
            {
                // pgpType 2 with a boundary gives an encrypted multipart type and adds the PGP
                // version and the inner text charset.
                if (pgpType == 2)
                {
                    SendText += "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=\"" + boundary + "\"\r\n";
                    SendText += "Encrypted: " + SettingInfo.PGPVersion + CRLF;
                    SendText += "X-PGP-Content-Type: text/plain; charset=" + hmojicode[mojicode] + CRLF;


                }
                else if (pgpType == 5)
                {
                    // pgpType 5 gives a signed multipart type with micalg set to pgp-md5.
                    SendText += "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=pgp-md5; boundary=\"" + boundary + "\"\r\n";
                }
                else
                {
                    // Any other pgpType with a boundary gives a plain mixed multipart.
                    SendText += "Content-Type: Multipart/Mixed; boundary=\"" + boundary + "\"\r\n"; 
                }
            }
            // Indexes 3 and 5 (Shift_JIS-2004 and UTF-8) carry bytes above 0x7F, so they are
            // marked 8bit; the ISO-2022-JP family and UTF-7 are marked 7bit.
            if (mojicode == 3 || mojicode == 5)
            {
                SendText += "Content-Transfer-Encoding: 8bit\r\n";
            }
            else
            {
                SendText += "Content-Transfer-Encoding: 7bit\r\n";
            }


            // Reply-To is written only when the setting is not empty.
            if (!string.IsNullOrEmpty(replyTo))
            {
                SendText += "Reply-To: " + replyTo + CRLF;
            }

            SendText += "X-Mailer: JP\r\n";
            SendText += "User-Agent: JP\r\n";

            // When no PGP version is set the accepted version is given as 2.
            if (string.IsNullOrEmpty(SettingInfo.PGPVersion))
            {
                SendText += "X-PGP-Accept-Version: 2\r\n";
            }
            else
            {
                SendText += "X-PGP-Accept-Version: " + SettingInfo.PGPVersion + CRLF;
            }
            // The empty line ends the headers; the body written next starts right after it.
            SendText += CRLF;

            // SendByte holds the same text as SendText, one byte per character.
            SendByte = ConvertStrToBytes(SendText);
        }

        /// <summary>
        /// NetworkStreamから受信する
        /// </summary>
        /// <param name="stream">NetworkStream</param>
        /// <returns>受信した文字列</returns>
        private string ReadStream(NetworkStream stream)
        {
            // One read of at most BUFF_SIZE bytes, so a longer reply is cut and the rest stays in
            // the stream for the next read.
            int getSize = 0;
            string InputString = string.Empty;
            byte[] bytes = new byte[Smtp.BUFF_SIZE];
            try
            {
                if (stream.CanRead)
                {
                    getSize = stream.Read(bytes, 0, BUFF_SIZE);
                    InputString = ConvertBytesToStr(bytes, getSize);
                    return InputString;
                }
                else
                {
                    // An unreadable stream or a failed read shows a message box and gives an empty
                    // string, which then fails every reply-code check.
                    MessageBox.Show("Error: Can't Read NetworkStream ");
                    return "";
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message.ToString(),
                    "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return string.Empty;
            }
        }

        /// <summary>
        /// NetworkStreamから受信する
        /// </summary>
        /// <param name="stream">NetworkStream</param>
        /// <returns>受信した文字列</returns>
        private string ReadStreams(NetworkStream stream)
        {
            // Keeps reading 64-byte chunks while DataAvailable is true, so 150 bytes already
            // waiting come in reads of 64, 64 and 22.
            int getSize = 0;
            string InputString = string.Empty;
            byte[] bytes = new byte[Smtp.BUFF_SIZE];
            try
            {
                do
                {
                    if (stream.CanRead)
                    {
                        getSize = stream.Read(bytes, 0, BUFF_SIZE);
                        InputString += ConvertBytesToStr(bytes, getSize);
                    }
                    else
                    {
                        MessageBox.Show("Error: Can't Read NetworkStream ", 
                            "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return string.Empty;
                    }
                }
                while (stream.DataAvailable);

                return InputString;
            }
            catch (Exception e)
            {
                // A timeout after 2 seconds lands here as an exception; the message box is shown
                // and the empty string leads the caller to its error branch.
                MessageBox.Show(e.Message.ToString(),
                    "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return string.Empty;
            }
        }

        /// <summary>
        /// バイト配列から文字列を作成
        /// </summary>
        /// <param name="bytes">バイト列</param>
        /// <param name="length">受信したバイト数</param>
        /// <returns>文字列</returns>
        public static string ConvertBytesToStr(byte[] bytes, int length)
        {
            // Maps each byte to the character with the same code, so 0x41 gives "A" and 0xE9 gives
            // U+00E9; no multi-byte decoding is done.
            char[] charArray = new char[length];
            for (int i = 0; i < length; i++)
            {
                charArray[i] = Convert.ToChar(bytes[i]);
            }
            string retString = new string(charArray);
            return retString;
        }

        /// <summary>
        /// NetworkStreamに送信する
        /// </summary>
        /// <param name="stream">NetworkStream</param>
        /// <param name="str">送信したい文字列</param>
        /// <returns>送信が成功ならTrue</returns>
        private bool WriteStream(NetworkStream stream, string str)
        {
            // Returns false when the stream can't be written or the write throws; the callers in
            // this class do not check the result.
            try
            {
                if (stream.CanWrite)
                {
                    byte[] bytes = ConvertStrToBytes(str);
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
        /// NetworkStreamに送信する
        /// </summary>
        /// <param name="stream">NetworkStream</param>
        /// <param name="bytes">送信したい文字列</param>
        /// <returns>送信が成功ならTrue</returns>
        private bool WriteStream(NetworkStream stream, byte[] bytes)
        {
            // Same as the string overload but writes the bytes as given, with no conversion.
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
        /// 文字列からバイト配列を作る
        /// </summary>
        /// <param name="str">文字列</param>
        /// <returns>バイト配列</returns>
        /// <remarks>BOMを削りつつ、バイト配列を作る（こういう方法が一番楽だっただけです）
        /// </remarks>
        private static byte[] ConvertStrToBytes(string str)
        {
            // Produces one byte per character, so the result length always equals str.Length.
            byte[][] buf = new byte[str.Length][];
            byte[] str2bytes = new byte[str.Length];
            char[] charArray = str.ToCharArray(0, str.Length);

            int bufcount = 0;

            for (int i = 0; i < charArray.Length; i++)
            {
                // BitConverter.GetBytes gives the two bytes of the char in machine order; on a
                // little-endian machine the low byte comes first.
                buf[i] = BitConverter.GetBytes(charArray[i]);
                // Copies all but the last byte of each char, which on a little-endian machine is
                // the low byte, so 'A' (0x0041) gives 0x41 and characters above U+00FF keep only
                // their low byte.
                for (int j = 0; j < buf[i].Length - 1; j++)
                {
                    str2bytes[bufcount + j] = buf[i][j];
                }
                // Moves the output position by one per character, since the two-byte char gave one
                // byte.
                bufcount = bufcount + buf[i].Length - 1;
            }

            return str2bytes;
        }

        /// <summary>
        /// CRAMMD5を計算する
        /// </summary>
        /// <param name="challenge">challenge文字列</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="pass">パスワード</param>
        private string CramMD5(string challenge, string user, string pass)
        {
            // CRAM-MD5 answer: HMAC-MD5 keyed with the UTF-8 password over the decoded challenge,
            // giving 16 bytes.
            HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(pass));
            byte[] result = hmac.ComputeHash(Convert.FromBase64String(challenge));
            string buffer = "";
            foreach (byte b in result)
            {
                // Two lowercase hex digits per byte, so 10 gives "0a" and the digest becomes 32
                // characters.
                buffer += b.ToString("x02");
            }
            // The reply is "user" plus a space plus the hex digest, in ASCII, Base64 encoded for
            // the server.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(user + " " + buffer));

        }

        private static bool OnCertificateValidation(object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors errors)
        {
            // Accepts the certificate when there are no policy errors; when
            // SettingInfo.IsNotCheckSSL is set, it is accepted whatever errors are reported.
            if (errors != SslPolicyErrors.None && !SettingInfo.IsNotCheckSSL)
            {
                return false;
            }
            return true;
        }
    }
}
