using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace jp.Tests
{
    public class ReceiveTests
    {
        // As Dovecot greets: 76 bytes with the APOP timestamp, more than one 64-byte read.
        const string PopGreeting = "+OK Dovecot (Debian) ready. <3a1f.1.6b1fbe72c0ffee42@mailhost.example.jp>\r\n";

        static readonly string MailA = "From: =?ISO-2022-JP?B?GyRCOzNFRBsoQg==?= <yamada@example.jp>\r\n"
            + "Subject: =?ISO-2022-JP?B?GyRCMnE1RCROJCpDTiRpJDsbKEI=?=\r\n"
            + "Date: Mon, 15 Jan 2024 10:00:00 +0900\r\nMessage-ID: <a@example.jp>\r\n"
            + "Content-Type: text/plain; charset=ISO-2022-JP\r\n\r\n.leading dot\r\nbody\r\n";
        static readonly string MailB = "From: b@example.jp\r\nSubject: plain\r\nMessage-ID: <b@example.jp>\r\n\r\nsecond\r\n";

        static string Pop3(string line, string mail)
        {
            // longer than one 64-byte read
            if (line.StartsWith("PASS")) return line == "PASS himitsu" ? "+OK Logged in. Welcome to the mail service of example.jp; have a nice day.\r\n" : "-ERR [AUTH] Authentication failed.\r\n";
            if (line == "STAT") return "+OK 2 300\r\n";
            if (line == "UIDL") return "+OK\r\n1 uid-a\r\n2 uid-b\r\n.\r\n";
            if (line.StartsWith("RETR")) return "+OK\r\n" + (line == "RETR 1" ? mail.Replace("\r\n.", "\r\n..") : MailB) + ".\r\n";
            return "+OK\r\n";
        }

        static string Imap(string line, string mail)
        {
            string tag = line.Split(' ')[0];
            string command = line.Substring(tag.Length + 1);
            if (command.StartsWith("LOGIN")) return command == "LOGIN taro himitsu" ? tag + " OK Logged in\r\n" : tag + " NO [AUTHENTICATIONFAILED] Authentication failed.\r\n";
            if (command.StartsWith("LIST")) return "* LIST (\\HasNoChildren) \".\" work\r\n* LIST (\\HasNoChildren) \".\" INBOX\r\n" + tag + " OK List completed.\r\n";
            if (command.StartsWith("SELECT")) return "* 1 EXISTS\r\n" + tag + " OK [READ-WRITE] Select completed.\r\n";
            if (command.StartsWith("FETCH")) return "* 1 FETCH (UID 7 RFC822.SIZE " + mail.Length + ")\r\n" + tag + " OK Fetch completed (0.001 + 0.000 secs).\r\n";
            if (command.StartsWith("UID FETCH 7")) return "* 1 FETCH (UID 7 FLAGS (\\Seen) RFC822 {" + mail.Length + "}\r\n" + mail + ")\r\n" + tag + " OK Fetch completed.\r\n";
            if (command.StartsWith("LOGOUT")) return "* BYE Logging out\r\n" + tag + " OK Logout completed.\r\n";
            return tag + " OK done.\r\n";
        }

        static void Receive(MailClient main)
        {
            Env.Call(main, "受信ToolStripButton_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void Pop3ReceiveListsStoresAndSkipsKnownMails()
        {
            Env.Reset();
            MailClient main = Env.Main();
            using (Peer peer = new Peer(PopGreeting, l => Pop3(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 1;   // APOP: needs the whole timestamp of the greeting
                Receive(main);
            }
            ListView list = Env.Get<ListView>(main, "listView1");
            Assert.Equal(2, list.Items.Count);
            Assert.Equal("会議のお知らせ", list.Items[0].SubItems[1].Text);
            Assert.Equal("山田 <yamada@example.jp>", list.Items[0].SubItems[2].Text);
            Assert.StartsWith(MailA, File.ReadAllText(Path.Combine(Env.Folder, "messages", "M1.TXT")));
            string[] lines = File.ReadAllLines(Path.Combine(Env.Folder, "maillist.txt"), Encoding.Unicode);
            Assert.Equal("uid-b", lines[1].Split('\t')[6]);

            list.Items[0].Selected = true;
            Application.DoEvents();
            Assert.Contains("Subject: 会議のお知らせ", Env.Get<TextBox>(main, "textBox1").Text);

            // USER and PASS with a greeting that has no APOP timestamp
            using (Peer peer = new Peer("+OK Dovecot ready.\r\n", l => Pop3(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 0;
                Assert.Empty(Env.Answering(() => Receive(main)));
                Assert.Equal(new[] { "USER taro", "PASS himitsu", "STAT", "UIDL" }, peer.Lines.Take(4));
                Assert.DoesNotContain(peer.Lines, l => l.StartsWith("RETR"));
            }
            Assert.Equal(2, list.Items.Count);

            // POP3 over TLS: a message cut by a read timeout is neither kept nor marked as received
            using (Peer peer = new Peer(PopGreeting, l => l == "UIDL" ? "+OK\r\n1 uid-c\r\n.\r\n"
                : l == "RETR 1" ? "+OK\r\nSubject: cut\r\n\r\npart of the bo" : Pop3(l, MailA), Peer.Certificate()))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 2;
                Receive(main);
                Assert.Contains("RETR 1", peer.Lines);
            }
            Assert.Equal(2, list.Items.Count);
            Assert.DoesNotContain("uid-c", File.ReadAllText(Path.Combine(Env.Folder, "maillist.txt"), Encoding.Unicode));
            main.Dispose();
        }

        [Fact]
        public void Imap4ReceiveStoresAFolderBesideTheInbox()
        {
            Env.Reset();
            MailClient main = Env.Main();
            SettingInfo.Imap4Folder = SettingInfo.Imap4FolderLocal = "work";
            using (Peer peer = new Peer("* OK [CAPABILITY IMAP4rev1] Dovecot ready.\r\n", l => Imap(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 3;
                Receive(main);
                Assert.Contains(peer.Lines, l => l.EndsWith("SELECT \"work\""));
            }
            Assert.Equal(MailA, File.ReadAllText(Path.Combine(Env.Folder, "messages", "work", "M1.TXT")));
            string[] items = File.ReadAllLines(Path.Combine(Env.Folder, "maillist.txt"), Encoding.Unicode)[0].Split('\t');
            Assert.Equal("work", items[4]);
            Assert.Equal("7", items[6]);
            Assert.Equal(new[] { "work", "INBOX" }, SettingInfo.Imap4List.Cast<string>().Where(f => f.Length > 0));

            // an empty mailbox: the tagged reply to FETCH is the first line
            using (Peer peer = new Peer("* OK ready.\r\n", l => l.EndsWith("FETCH 1:* (UID RFC822.SIZE)")
                ? l.Split(' ')[0] + " BAD Error in IMAP command FETCH: Invalid messageset\r\n" : Imap(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                Assert.Empty(Env.Answering(() => Receive(main)));
                Assert.Contains(peer.Lines, l => l.EndsWith(" LOGOUT"));
            }
            main.Dispose();
        }

        [Fact]
        public void Imap4OverTlsReadsEachReplyWholeAndLogsOut()
        {
            Env.Reset();
            MailClient main = Env.Main();
            using (Peer peer = new Peer("* OK Dovecot ready.\r\n", l => Imap(l, MailA), Peer.Certificate()))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 5;
                Receive(main);
                Assert.Contains(peer.Lines, l => l.EndsWith(" LOGOUT"));
            }
            Assert.Equal(MailA, File.ReadAllText(Path.Combine(Env.Folder, "messages", "M1.TXT")));
            main.Dispose();
        }

        [Fact]
        public void DeleteRemovesTheMailWithThatUidl()
        {
            Env.Reset();
            Label label = new Label();
            // "uid-b" is also part of another mail's UIDL
            using (Peer peer = new Peer(PopGreeting, l => l == "UIDL" ? "+OK\r\n1 uid-bb\r\n2 uid-b\r\n.\r\n" : Pop3(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                new SocketServer().DeleteMail(label, null, "uid-b");
                Assert.Contains("DELE 2", peer.Lines);
                Assert.DoesNotContain("DELE 1", peer.Lines);
            }
            using (Peer peer = new Peer("* OK ready.\r\n", l => Imap(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 3;
                new SocketServer().DeleteMail(label, null, "7");
                Assert.Contains(peer.Lines, l => l.EndsWith("UID STORE 7 +FLAGS (\\Deleted)"));
                Assert.Contains(peer.Lines, l => l.EndsWith("EXPUNGE"));
            }
            Assert.StartsWith("削除終了", label.Text);
            using (Peer peer = new Peer("* OK ready.\r\n", l => Imap(l, MailA), Peer.Certificate()))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 5;
                new SocketServer().DeleteMail(label, null, "7");
                Assert.Contains(peer.Lines, l => l.EndsWith(" LOGOUT"));
            }
            Assert.Equal("削除終了\n7", label.Text);
        }

        [Fact]
        public void WrongPasswordShowsTheServersError()
        {
            Env.Reset();
            SettingInfo.Password = "wrong";
            Label label = new Label();
            using (Peer peer = new Peer(PopGreeting, l => Pop3(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                new SocketServer().ReceiveMail(label, null);
            }
            Assert.Equal("Error: -ERR [AUTH] Authentication failed.\r\n", label.Text);
            using (Peer peer = new Peer("* OK ready.\r\n", l => Imap(l, MailA)))
            {
                SettingInfo.Pop3Port = peer.Port;
                SettingInfo.Pop3Type = 3;
                new SocketServer().ReceiveMail(label, null);
            }
            Assert.Contains("AUTHENTICATIONFAILED", label.Text);
            // a server that refuses CRAM-MD5, over IMAP and over TLS
            foreach (int type in new[] { 4, 6 })
            {
                using (Peer peer = new Peer("* OK ready.\r\n", l => l.EndsWith("AUTHENTICATE CRAM-MD5")
                    ? l.Split(' ')[0] + " NO Unsupported authentication mechanism\r\n" : Imap(l, MailA), type == 6 ? Peer.Certificate() : null))
                {
                    SettingInfo.Pop3Port = peer.Port;
                    SettingInfo.Pop3Type = type;
                    Env.Answering(() => new SocketServer().ReceiveMail(label, null));
                }
                Assert.Equal("Error: 0001 NO Unsupported authentication mechanism\r\n", label.Text);
            }
            Assert.False(File.Exists(Path.Combine(Env.Folder, "messages", "M1.TXT")));
        }

        [Fact]
        public void SaveDialogHasAButtonPerAttachmentNestedPartsIncludedAndSavesEach()
        {
            Env.Reset();
            File.WriteAllText(Path.Combine(Env.Folder, "messages", "M1.TXT"),
                "Subject: parts\r\nContent-Type: multipart/mixed; boundary=\"outer\"\r\n\r\n"
                + "--outer\r\nContent-Type: application/octet-stream\r\nContent-Transfer-Encoding: base64\r\n\r\nZmlyc3Q=\r\n"
                + "--outer\r\nContent-Type: multipart/alternative; boundary=\"inner\"\r\n\r\n"
                + "--inner\r\nContent-Type: text/plain\r\n\r\ntext\r\n"
                + "--inner\r\nContent-Type: text/html\r\n\r\n<p>html</p>\r\n--inner--\r\n"
                + "--outer\r\nContent-Type: multipart/related; boundary=\"other\"\r\n\r\n"
                + "--other\r\nContent-Type: text/plain\r\n\r\nrelated\r\n--other--\r\n"
                + "--outer\r\nContent-Type: application/octet-stream\r\nContent-Transfer-Encoding: base64\r\n"
                + "Content-Disposition: attachment; filename*=UTF-8''%E8%B3%87%E6%96%99.txt\r\n\r\nSGVsbG8=\r\n--outer--\r\n");
            MailSave save = new MailSave("1", "");
            FlowLayoutPanel panel = Env.Get<FlowLayoutPanel>(save, "flowLayoutPanel1");
            Assert.Equal(new[] { "button0", "button1", "button2", "button3", "button4", "button5" }, panel.Controls.Cast<Control>().Select(c => c.Name));

            // the part before a container, a part of the first of two containers, the last attachment
            string n = Environment.NewLine;
            string[] saved = { "first", "text" + n, "<p>html</p>" + n, "related" + n, "Hello" };
            for (int i = 1; i <= 5; i++)
            {
                string file = Path.Combine(Env.Folder, "tmp", "saved" + i);
                Env.Answering(() => Env.Call(save, "button1_Click", panel.Controls["button" + i], EventArgs.Empty),
                    Env.Get<SaveFileDialog>(save, "saveFileDialog1"), file);
                Assert.Equal(saved[i - 1], File.ReadAllText(file));
            }
        }
    }
}
