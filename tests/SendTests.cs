/*
 * Runs the mail sender against a scripted SMTP server and checks what the server receives and what
 * the client stores. Smtpd answers each command line, keeps state across lines for DATA and the
 * CRAM-MD5 reply, and collects the message in Data, while Peer serves it on a port and records the
 * client's lines in Lines. The first two tests call SendMail directly across several SMTP types,
 * with and without TLS, and with a refused message. The rest go through the compose window,
 * Compose then Send, to check attachments and PGP. Every test starts with Env.Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace jp.Tests
{
    public class SendTests
    {
        /// <summary>
        /// An SMTP server's answers: it takes taro/himitsu by CRAM-MD5 and PLAIN and keeps the
        /// message of DATA in Data.
        /// </summary>
        class Smtpd
        {
            /// <summary>
            /// Each message line goes in with its CRLF put back; the closing "." is left out, so
            /// Header and the copy comparison see just the message.
            /// </summary>
            public readonly StringBuilder Data = new StringBuilder();
            /// <summary>
            /// Done is set only when the closing dot arrives; Refuse turns that final reply from
            /// 250 into 552.
            /// </summary>
            public bool Done, Refuse;
            bool inData, inCram;
            const string Challenge = "<1896.697170952@mailhost>";

            public string Answer(string line)
            {
                // While in DATA every line is stored and null is returned in place of a reply,
                // until the lone dot ends the message.
                if (inData)
                {
                    if (line == ".")
                    {
                        inData = false;
                        Done = true;
                        return Refuse ? "552 5.3.4 Message size exceeds fixed limit\r\n" : "250 OK\r\n";
                    }
                    Data.Append(line + "\r\n");
                    return null;
                }
                // The line after the 334 challenge is the client's base64 reply, expected to be
                // "taro " plus the lowercase hex HMAC-MD5 of Challenge keyed with "himitsu"; the
                // flag is cleared first, so a wrong reply is answered 535 only once.
                if (inCram)
                {
                    inCram = false;
                    // BitConverter gives dashed uppercase hex such as "0A-1B", which becomes
                    // "0a1b" here.
                    string digest = BitConverter.ToString(new HMACMD5(Encoding.ASCII.GetBytes("himitsu"))
                        .ComputeHash(Encoding.ASCII.GetBytes(Challenge))).Replace("-", "").ToLower();
                    return Encoding.ASCII.GetString(Convert.FromBase64String(line)) == "taro " + digest ? "235 Authenticated\r\n" : "535 Failed\r\n";
                }
                // longer than one 256-byte read
                if (line.StartsWith("EHLO")) return "250-mailhost.example.jp Hello, pleased to meet you\r\n250-PIPELINING\r\n250-SIZE 10240000\r\n"
                    + "250-ETRN\r\n250-ENHANCEDSTATUSCODES\r\n250-8BITMIME\r\n250-DSN\r\n250-SMTPUTF8\r\n250-CHUNKING\r\n"
                    + "250-X-EXTENSION-ONE\r\n250-X-EXTENSION-TWO\r\n250-X-EXTENSION-THREE\r\n250-AUTH PLAIN CRAM-MD5\r\n250 HELP\r\n";
                // longer than one 64-byte read
                if (line.StartsWith("RCPT")) return "250 2.1.5 Ok, the recipient is accepted and will be delivered to its mailbox\r\n";
                if (line == "AUTH CRAM-MD5")
                {
                    inCram = true;
                    return "334 " + Convert.ToBase64String(Encoding.ASCII.GetBytes(Challenge)) + "\r\n";
                }
                if (line.StartsWith("AUTH PLAIN"))
                {
                    // PLAIN passes only when the initial response on the same line decodes to
                    // "taro", "taro" and "himitsu" joined by NUL bytes.
                    return line == "AUTH PLAIN " + Convert.ToBase64String(Encoding.ASCII.GetBytes("taro\0taro\0himitsu")) ? "235 Authenticated\r\n" : "535 Failed\r\n";
                }
                if (line == "DATA")
                {
                    inData = true;
                    return "354 End data with <CR><LF>.<CR><LF>\r\n";
                }
                // Any other command, MAIL FROM among them, gets 250, and QUIT gets 221.
                return line == "QUIT" ? "221 Bye\r\n" : "250 OK\r\n";
            }

            public string Header(string name)
            {
                // First throws when no line starts with the header name, which fails the test;
                // folded continuation lines are not joined.
                string line = Data.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None).First(l => l.StartsWith(name + ": "));
                // Env.Latin turns the stored chars back into their raw bytes before the MIME
                // encoded words are decoded.
                return mimedec.DecodeHeaderText(Env.Latin.GetBytes(line.Substring(name.Length + 2)));
            }
        }

        /// <summary>
        /// Types 6 and 7 run over TLS with the certificate from Peer.Certificate; case 3 gives SMTP
        /// its own password.
        /// </summary>
        [Theory]
        [InlineData(0, false, "")]
        [InlineData(1, false, "")]
        [InlineData(2, false, "")]
        [InlineData(3, false, "himitsu")]   // PLAIN with an SMTP password of its own
        [InlineData(6, true, "")]
        [InlineData(7, true, "himitsu")]
        public void SendsByEachAuthAndKeepsTheCopyUnderTheListNumber(int smtpType, bool tls, string smtpPass)
        {
            Env.Reset();
            SettingInfo.SmtpType = smtpType;
            // The POP password is set to something else, so the PLAIN check passes only if the
            // SMTP password is the one sent.
            if (smtpPass.Length > 0)
            {
                SettingInfo.Password = "pop-password";
                SettingInfo.SMTPPass = smtpPass;
            }
            // The counter starts at 4 and the copy is expected under number 5, one past it.
            SettingInfo.mailssosu = 4;
            Smtpd smtpd = new Smtpd();
            Label label = new Label();
            using (Peer peer = new Peer("220 mailhost ESMTP\r\n", smtpd.Answer, tls ? Peer.Certificate() : null))
            {
                SettingInfo.SmtpPort = peer.Port;
                byte[] body = Unicode2Jis.u2Jis("本文です。\r\n", 0);
                // The fifth argument carries the BCC address: it must reach the server as a RCPT
                // but never appear in the message itself.
                new Smtp().SendMail(label, "鈴木 <suzuki@example.jp>, hanako@example.jp (花子)", "会議のお知らせ", "", "bcc@example.jp",
                    body, "", "<seed-1@example.jp>", 0, 0);
                Assert.Contains("RCPT TO: <suzuki@example.jp>", peer.Lines);
                Assert.Contains("RCPT TO: <bcc@example.jp>", peer.Lines);
            }
            // label.Text is shown on failure, as it holds the client's status text.
            Assert.True(smtpd.Done, label.Text);
            Assert.Equal("会議のお知らせ", smtpd.Header("Subject"));
            // No sender is passed to SendMail, so this From comes from the settings Env.Reset
            // leaves.
            Assert.Equal("山田 太郎 <taro@example.jp>", smtpd.Header("From"));
            Assert.Contains("(花子)", smtpd.Header("To").Replace(" ", ""));
            Assert.Equal("<seed-1@example.jp>", smtpd.Header("References"));
            Assert.DoesNotContain("bcc@example.jp", smtpd.Data.ToString());

            // Single requires exactly one UTF-16 line in sentlist.txt, whose first tab field is
            // the list number.
            string line = File.ReadAllLines(Path.Combine(Env.Folder, "sentlist.txt"), Encoding.Unicode).Single();
            Assert.Equal("5", line.Split('\t')[0]);
            string copy = File.ReadAllText(Path.Combine(Env.Folder, "messages", "sent", "M5.TXT"), Env.Latin);
            // The saved copy matches what the server took, apart from the final CRLF.
            Assert.Equal(smtpd.Data.ToString(), copy + "\r\n");
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(4, true)]
        public void RefusedMessageIsNeitherKeptNorListedAsSent(int smtpType, bool tls)
        {
            // With Refuse the server answers 552 after the dot: nothing may be listed or saved,
            // and the counter must still read 0.
            Env.Reset();
            SettingInfo.SmtpType = smtpType;
            Smtpd smtpd = new Smtpd { Refuse = true };
            Label label = new Label();
            using (Peer peer = new Peer("220 mailhost ESMTP\r\n", smtpd.Answer, tls ? Peer.Certificate() : null))
            {
                SettingInfo.SmtpPort = peer.Port;
                new Smtp().SendMail(label, "hanako@example.jp", "大きな添付", "", "", Unicode2Jis.u2Jis("本文\r\n", 0), "", "", 0, 0);
            }
            Assert.Contains("552", label.Text);
            Assert.False(File.Exists(Path.Combine(Env.Folder, "sentlist.txt")));
            Assert.Empty(Directory.GetFiles(Path.Combine(Env.Folder, "messages", "sent")));
            Assert.Equal(0, SettingInfo.mailssosu);
        }

        /// <summary>
        /// Show and DoEvents let the window finish loading before its fields are filled in.
        /// </summary>
        static Wind Compose(MailClient main, string to, string body)
        {
            Wind wind = new Wind();
            wind.mainForm = main;
            wind.Show();
            Application.DoEvents();
            wind.SetMailTo(to);
            wind.SetSubject("添付のテスト");
            Env.Get<RichTextBox>(wind, "richTextBox1").Text = body;
            return wind;
        }

        /// <summary>Presses send in the compose window and returns what the SMTP server took.</summary>
        static Smtpd Send(Wind wind)
        {
            Smtpd smtpd = new Smtpd();
            using (Peer peer = new Peer("220 mailhost ESMTP\r\n", smtpd.Answer))
            {
                SettingInfo.SmtpPort = peer.Port;
                Env.Call(wind, "toolStripButton1_Click", null, EventArgs.Empty);
                // The loop pumps messages until the server sees the dot, or for about four seconds
                // (200 × 20 ms).
                for (int i = 0; i < 200 && !smtpd.Done; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
            return smtpd;
        }

        [Fact]
        public void ComposeWindowSendsAnAttachmentUnderItsJapaneseName()
        {
            Env.Reset();
            SettingInfo.IsUseRFC2231 = true;
            // The eight bytes include CR LF, NUL and high bytes, so base64 must carry them
            // unchanged, and the file's Japanese name tests RFC 2231 naming.
            string file = Path.Combine(Path.GetTempPath(), "資料.bin");
            byte[] bytes = { 0x48, 0x0D, 0x0A, 0x00, 0x01, 0x80, 0xFE, 0xFF };
            File.WriteAllBytes(file, bytes);
            MailClient main = Env.Main();
            Wind wind = Compose(main, "taro@example.jp", "添付します。\n");
            // The attachment is set through the private fileInfo field.
            typeof(Wind).GetField("fileInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(wind, new FileInfo(file));
            // The PGP modes send the body alone: the send is refused rather than losing the file.
            Env.Get<ToolStripComboBox>(wind, "toolStripComboBox2").SelectedIndex = 1;
            // Exactly one message must be shown, it must mention the attachment, and no owned form
            // may stay open.
            Assert.Contains("添付ファイル", Env.Answering(() => Env.Call(wind, "toolStripButton1_Click", null, EventArgs.Empty)).Single());
            Assert.Empty(wind.OwnedForms);
            Env.Get<ToolStripComboBox>(wind, "toolStripComboBox2").SelectedIndex = 0;
            Smtpd smtpd = Send(wind);
            string data = smtpd.Data.ToString();
            Assert.Contains("Content-Type: Multipart/Mixed; boundary=", data);
            Assert.Contains(Encoding.ASCII.GetString(Unicode2Jis.u2Jis("添付します。\r\n", 0)), data);
            string disposition = data.Split(new[] { "\r\n" }, StringSplitOptions.None).First(l => l.StartsWith("Content-Disposition"));
            // Ten is the length of "filename*=", so name holds the encoded value alone.
            string name = disposition.Substring(disposition.IndexOf("filename*=") + 10);
            Assert.Equal("資料.bin", mimedec.DecodeRfc2231Text(Env.Latin.GetBytes(name)));
            Assert.Contains(Convert.ToBase64String(bytes), data);
            main.Dispose();
        }

        [Fact]
        public void PgpEncryptsThroughTheCmdStandInAndGnuPG()
        {
            Env.Reset();
            // A new GNUPGHOME each run means only the key made below exists.
            string home = Path.Combine(Path.GetTempPath(), "jp-tests-gnupg");
            if (Directory.Exists(home))
            {
                Directory.Delete(home, true);
            }
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("GNUPGHOME", home);
            string bin = Path.GetDirectoryName(new Uri(typeof(SendTests).Assembly.CodeBase).LocalPath);
            string stubs = Path.GetFullPath(Path.Combine(bin, "..", "..", "..", "..", "stubs"));
            // The stubs folder goes ahead of PATH, joined with ':', so "gpg" resolves there first.
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Peer.Run("gpg", "--batch --passphrase \"\" --quick-gen-key \"Taro <taro@example.jp>\" future-default default never", home);
            SettingInfo.PgpPath = "gpg";
            SettingInfo.PGPVersion = "GPG";

            MailClient main = Env.Main();
            Wind wind = Compose(main, "Taro <taro@example.jp>", "秘密の本文\n");
            Env.Get<ToolStripComboBox>(wind, "toolStripComboBox2").SelectedIndex = 1;
            Smtpd smtpd = Send(wind);
            string data = smtpd.Data.ToString();
            string armored = data.Substring(data.IndexOf("-----BEGIN PGP MESSAGE-----"));
            File.WriteAllText(Path.Combine(home, "mail.asc"), armored);
            // Decrypting must name the generated key's user, and the plaintext must equal the JIS
            // bytes of the body with CRLF.
            Assert.Contains("Taro <taro@example.jp>", Peer.Run("gpg", "--batch --decrypt --output plain mail.asc", home));
            Assert.Equal(Unicode2Jis.u2Jis("秘密の本文\r\n", 0), File.ReadAllBytes(Path.Combine(home, "plain")));
            // The temporary file used for PGP must be gone after sending.
            Assert.False(File.Exists(Path.Combine(Env.Folder, "tmp", "mail.tmp")));

            // PGP/MIME signature over a UTF-8 body: its part says 8bit
            wind = Compose(main, "Taro <taro@example.jp>", "署名の本文\n");
            Env.Get<ToolStripComboBox>(wind, "charsetComboBox1").SelectedIndex = 5;
            Env.Get<ToolStripComboBox>(wind, "toolStripComboBox2").SelectedIndex = 5;
            smtpd = Send(wind);
            // The received chars are turned back into bytes with Env.Latin and then read as UTF-8,
            // so the Japanese body can be compared.
            Assert.Contains("charset=UTF-8\r\nContent-Transfer-Encoding: 8bit\r\n\r\n署名の本文", Encoding.UTF8.GetString(Env.Latin.GetBytes(smtpd.Data.ToString())));
            main.Dispose();
        }
    }
}
