/*
 * Settings window for the mail client. The constructor copies each SettingInfo value into its
 * control, turning numbers into text and stored indexes into combo selections, and it fills both
 * IMAP4 folder combos from SettingInfo.Imap4List. OK copies every control back into SettingInfo,
 * saves with SaveSette, calls SetReceiveStatus on the owning MailClient when jpform is set, then
 * closes. Cancel closes without writing anything. SettingInfo is the state both sides share.
 */
using System;
using System.Windows.Forms;

namespace jp
{
    /// <summary>
    /// Settings window: shows the account, receiving, sending and other settings, and on OK
    /// stores them with SettingInfo.SaveSette. A number that does not parse is not stored.
    /// </summary>
    public class SetteForm : Form
    {
        /// <summary>
        /// The class never assigns this itself; the code that opens the window has to set it, or OK
        /// skips the SetReceiveStatus call.
        /// </summary>
        internal MailClient jpform;

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage accountPage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox mailAddressTextBox;
        private System.Windows.Forms.TextBox myNameTextBox;
        private System.Windows.Forms.TextBox userNameTextBox;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox replyToTextBox;
        private System.Windows.Forms.TextBox timeZoneTextBox;
        private System.Windows.Forms.TabPage receivePage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TextBox popServerTextBox;
        private System.Windows.Forms.TextBox pop3PortTextBox;
        private System.Windows.Forms.ComboBox pop3TypeComboBox;
        private System.Windows.Forms.ComboBox imap4FolderComboBox;
        private System.Windows.Forms.CheckBox receiveStatusCheckBox;
        private System.Windows.Forms.TabPage sendPage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TextBox smtpServerTextBox;
        private System.Windows.Forms.TextBox smtpPortTextBox;
        private System.Windows.Forms.ComboBox smtpTypeComboBox;
        private System.Windows.Forms.TextBox smtpPassTextBox;
        private System.Windows.Forms.ComboBox defaultCharsetComboBox;
        private System.Windows.Forms.CheckBox confirmSendToCheckBox;
        private System.Windows.Forms.CheckBox addXCheckBox;
        private System.Windows.Forms.CheckBox useRfc2231CheckBox;
        private System.Windows.Forms.CheckBox saveSentServerCheckBox;
        private System.Windows.Forms.ComboBox imap4SentFolderComboBox;
        private System.Windows.Forms.TabPage otherPage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.CheckBox notCheckSslCheckBox;
        private System.Windows.Forms.CheckBox notEncPassCheckBox;
        private System.Windows.Forms.ComboBox iconTypeComboBox;
        private System.Windows.Forms.TextBox visibleSizeTextBox;
        private System.Windows.Forms.TextBox pgpPathTextBox;
        private System.Windows.Forms.TextBox pgpVersionTextBox;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        public SetteForm()
        {
            // Must run first: it creates the controls and the combo items that the lines below
            // fill and select.
            InitializeComponent();

            mailAddressTextBox.Text = SettingInfo.MailAddress;
            myNameTextBox.Text = SettingInfo.MyName;
            userNameTextBox.Text = SettingInfo.UserName;
            passwordTextBox.Text = SettingInfo.Password;
            replyToTextBox.Text = SettingInfo.ReplyTo;
            timeZoneTextBox.Text = SettingInfo.TimeZone;

            popServerTextBox.Text = SettingInfo.PopServer;
            pop3PortTextBox.Text = SettingInfo.Pop3Port.ToString();
            // The stored number is used directly as the item position, so 3 selects "IMAP4
            // (LOGIN)". A number outside -1 to 6 makes SelectedIndex throw
            // ArgumentOutOfRangeException.
            pop3TypeComboBox.SelectedIndex = SettingInfo.Pop3Type;
            // When no folder list is stored, both folder combos start with no items.
            if (SettingInfo.Imap4List != null)
            {
                // The list a receive took from the server's LIST.
                foreach (object folder in SettingInfo.Imap4List)
                {
                    // Empty names are skipped. Each remaining folder goes into both combos, so the
                    // receive and sent folder lists match.
                    if (folder.ToString().Length > 0)
                    {
                        imap4FolderComboBox.Items.Add(folder);
                        imap4SentFolderComboBox.Items.Add(folder);
                    }
                }
            }
            // These combos keep the default editable style, so setting Text shows a stored folder
            // even when it is not in the list, and the user may type any name.
            imap4FolderComboBox.Text = SettingInfo.Imap4Folder;
            receiveStatusCheckBox.Checked = SettingInfo.IsReceiveStatus;

            smtpServerTextBox.Text = SettingInfo.SmtpServer;
            smtpPortTextBox.Text = SettingInfo.SmtpPort.ToString();
            smtpTypeComboBox.SelectedIndex = SettingInfo.SmtpType;
            smtpPassTextBox.Text = SettingInfo.SMTPPass;
            defaultCharsetComboBox.SelectedIndex = SettingInfo.DefaultCharset;
            confirmSendToCheckBox.Checked = SettingInfo.ConfirmSendTo;
            addXCheckBox.Checked = SettingInfo.IsAddX;
            useRfc2231CheckBox.Checked = SettingInfo.IsUseRFC2231;
            saveSentServerCheckBox.Checked = SettingInfo.SaveSentServer;
            imap4SentFolderComboBox.Text = SettingInfo.Imap4SentFolder;

            notCheckSslCheckBox.Checked = SettingInfo.IsNotCheckSSL;
            notEncPassCheckBox.Checked = SettingInfo.IsNotEncPass;
            iconTypeComboBox.SelectedIndex = SettingInfo.IconType;
            visibleSizeTextBox.Text = SettingInfo.VisibleSize.ToString();
            pgpPathTextBox.Text = SettingInfo.PgpPath;
            pgpVersionTextBox.Text = SettingInfo.PGPVersion;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Reused by all three number parses below.
            int n;

            SettingInfo.MailAddress = mailAddressTextBox.Text;
            SettingInfo.MyName = myNameTextBox.Text;
            SettingInfo.UserName = userNameTextBox.Text;
            SettingInfo.Password = passwordTextBox.Text;
            SettingInfo.ReplyTo = replyToTextBox.Text;
            SettingInfo.TimeZone = timeZoneTextBox.Text;

            SettingInfo.PopServer = popServerTextBox.Text;
            // When the text is not an integer, for example "abc", the previous port is kept. "995"
            // stores 995.
            if (int.TryParse(pop3PortTextBox.Text, out n))
            {
                SettingInfo.Pop3Port = n;
            }
            SettingInfo.Pop3Type = pop3TypeComboBox.SelectedIndex;
            SettingInfo.Imap4Folder = imap4FolderComboBox.Text;
            // Both folder settings get the same typed or chosen text.
            SettingInfo.Imap4FolderLocal = imap4FolderComboBox.Text;
            SettingInfo.IsReceiveStatus = receiveStatusCheckBox.Checked;

            SettingInfo.SmtpServer = smtpServerTextBox.Text;
            // Same rule: text that does not parse leaves the stored port unchanged.
            if (int.TryParse(smtpPortTextBox.Text, out n))
            {
                SettingInfo.SmtpPort = n;
            }
            SettingInfo.SmtpType = smtpTypeComboBox.SelectedIndex;
            SettingInfo.SMTPPass = smtpPassTextBox.Text;
            SettingInfo.DefaultCharset = defaultCharsetComboBox.SelectedIndex;
            SettingInfo.ConfirmSendTo = confirmSendToCheckBox.Checked;
            SettingInfo.IsAddX = addXCheckBox.Checked;
            SettingInfo.IsUseRFC2231 = useRfc2231CheckBox.Checked;
            SettingInfo.SaveSentServer = saveSentServerCheckBox.Checked;
            SettingInfo.Imap4SentFolder = imap4SentFolderComboBox.Text;

            SettingInfo.IsNotCheckSSL = notCheckSslCheckBox.Checked;
            SettingInfo.IsNotEncPass = notEncPassCheckBox.Checked;
            SettingInfo.IconType = iconTypeComboBox.SelectedIndex;
            // Text that does not parse, such as "100%", leaves the previous size in place.
            if (int.TryParse(visibleSizeTextBox.Text, out n))
            {
                SettingInfo.VisibleSize = n;
            }
            SettingInfo.PgpPath = pgpPathTextBox.Text;
            SettingInfo.PGPVersion = pgpVersionTextBox.Text;

            // Runs after every property above has been assigned, so it sees all the values just
            // entered.
            SettingInfo.SaveSette();
            // SetReceiveStatus runs only after the save and only when an owner was set.
            if (jpform != null)
            {
                jpform.SetReceiveStatus();
            }
            this.Close();
        }

