/*
 * Checks that settings survive a save and reload and that the settings window stores what is typed
 * into it. The first test saves through SaveSette, checks sette.xml holds no password in plain
 * text, clears the fields, then creates the main window, which reloads them. The second fills
 * SetteForm controls, calls its OK handler, and checks both SettingInfo and the saved XML.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace jp.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SavedSettingsLoadBackWithThePasswordsEncrypted()
        {
            Env.Reset();
            SettingInfo.Password = "himitsu-pop";
            SettingInfo.SMTPPass = "himitsu-smtp";
            SettingInfo.Pop3Port = 1110;
            // The value is above the int range, so the counter must keep all 64 bits through the
            // file.
            SettingInfo.mailssosu = 5000000000L;
            SettingInfo.fontstyle = System.Drawing.FontStyle.Bold;
            SettingInfo.teke = new[] { "よろしく", "", "", "", "以上" };
            SettingInfo.Imap4List = new System.Collections.ArrayList { "INBOX", "work" };
            SettingInfo.SaveSette();

            string xml = File.ReadAllText(Path.Combine(Env.Folder, "sette.xml"));
            Assert.DoesNotContain("himitsu", xml);

            // Fields are cleared so the checks below can pass only if the values came back from
            // sette.xml.
            SettingInfo.Password = SettingInfo.SMTPPass = null;
            SettingInfo.Pop3Port = 0;
            SettingInfo.mailssosu = 0;
            SettingInfo.teke = new string[5];
            SettingInfo.Imap4List = null;
            Env.Main().Dispose();

            Assert.Equal("himitsu-pop", SettingInfo.Password);
            Assert.Equal("himitsu-smtp", SettingInfo.SMTPPass);
            Assert.Equal(1110, SettingInfo.Pop3Port);
            Assert.Equal(5000000000L, SettingInfo.mailssosu);
            Assert.Equal(System.Drawing.FontStyle.Bold, SettingInfo.fontstyle);
            Assert.Equal("以上", SettingInfo.teke[4]);
            Assert.Equal("work", SettingInfo.Imap4List[1]);
        }

        [Fact]
        public void SettingsWindowStoresWhatIsEnteredAndSkipsBadNumbers()
        {
            Env.Reset();
            SettingInfo.SmtpPort = 25;
            SetteForm form = new SetteForm();
            Env.Get<TextBox>(form, "popServerTextBox").Text = "mail.example.jp";
            Env.Get<TextBox>(form, "pop3PortTextBox").Text = "1995";
            // "25x" is not a number, so the port must keep the 25 set above.
            Env.Get<TextBox>(form, "smtpPortTextBox").Text = "25x";
            Env.Get<TextBox>(form, "passwordTextBox").Text = "new-secret";
            Env.Get<ComboBox>(form, "pop3TypeComboBox").SelectedIndex = 5;
            Env.Get<ComboBox>(form, "imap4FolderComboBox").Text = "work";
            Env.Get<CheckBox>(form, "receiveStatusCheckBox").Checked = true;
            Env.Call(form, "okButton_Click", form, EventArgs.Empty);

            Assert.Equal("mail.example.jp", SettingInfo.PopServer);
            Assert.Equal(1995, SettingInfo.Pop3Port);
            Assert.Equal(25, SettingInfo.SmtpPort);
            Assert.Equal(5, SettingInfo.Pop3Type);
            Assert.Equal("work", SettingInfo.Imap4FolderLocal);
            Assert.True(SettingInfo.IsReceiveStatus);
            string xml = File.ReadAllText(Path.Combine(Env.Folder, "sette.xml"));
            Assert.Contains("<serverpop>mail.example.jp</serverpop>", xml);
            Assert.Contains("<pop3port>1995</pop3port>", xml);
            // The new password must not reach the file in plain text either.
            Assert.DoesNotContain("new-secret", xml);
        }
    }
}
