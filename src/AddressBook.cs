/*
 * Keeps a list of addresses in a list box. The list is loaded from a UTF-8 file next to the
 * executable at construction and rewritten in full after each add or delete. The To, Cc and Bcc
 * buttons append the selected entry to the matching box of the compose window held in wind, which
 * the opener sets before use.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace jp
{
    /// <summary>
    /// The user's addresses, kept one a line in address.txt beside the program; puts the chosen
    /// one into the To, Cc or Bcc box of the compose window that opened it.
    /// </summary>
    public class AddressBook : Form
    {
        private const string ADDRESS_FILE = "address.txt";

        /// <summary>
        /// The To, Cc and Bcc handlers read this field, so it must be set before any of those
        /// buttons is clicked.
        /// </summary>
        internal Wind wind;
        private string fileName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
            + Path.DirectorySeparatorChar + ADDRESS_FILE;

        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button toButton;
        private System.Windows.Forms.Button ccButton;
        private System.Windows.Forms.Button bccButton;
        private System.Windows.Forms.Button closeButton;

        public AddressBook()
        {
            InitializeComponent();
            // If the file does not exist yet, the list starts empty; Save creates the file on the
            // first add.
            if (File.Exists(fileName))
            {
                listBox1.Items.AddRange(File.ReadAllLines(fileName, Encoding.UTF8));
            }
        }

        private void Save()
        {
            // The whole list is written back one item a line, overwriting the file, so the file
            // order follows the list box.
            string[] lines = new string[listBox1.Items.Count];
            listBox1.Items.CopyTo(lines, 0);
            File.WriteAllLines(fileName, lines, Encoding.UTF8);
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is ignored, and the trimmed text is stored, so " a@b
            // " becomes "a@b". Duplicates are not checked.
            if (textBox1.Text.Trim().Length > 0)
            {
                listBox1.Items.Add(textBox1.Text.Trim());
                textBox1.Text = string.Empty;
                Save();
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex >= 0)
            {
                listBox1.Items.RemoveAt(listBox1.SelectedIndex);
                Save();
            }
        }

        /// <summary>
        /// Appends the chosen address with ", ", since Smtp splits the boxes on commas.
        /// </summary>
        private void AddTo(TextBox box)
        {
            if (listBox1.SelectedItem != null)
            {
                // An empty or whitespace-only box is replaced instead of appended to. With "a@x"
                // in the box and "b@y" chosen, the result is "a@x, b@y".
                box.Text = box.Text.Trim().Length == 0 ? (string)listBox1.SelectedItem : box.Text + ", " + listBox1.SelectedItem;
            }
        }

        private void toButton_Click(object sender, EventArgs e)
        {
            AddTo(wind.MailTo);
        }

        private void ccButton_Click(object sender, EventArgs e)
        {
            AddTo(wind.MailCc);
        }

        private void bccButton_Click(object sender, EventArgs e)
        {
            AddTo(wind.MailBcc);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.addButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.toButton = new System.Windows.Forms.Button();
            this.ccButton = new System.Windows.Forms.Button();
            this.bccButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.Name = "listBox1";
            this.listBox1.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.textBox1.Name = "textBox1";
            this.textBox1.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.addButton);
            this.flowLayoutPanel1.Controls.Add(this.deleteButton);
            this.flowLayoutPanel1.Controls.Add(this.toButton);
            this.flowLayoutPanel1.Controls.Add(this.ccButton);
            this.flowLayoutPanel1.Controls.Add(this.bccButton);
            this.flowLayoutPanel1.Controls.Add(this.closeButton);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(464, 36);
            // 
            // addButton
            // 
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(70, 28);
            this.addButton.Text = "追加";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(70, 28);
            this.deleteButton.Text = "削除";
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // toButton
            // 
            this.toButton.Name = "toButton";
            this.toButton.Size = new System.Drawing.Size(70, 28);
            this.toButton.Text = "To";
            this.toButton.Click += new System.EventHandler(this.toButton_Click);
            // 
            // ccButton
            // 
            this.ccButton.Name = "ccButton";
            this.ccButton.Size = new System.Drawing.Size(70, 28);
            this.ccButton.Text = "Cc";
            this.ccButton.Click += new System.EventHandler(this.ccButton_Click);
            // 
            // bccButton
            // 
            this.bccButton.Name = "bccButton";
            this.bccButton.Size = new System.Drawing.Size(70, 28);
            this.bccButton.Text = "Bcc";
            this.bccButton.Click += new System.EventHandler(this.bccButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(70, 28);
            this.closeButton.Text = "閉じる";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // AddressBook
            // 
            this.ClientSize = new System.Drawing.Size(464, 300);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Name = "AddressBook";
            this.Text = "アドレス帳";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
