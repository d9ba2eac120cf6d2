using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace jp.Tests
{
    public class ComposeDialogTests
    {
        [Fact]
        public void AddressBookEntryGoesIntoToCcAndBcc()
        {
            Env.Reset();
            Wind wind = new Wind();
            wind.mainForm = Env.Main();
            wind.SetMailTo("taro@example.jp");
            Env.Call(wind, "toolStripButton3_Click", null, EventArgs.Empty);
            AddressBook book = (AddressBook)wind.OwnedForms[0];
            Env.Get<TextBox>(book, "textBox1").Text = "花子 <hanako@example.jp>";
            Env.Call(book, "addButton_Click", null, EventArgs.Empty);
            Env.Get<ListBox>(book, "listBox1").SelectedIndex = 0;
            Env.Call(book, "toButton_Click", null, EventArgs.Empty);
            Env.Call(book, "ccButton_Click", null, EventArgs.Empty);
            Env.Call(book, "bccButton_Click", null, EventArgs.Empty);

            Assert.Equal("taro@example.jp, 花子 <hanako@example.jp>", wind.MailTo.Text);
            Assert.Equal("花子 <hanako@example.jp>", wind.MailCc.Text);
            Assert.Equal("花子 <hanako@example.jp>", wind.MailBcc.Text);
            // kept for the next time the book opens
            Assert.Equal("花子 <hanako@example.jp>", Env.Get<ListBox>(new AddressBook(), "listBox1").Items[0]);
        }
    }
}
