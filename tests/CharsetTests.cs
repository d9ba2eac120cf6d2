using System;
using System.Text;
using Xunit;

namespace jp.Tests
{
    public class CharsetTests
    {
        const string Common = "Mail 123 あいうえお カタカナ ｶﾀｶﾅ 漢字会議\r\n";
        const string Jisx0213 = "𠀋𪚲";   // 0x87A0 (plane 1) and 0xFCF4 (plane 2) in Shift_JIS-2004

        [Theory]
        [InlineData(0, "ISO-2022-JP")]
        [InlineData(1, "ISO-2022-JP-3")]
        [InlineData(2, "ISO-2022-JP-2004")]
        [InlineData(3, "Shift_JIS-2004")]
        [InlineData(4, "UTF-7")]
        [InlineData(5, "UTF-8")]
        public void EncodedTextReadsBack(int mojicode, string charset)
        {
            string text = Common + (mojicode > 0 ? Jisx0213 : "");
            byte[] bytes = Unicode2Jis.u2Jis(text, mojicode);

            if (mojicode <= 2)
            {
                Assert.Equal(text, Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(bytes)));
            }
            else if (mojicode == 3)
            {
                Assert.Equal(text, Charmap.Sjis2004Byte2String(bytes));
            }
            string word = "=?" + charset + "?B?" + Convert.ToBase64String(Unicode2Jis.u2Jis(text.TrimEnd(), mojicode)) + "?=";
            Assert.Equal(text.TrimEnd(), mimedec.DecodeHeaderText(Encoding.ASCII.GetBytes(word)));
        }

        [Fact]
        public void CharactersTheCharsetLacksBecomeQuestionMarks()
        {
            Unicode2Jis.Renew();
            Assert.Equal("a??b", Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(Unicode2Jis.u2Jis("a" + Jisx0213 + "b", 0))));
            Assert.Equal("?", Charmap.Sjis2004Byte2String(Unicode2Jis.u2Jis("\U0001F600", 3)));
        }

        [Theory]
        [InlineData("\u001b$B0!0!\r\n0!\u001b(B after", "亜亜\r\n0! after")]   // a line break in two-byte text
        [InlineData("\u001b$(Q0!\r\nabc", "亜\r\nabc")]                     // a pair ending in 0x21, then a line break
        [InlineData("\u001b(I12\r\nabc", "ｱｲ\r\nabc")]                       // a line break in kana
        [InlineData("abc\u001b", "abc")]                                     // cut after ESC
        [InlineData("abc\u001b$(", "abc")]                                   // cut after ESC $ (
        [InlineData("\u001b$(Q0!0", "亜")]                                   // cut in a pair
        public void JisReadsBackAcrossLineBreaksAndCutInput(string jis, string text)
        {
            Assert.Equal(text, Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(Env.Latin.GetBytes(jis))));
        }

        [Fact]
        public void LongTextWithManySwitchesAndACutPairDecode()
        {
            StringBuilder jis = new StringBuilder();
            for (int i = 0; i < 200000; i++)
            {
                jis.Append("\u001b$B0!\u001b(Ba");
            }
            Assert.Equal(400000, Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(Env.Latin.GetBytes(jis.ToString()))).Length);
            Assert.Equal("A?", Charmap.Sjis2004Byte2String(new byte[] { 0x41, 0x88 }));
        }

        [Fact]
        public void ShiftJis2004TableHasBothPlanesAndTheKana()
        {
            Assert.Equal("　", Charmap.Sjis2004Byte2String(new byte[] { 0x81, 0x40 }));
            Assert.Equal("ｱ", Charmap.Sjis2004Byte2String(new byte[] { 0xB1 }));
            Assert.Equal("𠀋", Charmap.Sjis2004Byte2String(new byte[] { 0x87, 0xA0 }));
            Assert.Equal("𪚲", Charmap.Sjis2004Byte2String(new byte[] { 0xFC, 0xF4 }));
        }
    }
}
