/*
 * Shows a small window for saving a stored mail message, either as the raw file or as decoded
 * content. The constructor reads messages/ + subdir + M + name + .TXT in the program folder and
 * scans the header for a multipart type, a boundary and a transfer encoding. For multipart mail it
 * then counts the body parts and adds one numbered button per part; a single-part Base64 or
 * quoted-printable message gets one decode button instead. Every button, including the designer's
 * raw-copy button, goes to button1_Click, which reads the action from the button's Name. For a
 * numbered part the handler parses the file again, using the boundaries the constructor left in
 * its fields, and writes that part's decoded bytes where the user chooses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace jp
{
    /// <summary>
    /// Dialog whose buttons each save one thing from the mail file: button0 copies the file
    /// unchanged, button-1 or button-2 decodes a whole single-part body, and button1 to buttonN
    /// save the Nth counted body part.
    /// </summary>
    public class MailSave : System.Windows.Forms.Form
    {
        /// <summary>
        /// Pieces of the message path, joined as PROGRAM_FOLDER, separator, messages, separator,
        /// subdir, M, mail name and .TXT; for a mail name 12 and an empty subdir the path ends in
        /// messages/M12.TXT.
        /// </summary>
        private const string MESSAGE_FOLDER = "messages";
        private const string SENT_FOLDER = "sent";
        private const string TEMP_FOLDER = "tmp";
        private const string MAIL_PREFIX = "M";
        private const string MAIL_SUFFIX = ".TXT";

        /// <summary>
        /// Kept in upper case because every line they are tested against is upper-cased first, so
        /// header names match case-insensitively.
        /// </summary>
        private const string CONTENT_TYPE = "CONTENT-TYPE:";
        private const string CONTENT_TRANSFER_ENCODING = "CONTENT-TRANSFER-ENCODING:";
        private const string CONTENT_DISPOSITION = "CONTENT-DISPOSITION:";

        /// <summary>
        /// Buttons made by the constructor, either the single decode button or one per counted
        /// part; they are added to flowLayoutPanel1 after button0.
        /// </summary>
        private System.Windows.Forms.Button[] buttons;
        /// <summary>
        /// Number of saveable parts found by the constructor scan: one per top-level or nested
        /// delimiter, less one for each part that is itself a multipart container.
        /// </summary>
        private int tenpunum = 0;
        /// <summary>
        /// Top-level boundary, upper-cased and without quotes, so delimiter lines compare as "--" +
        /// boundary and "--" + boundary + "--" once they are upper-cased.
        /// </summary>
        private string boundary = string.Empty;

        /// <summary>
        /// Boundary of a nested multipart part. The constructor scan and the click handler both set
        /// it from the header of each nested container they meet.
        /// </summary>
        private string boundary2 = string.Empty;
        private string mailFileName;
        internal string PROGRAM_FOLDER;
        readonly char SEPARATOR = System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// Joined straight onto the M prefix with no separator added, so a non-empty value has to
        /// end with its own separator.
        /// </summary>
        private string subdir = string.Empty;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Button button0;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;

        /// <summary>
        /// Reads the mail file if it exists and builds the save buttons; when the file is missing
        /// only the designer layout is shown and mailFileName stays null. The header scan and the
        /// part scan share one StringReader, so the part scan begins on the line after the blank
        /// line that ends the header.
        /// </summary>
        public MailSave(string mailFile, string subdir)
        {
            this.InitializeComponent();

            PROGRAM_FOLDER = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            this.subdir = subdir;
            if (System.IO.File.Exists(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFile + MAIL_SUFFIX))
            {
                mailFileName = mailFile;

                bool multipart = false;
                char cte = ' ';

                // The file bytes go through CodeConv.jis2sjis and the result is read as Shift_JIS;
                // the click handler repeats the same conversion, so both walk the same lines.
                byte[] buffer = System.IO.File.ReadAllBytes(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFile + MAIL_SUFFIX);

                Encoding sjis = Encoding.GetEncoding("Shift_JIS");
                var sjisString = sjis.GetString(CodeConv.jis2sjis(buffer));

                System.IO.StringReader reader = new System.IO.StringReader(sjisString);

                while (reader.Peek() >= 0)
                {
                    // Upper-casing lets header names, MULTIPART/, BOUNDARY= and the boundary
                    // itself compare case-insensitively.
                    string headLine = reader.ReadLine().ToUpper();

                    if (headLine.StartsWith(CONTENT_TYPE))
                    {
                        var pResult = headLine.IndexOf("MULTIPART/");

                        if (pResult > 0)
                        {
                            multipart = true;
                        }
                    }
                    if (headLine.StartsWith(CONTENT_TRANSFER_ENCODING))
                    {
                        // Only a transfer encoding declared in the message's own header is
                        // recorded here, and it decides whether the single decode button is added
                        // below.
                        if (headLine.IndexOf("BASE64") > 0)
                        {
                            cte = 'B';
                        }
                        else if (headLine.IndexOf("QUOTED-PRINTABLE") > 0)
                        {
                            cte = 'Q';
                        }
                    }

                    // A blank line ends the header. The checks above do nothing for an empty line,
                    // and the boundary search below never sees it.
                    if (string.IsNullOrEmpty(headLine))
                    {
                        break;
                    }

                    // Once multipart is set, every following header line is searched, so a
                    // BOUNDARY= parameter on a folded continuation line of Content-Type is also
                    // found.
                    if (multipart)
                    {
                        var bResult = headLine.IndexOf("BOUNDARY=");

                        if (bResult > 0)
                        {
                            // Takes everything after the 9 characters of BOUNDARY= up to the end
                            // of the line; for the line ' BOUNDARY="AB12"' bResult is 1, so the
                            // substring starts at 10 and is "AB12" with its quotes.
                            boundary = headLine.Substring(bResult + 9, headLine.Length - bResult - 9);

                            // Trimming the double quotes turns "AB12" into AB12, the form that
                            // follows -- on the delimiter lines.
                            if (boundary.StartsWith("\"") || boundary.StartsWith("'"))
                            {
                                boundary = boundary.TrimStart('\"');
                                boundary = boundary.TrimEnd('\"');
                            }
                        }
                    }
                }

                // A Base64 or quoted-printable body gets one button; its Name, button-1 or
                // button-2, parses to -1 or -2 in button1_Click and picks the decoder there.
                if (cte == 'B' || cte == 'Q')
                {
                    this.SuspendLayout();

                    buttons = new System.Windows.Forms.Button[1];

                    this.buttons[0] = new System.Windows.Forms.Button();
                    this.buttons[0].Anchor = System.Windows.Forms.AnchorStyles.Top;
                    this.buttons[0].AutoSize = true;
                    if (cte == 'B')
                    {
                        this.buttons[0].Name = "button-1";
                    }
                    else
                    {
                        this.buttons[0].Name = "button-2";
                    }
                    this.buttons[0].Size = new System.Drawing.Size(75, 23);
                    this.buttons[0].Dock = System.Windows.Forms.DockStyle.Top;
                    this.buttons[0].TabIndex = 0;
                    this.buttons[0].Text = "デコードしてを保存";
                    this.buttons[0].UseVisualStyleBackColor = true;
                    this.buttons[0].Click += new System.EventHandler(this.button1_Click);

                    this.flowLayoutPanel1.Controls.AddRange(this.buttons);

                    this.ResumeLayout(false);
                }

                // Counts parts by walking the body. mcte is true inside a part header, from its
                // delimiter line to the blank line after it; mcontype stays true from the first
                // multipart container header onward.
                if (multipart)
                {
                    bool mcte = false;
                    var mcontype = false;

                    while (reader.Peek() >= 0)
                    {
                        string headLine = reader.ReadLine().ToUpper();

                        // Any line starting with --BOUNDARY is a top-level delimiter: its closing
                        // form with a trailing -- ends the scan, and any other one opens a new
                        // counted part and its header.
                        if (headLine.StartsWith("--" + this.boundary))
                        {
                            if (headLine == "--" + this.boundary + "--")
                            {
                                break;
                            }
                            else
                            {
                                multipart = true;
                                mcte = true;
                                this.tenpunum++;
                            }
                        }

                        // A nested delimiter adds one part; the exact comparison leaves the nested
                        // closing line uncounted. Example with boundary ABC whose first part is a
                        // container with boundary XYZ holding two parts, followed by one
                        // attachment: --ABC gives 1, the container header brings it back to 0 and
                        // sets boundary2 to XYZ, two --XYZ lines give 1 and 2, --XYZ-- changes
                        // nothing, --ABC gives 3, and --ABC-- stops the scan with tenpunum at 3.
                        if (headLine == "--" + this.boundary2 && !string.IsNullOrEmpty(this.boundary2))
                        {
                            this.tenpunum++;
                        }

                        if (multipart)
                        {
                            if (mcte)
                            {
                                // The blank line ends the part header; the lines after it are body
                                // until the next delimiter.
                                if (string.IsNullOrEmpty(headLine))
                                {
                                    mcte = false;
                                }

                                if (headLine.StartsWith(CONTENT_TYPE))
                                {
                                    var tResult = headLine.IndexOf("MULTIPART/");

                                    if (tResult > 0)
                                    {
                                        mcontype = true;
                                        // A multipart part is a container, not something to save,
                                        // so the count taken for its delimiter is given back.
                                        this.tenpunum--;
                                    }
                                }

                                if (mcontype)
                                {
                                    var bResult = headLine.IndexOf("BOUNDARY=");

                                    if (bResult > 0)
                                    {
                                        // Same 9-character skip as for the top-level boundary; the
                                        // value stays in the field, so the click handler starts
                                        // from it.
                                        this.boundary2 = headLine.Substring(bResult + 9, headLine.Length - bResult - 9);

                                        if (this.boundary2.StartsWith("\"") || this.boundary2.StartsWith("'"))
                                        {
                                            // Drops the first and last characters, so "XYZ"
                                            // becomes XYZ.
                                            this.boundary2 = this.boundary2.Substring(1, this.boundary2.Length - 2);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Outside part headers only the closing top-level delimiter has an
                                // effect here.
                                if (headLine == "--" + this.boundary + "--")
                                {
                                    break;
                                }
                            }
                        }
                    }

                    this.SuspendLayout();

                    // With no counted parts the array is empty and no part buttons appear.
                    buttons = new System.Windows.Forms.Button[tenpunum];

                    for (var i=0;i<tenpunum;i++)
                    {
                        this.buttons[i] = new System.Windows.Forms.Button();
                        this.buttons[i].Anchor = System.Windows.Forms.AnchorStyles.Top;
                        this.buttons[i].AutoSize = true;
                        // Names button1, button2 and so on carry the 1-based part number that
                        // button1_Click parses back out; the caption shows the same number.
                        this.buttons[i].Name = "button" + (i+1).ToString();
                        this.buttons[i].Size = new System.Drawing.Size(75, 23);
                        this.buttons[i].Dock = System.Windows.Forms.DockStyle.Top;
                        this.buttons[i].TabIndex = 0;
                        this.buttons[i].Text = "ファイル" + (i+1).ToString() + "を保存";
                        this.buttons[i].UseVisualStyleBackColor = true;
                        this.buttons[i].Click += new System.EventHandler(this.button1_Click);
                    }

                    this.flowLayoutPanel1.Controls.AddRange(this.buttons);
                    this.ResumeLayout(false);
                }
            }
        }

        /// <summary>
        /// Shared click handler; the text that remains after "button" is removed from the sender's
        /// Name picks the action. For example button0 gives 0 and copies the file, button-1 gives
        /// -1 and decodes a Base64 body, button-2 gives -2 and decodes a quoted-printable body, and
        /// button3 gives 3 and saves the third counted part. A Name that does not parse leaves num
        /// at 0.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int num;
            int.TryParse(((System.Windows.Forms.Button)sender).Name.Replace("button", string.Empty), out num);

            if(num == 0)
            {
                {
                    if (saveFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        if (System.IO.File.Exists(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFileName + MAIL_SUFFIX))
                        {

                            // Copies the stored file byte for byte, and the true argument lets it
                            // overwrite the chosen file.
                            System.IO.File.Copy(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFileName + MAIL_SUFFIX, saveFileDialog1.FileName, true);
                        }
                    }
                }
            }
            else if(num < 0)
            {
                if (saveFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.File.Exists(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFileName + MAIL_SUFFIX))
                    {
                        byte[] buffer1 = System.IO.File.ReadAllBytes(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFileName + MAIL_SUFFIX);

                        // This path reads the file as ISO-2022-JP text directly, without the
                        // jis2sjis step used elsewhere.
                        Encoding Jis = Encoding.GetEncoding("ISO-2022-JP");
                        var JisString = Jis.GetString(buffer1);
                        // With CR LF line ends, LF followed by CR first occurs where an empty line
                        // follows, which is the blank line that ends the header.
                        var headerpos = JisString.IndexOf("\n\r");

                        // Adding 3 skips the LF, CR and LF of that blank line; for "X\r\n\r\nBODY"
                        // headerpos is 2, Remove(0, 5) runs and the body starts at BODY.
                        var bodystring = JisString.Remove(0, headerpos+3);

                        byte[] buffer;
                        if (num == -1)
                        {
                            // Convert.FromBase64String skips the line breaks inside the body.
                            buffer = Convert.FromBase64String(bodystring);
                        }
                        else
                        {
                            buffer = quoteddec(Jis.GetBytes(bodystring));
                        }

                        System.IO.File.WriteAllBytes(saveFileDialog1.FileName, buffer);
                    }
                }
            }
            else
            {
                bool multipart = false;
                var multipart2 = false;

                // Each click reads the file again and counts parts by the constructor's rules,
                // top-level and nested delimiters counted and container parts given back, so that
                // tenpu reaches num at the part the button was numbered for.
                byte[] buffer = System.IO.File.ReadAllBytes(PROGRAM_FOLDER + SEPARATOR + MESSAGE_FOLDER + SEPARATOR + subdir + MAIL_PREFIX + mailFileName + MAIL_SUFFIX);

                Encoding sjis = Encoding.GetEncoding("Shift_JIS");
                var sjisString = sjis.GetString(CodeConv.jis2sjis(buffer));

                System.IO.StringReader reader = new System.IO.StringReader(sjisString);

                // cte stays a space when the wanted part declares no transfer encoding, and the
                // part's text is then saved as Shift_JIS bytes.
                char cte = ' ';
                int tenpu = 0;
                string filename = string.Empty;

                StringBuilder builder = new StringBuilder();

                // filenamend and tenpuend mark that a top-level or nested part header is being
                // read; content_type_multiparttenpu stays set once a container header has been
                // seen; fileSearch is true while Content-Disposition and its continuation lines
                // are read; extdName gathers the pieces of a segmented RFC 2231 name until they
                // are decoded.
                var filenamend = false;
                var content_type_multiparttenpu = false;
                var fileSearch = false;
                var tenpuend = false;
                var extdNameFound = false;
                var extdName = string.Empty;

                while (reader.Peek() >= 0)
                {
                    String textString = reader.ReadLine();

                    // Unlike in the constructor, the line is kept as read and only upper-cased for
                    // comparisons, so file names and body text keep their case.
                    if (textString.ToUpper().StartsWith("--" + this.boundary))
                    {
                        if (textString.ToUpper() == "--" + this.boundary + "--")
                        {
                            break;
                        }
                        else
                        {
                            multipart = true;
                            filenamend = true;
                            tenpu++;
                        }
                    }

                    // Nested closing delimiters are skipped entirely, so they are neither counted
                    // nor added to the collected body.
                    if (textString.ToUpper() == "--" + this.boundary2 + "--" && !string.IsNullOrEmpty(this.boundary2))
                    {
                        continue;
                    }
                    else if (textString.ToUpper() == "--" + this.boundary2 && !string.IsNullOrEmpty(this.boundary2))
                    {
                        // A nested delimiter starts a new counted part, and tenpuend marks its
                        // header as filenamend does for top-level parts.
                        tenpu++;
                        tenpuend = true;
                    }

                    if (multipart)
                    {
                        if (filenamend || tenpuend)
                        {
                            // The blank line clears both flags, but on this pass it still runs
                            // through the checks below; there it ends an open Content-Disposition
                            // search and triggers decoding of any joined name segments.
                            if (string.IsNullOrEmpty(textString))
                            {
                                filenamend = false;
                                tenpuend = false;
                            }

                            if (textString.ToUpper().StartsWith(CONTENT_TYPE))
                            {
                                var tResult = textString.ToUpper().IndexOf("MULTIPART/");

                                if (tResult > 0)
                                {
                                    content_type_multiparttenpu = true;
                                    tenpu--;
                                }
                            }

                            // Each nested container's boundary is taken from its own header, whichever
                            // part is wanted, so the delimiters of every container are counted.
                            if (content_type_multiparttenpu)
                            {
                                var bResult = textString.ToUpper().IndexOf("BOUNDARY=");

                                if (bResult > 0)
                                {
                                    // Taken from the upper-cased line, so boundary2 matches the
                                    // upper-cased delimiter comparisons above; both kinds of
                                    // quotes are then trimmed.
                                    this.boundary2 = textString.ToUpper().Substring(bResult + 9, textString.Length - bResult - 9);

                                    if (this.boundary2.StartsWith("\"") || this.boundary2.StartsWith("'"))
                                    {
                                        this.boundary2 = this.boundary2.TrimStart('\"');
                                        this.boundary2 = this.boundary2.TrimEnd('\"');

                                        this.boundary2 = this.boundary2.TrimStart('\'');
                                        this.boundary2 = this.boundary2.TrimEnd('\'');
                                    }
                                }
                            }

                            // Transfer encoding and file name are taken only from the header of
                            // the wanted part.
                            if (tenpu == num)
                            {
                                if (textString.ToUpper().StartsWith(CONTENT_TRANSFER_ENCODING))
                                {
                                    if (textString.ToUpper().IndexOf("BASE64") >= 0)
                                    {
                                        cte = 'B';
                                    }
                                    else if (textString.ToUpper().IndexOf("QUOTED-PRINTABLE") >= 0)
                                    {
                                        cte = 'Q';
                                    }
                                }
                                
                                if (textString.ToUpper().StartsWith(CONTENT_DISPOSITION))
                                {
                                    fileSearch = true;

                                    var fResult = textString.ToUpper().IndexOf("FILENAME=");

                                    // ファイル名チェック
                                    if (fResult > 0)
                                    {
                                        // The value runs from after FILENAME= to the end of the
                                        // line; quotes are removed only when a second quote
                                        // follows the first, so "a.txt" gives a.txt.
                                        filename = textString.Substring(fResult + 9, textString.Length - fResult - 9);
                                        if (filename.StartsWith("\"") && filename.IndexOf("\"", 1)>1)
                                        {
                                            filename = filename.TrimStart('\"');
                                            filename = filename.TrimEnd('\"');
                                        }
                                        Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                        // The Latin-1 bytes of the value go to DecodeHeaderText,
                                        // which expands encoded words and otherwise uses its
                                        // JIS-to-Shift_JIS fallback.
                                        filename = jp.mimedec.DecodeHeaderText(latin1.GetBytes(filename));
                                    }

                                    // ファイル名チェック
                                    fResult = textString.ToUpper().IndexOf("FILENAME*=");

                                    // A single RFC 2231 value such as filename*=UTF-8''%41.txt:
                                    // the 10 skipped characters are FILENAME*=, and the rest is
                                    // decoded at once, replacing any name found above.
                                    if (fResult > 0)
                                    {
                                        filename = textString.Substring(fResult + 10, textString.Length - fResult - 10);
                                        Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                        filename = jp.mimedec.DecodeRfc2231Text(latin1.GetBytes(filename));
                                    }
                                    else
                                    {
                                        // Otherwise FILENAME* alone marks a segmented name such as
                                        // filename*0*=UTF-8''%41; the 12 skipped characters are
                                        // filename*0*=, so this form expects a one-digit index
                                        // followed by *=. Pieces are joined in line order, lose a
                                        // trailing semicolon and are decoded when the header moves
                                        // on.
                                        fResult = textString.ToUpper().IndexOf("FILENAME*");

                                        if (fResult > 0)
                                        {
                                            extdName += textString.Substring(fResult + 12, textString.Length - fResult - 12);

                                            if(extdName.EndsWith(";"))
                                            {
                                                extdName = extdName.TrimEnd(';');
                                            }

                                            extdNameFound = true;
                                        }
                                    }
                                }
                                else if(fileSearch)
                                {
                                    // A line starting with a space or tab continues the
                                    // Content-Disposition header and is searched for the same
                                    // three file-name forms.
                                    if (textString.StartsWith(" ") || textString.StartsWith("\t"))
                                    {
                                        var fResult = textString.ToUpper().IndexOf("FILENAME=");

                                        // ファイル名チェック
                                        if (fResult > 0)
                                        {
                                            filename = textString.Substring(fResult + 9, textString.Length - fResult - 9);
                                            if (filename.StartsWith("\"") && filename.IndexOf("\"", 1)>1)
                                            {
                                                filename = filename.TrimStart('\"');
                                                filename = filename.TrimEnd('\"');
                                            }
                                            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                            filename = jp.mimedec.DecodeHeaderText(latin1.GetBytes(filename));
                                        }

                                        // ファイル名チェック
                                        fResult = textString.ToUpper().IndexOf("FILENAME*=");

                                        if (fResult > 0)
                                        {
                                            filename = textString.Substring(fResult + 10, textString.Length - fResult - 10);
                                            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                            filename = jp.mimedec.DecodeRfc2231Text(latin1.GetBytes(filename));
                                        }
                                        else
                                        {
                                            fResult = textString.ToUpper().IndexOf("FILENAME*");

                                            if (fResult > 0)
                                            {
                                                extdName += textString.Substring(fResult + 12, textString.Length - fResult - 12);

                                                if (extdName.EndsWith(";"))
                                                {
                                                    extdName = extdName.TrimEnd(';');
                                                }

                                                extdNameFound = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The joined segments, from the first Content-Disposition
                                        // line and its continuation lines, are decoded here.
                                        if (extdNameFound)
                                        {
                                            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                            filename = jp.mimedec.DecodeRfc2231Text(latin1.GetBytes(extdName));

                                            extdNameFound = false;
                                        }

                                        // Any line that is not a continuation ends the file-name
                                        // search.
                                        fileSearch = false;
                                    }
                                }

                                // A Content-Type NAME= also gives a file name; each assignment
                                // replaces filename, so whichever of Content-Type and
                                // Content-Disposition comes later in the header decides the name.
                                if (textString.ToUpper().StartsWith(CONTENT_TYPE))
                                {
                                    multipart2 = true;

                                    // ファイル名もしくは名前を取得する（できなかった場合は、システム付与）
                                    var fResult = textString.ToUpper().IndexOf("NAME=");

                                    if (fResult > 0)
                                    {
                                        // Skipping the 5 characters of NAME= leaves the value, so
                                        // name="b.pdf" gives b.pdf after the quotes are trimmed.
                                        filename = textString.Substring(fResult + 5, textString.Length - fResult - 5);

                                        if (filename.StartsWith("\""))
                                        {
                                            filename = filename.TrimStart('\"');
                                            filename = filename.TrimEnd('\"');
                                        }

                                        Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                        filename = jp.mimedec.DecodeHeaderText(latin1.GetBytes(filename));
                                    }
                                }

                                if (multipart2)
                                {
                                    if (textString.StartsWith(" ") || textString.StartsWith("\t"))
                                    {
                                        var fResult = textString.ToUpper().IndexOf("FILENAME=");

                                        // ファイル名チェック
                                        if (fResult > 0)
                                        {
                                            filename = textString.Substring(fResult + 9, textString.Length - fResult - 9);
                                            if (filename.StartsWith("\"") && filename.IndexOf("\"", 1)>0)
                                            {
                                                filename = filename.TrimStart('\"');
                                                filename = filename.TrimEnd('\"');
                                            }
                                            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

                                            filename = jp.mimedec.DecodeHeaderText(latin1.GetBytes(filename.Replace("\"", string.Empty)));
                                        }
                                    }
                                    else
                                    {
                                        multipart2 = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Body region: the closing top-level delimiter ends the walk, and
                            // other lines belong to the current part.
                            if (textString.ToUpper() == "--" + this.boundary + "--")
                            {
                                break;
                            }
                            else
                            {
                                if (tenpuend && textString == string.Empty)
                                {
                                    tenpuend = false;
                                    continue;
                                }
                                else if (tenpu == num && !tenpuend)
                                {
                                    // Only lines read while tenpu equals num are kept, and
                                    // AppendLine adds a line end after each; the delimiter that
                                    // opens the next part raises tenpu and switches to header mode
                                    // before it could be appended.
                                    builder.AppendLine(textString);
                                }
                            }
                        }
                    }
                }
                if (builder != null)
                {
                    // The dialog is pre-filled with the part's name without quotes, and left empty
                    // when no name was found.
                    saveFileDialog1.FileName = filename.Replace("\"", string.Empty);
                    if (saveFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                    {
                        byte[] data;

                        // Convert.FromBase64String ignores the line ends that AppendLine added.
                        if (cte == 'B')
                        {
                            data = Convert.FromBase64String(builder.ToString());
                        }
                        else if(cte == 'Q')
                        {
                            // The text goes back to Shift_JIS bytes for quoteddec, which drops a
                            // soft break only in its = CR LF form, the form AppendLine writes when
                            // Environment.NewLine is CR LF.
                            data = quoteddec(sjis.GetBytes(builder.ToString()));
                        }
                        else
                        {
                            // Without a transfer encoding the part text is saved as Shift_JIS
                            // bytes.
                            data = sjis.GetBytes(builder.ToString());
                        }

                        System.IO.File.WriteAllBytes(saveFileDialog1.FileName, data);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes quoted-printable bytes: =XX becomes one byte, = followed by CR LF is a soft line
        /// break and writes nothing, and every other byte, hard CR LF included, is copied
        /// unchanged. Example: the bytes of A=3D=\r\nB give A, then 3*16+13 = 61 which is =,
        /// nothing for the soft break, then B.
        /// </summary>
        private static byte[] quoteddec(byte[] qkai)
        {
            // MemoryStreamを生成する
            System.IO.MemoryStream stream = new System.IO.MemoryStream();

            // 配列の数だけ繰り返し処理する
            int i = 0;
            while (i < qkai.Length)
            {
                byte havetoRet = 0;
                byte qkaix = qkai[i];
                i++;

                // =だった場合には以下の処理をする
                // (byte型じゃなくchar型に置き換えてもOK。直感的に分かりやすい)
                if (qkaix == '=')
                {
                    // 後部の改行を飛ばす。
                    byte byte1st = qkai[i];
                    i++;
                    byte byte2nd = qkai[i];
                    i++;
                    if ((byte1st == '\r') && (byte2nd == '\n'))
                    {
                        // For a soft break the pair is CR LF, so nothing is written for these
                        // three bytes.
                        havetoRet = 1;
                    }

                    // 数値になるように計算する。
                    if ((byte1st >= 48) && (byte1st <= 57))
                    {
                        // 0～9
                        byte1st -= 48;
                    }
                    else if ((byte1st >= 65) && (byte1st <= 70))
                    {
                        // A～F
                        byte1st -= 55;
                    }
                    else if ((byte1st >= 97) && (byte1st <= 102))
                    {
                        // a～f
                        byte1st -= 87;
                    }
                    // Example: for =E3 the first digit becomes 14 and this one 3, combined below
                    // to 14*16+3 = 227.
                    if ((byte2nd >= 48) && (byte2nd <= 57))
                    {
                        // 0～9
                        byte2nd -= 48;
                    }
                    else if ((byte2nd >= 65) && (byte2nd <= 70))
                    {
                        // A～F
                        byte2nd -= 55;
                    }
                    else if ((byte2nd >= 97) && (byte2nd <= 102))
                    {
                        // a～f
                        byte2nd -= 87;
                    }

                    // 1文字目を16倍して2文字目と合わせ、2文字で1バイトになるようにする。
                    qkaix = (byte)(byte1st * 16 + byte2nd);
                }

                if (havetoRet != 1)
                {
                    stream.WriteByte(qkaix);
                }
            }

            // MemoryStreamを配列にして返す
            return stream.ToArray();
        } 

        /// <summary>
        /// Scales the window and font by SettingInfo.VisibleSize percent when it is above 100; with
        /// 150 a width of 400 becomes 600 by integer arithmetic and a 9-point font becomes 13.5
        /// points. Values of 100 or less keep the designer size.
        /// </summary>
        private void MailSave_Load(object sender, EventArgs e)
        {
            if(SettingInfo.VisibleSize>100)
            {
                this.Width = this.Width * SettingInfo.VisibleSize/100;
                this.Height = this.Height * SettingInfo.VisibleSize/100;
                this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size * SettingInfo.VisibleSize/100f);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: button0 is named so that button1_Click parses 0 from it and copies the
        /// file unchanged, and the top-down flowLayoutPanel1 places it above the buttons the
        /// constructor adds.
        /// </summary>
        private void InitializeComponent()
        {
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.button0 = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button0
            // 
            this.button0.AutoSize = true;
            this.button0.Dock = System.Windows.Forms.DockStyle.Top;
            this.button0.Location = new System.Drawing.Point(3, 4);
            this.button0.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button0.Name = "button0";
            this.button0.Size = new System.Drawing.Size(331, 34);
            this.button0.TabIndex = 0;
            this.button0.Text = "そのまま保存";
            this.button0.UseVisualStyleBackColor = true;
            this.button0.Click += new System.EventHandler(this.button1_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.button0);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(343, 393);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // MailSave
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(343, 393);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "MailSave";
            this.Text = "メール保存";
            this.Load += new System.EventHandler(this.MailSave_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
