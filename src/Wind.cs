/*
 * Shows a mail composition window and turns its header fields, body and at most one attachment
 * into a message handed to a Sending form. A caller fills the fields through the Set methods and
 * must call SetBody before the form loads, because Wind_Load copies that text into the editor. On
 * send, the body is converted to the charset picked in charsetComboBox1 and written to
 * tmp/mail.tmp under mainForm.PROGRAM_FOLDER. For the PGP modes an external tool at
 * SettingInfo.PgpPath is run through cmd, and the presence of its output file tmp/mail.tmp.asc,
 * not its exit code, decides success. The body bytes and MIME boundary then go to Sending, which
 * is shown without waiting, while other handlers edit the body, insert stored templates or the
 * exported public key, and open helper forms.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Mime;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;

namespace jp
{
    public class Wind : Form
    {
        /// <summary>
        /// Work file in the tmp folder that receives the converted body; the PGP modes have the
        /// external tool read it, and their armored output is expected beside it as mail.tmp.asc.
        /// </summary>
        private const string TEMP_MAIL = "mail.tmp";
        /// <summary>
        /// Sub-folder of mainForm.PROGRAM_FOLDER holding every work file this form writes; each
        /// path is built as PROGRAM_FOLDER, separator, tmp, separator, file name.
        /// </summary>
        private const string TEMP_FOLDER = "tmp";
        /// <summary>
        /// Tools are started through the command interpreter so that one quoted command line, and
        /// in the key export the &gt; redirection, can be passed as a single /c argument.
        /// </summary>
        private const string CMD = "cmd";
        /// <summary>
        /// Heading of the failure box shown when a PGP run leaves no output file; the text captured
        /// from the tool is appended after it.
        /// </summary>
        private const string ERR_PGP_MES = "暗号化処理に失敗しました。送信できません。\n";

        /// <summary>
        /// The single attachment, null when there is none. The file picker and a toolbar drop both
        /// assign it, each new choice replacing the last; only the plain send mode reads it, and
        /// the PGP modes refuse to send while it is set.
        /// </summary>
        private System.IO.FileInfo fileInfo;
        /// <summary>
        /// Kept only to be passed unchanged to Sending.setResid on each send.
        /// </summary>
        private string resid;
        /// <summary>
        /// Initial body held until Wind_Load copies it into the editor; changing it after the form
        /// has loaded does not change the text shown.
        /// </summary>
        private string bodyShoki = string.Empty;
        /// <summary>
        /// Owner form that supplies PROGRAM_FOLDER for every work file and is handed on to the
        /// settings form; sending and pasting the public key both dereference it, so it must be set
        /// before either runs.
        /// </summary>
        internal MailClient mainForm;
        /// <summary>
        /// Placed between PROGRAM_FOLDER, tmp and the file name wherever a work-file path is built
        /// by concatenation.
        /// </summary>
        private readonly char SEPARATOR = Path.DirectorySeparatorChar;

        /// <summary>
        /// Container for components that need disposal, such as the context menu; Dispose releases
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripButton toolStripButton4;
        /// <summary>
        /// Its selected index, 0 to 5, is the charset code given to Unicode2Jis.u2Jis and to
        /// Sending, and it also picks the MIME charset name when parts are built.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox charsetComboBox1;
        /// <summary>
        /// Its selected index is the send mode that toolStripButton1_Click branches on: 0 plain, 1
        /// to 3 encrypting, 4 and 5 signing.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox toolStripComboBox2;
        /// <summary>
        /// Shows the name of the chosen attachment.
        /// </summary>
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox MailSubject;
        private System.Windows.Forms.ToolStripMenuItem メインMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 編集EToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem オプションOToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヘルプHToolStripMenuItem;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.ToolStripMenuItem やりなおしToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 全選択AToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem コピーCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 切り取りXToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 貼り付けVToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton5;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem 閉じるXToolStripMenuItem;
        /// <summary>
        /// The address fields are internal so other types in the assembly can set them; the address
        /// book form gets this form through its wind field.
        /// </summary>
        internal System.Windows.Forms.TextBox MailTo;
        internal System.Windows.Forms.TextBox MailCc;
        internal System.Windows.Forms.TextBox MailBcc;
        private System.Windows.Forms.ToolStripMenuItem 定型文管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定型文1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定型文2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定型文3ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定型文4ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 定型文5ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem フォントの変更FToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 設定ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.FontDialog fontDialog1;
        private System.Windows.Forms.ToolStripMenuItem 送信ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem ヘルプToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem バージョン情報ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem コピーToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 貼り付けToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem 公開鍵の貼り付けToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 元に戻すToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem 削除ToolStripMenuItem;

        /// <summary>
        /// Builds the controls only; mainForm and the field values are left for the caller to set
        /// before the form is shown and used.
        /// </summary>
        public Wind()
        {
            InitializeComponent();
            // Assigning UIFonts alone replaces whatever language option flags the editor had;
            // Wind_Load assigns the same value again.
            richTextBox1.LanguageOption = RichTextBoxLanguageOptions.UIFonts;
        }

        public void SetSubject(string subject)
        {
            // Writes straight to the control, so it takes effect whether the form is already shown
            // or not.
            MailSubject.Text = subject;
        }
        public void SetMailTo(string mailto)
        {
            MailTo.Text = mailto;
        }
        public void SetCc(string CC)
        {
            MailCc.Text = CC;
        }
        public void SetBcc(string BCC)
        {
            MailBcc.Text = BCC;
        }
        public void SetBody(string body)
        {
            // Unlike the other setters this only stores the text; it reaches the editor in
            // Wind_Load, so it must be called before the form first loads.
            bodyShoki = body;
        }
        public void SetResid(string resid)
        {
            // Stored for the next send, where it is passed to Sending.setResid.
            this.resid = resid;
        }

        /// <summary>
        /// Wraps a value in double quotes for the command lines built here after removing every
        /// double quote, carriage return and line feed from it, so the value stays one quoted
        /// token; for example a"b gives "ab". A null value is treated as empty.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", string.Empty)
                .Replace("\r", string.Empty).Replace("\n", string.Empty) + "\"";
        }

        /// <summary>
        /// Sends the mail: it checks the attachment rule, optionally asks for confirmation, fills a
        /// new Sending form, converts the body, then sets the Sending body and boundary according
        /// to the mode in toolStripComboBox2 and shows it. Every early return leaves Sending
        /// unshown. Modes 1 to 5 first delete any old tmp/mail.tmp.asc, run the tool, and treat the
        /// absence of that file afterwards as failure.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Charset code read once here and used for the body conversion, the part headers and
            // Sending.
            int charset = charsetComboBox1.SelectedIndex;

            // The PGP modes send the body alone, so an attachment would be lost without a word.
            if (this.fileInfo != null && toolStripComboBox2.SelectedIndex != 0)
            {
                MessageBox.Show("PGPの送信方法では添付ファイルを送信できません。", "失敗",
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            string mes;
            // Confirmation is asked only when the setting is on and the To field is not empty;
            // with an empty To field the send goes on without a prompt.
            if (SettingInfo.ConfirmSendTo)
            {
                mes = string.Empty;
                if (!string.IsNullOrEmpty(MailTo.Text))
                {
                    // Each field is split on commas and each piece becomes one line of the prompt;
                    // an empty Cc still yields one empty piece and so a blank line, and a space
                    // after a comma stays at the start of its piece.
                    mes = getAddressList(mes, MailTo.Text.Split(','));
                    mes = getAddressList(mes, MailCc.Text.Split(','));
                    mes = getAddressList(mes, MailBcc.Text.Split(','));
                    mes += "に、\n";
                    // The label of the chosen send mode is quoted in the prompt so the user sees
                    // whether and how the mail will be encrypted or signed.
                    mes = mes + toolStripComboBox2.SelectedItem.ToString() + "\n";
                    mes += "で送信します。よろしいでしょうか？";
                    // Any answer but Yes, closing the box included, cancels the send before
                    // anything is written.
                    if (MessageBox.Show(mes, "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        return;
                    }
                }
            }

            // 入力内容受け取り
            Sending sending = new Sending();
            sending.setTo(MailTo.Text);
            sending.setSubject(MailSubject.Text);
            sending.setCc(MailCc.Text);
            sending.setBcc(MailBcc.Text);
            sending.setResid(this.resid);
            // The combo index is narrowed to short for Sending; the values 0 to 5 fit.
            sending.setMojicode((short)charset);
            sending.setPgptype(toolStripComboBox2.SelectedIndex);

            // 変換用一時ファイルがあったら削除しておく
            string filename = "henkuri.tmp";
            // Removes a leftover henkuri.tmp from the tmp folder before the body is converted.
            if (File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename))
            {
                File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename);
            }

            // 本文を一次ファイルへ
            Unicode2Jis.Renew();
            // RichTextBox separates lines with a bare line feed, so each is widened to CRLF before
            // conversion; the bytes written to mail.tmp are what the PGP tools read in modes 1 to
            // 5.
            byte[] tmpb = Unicode2Jis.u2Jis(richTextBox1.Text.Replace("\n", "\r\n"), charset);
            File.WriteAllBytes(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL, tmpb);

            // Modes 1 and 2 both encrypt to the recipient with the same command; they differ only
            // in how the armored output is wrapped further down.
            if (toolStripComboBox2.SelectedIndex == 1 || toolStripComboBox2.SelectedIndex == 2)
            {
                //公開鍵暗号方式
                // 作業用一時ファイルがあったら削除しておく
                string filename1 = "mail.tmp.asc";
                if (File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);
                }
                // The recipient key is chosen by the address getMailAddress takes from the To
                // field, such as t@x from Taro <t@x>.
                string mailAddress = getMailAddress();

                string arg;
                // A PGPVersion containing GPG selects GnuPG options; any other value selects the
                // classic PGP syntax with +batchmode and an explicit -o output path.
                if (SettingInfo.PGPVersion.IndexOf("GPG") >= 0)
                {
                    // gpg -a -e without -o writes the armored result to the input name plus .asc,
                    // which is tmp/mail.tmp.asc, the file the existence check below looks for.
                    arg = "\"" + SettingInfo.PgpPath + "\" -a -r " + QuoteArgument(mailAddress)
                        + " -e \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL + "\"";
                }
                else
                {
                    arg = "\"" + SettingInfo.PgpPath + "\" +batchmode -o \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR
                         + filename1 + "\" -eat +EncryptToSelf=off \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR
                         + TEMP_MAIL + "\" " + QuoteArgument(mailAddress);
                }
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                // The tool runs with the program folder as its working directory.
                proc.StartInfo.WorkingDirectory = mainForm.PROGRAM_FOLDER;
                proc.StartInfo.FileName = CMD;
                // cmd strips the outer pair of quotes added around arg, leaving the quoted tool
                // path and its quoted arguments as the command it runs.
                proc.StartInfo.Arguments = " /c \"" + arg + "\"";
                proc.StartInfo.RedirectStandardError = true;
                // With CreateNoWindow false and no shell execute, the command interpreter gets its
                // own console window while the tool runs.
                proc.StartInfo.CreateNoWindow = false;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                StreamReader feedback = proc.StandardError;
                // The error stream is read to its end before WaitForExit, so a tool writing a lot
                // of error text cannot block on a full pipe while this form waits for it.
                string gpgError = feedback.ReadToEnd();
                proc.WaitForExit();
                proc.Dispose();
                // The plain body is not left behind once it is encrypted.
                File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL);

                // Success is judged only by the output file existing; the old copy was deleted
                // above, so a file present now came from this run. The exit code is not checked.
                if (!File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    MessageBox.Show(ERR_PGP_MES + gpgError, "失敗",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // The armored ciphertext is ASCII, so its raw bytes are passed on without charset
                // conversion.
                byte[] input = File.ReadAllBytes(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);

                if (toolStripComboBox2.SelectedIndex == 1)
                {
                    //Content-Transfer-Encoding: 7bit
                    //-----BEGIN PGP MESSAGE---.........(base64の列挙)

                    sending.setBody(input);
                    // Mode 1 sends the armored block as the whole body with no MIME parts and an
                    // empty boundary, unlike the multipart modes, which pass theirs.
                    sending.setBoundary(string.Empty);
                }
                else
                {
                    //multi/secure形式
                    // バウンダリー文字列を作る
                    DateTime now = DateTime.Now;
                    // The local time string with spaces replaced by underscores makes the boundary
                    // differ between sends; its exact form follows the current culture's date
                    // format.
                    string boundarys1 = now.ToString().Replace(' ', '_');
                    // Mode 2 builds two parts under this boundary, an application/pgp-encrypted
                    // part holding Version: 1 and then an application/octet-stream part holding
                    // the ciphertext, closed by the boundary followed by two hyphens.
                    string boundary = "Security_Multipart(" + boundarys1 + ")";
                    // ヘッダ文字列を作る
                    string head = "--" + boundary +
                                  "\r\nContent-Type: application/pgp-encrypted;\r\n" +
                                  "Content-Transfer-Encoding: 7bit\r\n\r\n" +
                                  "Version: 1\r\n\r\n--" + boundary +
                                  "\r\nContent-Type:application/octet-stream\r\n" +
                                  "Content-Transfer-Encoding: 7bit\r\n\r\n";
                    // フッタ文字列を作る
                    string foot = "\r\n--" + boundary + "--\r\n";
                    // ヘッドをasciiとしてバイト配列に変換
                    byte[] head_b = System.Text.Encoding.ASCII.GetBytes(head);
                    // フットをasciiとしてバイト配列に変換
                    byte[] foot_b = System.Text.Encoding.ASCII.GetBytes(foot);
                    // ヘッド、input、フットを結合したバイト配列を作る
                    byte[] inputdata = new byte[head_b.Length + foot_b.Length
                                                + input.Length];
                    // The buffer is laid out as head, ciphertext, foot: with a 200-byte head and a
                    // 1000-byte ciphertext, the ciphertext starts at offset 200 and the foot at
                    // 1200.
                    Buffer.BlockCopy(head_b, 0, inputdata, 0, head_b.Length);
                    Buffer.BlockCopy(input, 0, inputdata, head_b.Length, input.Length);
                    Buffer.BlockCopy(foot_b, 0, inputdata, head_b.Length + input.Length, foot_b.Length);
                    // メール本文に入れる
                    sending.setBody(inputdata);
                    sending.setBoundary(boundary);
                }
            }
            else if (toolStripComboBox2.SelectedIndex == 3)
            {
                //署名＋公開鍵
                // 作業用一時ファイルがあったら削除しておく
                string filename1 = "mail.tmp.asc";
                if (File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);
                }
                string mailAddress = getMailAddress();

                string arg;
                if (SettingInfo.PGPVersion.IndexOf("GPG") >= 0)
                {
                    // For GnuPG, -sea signs, encrypts to the recipient and armors in one run,
                    // again writing mail.tmp.asc beside the input.
                    arg = "\"" + SettingInfo.PgpPath + "\" -sea -r " + QuoteArgument(mailAddress)
                        + " \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL + "\"";
                }
                else
                {
                    // The classic PGP path collects the passphrase in a dialog and passes it to
                    // the tool with -z on the command line.
                    PGPPassword ps= new PGPPassword();
                     // On cancel the converted plain body is deleted before returning, as it is
                     // after a finished run.
                     if (ps.ShowDialog(this) != DialogResult.OK)
                     {
                        ps.Dispose();
                        File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL);
                        return;
                        }
                    // The passphrase is read before Dispose, so the dialog is released only after
                    // its value has been taken.
                    string pass = ps.textBox1.Text;
                    ps.Dispose();
                    arg = "\"" + SettingInfo.PgpPath + "\" -o \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1
                        + "\" -seat +EncryptToSelf=off \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR
                        + TEMP_MAIL + "\" " + QuoteArgument(mailAddress) + " -z " + QuoteArgument(pass);
                }
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = CMD;
                proc.StartInfo.Arguments = " /c \"" + arg + "\"";
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = false;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                StreamReader feedback = proc.StandardError;
                string gpgError = feedback.ReadToEnd();
                proc.WaitForExit();
                proc.Dispose();
                File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL);
                if (!File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    MessageBox.Show(ERR_PGP_MES + gpgError, "失敗",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                //-----BEGIN PGP MESSAGE----
                //(base64列挙)
                //-----END PGP MESSAGE-----

                byte[] input = File.ReadAllBytes(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);

                // The signed and encrypted armored block becomes the whole body, with no MIME
                // wrapping and an empty boundary.
                sending.setBody(input);
                sending.setBoundary("");

            }
            else if (toolStripComboBox2.SelectedIndex == 4)
            {
                //署名
                // 作業用一時ファイルがあったら削除しておく
                string filename1 = "mail.tmp.asc";
                if (File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);
                }

                string arg;
                if (SettingInfo.PGPVersion.IndexOf("GPG") >= 0)
                {
                    // --clearsign with -u signs with the sender's own key from
                    // SettingInfo.MailAddress; GnuPG writes the result as mail.tmp.asc beside the
                    // input, and the text stays readable between the armor lines.
                    arg = "\"" + SettingInfo.PgpPath + "\" -u " + QuoteArgument(SettingInfo.MailAddress) + " --clearsign"
                        + " \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL + "\"";
                }
                else
                {
                    // As in mode 3, the classic PGP path asks for the passphrase first; cancelling
                    // returns without sending.
                    PGPPassword ps= new PGPPassword();
                    if (ps.ShowDialog(this) != DialogResult.OK)
                    {
                        ps.Dispose();
                        return;
                    }
                    string pass = ps.textBox1.Text;
                    ps.Dispose();

                    // -sta with +clearsig=on makes classic PGP produce a clear-signed text,
                    // written to the path given by -o.
                    arg = "\"" + SettingInfo.PgpPath + "\" -o \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1
                            + "\" -sta +clearsig=on \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR
                            + TEMP_MAIL + "\" " + QuoteArgument(SettingInfo.MailAddress) + " -z " + QuoteArgument(pass);
                }
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.WorkingDirectory = mainForm.PROGRAM_FOLDER;
                proc.StartInfo.FileName = CMD;
                proc.StartInfo.Arguments = " /c \"" + arg + "\"";
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = false;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                StreamReader feedback = proc.StandardError;
                string gpgError = feedback.ReadToEnd();
                proc.WaitForExit();
                proc.Dispose();
                if (!File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    MessageBox.Show(ERR_PGP_MES + gpgError, "失敗",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                //-----BEGIN PGP SIGNED MESSAGE-----
                //(テキスト本文)
                //-----BEGIN PGP SIGNATURE-----
                //(base64列挙)
                //-----END PGP SIGNATURE-----


                byte[] input = File.ReadAllBytes(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);

                // The clear-signed text is sent as the whole body, in the charset-converted bytes
                // the tool read from mail.tmp plus its armor lines.
                sending.setBody(input);
                sending.setBoundary("");

            }
            else if (toolStripComboBox2.SelectedIndex == 5)
            {
                //署名
                // 作業用一時ファイルがあったら削除しておく
                string filename1 = "mail.tmp.asc";
                if (File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);
                }

                string arg;
                if (SettingInfo.PGPVersion.IndexOf("GPG") >= 0)
                {
                    // -sbat makes a detached armored signature of mail.tmp, written by -o to
                    // mail.tmp.asc; the signed text itself is not inside that file.
                    arg = "\"" + SettingInfo.PgpPath + "\" -sbat -o \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR +
                        filename1 + "\" -u " + QuoteArgument(SettingInfo.MailAddress) + " \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + TEMP_MAIL + "\"";
                }
                else
                {
                    PGPPassword ps= new PGPPassword();
                    if (ps.ShowDialog(this) != DialogResult.OK)
                    {
                        ps.Dispose();
                        return;
                    }
                    string pass = ps.textBox1.Text;
                    ps.Dispose();

                    string mailAddress = getMailAddress();

                    arg = "\"" + SettingInfo.PgpPath + "\" -o \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1
                            + "\" -sbat +EncryptToSelf=off \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR
                            + TEMP_MAIL + "\" " + QuoteArgument(SettingInfo.MailAddress) + " -z " + QuoteArgument(pass);
                }
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = CMD;
                proc.StartInfo.Arguments = " /c \"" + arg + "\"";
                // This branch captures the standard output stream rather than the error stream,
                // and that text is what the failure box shows.
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.CreateNoWindow = false;
                proc.StartInfo.UseShellExecute = false;
                proc.Start();
                StreamReader feedback = proc.StandardOutput;
                string gpgError = feedback.ReadToEnd();
                proc.WaitForExit();
                proc.Dispose();
                if (!File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1))
                {
                    MessageBox.Show(ERR_PGP_MES + gpgError, "失敗",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Only the detached signature is read from the file; the text part is rebuilt from
                // the editor below.
                byte[] signature = File.ReadAllBytes(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename1);

                // バウンダリー文字列を作る
                DateTime now = DateTime.Now;
                string boundarys1 = now.ToString().Replace(' ', '_');
                string boundary = "Security_Multipart(" + boundarys1 + ")";

                MemoryStream ms = new MemoryStream();

                // Charset code to MIME name: 1 iso-2022-jp-3, 2 iso-2022-jp-2004, 3
                // Shift_JIS-2004, 4 UTF-7, 5 UTF-8, and 0 or any other value iso-2022-jp.
                string charsetName;
                if (charset == 1)
                {
                    charsetName = "iso-2022-jp-3";
                }
                else if (charset == 2)
                {
                    charsetName = "iso-2022-jp-2004";
                }
                else if (charset == 3)
                {
                    charsetName = "Shift_JIS-2004";
                }
                else if (charset == 4)
                {
                    charsetName = "UTF-7";
                }
                else if (charset == 5)
                {
                    charsetName = "UTF-8";
                }
                else
                {
                    charsetName = "iso-2022-jp";
                }

                // 本文ヘッダ
                string head1 = "--" + boundary + "\r\nContent-Type: text/plain; charset=" + charsetName +
                                    "\r\nContent-Transfer-Encoding: " + (charset == 5 || charset == 3 ? "8" : "7") + "bit\r\n\r\n";
                // Writing head1.Length bytes matches the encoded length only while the header is
                // all ASCII, one char per byte, so the boundary and charset names must stay ASCII.
                // Shift_JIS-2004 and UTF-8 bodies are declared 8bit, the others 7bit.
                ms.Write(System.Text.Encoding.ASCII.GetBytes(head1), 0, head1.Length);
                // 本文
                byte[] data = Unicode2Jis.u2Jis(richTextBox1.Text.Replace("\n", "\r\n").Replace("\n.", "\n.."), charset);
                // The text part is re-encoded from the editor with dot doubling: after CRLF
                // widening, a line feed followed by a dot gets a second dot, so a\n.b becomes
                // a\r\n..b.
                ms.Write(data, 0, data.Length);

                // 署名ヘッダ
                string head2 = "\r\n--" + boundary + "\r\nContent-Type:application/pgp-signature\r\n" +
                                    "Content-Transfer-Encoding: 7bit\r\n\r\n";
                // The signature part follows the text part under the same boundary, with the same
                // ASCII length rule for its header.
                ms.Write(System.Text.Encoding.ASCII.GetBytes(head2), 0, head2.Length);
                // 署名
                ms.Write(signature, 0, signature.Length);
                // フット
                string foot = "\r\n--" + boundary + "--\r\n";
                ms.Write(System.Text.Encoding.ASCII.GetBytes(foot), 0, foot.Length);

                // The multipart buffer and its boundary go to Sending together; the boundary
                // passed must be the one used inside the buffer.
                sending.setBody(ms.ToArray());
                sending.setBoundary(boundary);
            }
            else
            {
                // Without an attachment the body is the converted, dot-doubled editor text alone,
                // with no MIME parts.
                if (this.fileInfo == null)
                {
                    sending.setBody(Unicode2Jis.u2Jis(richTextBox1.Text.Replace("\n", "\r\n").Replace("\n.", "\n.."), charset));
                    sending.setBoundary("");
                }
                else
                {
                    //文字列切り替え
                    string charsetName;
                    string charsetName1;

                    // The lower-case name goes in the text part's Content-Type, the upper-case one
                    // in the encoded words for the attachment name; for Shift_JIS-2004, UTF-7 and
                    // UTF-8 both spell the same.
                    if (charset == 1)
                    {
                        charsetName = "iso-2022-jp-3";
                        charsetName1 = "ISO-2022-JP-3";
                    }
                    else if (charset == 2)
                    {
                        charsetName = "iso-2022-jp-2004";
                        charsetName1 = "ISO-2022-JP-2004";
                    }
                    else if (charset == 3)
                    {
                        charsetName = "Shift_JIS-2004";
                        charsetName1 = "Shift_JIS-2004";
                    }
                    else if (charset == 4)
                    {
                        charsetName = "UTF-7";
                        charsetName1 = "UTF-7";
                    }
                    else if (charset == 5)
                    {
                        charsetName = "UTF-8";
                        charsetName1 = "UTF-8";
                    }
                    else
                    {
                        charsetName = "iso-2022-jp";
                        charsetName1 = "ISO-2022-JP";
                    }

                    //バウンダリー文字列を作る
                    DateTime now = DateTime.Now;
                    string boundarys1 = now.ToString().Replace(' ', '_');
                    // The sender address is appended to the time string, which makes the boundary
                    // less likely to repeat across senders. A boundary may not hold its at-sign.
                    string boundarys2 = boundarys1 + SettingInfo.MailAddress.Replace('@', '.');

                    // ASCII is used for the headers and the Base64 text; the header writes below
                    // count chars as bytes, so their content must stay ASCII.
                    System.Text.Encoding ae = Encoding.ASCII;

                    MemoryStream ms = new MemoryStream();

                    // 本文ヘッダ
                    string head1 = "--" + boundarys2 + "\r\nContent-Type: text/plain; charset=" + charsetName +
                        "\r\nContent-Transfer-Encoding: " + (charset == 5 || charset == 3 ? "8" : "7") + "bit\r\n\r\n";
                    ms.Write(ae.GetBytes(head1), 0, head1.Length);
                    // 本文
                    byte[] data = Unicode2Jis.u2Jis(richTextBox1.Text.Replace("\n", "\r\n").Replace("\n.", "\n.."), charset);
                    ms.Write(data, 0, data.Length);

                    string head2;
                    // With IsUseRFC2231 the disposition carries filename* with the charset, two
                    // apostrophes and the percent-encoded converted name; otherwise it repeats the
                    // Base64 encoded word used for the Content-Type name. If the converted name
                    // bytes were the ASCII text a b.txt, the percent-encoded value would be
                    // a%20b%2Etxt.
                    if (SettingInfo.IsUseRFC2231)
                    {
                        // RFC2231形式にする場合
                        head2 = "\r\n--" + boundarys2
                            + "\r\nContent-Transfer-Encoding: base64" + "\r\n" +
                            "Content-Type: application/octet-stream; name=\"=?" + charsetName1 + "?B?" +
                            Convert.ToBase64String(Unicode2Jis.u2Jis(this.fileInfo.Name, charset)) +
                            "?=\"\r\n" +
                            "Content-Disposition: attachment; filename*=" + charsetName1 + "''" +
                            this.UrlEncode(Unicode2Jis.u2Jis(this.fileInfo.Name, charset)) + "\r\n\r\n";
                    }
                    else
                    {
                        head2 = "\r\n--" + boundarys2
                            + "\r\nContent-Transfer-Encoding: base64" + "\r\n" +
                            "Content-Type: application/octet-stream; name=\"=?" + charsetName1 + "?B?" +
                            Convert.ToBase64String(Unicode2Jis.u2Jis(this.fileInfo.Name, charset)) +
                            "?=\"\r\n" +
                            "Content-Disposition: attachment; filename=\"=?" + charsetName1 + "?B?" +
                            Convert.ToBase64String(Unicode2Jis.u2Jis(this.fileInfo.Name, charset)) +
                            "?=\"\r\n\r\n";
                    }
                    ms.Write(ae.GetBytes(head2), 0, head2.Length);
                    // 添付ファイルをBase64形式にする
                    byte[] bytes = ae.GetBytes(Convert.ToBase64String(File.ReadAllBytes(this.fileInfo.FullName), Base64FormattingOptions.InsertLineBreaks));
                    // The attachment was read whole into memory and InsertLineBreaks split its
                    // Base64 into 76-character lines ended by CRLF; the ASCII bytes of that text
                    // are written here.
                    ms.Write(bytes, 0, bytes.Length);

                    //MIMEのフッターを作る
                    byte[] footerBytes = ae.GetBytes("\r\n--" + boundarys2 + "--\r\n");
                    // The closing delimiter adds two hyphens after the boundary and ends the
                    // multipart body.
                    ms.Write(footerBytes, 0, footerBytes.Length);

                    sending.setBody(ms.ToArray());
                    sending.setBoundary(boundarys2);
                }
            }
            // Show is not modal, so this method returns at once; Sending takes over with the
            // values set above and this window stays open.
            sending.Show(this);
        }

        /// <summary>
        /// Builds the confirmation text, one line per recipient. "Name &lt;addr&gt;" becomes "Name
        /// &lt;addr&gt;". "addr (Name)" becomes "addr (Name)". Anything else is copied as is.
        /// </summary>
        static string getAddressList(string mes, string[] rcpts)
        {
            // Each comma-separated piece is matched as it stands, so spaces left by the split stay
            // in its line.
            foreach (string rcpt in rcpts)
            {
                // The pattern needs at least one character before <, so a bare <t@x> fails here
                // and, having no parentheses either, is copied as is by the last branch.
                Match m = Regex.Match(rcpt, "^.+<(.+)>.*$");
                if (m.Success)
                {
                    Match m1= Regex.Match(rcpt, "^(.+) *<.+>.*$");
                    if (m1.Success&& m1.Groups[1].Value.Length>0)
                    {
                        mes = mes + m1.Groups[1].Value + " <" + m.Groups[1].Value + ">\n";
                    }
                    else
                    {
                        mes = mes + "<" + m.Groups[1].Value + ">\n";
                    }
                }
                else
                {
                    m = Regex.Match(rcpt, "^(.+) *\\(.*\\)$");
                    if (m.Success)
                    {
                        Match m1 = Regex.Match(rcpt, "^.+(\\(.*)\\)$");
                        // The group keeps the opening parenthesis, so only the closing one is added
                        // back when the line is built.
                        if (m1.Success && m1.Value.Length > 0)
                        {
                            mes = mes + m.Groups[1].Value + " " + m1.Groups[1].Value + ")\n";
                        }
                        else
                        {
                            mes = mes+ m.Groups[1].Value + "\n";
                        }
                    }
                    else
                    {
                        mes = mes + rcpt + "\n";
                    }
                }
            }
            return mes;
        }
        /// <summary>
        /// Picks the address used to choose the encryption key from the whole To field: the text
        /// inside &lt;...&gt; when present, else the text before a parenthesised comment, else the
        /// field unchanged. For Taro &lt;t@x&gt; it returns t@x.
        /// </summary>
        private string getMailAddress()
        {
            string s = string.Empty;
            Match m = Regex.Match(MailTo.Text, "^.+<(.+)>.*$");
            if (m.Success)
            {
                s= m.Groups[1].Value;
            }
            else
            {
                m = Regex.Match(MailTo.Text, "^(.+) *\\(.*\\)$");
                if (m.Success)
                {
                    s= m.Groups[1].Value;
                }
                else
                {
                    s= MailTo.Text;
                }
            }
            return s;
        }

        /// <summary>
        /// Percent-encodes bytes for RFC 2231. Only 0-9, A-Z and a-z pass through unchanged, and
        /// every other byte, a space too, becomes %XX in upper-case hex. For example, bytes 41 20
        /// 2E give "A%20%2E".
        /// </summary>
        private string UrlEncode(byte[] s)
        {
            StringBuilder builder = new StringBuilder();
            foreach (byte b in s)
            {
                if (b == 0x20) builder.Append("%20");
                else if ((0x30 <= b && b <= 0x39)  // [0-9]
                      || (0x41 <= b && b <= 0x5a)  // [A-Z]
                      || (0x61 <= b && b <= 0x7a)) // [a-z]
                {
                    builder.Append((char)b);
                }
                else
                {
                    // X2 gives two upper-case hex digits, so byte 0x0A becomes %0A and byte 0xE3
                    // becomes %E3.
                    builder.Append("%" + b.ToString("X2"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Runs once when the form loads: applies the display scale and icon set from SettingInfo,
        /// restores the saved editor font, selects the default charset and the plain send mode, and
        /// only then puts the text from SetBody into the editor.
        /// </summary>
        private void Wind_Load(object sender, EventArgs e)
        {
            // Scaling applies only above 100 percent; 100 or less keeps the designer sizes. At 150
            // a 604-pixel width becomes 906 by integer arithmetic, a 9-point font becomes 13.5,
            // and each 36-pixel toolbar button and the image size become 54.
            if (SettingInfo.VisibleSize > 100)
            {
                this.Width = this.Width * SettingInfo.VisibleSize / 100;
                this.Height = this.Height * SettingInfo.VisibleSize / 100;
                this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size * SettingInfo.VisibleSize / 100);
                this.menuStrip1.Font = new System.Drawing.Font(this.menuStrip1.Font.FontFamily
                    , this.menuStrip1.Font.Size * SettingInfo.VisibleSize / 100);
                foreach (ToolStripItem t in toolStrip1.Items)
                {
                    t.Size = new System.Drawing.Size(t.Width * SettingInfo.VisibleSize / 100, t.Height * SettingInfo.VisibleSize / 100);
                }
                this.toolStrip1.ImageScalingSize = new System.Drawing.Size(36 * SettingInfo.VisibleSize / 100, 36 * SettingInfo.VisibleSize / 100);
            }
            //アイコン切り替え
            if (SettingInfo.IconType == 1)
            {
                // Icon type 1 swaps all five toolbar images for the alternate resource set; other
                // values keep the designer images.
                toolStripButton1.Image = global::jp.Properties.Resources.send;
                toolStripButton2.Image = global::jp.Properties.Resources.add;
                toolStripButton3.Image = global::jp.Properties.Resources.address;
                toolStripButton4.Image = global::jp.Properties.Resources.help;
                toolStripButton5.Image = global::jp.Properties.Resources.close;
            }

            richTextBox1.LanguageOption = RichTextBoxLanguageOptions.UIFonts;

            // A saved font is applied only when a name is stored and its size is positive.
            if (SettingInfo.FontName != null && SettingInfo.FontSize > 0)
            {
                richTextBox1.Font = new System.Drawing.Font(SettingInfo.FontName, SettingInfo.FontSize);
            }

            // The stored default must be a valid item index, 0 to 5 here; an out-of-range value
            // makes the ComboBox setter throw.
            charsetComboBox1.SelectedIndex = SettingInfo.DefaultCharset;
            // Each window starts in plain send mode, index 0, whatever mode was used last.
            toolStripComboBox2.SelectedIndex = 0;
            // The text given to SetBody is copied in here; a later SetBody call does not reach the
            // editor.
            richTextBox1.Text = bodyShoki;
        }

        private void やりなおしToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu shows Ctrl+Z only as a label; the editor's own key handling serves the
            // shortcut itself.
            richTextBox1.Undo();
        }

        private void 全選択AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectAll();
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.Copy();
        }

        private void 切り取りXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.Cut();
        }

        private void 貼り付けVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDataObject iData = Clipboard.GetDataObject();
            // Only plain Unicode text is pasted, so formatting and pictures on the clipboard are
            // not inserted; when no text is present nothing happens.
            if (iData != null && iData.GetDataPresent(DataFormats.UnicodeText))
            {
                richTextBox1.Paste(DataFormats.GetFormat(DataFormats.UnicodeText));
            }
        }

        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // A picked file replaces any earlier attachment; cancelling the dialog keeps the
            // current one.
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                this.fileInfo = new System.IO.FileInfo(this.openFileDialog1.FileName);
                this.toolStripLabel1.Text = this.fileInfo.Name;
            }
        }

        private void 閉じるXToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // Opens the address book without blocking, owned by this form and given this form so
            // it can reach the address fields.
            AddressBook addressBook = new AddressBook();
            addressBook.wind = this;
            addressBook.Show(this);
        }

        private void 定型文管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the template manager without blocking; the five template items read the stored
            // texts when clicked.
            Teke teke = new Teke();
            teke.Show(this);
        }

        private void 定型文1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Replaces the selection, or inserts at the caret, with stored template 1, index 0 of
            // SettingInfo.teke; the other four items use indexes 1 to 4.
            richTextBox1.SelectedText = SettingInfo.teke[0];
        }

        private void 定型文2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectedText = SettingInfo.teke[1];
        }

        private void 定型文3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectedText = SettingInfo.teke[2];
        }

        private void 定型文4ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectedText = SettingInfo.teke[3];
        }

        private void 定型文5ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectedText = SettingInfo.teke[4];
        }

        /// <summary>
        /// Presets the dialog to the saved font, and on OK applies the font to the editor and saves
        /// name, size and style through SettingInfo.SaveSette; an exception from the dialog or the
        /// save is shown as a warning instead of escaping.
        /// </summary>
        private void フォントの変更FToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(SettingInfo.FontName) && SettingInfo.FontSize > 0)
            {
                fontDialog1.Font = new System.Drawing.Font(SettingInfo.FontName, SettingInfo.FontSize, SettingInfo.fontstyle);
            }
            try
            {
                if (fontDialog1.ShowDialog() == DialogResult.OK)
                {
                    richTextBox1.Font = fontDialog1.Font;
                    SettingInfo.FontName = fontDialog1.Font.Name;
                    SettingInfo.FontSize = fontDialog1.Font.Size;
                    SettingInfo.fontstyle = fontDialog1.Font.Style;
                    SettingInfo.SaveSette();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "エラー\n" + ex.Message
                    , "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        private void 設定ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The settings form receives mainForm, not this window, and is shown without blocking.
            SetteForm s = new SetteForm();
            s.jpform = mainForm;
            s.Show(this);
        }

        private void 送信ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The menu send runs the same handler as the toolbar button.
            toolStripButton1_Click(sender, e);
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // jp.htm is looked up relative to the current directory, which the public key paste
            // sets to PROGRAM_FOLDER; when found, Process.Start opens it with the program
            // associated with that file type.
            if (!System.IO.File.Exists("jp.htm"))
            {
                System.Windows.Forms.MessageBox.Show(this, "ヘルプファイルが存在しません", "エラー",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else
            {
                System.Diagnostics.Process.Start("jp.htm");
            }
        }

        private void ヘルプToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripButton4_Click(sender, e);
        }

        private void バージョン情報ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The about box is shown without an owner and without blocking.
            AboutBox1 w = new AboutBox1();
            w.Show();
        }

        private void MailTo_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Enter in a header field moves focus to the next control in tab order, as Tab would.
            if (e.KeyCode == Keys.Return)
            {
                this.ProcessTabKey(true);
            }
        }

        private void MailTo_KeyDown(object sender, KeyEventArgs e)
        {
            // The matching KeyDown suppresses the Enter key press itself, so the field does not
            // process it.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void MailSubject_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Same Enter handling as the To field, moving on from the subject.
            if (e.KeyCode == Keys.Return)
            {
                this.ProcessTabKey(true);
            }
        }

        private void MailSubject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void MailCc_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Same Enter handling as the To field, moving on from Cc.
            if (e.KeyCode == Keys.Return)
            {
                this.ProcessTabKey(true);
            }
        }

        private void MailCc_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void MailBcc_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Same Enter handling as the To field, moving on from Bcc.
            if (e.KeyCode == Keys.Return)
            {
                this.ProcessTabKey(true);
            }
        }

        private void MailBcc_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
            }
        }

        private void コピーToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Context menu copy, the same action as the Edit menu item.
            richTextBox1.Copy();
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            richTextBox1.Cut();
        }

        private void 貼り付けToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDataObject iData = Clipboard.GetDataObject();
            if (iData != null && iData.GetDataPresent(DataFormats.UnicodeText))
            {
                richTextBox1.Paste(DataFormats.GetFormat(DataFormats.UnicodeText));
            }
        }

        /// <summary>
        /// Shows the copy cursor only when the drop holds file paths and every one is an existing
        /// file; a folder or missing path leaves the effect at None, so the drop is refused.
        /// </summary>
        private void toolStrip1_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] strFilePath = (String[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string f in strFilePath)
                {
                    if (!File.Exists(f))
                    {
                        return;
                    }
                }
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void toolStrip1_DragDrop(object sender, DragEventArgs e)
        {
            String[] strFilePath = (String[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first dropped file becomes the attachment; the rest are ignored and any
            // earlier attachment is replaced.
            this.fileInfo = new System.IO.FileInfo(strFilePath[0]);
            this.toolStripLabel1.Text = this.fileInfo.Name;
        }

        /// <summary>
        /// Exports the sender's public key in armored form to tmp/mykagi.asc and inserts it at the
        /// caret. It also makes PROGRAM_FOLDER the process's current directory, which stays in
        /// effect for later relative paths such as the help file.
        /// </summary>
        private void 公開鍵の貼り付けToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.IO.Directory.SetCurrentDirectory(mainForm.PROGRAM_FOLDER);
            string filename = "mykagi.asc";

            StreamReader feedback;

            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.WorkingDirectory = mainForm.PROGRAM_FOLDER;
            proc.StartInfo.FileName = CMD;
            if (SettingInfo.PGPVersion.IndexOf("GPG") >= 0)
            {
                // For GnuPG the key text goes to standard output and cmd's > redirection writes it
                // to the file, which is why the whole line, redirection included, is one /c
                // argument.
                proc.StartInfo.Arguments = "/C \"\"" + SettingInfo.PgpPath + "\" --export --armor " + QuoteArgument(SettingInfo.MailAddress)
                   + " > \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename + "\"\"";
            }
            else
            {
                // Classic PGP extracts the key for the user id in armored form and writes it to
                // the file named after it, with +batchmode so it does not stop to ask.
                proc.StartInfo.Arguments = "/C \"\"" + SettingInfo.PgpPath + "\" -kxas +batchmode " + QuoteArgument(SettingInfo.MailAddress) +
                            " \"" + mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename + "\"\"";
            }
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = false;
            proc.StartInfo.UseShellExecute = false;
            proc.Start();
            feedback = proc.StandardError;
            // As in the send handler, the error stream is read to its end before waiting for the
            // tool to exit.
            string gpgError = feedback.ReadToEnd();
            proc.WaitForExit();
            proc.Dispose();
            // A missing or empty file means the export failed: nothing is inserted and the tool's
            // error is shown. The exported key is read as UTF-8 and then deleted so it does not
            // linger in tmp.
            string text = string.Empty;
            if (File.Exists(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename))
            {
                text = File.ReadAllText(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename,Encoding.UTF8);
                richTextBox1.SelectedText = text;
                File.Delete(mainForm.PROGRAM_FOLDER + SEPARATOR + TEMP_FOLDER + SEPARATOR + filename);
            }
            if (text.Length == 0)
            {
                MessageBox.Show(this, gpgError, "失敗", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectAll();
        }

        private void 元に戻すToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.Undo();
        }

        /// <summary>
        /// Removes the selected text by replacing it with nothing; with no selection the text is
        /// left unchanged.
        /// </summary>
        private void 削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            richTextBox1.SelectedText=string.Empty;
        }

        /// <summary>
        /// Releases the components container, which owns the context menu, and then the form and
        /// its controls through the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the menus, toolbar, header fields and editor, wires every event handler above
        /// and lays them out in a two-column table with the editor spanning both columns. The item
        /// order fixes the indexes the send code relies on: charsetComboBox1 lists JIS, JIS2000,
        /// JIS2004, Shift JIS2004, UTF-7 and UTF-8 as 0 to 5, and toolStripComboBox2 lists the six
        /// send modes as 0 to 5 starting with plain send. AllowDrop on the toolbar enables the
        /// attachment drop handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wind));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.メインMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.送信ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.閉じるXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.編集EToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.やりなおしToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.全選択AToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.コピーCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.切り取りXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.貼り付けVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.定型文管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定型文1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定型文2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定型文3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定型文4ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.定型文5ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.公開鍵の貼り付けToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.オプションOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.フォントの変更FToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプHToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ヘルプToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.バージョン情報ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.charsetComboBox1 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox2 = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.MailTo = new System.Windows.Forms.TextBox();
            this.MailSubject = new System.Windows.Forms.TextBox();
            this.MailCc = new System.Windows.Forms.TextBox();
            this.MailBcc = new System.Windows.Forms.TextBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.コピーToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.貼り付けToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.元に戻すToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.削除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.メインMToolStripMenuItem,
            this.編集EToolStripMenuItem,
            this.オプションOToolStripMenuItem,
            this.ヘルプHToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(7, 3, 0, 3);
            this.menuStrip1.Size = new System.Drawing.Size(604, 28);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // メインMToolStripMenuItem
            // 
            this.メインMToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.送信ToolStripMenuItem1,
            this.toolStripSeparator4,
            this.閉じるXToolStripMenuItem});
            this.メインMToolStripMenuItem.Name = "メインMToolStripMenuItem";
            this.メインMToolStripMenuItem.Size = new System.Drawing.Size(76, 22);
            this.メインMToolStripMenuItem.Text = "メイン(&M)";
            // 
            // 送信ToolStripMenuItem1
            // 
            this.送信ToolStripMenuItem1.Name = "送信ToolStripMenuItem1";
            this.送信ToolStripMenuItem1.Size = new System.Drawing.Size(130, 22);
            this.送信ToolStripMenuItem1.Text = "送信";
            this.送信ToolStripMenuItem1.Click += new System.EventHandler(this.送信ToolStripMenuItem1_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(127, 6);
            // 
            // 閉じるXToolStripMenuItem
            // 
            this.閉じるXToolStripMenuItem.Name = "閉じるXToolStripMenuItem";
            this.閉じるXToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.閉じるXToolStripMenuItem.Text = "閉じる(&X)";
            this.閉じるXToolStripMenuItem.Click += new System.EventHandler(this.閉じるXToolStripMenuItem_Click);
            // 
            // 編集EToolStripMenuItem
            // 
            this.編集EToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.やりなおしToolStripMenuItem,
            this.toolStripSeparator1,
            this.全選択AToolStripMenuItem,
            this.コピーCToolStripMenuItem,
            this.切り取りXToolStripMenuItem,
            this.貼り付けVToolStripMenuItem,
            this.toolStripSeparator2,
            this.定型文管理ToolStripMenuItem,
            this.定型文1ToolStripMenuItem,
            this.定型文2ToolStripMenuItem,
            this.定型文3ToolStripMenuItem,
            this.定型文4ToolStripMenuItem,
            this.定型文5ToolStripMenuItem,
            this.toolStripSeparator5,
            this.公開鍵の貼り付けToolStripMenuItem});
            this.編集EToolStripMenuItem.Name = "編集EToolStripMenuItem";
            this.編集EToolStripMenuItem.Size = new System.Drawing.Size(61, 22);
            this.編集EToolStripMenuItem.Text = "編集(&E)";
            // 
            // やりなおしToolStripMenuItem
            // 
            this.やりなおしToolStripMenuItem.Name = "やりなおしToolStripMenuItem";
            this.やりなおしToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Z";
            this.やりなおしToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.やりなおしToolStripMenuItem.Text = "やりなおし(&U)";
            this.やりなおしToolStripMenuItem.Click += new System.EventHandler(this.やりなおしToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(199, 6);
            // 
            // 全選択AToolStripMenuItem
            // 
            this.全選択AToolStripMenuItem.Name = "全選択AToolStripMenuItem";
            this.全選択AToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
            this.全選択AToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.全選択AToolStripMenuItem.Text = "全選択(&A)";
            this.全選択AToolStripMenuItem.Click += new System.EventHandler(this.全選択AToolStripMenuItem_Click);
            // 
            // コピーCToolStripMenuItem
            // 
            this.コピーCToolStripMenuItem.Name = "コピーCToolStripMenuItem";
            this.コピーCToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
            this.コピーCToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.コピーCToolStripMenuItem.Text = "コピー(&C)";
            this.コピーCToolStripMenuItem.Click += new System.EventHandler(this.コピーCToolStripMenuItem_Click);
            // 
            // 切り取りXToolStripMenuItem
            // 
            this.切り取りXToolStripMenuItem.Name = "切り取りXToolStripMenuItem";
            this.切り取りXToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
            this.切り取りXToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.切り取りXToolStripMenuItem.Text = "切り取り(&X)";
            this.切り取りXToolStripMenuItem.Click += new System.EventHandler(this.切り取りXToolStripMenuItem_Click);
            // 
            // 貼り付けVToolStripMenuItem
            // 
            this.貼り付けVToolStripMenuItem.Name = "貼り付けVToolStripMenuItem";
            this.貼り付けVToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
            this.貼り付けVToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.貼り付けVToolStripMenuItem.Text = "貼り付け(&P)";
            this.貼り付けVToolStripMenuItem.Click += new System.EventHandler(this.貼り付けVToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(199, 6);
            // 
            // 定型文管理ToolStripMenuItem
            // 
            this.定型文管理ToolStripMenuItem.Name = "定型文管理ToolStripMenuItem";
            this.定型文管理ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.定型文管理ToolStripMenuItem.Text = "定型文管理...";
            this.定型文管理ToolStripMenuItem.Click += new System.EventHandler(this.定型文管理ToolStripMenuItem_Click);
            // 
            // 定型文1ToolStripMenuItem
            // 
            this.定型文1ToolStripMenuItem.Name = "定型文1ToolStripMenuItem";
            this.定型文1ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.定型文1ToolStripMenuItem.Text = "定型文1";
            this.定型文1ToolStripMenuItem.Click += new System.EventHandler(this.定型文1ToolStripMenuItem_Click);
            // 
            // 定型文2ToolStripMenuItem
            // 
            this.定型文2ToolStripMenuItem.Name = "定型文2ToolStripMenuItem";
            this.定型文2ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.定型文2ToolStripMenuItem.Text = "定型文2";
            this.定型文2ToolStripMenuItem.Click += new System.EventHandler(this.定型文2ToolStripMenuItem_Click);
            // 
            // 定型文3ToolStripMenuItem
            // 
            this.定型文3ToolStripMenuItem.Name = "定型文3ToolStripMenuItem";
            this.定型文3ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.定型文3ToolStripMenuItem.Text = "定型文3";
            this.定型文3ToolStripMenuItem.Click += new System.EventHandler(this.定型文3ToolStripMenuItem_Click);
            // 
            // 定型文4ToolStripMenuItem
            // 
            this.定型文4ToolStripMenuItem.Name = "定型文4ToolStripMenuItem";
            this.定型文4ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.定型文4ToolStripMenuItem.Text = "定型文4";
            this.定型文4ToolStripMenuItem.Click += new System.EventHandler(this.定型文4ToolStripMenuItem_Click);
            // 
            // 定型文5ToolStripMenuItem
            // 
            this.定型文5ToolStripMenuItem.Name = "定型文5ToolStripMenuItem";
            this.定型文5ToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.定型文5ToolStripMenuItem.Text = "定型文5";
            this.定型文5ToolStripMenuItem.Click += new System.EventHandler(this.定型文5ToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(199, 6);
            // 
            // 公開鍵の貼り付けToolStripMenuItem
            // 
            this.公開鍵の貼り付けToolStripMenuItem.Name = "公開鍵の貼り付けToolStripMenuItem";
            this.公開鍵の貼り付けToolStripMenuItem.Size = new System.Drawing.Size(202, 22);
            this.公開鍵の貼り付けToolStripMenuItem.Text = "公開鍵の貼り付け";
            this.公開鍵の貼り付けToolStripMenuItem.Click += new System.EventHandler(this.公開鍵の貼り付けToolStripMenuItem_Click);
            // 
            // オプションOToolStripMenuItem
            // 
            this.オプションOToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.フォントの変更FToolStripMenuItem,
            this.toolStripSeparator3,
            this.設定ToolStripMenuItem});
            this.オプションOToolStripMenuItem.Name = "オプションOToolStripMenuItem";
            this.オプションOToolStripMenuItem.Size = new System.Drawing.Size(99, 22);
            this.オプションOToolStripMenuItem.Text = "オプション(&O)";
            // 
            // フォントの変更FToolStripMenuItem
            // 
            this.フォントの変更FToolStripMenuItem.Name = "フォントの変更FToolStripMenuItem";
            this.フォントの変更FToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.フォントの変更FToolStripMenuItem.Text = "フォントの変更(&F)...";
            this.フォントの変更FToolStripMenuItem.Click += new System.EventHandler(this.フォントの変更FToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(186, 6);
            // 
            // 設定ToolStripMenuItem
            // 
            this.設定ToolStripMenuItem.Name = "設定ToolStripMenuItem";
            this.設定ToolStripMenuItem.Size = new System.Drawing.Size(189, 22);
            this.設定ToolStripMenuItem.Text = "設定...";
            this.設定ToolStripMenuItem.Click += new System.EventHandler(this.設定ToolStripMenuItem_Click);
            // 
            // ヘルプHToolStripMenuItem
            // 
            this.ヘルプHToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ヘルプToolStripMenuItem,
            this.バージョン情報ToolStripMenuItem});
            this.ヘルプHToolStripMenuItem.Name = "ヘルプHToolStripMenuItem";
            this.ヘルプHToolStripMenuItem.Size = new System.Drawing.Size(75, 22);
            this.ヘルプHToolStripMenuItem.Text = "ヘルプ(&H)";
            // 
            // ヘルプToolStripMenuItem
            // 
            this.ヘルプToolStripMenuItem.Name = "ヘルプToolStripMenuItem";
            this.ヘルプToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.ヘルプToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.ヘルプToolStripMenuItem.Text = "ヘルプ";
            this.ヘルプToolStripMenuItem.Click += new System.EventHandler(this.ヘルプToolStripMenuItem_Click);
            // 
            // バージョン情報ToolStripMenuItem
            // 
            this.バージョン情報ToolStripMenuItem.Name = "バージョン情報ToolStripMenuItem";
            this.バージョン情報ToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.バージョン情報ToolStripMenuItem.Text = "バージョン情報...";
            this.バージョン情報ToolStripMenuItem.Click += new System.EventHandler(this.バージョン情報ToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.AllowDrop = true;
            this.toolStrip1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripButton5,
            this.charsetComboBox1,
            this.toolStripComboBox2,
            this.toolStripLabel1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 28);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(604, 39);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.DragDrop += new System.Windows.Forms.DragEventHandler(this.toolStrip1_DragDrop);
            this.toolStrip1.DragEnter += new System.Windows.Forms.DragEventHandler(this.toolStrip1_DragEnter);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Lime;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton1.Text = "送信";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Lime;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton2.Text = "添付";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Lime;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton3.Text = "アドレス帳";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton4.Image")));
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Lime;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton4.Text = "ヘルプ";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton5.Image")));
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Lime;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(36, 36);
            this.toolStripButton5.Text = "閉じる";
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            // charsetComboBox1
            // 
            this.charsetComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.charsetComboBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.charsetComboBox1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.charsetComboBox1.Items.AddRange(new object[] {
            "JIS",
            "JIS2000",
            "JIS2004",
            "シフトJIS2004",
            "UTF-7",
            "UTF-8"});
            this.charsetComboBox1.Name = "charsetComboBox1";
            this.charsetComboBox1.Size = new System.Drawing.Size(93, 39);
            // 
            // toolStripComboBox2
            // 
            this.toolStripComboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.toolStripComboBox2.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.toolStripComboBox2.Items.AddRange(new object[] {
            "通常送信",
            "PGP公開鍵暗号化",
            "PGP公開鍵暗号化+MIME",
            "PGP署名公開鍵暗号化",
            "PGP署名",
            "PGPMIME署名"});
            this.toolStripComboBox2.Name = "toolStripComboBox2";
            this.toolStripComboBox2.Size = new System.Drawing.Size(174, 39);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.AutoSize = false;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(100, 36);
            this.toolStripLabel1.Text = "     ";
            this.toolStripLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.MailTo, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.MailSubject, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.MailCc, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.MailBcc, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.richTextBox1, 0, 5);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 67);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(604, 447);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "送信先アドレス";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 18);
            this.label2.TabIndex = 1;
            this.label2.Text = "件名";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 73);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(24, 18);
            this.label3.TabIndex = 2;
            this.label3.Text = "CC";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 106);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 18);
            this.label4.TabIndex = 3;
            this.label4.Text = "BCC";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MailTo
            // 
            this.MailTo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MailTo.Location = new System.Drawing.Point(101, 4);
            this.MailTo.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MailTo.Name = "MailTo";
            this.MailTo.Size = new System.Drawing.Size(500, 25);
            this.MailTo.TabIndex = 4;
            this.MailTo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MailTo_KeyDown);
            this.MailTo.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.MailTo_PreviewKeyDown);
            // 
            // MailSubject
            // 
            this.MailSubject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MailSubject.Location = new System.Drawing.Point(101, 37);
            this.MailSubject.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MailSubject.Name = "MailSubject";
            this.MailSubject.Size = new System.Drawing.Size(500, 25);
            this.MailSubject.TabIndex = 5;
            this.MailSubject.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MailSubject_KeyDown);
            this.MailSubject.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.MailSubject_PreviewKeyDown);
            // 
            // MailCc
            // 
            this.MailCc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MailCc.Location = new System.Drawing.Point(101, 70);
            this.MailCc.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MailCc.Name = "MailCc";
            this.MailCc.Size = new System.Drawing.Size(500, 25);
            this.MailCc.TabIndex = 6;
            this.MailCc.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MailCc_KeyDown);
            this.MailCc.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.MailCc_PreviewKeyDown);
            // 
            // MailBcc
            // 
            this.MailBcc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MailBcc.Location = new System.Drawing.Point(101, 103);
            this.MailBcc.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MailBcc.Name = "MailBcc";
            this.MailBcc.Size = new System.Drawing.Size(500, 25);
            this.MailBcc.TabIndex = 7;
            this.MailBcc.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MailBcc_KeyDown);
            this.MailBcc.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.MailBcc_PreviewKeyDown);
            // 
            // richTextBox1
            // 
            this.richTextBox1.AcceptsTab = true;
            this.tableLayoutPanel1.SetColumnSpan(this.richTextBox1, 2);
            this.richTextBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(3, 136);
            this.richTextBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(598, 311);
            this.richTextBox1.TabIndex = 8;
            this.richTextBox1.Text = "";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.元に戻すToolStripMenuItem,
            this.toolStripSeparator6,
            this.コピーToolStripMenuItem,
            this.toolStripMenuItem1,
            this.貼り付けToolStripMenuItem,
            this.削除ToolStripMenuItem,
            this.toolStripSeparator7,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(155, 148);
            // 
            // コピーToolStripMenuItem
            // 
            this.コピーToolStripMenuItem.Name = "コピーToolStripMenuItem";
            this.コピーToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.コピーToolStripMenuItem.Text = "コピー(&T)";
            this.コピーToolStripMenuItem.Click += new System.EventHandler(this.コピーToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(143, 22);
            this.toolStripMenuItem1.Text = "切り取り(&C)";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // 貼り付けToolStripMenuItem
            // 
            this.貼り付けToolStripMenuItem.Name = "貼り付けToolStripMenuItem";
            this.貼り付けToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.貼り付けToolStripMenuItem.Text = "貼り付け(&P)";
            this.貼り付けToolStripMenuItem.Click += new System.EventHandler(this.貼り付けToolStripMenuItem_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // fontDialog1
            // 
            this.fontDialog1.Color = System.Drawing.SystemColors.ControlText;
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(154, 22);
            this.toolStripMenuItem2.Text = "すべて選択(&A)";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // 元に戻すToolStripMenuItem
            // 
            this.元に戻すToolStripMenuItem.Name = "元に戻すToolStripMenuItem";
            this.元に戻すToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.元に戻すToolStripMenuItem.Text = "元に戻す(&U)";
            this.元に戻すToolStripMenuItem.Click += new System.EventHandler(this.元に戻すToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(149, 6);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(149, 6);
            // 
            // 削除ToolStripMenuItem
            // 
            this.削除ToolStripMenuItem.Name = "削除ToolStripMenuItem";
            this.削除ToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            this.削除ToolStripMenuItem.Text = "削除(&D)";
            this.削除ToolStripMenuItem.Click += new System.EventHandler(this.削除ToolStripMenuItem_Click);
            // 
            // Wind
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(604, 514);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "Wind";
            this.Text = "JP";
            this.Load += new System.EventHandler(this.Wind_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
