using System;
using System.Collections;

namespace jp
{
    /// <summary>
    /// The contents of sette.xml, filled by SettingInfo.SaveSette and read by SettingInfo.LoadSette.
    /// </summary>
    public class Setting
    {
        public string version;
        public string mymail;
        public string myname;
        public string username;
        public string password;
        public string epassword;
        public string serversmtp;
        public string serverpop;
        public int smtptype;
        public int pop3type;
        public int smtpport;
        public int pop3port;
        public bool notuidl;
        public long mailsosu;
        public long mailssosu;
        public string fontname;
        public float fontsize;
        public System.Drawing.FontStyle fontstyle;
        public string replyTo;
        public string smtppass;
        public string esmtppass;
        public string timezone;
        public int interval;
        public bool receivestatus;
        public bool splithorizon;
        public bool nosslcheck;
        public bool addx;
        public bool noencpass;
        public int resheadertype;
        public bool userfc2231;
        public bool viewonlyabove;
        public bool noheader;
        public bool noreturn;
        public int defaultcharset;
        public bool confirmsendto;
        public ArrayList imap4list;
        public bool savesentserver;
        public string imap4folder;
        public string imap4sentfolder;
        public int icontype;
        public int visiblesize;
        public string shome;
        public string pgp;
        public string pgpversion;
        public bool decrypesave;
        public bool namepaste;
        public string[] teke;
    }
}
