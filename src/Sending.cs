/*
 * Shows a small window that sends one mail. The caller fills the fields through the setters before
 * showing it. The Shown handler then passes them all to Smtp.SendMail, together with label1, so
 * Smtp can write progress and results into the window. The close button only closes the window.
 */
using System;
using System.Windows.Forms;

namespace jp
{
    /// <summary>
    /// Takes the mail that Wind built, sends it through Smtp once shown, and shows the progress
    /// and result that Smtp writes into its label.
    /// </summary>
    public class Sending : Form
    {
        private string to = string.Empty;
        private string subject = string.Empty;
        private string cc = string.Empty;
        private string bcc = string.Empty;
        private string resid;
        private short mojicode;
        private int pgptype;
        private byte[] body;
        private string boundary;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;

        public Sending()
        {
            InitializeComponent();
        }

        public void setTo(string to) { this.to = to; }
        public void setSubject(string subject) { this.subject = subject; }
        public void setCc(string cc) { this.cc = cc; }
        public void setBcc(string bcc) { this.bcc = bcc; }
        public void setResid(string resid) { this.resid = resid; }
        public void setMojicode(short mojicode) { this.mojicode = mojicode; }
        public void setPgptype(int pgptype) { this.pgptype = pgptype; }
        /// <summary>
        /// Takes the body with CRLF line ends, as SMTP needs; GnuPG's armored output on Unix has
        /// bare LF.
        /// </summary>
        public void setBody(byte[] body)
        {
            System.Text.Encoding latin = System.Text.Encoding.GetEncoding("ISO-8859-1");
            // Latin-1 maps every byte to one char and back, so non-ASCII bytes come through
            // unchanged. CRLF is first cut to LF so it does not become CR CR LF: "a\r\nb\nc"
            // becomes "a\nb\nc", then "a\r\nb\r\nc".
            this.body = latin.GetBytes(latin.GetString(body).Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }
        public void setBoundary(string boundary) { this.boundary = boundary; }

        private void Sending_Shown(object sender, EventArgs e)
        {
            // Paints the window and its "送信中" label before SendMail runs on this thread.
            this.Refresh();
            // Shown fires once, on first display, so every setter must run before Show. Unset to,
            // subject, cc and bcc go as empty strings; unset body, boundary and resid go as null.
            new Smtp().SendMail(label1, to, subject, cc, bcc, body, boundary, resid, mojicode, pgptype);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Name = "label1";
            this.label1.Text = "送信中";
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(384, 30);
            this.button1.TabIndex = 0;
            this.button1.Text = "閉じる";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Sending
            // 
            this.ClientSize = new System.Drawing.Size(384, 200);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "Sending";
            this.Text = "送信";
            this.Shown += new System.EventHandler(this.Sending_Shown);
            this.ResumeLayout(false);
        }
    }
}