        /// <summary>
        /// Nothing typed is written back, because only okButton_Click assigns SettingInfo.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds four tabs, each a two-column table with a 170-pixel label column and a field that
        /// stretches. The position of each combo item is the number that is loaded and saved, so
        /// reordering items changes what stored numbers select; for example, charset 5 is "UTF-8".
        /// AcceptButton and CancelButton make Enter and Esc act as OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.accountPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.mailAddressTextBox = new System.Windows.Forms.TextBox();
            this.myNameTextBox = new System.Windows.Forms.TextBox();
            this.userNameTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.replyToTextBox = new System.Windows.Forms.TextBox();
            this.timeZoneTextBox = new System.Windows.Forms.TextBox();
            this.receivePage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.popServerTextBox = new System.Windows.Forms.TextBox();
            this.pop3PortTextBox = new System.Windows.Forms.TextBox();
            this.pop3TypeComboBox = new System.Windows.Forms.ComboBox();
            this.imap4FolderComboBox = new System.Windows.Forms.ComboBox();
            this.receiveStatusCheckBox = new System.Windows.Forms.CheckBox();
            this.sendPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.smtpServerTextBox = new System.Windows.Forms.TextBox();
            this.smtpPortTextBox = new System.Windows.Forms.TextBox();
            this.smtpTypeComboBox = new System.Windows.Forms.ComboBox();
            this.smtpPassTextBox = new System.Windows.Forms.TextBox();
            this.defaultCharsetComboBox = new System.Windows.Forms.ComboBox();
            this.confirmSendToCheckBox = new System.Windows.Forms.CheckBox();
            this.addXCheckBox = new System.Windows.Forms.CheckBox();
            this.useRfc2231CheckBox = new System.Windows.Forms.CheckBox();
            this.saveSentServerCheckBox = new System.Windows.Forms.CheckBox();
            this.imap4SentFolderComboBox = new System.Windows.Forms.ComboBox();
            this.otherPage = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.notCheckSslCheckBox = new System.Windows.Forms.CheckBox();
            this.notEncPassCheckBox = new System.Windows.Forms.CheckBox();
            this.iconTypeComboBox = new System.Windows.Forms.ComboBox();
            this.visibleSizeTextBox = new System.Windows.Forms.TextBox();
            this.pgpPathTextBox = new System.Windows.Forms.TextBox();
            this.pgpVersionTextBox = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.accountPage);
            this.tabControl1.Controls.Add(this.receivePage);
            this.tabControl1.Controls.Add(this.sendPage);
            this.tabControl1.Controls.Add(this.otherPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Name = "tabControl1";
            // 
            // accountPage
            // 
            this.accountPage.Controls.Add(this.tableLayoutPanel1);
            this.accountPage.Name = "accountPage";
            this.accountPage.Text = "アカウント";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoScroll = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Controls.Add(new System.Windows.Forms.Label() { Text = "メールアドレス", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.mailAddressTextBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(new System.Windows.Forms.Label() { Text = "名前", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.myNameTextBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(new System.Windows.Forms.Label() { Text = "ユーザー名", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.userNameTextBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(new System.Windows.Forms.Label() { Text = "パスワード", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.passwordTextBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(new System.Windows.Forms.Label() { Text = "返信先 (Reply-To)", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.replyToTextBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(new System.Windows.Forms.Label() { Text = "タイムゾーン", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.timeZoneTextBox, 1, 5);
            // 
            // mailAddressTextBox
            // 
            this.mailAddressTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mailAddressTextBox.Name = "mailAddressTextBox";
            // 
            // myNameTextBox
            // 
            this.myNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.myNameTextBox.Name = "myNameTextBox";
            // 
            // userNameTextBox
            // 
            this.userNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userNameTextBox.Name = "userNameTextBox";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.PasswordChar = '*';
            // 
            // replyToTextBox
            // 
            this.replyToTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.replyToTextBox.Name = "replyToTextBox";
            // 
            // timeZoneTextBox
            // 
            this.timeZoneTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeZoneTextBox.Name = "timeZoneTextBox";
            // 
            // receivePage
            // 
            this.receivePage.Controls.Add(this.tableLayoutPanel2);
            this.receivePage.Name = "receivePage";
            this.receivePage.Text = "受信";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoScroll = true;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.RowCount = 6;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.Controls.Add(new System.Windows.Forms.Label() { Text = "受信サーバ", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.popServerTextBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(new System.Windows.Forms.Label() { Text = "ポート", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.pop3PortTextBox, 1, 1);
            this.tableLayoutPanel2.Controls.Add(new System.Windows.Forms.Label() { Text = "受信方式", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.pop3TypeComboBox, 1, 2);
            this.tableLayoutPanel2.Controls.Add(new System.Windows.Forms.Label() { Text = "IMAP4フォルダ", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.imap4FolderComboBox, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.receiveStatusCheckBox, 1, 4);
            // 
            // popServerTextBox
            // 
            this.popServerTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.popServerTextBox.Name = "popServerTextBox";
            // 
            // pop3PortTextBox
            // 
            this.pop3PortTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pop3PortTextBox.Name = "pop3PortTextBox";
            // 
            // pop3TypeComboBox
            // 
            this.pop3TypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pop3TypeComboBox.Name = "pop3TypeComboBox";
            this.pop3TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.pop3TypeComboBox.Items.AddRange(new object[] { "POP3 (USER/PASS)", "APOP", "POP3 over SSL", "IMAP4 (LOGIN)", "IMAP4 (CRAM-MD5)", "IMAP4 over SSL (LOGIN)", "IMAP4 over SSL (CRAM-MD5)" });
            // 
            // imap4FolderComboBox
            // 
            this.imap4FolderComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imap4FolderComboBox.Name = "imap4FolderComboBox";
            // 
            // receiveStatusCheckBox
            // 
            this.receiveStatusCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.receiveStatusCheckBox.Name = "receiveStatusCheckBox";
            this.receiveStatusCheckBox.Text = "状態をステータスバーに表示";
            // 
            // sendPage
            // 
            this.sendPage.Controls.Add(this.tableLayoutPanel3);
            this.sendPage.Name = "sendPage";
            this.sendPage.Text = "送信";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoScroll = true;
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.RowCount = 11;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.Controls.Add(new System.Windows.Forms.Label() { Text = "送信サーバ", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.smtpServerTextBox, 1, 0);
            this.tableLayoutPanel3.Controls.Add(new System.Windows.Forms.Label() { Text = "ポート", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.smtpPortTextBox, 1, 1);
            this.tableLayoutPanel3.Controls.Add(new System.Windows.Forms.Label() { Text = "送信方式", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.smtpTypeComboBox, 1, 2);
            this.tableLayoutPanel3.Controls.Add(new System.Windows.Forms.Label() { Text = "SMTPパスワード", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.smtpPassTextBox, 1, 3);
            this.tableLayoutPanel3.Controls.Add(new System.Windows.Forms.Label() { Text = "既定の文字コード", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 4);
            this.tableLayoutPanel3.Controls.Add(this.defaultCharsetComboBox, 1, 4);
            this.tableLayoutPanel3.Controls.Add(this.confirmSendToCheckBox, 1, 5);
            this.tableLayoutPanel3.Controls.Add(this.addXCheckBox, 1, 6);
            this.tableLayoutPanel3.Controls.Add(this.useRfc2231CheckBox, 1, 7);
            this.tableLayoutPanel3.Controls.Add(this.saveSentServerCheckBox, 1, 8);
            this.tableLayoutPanel3.Controls.Add(new System.Windows.Forms.Label() { Text = "IMAP4送信済みフォルダ", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 9);
            this.tableLayoutPanel3.Controls.Add(this.imap4SentFolderComboBox, 1, 9);
            // 
            // smtpServerTextBox
            // 
            this.smtpServerTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.smtpServerTextBox.Name = "smtpServerTextBox";
            // 
            // smtpPortTextBox
            // 
            this.smtpPortTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.smtpPortTextBox.Name = "smtpPortTextBox";
            // 
            // smtpTypeComboBox
            // 
            this.smtpTypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.smtpTypeComboBox.Name = "smtpTypeComboBox";
            this.smtpTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.smtpTypeComboBox.Items.AddRange(new object[] { "HELO", "EHLO", "EHLO + CRAM-MD5", "EHLO + PLAIN", "SSL HELO", "SSL EHLO", "SSL EHLO + CRAM-MD5", "SSL EHLO + PLAIN" });
            // 
            // smtpPassTextBox
            // 
            this.smtpPassTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.smtpPassTextBox.Name = "smtpPassTextBox";
            this.smtpPassTextBox.PasswordChar = '*';
            // 
            // defaultCharsetComboBox
            // 
            this.defaultCharsetComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.defaultCharsetComboBox.Name = "defaultCharsetComboBox";
            this.defaultCharsetComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.defaultCharsetComboBox.Items.AddRange(new object[] { "JIS", "JIS2000", "JIS2004", "シフトJIS2004", "UTF-7", "UTF-8" });
            // 
            // confirmSendToCheckBox
            // 
            this.confirmSendToCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.confirmSendToCheckBox.Name = "confirmSendToCheckBox";
            this.confirmSendToCheckBox.Text = "送信前に宛先を確認する";
            // 
            // addXCheckBox
            // 
            this.addXCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.addXCheckBox.Name = "addXCheckBox";
            this.addXCheckBox.Text = "文字コード名に x- を付ける";
            // 
            // useRfc2231CheckBox
            // 
            this.useRfc2231CheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.useRfc2231CheckBox.Name = "useRfc2231CheckBox";
            this.useRfc2231CheckBox.Text = "添付ファイル名を RFC 2231 形式にする";
            // 
            // saveSentServerCheckBox
            // 
            this.saveSentServerCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.saveSentServerCheckBox.Name = "saveSentServerCheckBox";
            this.saveSentServerCheckBox.Text = "送信済みメールを IMAP4 サーバに保存する";
            // 
            // imap4SentFolderComboBox
            // 
            this.imap4SentFolderComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imap4SentFolderComboBox.Name = "imap4SentFolderComboBox";
            // 
            // otherPage
            // 
            this.otherPage.Controls.Add(this.tableLayoutPanel4);
            this.otherPage.Name = "otherPage";
            this.otherPage.Text = "その他";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.AutoScroll = true;
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.RowCount = 7;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.Controls.Add(this.notCheckSslCheckBox, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.notEncPassCheckBox, 1, 1);
            this.tableLayoutPanel4.Controls.Add(new System.Windows.Forms.Label() { Text = "アイコン", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 2);
            this.tableLayoutPanel4.Controls.Add(this.iconTypeComboBox, 1, 2);
            this.tableLayoutPanel4.Controls.Add(new System.Windows.Forms.Label() { Text = "表示倍率 (%)", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 3);
            this.tableLayoutPanel4.Controls.Add(this.visibleSizeTextBox, 1, 3);
            this.tableLayoutPanel4.Controls.Add(new System.Windows.Forms.Label() { Text = "PGP / GnuPG のパス", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 4);
            this.tableLayoutPanel4.Controls.Add(this.pgpPathTextBox, 1, 4);
            this.tableLayoutPanel4.Controls.Add(new System.Windows.Forms.Label() { Text = "PGP のバージョン", AutoSize = true, Anchor = System.Windows.Forms.AnchorStyles.Left }, 0, 5);
            this.tableLayoutPanel4.Controls.Add(this.pgpVersionTextBox, 1, 5);
            // 
            // notCheckSslCheckBox
            // 
            this.notCheckSslCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notCheckSslCheckBox.Name = "notCheckSslCheckBox";
            this.notCheckSslCheckBox.Text = "SSL 証明書を検証しない";
            // 
            // notEncPassCheckBox
            // 
            this.notEncPassCheckBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notEncPassCheckBox.Name = "notEncPassCheckBox";
            this.notEncPassCheckBox.Text = "パスワードを暗号化せずに保存する";
            // 
            // iconTypeComboBox
            // 
            this.iconTypeComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.iconTypeComboBox.Name = "iconTypeComboBox";
            this.iconTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.iconTypeComboBox.Items.AddRange(new object[] { "標準", "別のアイコン" });
            // 
            // visibleSizeTextBox
            // 
            this.visibleSizeTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.visibleSizeTextBox.Name = "visibleSizeTextBox";
            // 
            // pgpPathTextBox
            // 
            this.pgpPathTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgpPathTextBox.Name = "pgpPathTextBox";
            // 
            // pgpVersionTextBox
            // 
            this.pgpVersionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgpVersionTextBox.Name = "pgpVersionTextBox";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.okButton);
            this.flowLayoutPanel1.Controls.Add(this.cancelButton);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(504, 38);
            // 
            // okButton
            // 
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(90, 28);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(90, 28);
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SetteForm
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(504, 420);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "SetteForm";
            this.Text = "設定";
            this.ResumeLayout(false);
        }
    }
}
