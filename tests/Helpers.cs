using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace jp.Tests
{
    static class Env
    {
        public static readonly string Folder = Path.GetDirectoryName(typeof(MailClient).Assembly.Location);
        public static readonly Encoding Latin = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>Clears what a run leaves beside the program and gives SettingInfo plain values.</summary>
        public static void Reset()
        {
            foreach (string f in new[] { "sette.xml", "maillist.txt", "sentlist.txt", "address.txt" })
            {
                File.Delete(Path.Combine(Folder, f));
            }
            foreach (string d in new[] { "messages", "tmp" })
            {
                if (Directory.Exists(Path.Combine(Folder, d)))
                {
                    Directory.Delete(Path.Combine(Folder, d), true);
                }
            }
            Directory.CreateDirectory(Path.Combine(Folder, "messages", "sent"));
            Directory.CreateDirectory(Path.Combine(Folder, "tmp"));
            Directory.SetCurrentDirectory(Folder);
            SettingInfo.MailAddress = "taro@example.jp";
            SettingInfo.MyName = "山田 太郎";
            SettingInfo.UserName = "taro";
            SettingInfo.Password = "himitsu";
            SettingInfo.SMTPPass = "";
            SettingInfo.PopServer = SettingInfo.SmtpServer = "127.0.0.1";
            SettingInfo.Pop3Type = SettingInfo.SmtpType = 0;
            SettingInfo.Imap4Folder = SettingInfo.Imap4FolderLocal = null;
            SettingInfo.IsReceiveStatus = SettingInfo.SaveSentServer = SettingInfo.IsNotEncPass = false;
            SettingInfo.IsNotCheckSSL = true;
            SettingInfo.ReplyTo = "";
            SettingInfo.PGPVersion = "";
            SettingInfo.mailsosu = SettingInfo.mailssosu = 0;
        }

        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Runs an action that opens modal dialogs and answers them as a user would: each message
        /// box is read and closed, and a save dialog, if given, is given the path and saved.
        /// Returns the message boxes' texts.
        /// </summary>
        public static List<string> Answering(Action action, System.Windows.Forms.FileDialog save = null, string path = null)
        {
            List<string> texts = new List<string>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (System.Windows.Forms.Form form in new System.Collections.ArrayList(System.Windows.Forms.Application.OpenForms))
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        texts.Add(Get<string>(form, "msgbox_text"));
                        form.Close();
                    }
                }
                if (save != null)
                {
                    BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                    var name = (System.Windows.Forms.ComboBox)typeof(System.Windows.Forms.FileDialog).GetField("fileNameComboBox", flags).GetValue(save);
                    if (name.FindForm() != null && name.FindForm().Visible)
                    {
                        name.Text = path;
                        ((System.Windows.Forms.Button)typeof(System.Windows.Forms.FileDialog).GetField("openSaveButton", flags).GetValue(save)).PerformClick();
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        /// <summary>The main window, loaded as the program starts it.</summary>
        public static MailClient Main()
        {
            MailClient main = new MailClient();
            main.Show();
            System.Windows.Forms.Application.DoEvents();
            return main;
        }
    }

    /// <summary>
    /// A mail server on loopback for one connection: it sends the greeting, then answers each line
    /// the client sends with what Answer returns (null: no answer). Lines are ISO-8859-1 text.
    /// </summary>
    class Peer : IDisposable
    {
        public readonly List<string> Lines = new List<string>();
        public Func<string, string> Answer;
        public int Port;
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread thread;

        public Peer(string greeting, Func<string, string> answer, X509Certificate2 tls = null)
        {
            Answer = answer;
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            thread = new Thread(() =>
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        Stream s = client.GetStream();
                        if (tls != null)
                        {
                            SslStream ssl = new SslStream(s);
                            ssl.AuthenticateAsServer(tls);
                            s = ssl;
                        }
                        Write(s, greeting);
                        string line;
                        while ((line = ReadLine(s)) != null)
                        {
                            lock (Lines)
                            {
                                Lines.Add(line);
                            }
                            Write(s, Answer(line));
                        }
                    }
                }
                catch (IOException)
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Write(Stream s, string text)
        {
            if (text != null)
            {
                byte[] b = Env.Latin.GetBytes(text);
                s.Write(b, 0, b.Length);
                s.Flush();
            }
        }

        private static string ReadLine(Stream s)
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == '\n')
                {
                    return Env.Latin.GetString(line.ToArray()).TrimEnd('\r');
                }
                line.WriteByte((byte)b);
            }
            return null;
        }

        public void Dispose()
        {
            thread.Join(5000);
            listener.Stop();
        }

        /// <summary>A throw-away self-signed certificate made by openssl.</summary>
        public static X509Certificate2 Certificate()
        {
            string dir = Path.Combine(Path.GetTempPath(), "jp-tests-cert");
            string pfx = Path.Combine(dir, "c.pfx");
            if (!File.Exists(pfx))
            {
                Directory.CreateDirectory(dir);
                Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -keyout k.pem -out c.pem", dir);
                Run("openssl", "pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out c.pfx -inkey k.pem -in c.pem -passout pass:x", dir);
            }
            return new X509Certificate2(pfx, "x");
        }

        public static string Run(string file, string args, string dir)
        {
            var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file, args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }
}
