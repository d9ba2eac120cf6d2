/*
 * Holds the mail client's settings in static fields and persists them as XML in a file named
 * sette.xml beside the executable. SaveSette copies the fields into a Setting object and
 * serializes it, and LoadSette deserializes that object and copies the values back, so a setting
 * must be mapped in both methods to survive a restart. The two passwords pass through encPassword
 * on save and getPassword on load. Those two methods use TripleDES with the fixed key and IV below
 * and carry the ciphertext as Base64. Until LoadSette runs, the fields hold only their
 * initializers or type defaults.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing;

namespace jp
{
    public static class SettingInfo
    {
        public static string version;
        public static string MailAddress;
        public static string MyName;
        public static string PopServer;
        public static string SmtpServer;
        public static string UserName;
        public static string Password;
        public static bool IsNotUseUIDL;
        public static int Pop3Type;
        public static int SmtpType;
        public static int Pop3Port;
        public static int SmtpPort;
        public static long mailsosu;
        public static long mailssosu;
        public static string FontName;
        public static float FontSize = 9.75f;
        public static System.Drawing.FontStyle fontstyle;
        public static string ReplyTo;
        public static string SMTPPass;
        public static string TimeZone = "+0900 (JST)";
        public static int Interval;
        public static bool IsReceiveStatus;
        public static bool IsSplitterHorizontal;
        public static bool IsNotCheckSSL;
        public static bool IsAddX;
        public static bool IsNotEncPass;
        public static int ResHeaderType;
        public static bool IsUseRFC2231;
        public static bool IsViewOnlyAbove;
        public static bool ConfirmSendTo;
        public static int DefaultCharset = 0;
        public static ArrayList Imap4List;

        public static bool SaveSentServer;
        public static string Imap4Folder;
        public static string Imap4FolderLocal;
        public static string Imap4SentFolder;
        public static string Imap4SentFolderLocal;

        public static int IconType;
        public static int VisibleSize = 100;
        public static string Shome;
        public static string PgpPath;
        public static string PGPVersion;
        public static bool IsDecryptSave;
        public static bool IsNoHeader;
        public static bool IsNoReturn;
        public static bool IsNamePaste;

        /// <summary>
        /// LoadSette replaces this array with the deserialized one, so after a load its length
        /// follows what the file held rather than the five slots created here.
        /// </summary>
        public static string[] teke = new string[5];

        private static TripleDESCryptoServiceProvider TDES = new TripleDESCryptoServiceProvider();
        /// <summary>
        /// Shared by encPassword and getPassword, so changing these bytes makes every previously
        /// saved epassword or esmtppass undecryptable, and getPassword then returns an empty
        /// string. ASCII gives one byte per character, and TripleDES accepts only 16- or 24-byte
        /// keys.
        /// </summary>
        private static byte[] DesKey = Encoding.ASCII.GetBytes("REPLACE_WITH_24_CHAR_KEY");
        /// <summary>
        /// The IV must be 8 bytes, the TripleDES block size.
        /// </summary>
        private static byte[] DesIV = Encoding.ASCII.GetBytes("IV_8CHAR");
        /// <summary>
        /// Receives each ciphertext built by encPassword before it is Base64-encoded.
        /// </summary>
        private static byte[] cryptData;

        private static string fileName = "sette.xml";
        /// <summary>
        /// Directory of the running assembly, so the settings file lives next to the program rather
        /// than in a per-user folder.
        /// </summary>
        private static string PROGRAM_FOLDER = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        private static Char SEPARATOR = Path.DirectorySeparatorChar;

        /// <summary>
        /// Builds a Setting snapshot of the current fields and overwrites the settings file with
        /// it. Imap4FolderLocal and Imap4SentFolderLocal are not written. The stored version is the
        /// running build's ProductVersion, not the loaded version field.
        /// </summary>
        public static void SaveSette()
        {
            //変数teke set info->teke
            Setting setting = new Setting();

            setting.version = Application.ProductVersion;
            setting.mymail = SettingInfo.MailAddress;
            setting.myname = SettingInfo.MyName;

            setting.username = SettingInfo.UserName;

            // At most one of password and epassword holds text, and getPassword on load picks the
            // encrypted one whenever it is non-empty. An empty or null password is always stored
            // in the plain field because there is nothing to encrypt.
            if (IsNotEncPass || String.IsNullOrEmpty(SettingInfo.Password))
            {
                //暗号化ない
                setting.password = SettingInfo.Password;
                setting.epassword = String.Empty;
            }
            else
            {
                setting.password = String.Empty;
                setting.epassword = encPassword(SettingInfo.Password);
            }

            setting.serversmtp = SettingInfo.SmtpServer;
            setting.serverpop = SettingInfo.PopServer;
            setting.smtptype = SettingInfo.SmtpType;
            setting.pop3type = SettingInfo.Pop3Type;
            setting.smtpport = SettingInfo.SmtpPort;
            setting.pop3port = SettingInfo.Pop3Port;
            setting.notuidl = SettingInfo.IsNotUseUIDL;
            setting.mailsosu = SettingInfo.mailsosu;
            setting.mailssosu = SettingInfo.mailssosu;

            setting.fontname = SettingInfo.FontName;
            setting.fontsize = SettingInfo.FontSize;
            setting.fontstyle = SettingInfo.fontstyle;

            setting.replyTo = SettingInfo.ReplyTo;

            // Same rule as the POP password: with encryption off or no SMTP password, the text
            // goes to smtppass and esmtppass stays empty.
            if (IsNotEncPass || String.IsNullOrEmpty(SettingInfo.SMTPPass))
            {
                //暗号化ない
                setting.smtppass = SettingInfo.SMTPPass;
                setting.esmtppass = String.Empty;
            }
            else
            {
                setting.smtppass = String.Empty;
                setting.esmtppass = encPassword(SettingInfo.SMTPPass);
            }

            setting.timezone = SettingInfo.TimeZone;

            setting.interval = SettingInfo.Interval;

            setting.receivestatus = SettingInfo.IsReceiveStatus;
            setting.splithorizon = SettingInfo.IsSplitterHorizontal;

            setting.nosslcheck = SettingInfo.IsNotCheckSSL;
            setting.addx = SettingInfo.IsAddX;

            setting.noencpass = SettingInfo.IsNotEncPass;
            setting.resheadertype = SettingInfo.ResHeaderType;
            setting.userfc2231 = SettingInfo.IsUseRFC2231;
            setting.viewonlyabove = SettingInfo.IsViewOnlyAbove;

            setting.noheader = SettingInfo.IsNoHeader;
            setting.noreturn = SettingInfo.IsNoReturn;
            setting.defaultcharset = SettingInfo.DefaultCharset;

            setting.confirmsendto = SettingInfo.ConfirmSendTo;

            setting.imap4list = SettingInfo.Imap4List;
            setting.savesentserver = SettingInfo.SaveSentServer;
            setting.imap4folder = SettingInfo.Imap4Folder;
            setting.imap4sentfolder = SettingInfo.Imap4SentFolder;

            setting.icontype = SettingInfo.IconType;

            setting.visiblesize = SettingInfo.VisibleSize;

            setting.shome = SettingInfo.Shome;

            setting.pgp = SettingInfo.PgpPath;
            setting.pgpversion = SettingInfo.PGPVersion;

            setting.decrypesave = SettingInfo.IsDecryptSave;

            setting.namepaste = SettingInfo.IsNamePaste;

            setting.teke = teke;

            XmlSerializer serializer = new XmlSerializer(typeof(Setting));
            // FileMode.Create truncates an existing file, so the previous settings are replaced
            // entirely rather than merged.
            using (FileStream fs = new FileStream(PROGRAM_FOLDER + SEPARATOR + fileName, FileMode.Create))
            {
                serializer.Serialize(fs, setting);
            }

        }

        /// <summary>
        /// Replaces the static fields with the values in the settings file. When the file does not
        /// exist nothing changes, so defaults such as FontSize 9.75, TimeZone "+0900 (JST)" and
        /// VisibleSize 100 stay in effect.
        /// </summary>
        public static void LoadSette()
        {
            if (!File.Exists(PROGRAM_FOLDER + SEPARATOR + fileName))
            {
                return;
            }
            Setting setting;
            XmlSerializer serializer = new XmlSerializer(typeof(Setting));
            using (FileStream fs = new FileStream(PROGRAM_FOLDER + SEPARATOR + fileName, FileMode.Open))
            {
                // XmlSerializer reports malformed XML as an InvalidOperationException. It is not
                // caught here and reaches the caller before any field has been changed.
                setting = (Setting)serializer.Deserialize(fs);
            }

            SettingInfo.version = setting.version;
            SettingInfo.MailAddress = setting.mymail;
            SettingInfo.MyName = setting.myname;
            SettingInfo.UserName = setting.username;
            // getPassword does not consult IsNotEncPass, which is loaded further down. The form is
            // chosen by which of the two stored fields is non-empty.
            SettingInfo.Password = getPassword(setting.password, setting.epassword);
            SettingInfo.SmtpServer = setting.serversmtp;
            SettingInfo.PopServer = setting.serverpop;
            SettingInfo.SmtpType = setting.smtptype;
            SettingInfo.Pop3Type = setting.pop3type;
            SettingInfo.SmtpPort = setting.smtpport;
            SettingInfo.Pop3Port = setting.pop3port;
            SettingInfo.IsNotUseUIDL = setting.notuidl;
            SettingInfo.mailsosu = setting.mailsosu;
            SettingInfo.mailssosu = setting.mailssosu;
            SettingInfo.FontName = setting.fontname;
            SettingInfo.FontSize = setting.fontsize;
            SettingInfo.fontstyle = setting.fontstyle;
            SettingInfo.ReplyTo = setting.replyTo;
            SettingInfo.SMTPPass = getPassword(setting.smtppass, setting.esmtppass);
            SettingInfo.TimeZone = setting.timezone;
            SettingInfo.Interval = setting.interval;
            SettingInfo.IsReceiveStatus = setting.receivestatus;
            SettingInfo.IsSplitterHorizontal = setting.splithorizon;
            SettingInfo.IsNotCheckSSL = setting.nosslcheck;
            SettingInfo.IsAddX = setting.addx;
            SettingInfo.IsNotEncPass = setting.noencpass;
            SettingInfo.ResHeaderType = setting.resheadertype;
            SettingInfo.IsUseRFC2231 = setting.userfc2231;
            SettingInfo.IsViewOnlyAbove = setting.viewonlyabove;
            SettingInfo.IsNoHeader = setting.noheader;
            SettingInfo.IsNoReturn = setting.noreturn;
            SettingInfo.DefaultCharset = setting.defaultcharset;
            SettingInfo.ConfirmSendTo = setting.confirmsendto;
            SettingInfo.Imap4List = setting.imap4list;
            SettingInfo.SaveSentServer = setting.savesentserver;
            SettingInfo.Imap4Folder = setting.imap4folder;
            // Only the server folder name is stored, so the local folder name starts equal to it
            // after each load.
            SettingInfo.Imap4FolderLocal = setting.imap4folder;
            SettingInfo.Imap4SentFolder = setting.imap4sentfolder;
            SettingInfo.IconType = setting.icontype;
            SettingInfo.VisibleSize = setting.visiblesize;
            SettingInfo.Shome = setting.shome;
            SettingInfo.PgpPath = setting.pgp;
            SettingInfo.PGPVersion = setting.pgpversion;
            SettingInfo.IsDecryptSave = setting.decrypesave;
            SettingInfo.IsNamePaste = setting.namepaste;
            SettingInfo.teke = setting.teke;
        }

        /// <summary>
        /// Encrypts the password's UTF-32 bytes with TripleDES, using the provider's default CBC
        /// mode and PKCS7 padding, and returns the ciphertext as Base64. For example, "abc" is 12
        /// bytes, is padded to 16, and becomes 24 Base64 characters.
        /// </summary>
        internal static string encPassword(string encryptPass)
        {
            //暗号化
            byte[] d = Encoding.UTF32.GetBytes(encryptPass);

            TripleDESCryptoServiceProvider TDES = new TripleDESCryptoServiceProvider();

            //暗号化
            using (MemoryStream mStream = new MemoryStream())
            {
                // The inner using must close before ToArray, because disposing the CryptoStream
                // writes the final padded block. MemoryStream.ToArray still works after the stream
                // has been closed.
                using (CryptoStream cStream = new CryptoStream(mStream, TDES.CreateEncryptor(DesKey, DesIV), CryptoStreamMode.Write))
                {
                    cStream.Write(d, 0, d.Length);
                }

                cryptData = mStream.ToArray();
            }

            return Convert.ToBase64String(cryptData);
        }

        /// <summary>
        /// Returns normalPass when no ciphertext was stored. Otherwise it decrypts encryptPass with
        /// the same key, IV and UTF-32 encoding that encPassword uses.
        /// </summary>
        internal static string getPassword(string normalPass, string encryptPass)
        {
            if (String.IsNullOrEmpty(encryptPass))
            {
                return normalPass;
            }

            // This decode sits outside the try, so text that is not valid Base64 throws
            // FormatException to the caller instead of yielding an empty string.
            byte[] b = Convert.FromBase64String(encryptPass); //bは復号するデータ

            try
            {
                TripleDESCryptoServiceProvider TDES = new TripleDESCryptoServiceProvider();

                //復号化
                byte[] dData;
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, TDES.CreateDecryptor(DesKey, DesIV), CryptoStreamMode.Write))
                    {
                        cStream.Write(b, 0, b.Length);
                    }
                    dData = mStream.ToArray();
                }
                // An encrypted empty string decrypts to zero bytes and comes back as an empty
                // string.
                if (dData.Length > 0)
                {
                    return Encoding.UTF32.GetString(dData);
                }
                return String.Empty;
            }
            catch (Exception)
            {
                // Decryption failures, such as a padding error after the key has changed, turn
                // into an empty password instead of being thrown.
                return String.Empty;
            }
        }
    }
}
