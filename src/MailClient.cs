/*
 * Runs the main window. On load it moves the working directory to the executable's folder, creates
 * the data folders, loads the settings and selects the inbox, which fills the list. Each line of
 * the chosen index file becomes a row whose Tag keeps every field. The buttons read those fields
 * to open the stored mail, prefill a reply, save it, or delete it on the server by UIDL. Receiving
 * and deleting go through SocketServer with whichever label and progress bar the settings choose.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace jp
{
    /// <summary>
    /// Main window. It loads the settings, receives with SocketServer, lists the received mails
    /// (maillist.txt) and the sent ones (sentlist.txt), shows the selected mail, and opens the
    /// compose, save and settings windows.
    /// </summary>
    public class MailClient : Form
    {
        private const string MESSAGE_FOLDER = "messages";
        private const string SENT_FOLDER = "sent";
        private const string TEMP_FOLDER = "tmp";
        private const string MAIL_PREFIX = "M";
        private const string MAIL_SUFFIX = ".TXT";
        private const string ICHIRAN_FILE = "maillist.txt";
        private const string SENT_FILE = "sentlist.txt";

        /// <summary>
        /// Every path this class builds starts from this folder.
        /// </summary>
        internal string PROGRAM_FOLDER = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        private readonly char SEPARATOR = Path.DirectorySeparatorChar;

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton 受信ToolStripButton;
        private System.Windows.Forms.ToolStripButton 新規ToolStripButton;
        private System.Windows.Forms.ToolStripButton 返信ToolStripButton;
        private System.Windows.Forms.ToolStripButton 保存ToolStripButton;
        private System.Windows.Forms.ToolStripButton 削除ToolStripButton;
        private System.Windows.Forms.ToolStripButton 設定ToolStripButton;
        private System.Windows.Forms.ToolStripComboBox folderComboBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;

        public MailClient()
        {
            InitializeComponent();
        }

        private void MailClient_Load(object sender, EventArgs e)
        {
            // sentlist.txt and jp.htm are used relative to the working folder.
            Directory.SetCurrentDirectory(PROGRAM_FOLDER);
            // CreateDirectory also creates missing parents, so this makes the messages folder as
            // well, and it does nothing if the folders already exist.
            Directory.CreateDirectory(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + SENT_FOLDER);
            Directory.CreateDirectory(PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER);
            // The settings must be loaded before SetReceiveStatus runs, because it reads
            // IsReceiveStatus.
            SettingInfo.LoadSette();
            SetReceiveStatus();
            // Changing the index from -1 raises SelectedIndexChanged, which calls ShowList, so
            // this line fills the list at start-up.
            folderComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows the status bar or the label and progress bar, as SocketServer writes into the one
        /// that IsReceiveStatus picks.
        /// </summary>
        internal void SetReceiveStatus()
        {
            statusStrip1.Visible = SettingInfo.IsReceiveStatus;
            panel1.Visible = !SettingInfo.IsReceiveStatus;
        }

        /// <summary>
        /// The property is typed as object so that one property can hand SocketServer either a
        /// ToolStripStatusLabel or a Label; Progress works the same way.
        /// </summary>
        private object Status
        {
            get { return SettingInfo.IsReceiveStatus ? (object)toolStripStatusLabel1 : label1; }
        }

        private object Progress
        {
            get { return SettingInfo.IsReceiveStatus ? (object)toolStripProgressBar1 : progressBar1; }
        }

        private string ListFile()
        {
            // Index 1 selects the sent list; any other index selects the received list.
            return PROGRAM_FOLDER + SEPARATOR + (folderComboBox.SelectedIndex == 1 ? SENT_FILE : ICHIRAN_FILE);
        }

        private void ShowList()
        {
            listView1.Items.Clear();
            textBox1.Text = string.Empty;
            if (!File.Exists(ListFile()))
            {
                return;
            }
            // The file is read as UTF-16. Lines with fewer than seven fields are skipped, because
            // later code reads items[4] through items[6] without checking.
            foreach (string line in File.ReadAllLines(ListFile(), Encoding.Unicode))
            {
                // number, subject, from or to, date, folder, Message-ID, UIDL, size, content fields
                string[] items = line.Split('\t');
                if (items.Length > 6)
                {
                    // Only the first four fields are shown, and the whole array stays in Tag for
                    // SelectedMail.
                    ListViewItem item = new ListViewItem(new string[] { items[0], items[1], items[2], items[3] });
                    item.Tag = items;
                    listView1.Items.Add(item);
                }
            }
        }

        private string[] SelectedMail()
        {
            // MultiSelect is off, so at most one row is selected; null means no row is selected.
            return listView1.SelectedItems.Count == 0 ? null : (string[])listView1.SelectedItems[0].Tag;
        }

        /// <summary>
        /// The folder of a mail under messages: empty for the inbox, "sent" and a separator for
        /// sent mails, the IMAP folder and a separator otherwise.
        /// </summary>
        private string SubDir(string[] items)
        {
            // For example, "Work" becomes "Work" plus the separator, while an empty value or one
            // already ending in the separator is returned unchanged.
            return items[4].Length == 0 || items[4][items[4].Length - 1] == SEPARATOR ? items[4] : items[4] + SEPARATOR;
        }

        /// <summary>
        /// Reads the stored mail: header lines through mimedec, the body by its charset (JIS and
        /// Shift_JIS through CodeConv and Charmap), a base64 single part decoded first.
        /// </summary>
        private string ReadMail(string[] items, out string header)
        {
            header = string.Empty;
            // With field 0 "12" and an empty folder field, the path is the program folder, then
            // messages, then M12.TXT.
            string file = PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + SubDir(items) + MAIL_PREFIX + items[0] + MAIL_SUFFIX;
            if (!File.Exists(file))
            {
                return string.Empty;
            }
            byte[] data = File.ReadAllBytes(file);
            // ISO-8859-1 maps each byte to exactly one char and back. The text can therefore be
            // searched for the blank line and turned back into the original bytes.
            Encoding latin = Encoding.GetEncoding("ISO-8859-1");
            string raw = latin.GetString(data);
            int end = raw.IndexOf("\r\n\r\n");
            // With no blank line, the whole file is treated as header and the body is empty;
            // Math.Min below keeps Substring in range.
            end = end < 0 ? raw.Length : end;
            foreach (string line in raw.Substring(0, end).Split(new string[] { "\r\n" }, StringSplitOptions.None))
            {
                // Each header line is decoded on its own, so folded continuation lines stay as
                // separate lines.
                header += mimedec.DecodeHeaderText(latin.GetBytes(line)) + "\r\n";
            }
            byte[] body = latin.GetBytes(raw.Substring(Math.Min(end + 4, raw.Length)));
            // Field 8 holds the content fields, and upper-casing it lets the searches below match
            // regardless of case.
            string content = items.Length > 8 ? items[8].ToUpper() : string.Empty;
            if (content.IndexOf("ENCODING=BASE64") >= 0 && content.IndexOf("MULTIPART/") < 0)
            {
                // If the text is not valid base64, the raw body is kept instead of the display
                // failing.
                try
                {
                    body = Convert.FromBase64String(latin.GetString(body));
                }
                catch (FormatException)
                {
                }
            }
            // Only UTF-8 is checked by name; every other charset goes through jis2sjis and
            // Sjis2004Byte2String.
            if (content.IndexOf("UTF-8") >= 0)
            {
                return Encoding.UTF8.GetString(body);
            }
            return Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(body));
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            string[] items = SelectedMail();
            if (items != null)
            {
                string header;
                string body = ReadMail(items, out header);
                // CRLF is first turned into LF, then every LF into CRLF, so a body with "\n" or
                // "\r\n" line ends both show as "\r\n" line breaks in the text box.
                textBox1.Text = header + "\r\n" + body.Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
        }

        private void folderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowList();
        }

        private void MailClient_Activated(object sender, EventArgs e)
        {
            // A mail sent from a compose window adds a line to sentlist.txt.
            if (File.Exists(ListFile()) && File.ReadAllLines(ListFile(), Encoding.Unicode).Length != listView1.Items.Count)
            {
                ShowList();
            }
        }

        private void 受信ToolStripButton_Click(object sender, EventArgs e)
        {
            // Selecting the inbox lists it only if it was not already selected; the ShowList call
            // below rereads the list in either case, so new mail appears.
            new SocketServer().ReceiveMail(Status, Progress);
            folderComboBox.SelectedIndex = 0;
            ShowList();
        }

        private void 新規ToolStripButton_Click(object sender, EventArgs e)
        {
            Wind wind = new Wind();
            wind.mainForm = this;
            wind.Show();
        }

        private void 返信ToolStripButton_Click(object sender, EventArgs e)
        {
            string[] items = SelectedMail();
            // Replies are made only from the inbox, where field 2 is the sender.
            if (items == null || folderComboBox.SelectedIndex != 0)
            {
                return;
            }
            string header;
            string body = ReadMail(items, out header);
            Wind wind = new Wind();
            wind.mainForm = this;
            wind.SetMailTo(items[2]);
            wind.SetSubject("Re: " + items[1]);
            // Field 5 is the Message-ID of the mail being answered.
            wind.SetResid(items[5]);
            // For body "a\r\nb\r\n\r\n", the trailing newlines are trimmed and each line is
            // prefixed, giving "> a\n> b\n".
            wind.SetBody("> " + body.Replace("\r\n", "\n").TrimEnd('\n').Replace("\n", "\n> ") + "\n");
            wind.Show();
        }

        private void 保存ToolStripButton_Click(object sender, EventArgs e)
        {
            string[] items = SelectedMail();
            if (items != null)
            {
                // MailSave receives the same number and folder that ReadMail builds the file path
                // from.
                new MailSave(items[0], SubDir(items)).Show(this);
            }
        }

        private void 削除ToolStripButton_Click(object sender, EventArgs e)
        {
            string[] items = SelectedMail();
            // Only inbox mails with a non-empty UIDL in field 6 are deleted on the server, and the
            // local list is not reread here.
            if (items != null && folderComboBox.SelectedIndex == 0 && items[6].Length > 0)
            {
                new SocketServer().DeleteMail(Status, Progress, items[6]);
            }
        }

        private void 設定ToolStripButton_Click(object sender, EventArgs e)
        {
            SetteForm s = new SetteForm();
            s.jpform = this;
            s.Show(this);
        }

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.受信ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.新規ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.返信ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.保存ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.削除ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.設定ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.folderComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.受信ToolStripButton,
            this.新規ToolStripButton,
            this.返信ToolStripButton,
            this.保存ToolStripButton,
            this.削除ToolStripButton,
            this.設定ToolStripButton,
            this.folderComboBox});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 0;
            // 
            // 受信ToolStripButton
            // 
            this.受信ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.受信ToolStripButton.Name = "受信ToolStripButton";
            this.受信ToolStripButton.Text = "受信";
            this.受信ToolStripButton.Click += new System.EventHandler(this.受信ToolStripButton_Click);
            // 
            // 新規ToolStripButton
            // 
            this.新規ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.新規ToolStripButton.Name = "新規ToolStripButton";
            this.新規ToolStripButton.Text = "新規作成";
            this.新規ToolStripButton.Click += new System.EventHandler(this.新規ToolStripButton_Click);
            // 
            // 返信ToolStripButton
            // 
            this.返信ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.返信ToolStripButton.Name = "返信ToolStripButton";
            this.返信ToolStripButton.Text = "返信";
            this.返信ToolStripButton.Click += new System.EventHandler(this.返信ToolStripButton_Click);
            // 
            // 保存ToolStripButton
            // 
            this.保存ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.保存ToolStripButton.Name = "保存ToolStripButton";
            this.保存ToolStripButton.Text = "保存";
            this.保存ToolStripButton.Click += new System.EventHandler(this.保存ToolStripButton_Click);
            // 
            // 削除ToolStripButton
            // 
            this.削除ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.削除ToolStripButton.Name = "削除ToolStripButton";
            this.削除ToolStripButton.Text = "サーバから削除";
            this.削除ToolStripButton.Click += new System.EventHandler(this.削除ToolStripButton_Click);
            // 
            // 設定ToolStripButton
            // 
            this.設定ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.設定ToolStripButton.Name = "設定ToolStripButton";
            this.設定ToolStripButton.Text = "設定";
            this.設定ToolStripButton.Click += new System.EventHandler(this.設定ToolStripButton_Click);
            // 
            // folderComboBox
            // 
            this.folderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.folderComboBox.Items.AddRange(new object[] {
            "受信箱",
            "送信済み"});
            this.folderComboBox.Name = "folderComboBox";
            this.folderComboBox.SelectedIndexChanged += new System.EventHandler(this.folderComboBox_SelectedIndexChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.listView1);
            this.splitContainer1.Panel2.Controls.Add(this.textBox1);
            this.splitContainer1.Size = new System.Drawing.Size(784, 480);
            this.splitContainer1.SplitterDistance = 200;
            this.splitContainer1.TabIndex = 1;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "番号";
            this.columnHeader1.Width = 50;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "件名";
            this.columnHeader2.Width = 300;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "差出人・宛先";
            this.columnHeader3.Width = 250;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "日付";
            this.columnHeader4.Width = 150;
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(784, 40);
            this.panel1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Name = "label1";
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(160, 40);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.TabIndex = 3;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            // 
            // MailClient
            // 
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "MailClient";
            this.Text = "JP";
            this.Load += new System.EventHandler(this.MailClient_Load);
            this.Activated += new System.EventHandler(this.MailClient_Activated);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
