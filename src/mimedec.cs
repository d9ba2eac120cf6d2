/*
 * Decodes MIME-encoded header values, such as attachment file names, into strings.
 * DecodeHeaderText expands encoded words of the form =?charset?B or Q?text?=, using
 * DecodeQuotedPrintable for the Q form, and DecodeRfc2231Text expands
 * charset'language'percent-encoded values. Both read their bytes as Latin-1 so each byte keeps its
 * value. ISO-2022-JP bytes are converted with CodeConv.jis2sjis and then, like Shift_JIS bytes,
 * turned into text by Charmap.Sjis2004Byte2String, while other charsets go through
 * Encoding.GetEncoding; input without encoding marks takes the JIS-to-Shift_JIS path.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace jp
{
    public static class mimedec
    {

        // quoted-printableの文字列をデコードする
        public static byte[] DecodeQuotedPrintable(string txt_encoded)
        {
            // The output is never longer than the input, so a buffer of input length is filled and
            // cut down to pnt at the end.
            byte[] txt_decoded = new byte[txt_encoded.Length];
            int pnt = 0;
            for (int idx = 0; idx < txt_encoded.Length; idx++, pnt++)
            {
                switch (txt_encoded.Substring(idx, 1))
                {
                    case "=":
                        // "=" has to be followed by two hex digits. If it is not, Substring or
                        // ToByte throws, and DecodeHeaderText catches that and keeps the raw text.
                        txt_decoded[pnt] = Convert.ToByte(
                          txt_encoded.Substring(idx + 1, 2), 16);
                        // Skips the two hex digits; together with the loop's own step, the index
                        // moves past all three characters.
                        idx += 2;
                        break;

                    // In encoded words an underscore stands for a space, byte 32. Example: =E3_a
                    // gives the bytes 0xE3, 0x20 and 0x61.
                    case "_":
                        txt_decoded[pnt] = 32;
                        break;

                    default:
                        Encoding.ASCII.GetBytes(txt_encoded, idx, 1, txt_decoded, pnt);
                        break;
                }
            }
            Array.Resize(ref txt_decoded, pnt);
            return txt_decoded;
        }


        // =?ISO-8859-1?Q?AA?=から始まるC文字列型のエンコードを復元する
        // 「Q」はQuoted-Printable、「B」はBase64を表す
        public static string DecodeHeaderText(byte[] txt_enc)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            // Latin-1 maps each byte to the char of the same value, so the bytes survive the trip
            // into a string for the regex.
            string text = latin1.GetString(txt_enc);

            // pre and su hold the text around one encoded word; because pre is greedy, a later
            // word can be matched before an earlier one, as in the example below.
            Regex regex1 = new Regex(@"^(?<pre>.*)[=\?]{2}(?<encode>.*)\?(?<type>[B|Q|b|q])\?(?<japEncode>.*)\?=(?<su>.*)$");

            if (regex1.IsMatch(text))
            {
                byte[] txt_decoded;

                // Each pass replaces one encoded word, and the loop repeats while one still
                // matches. Example: =?UTF-8?B?QQ==?= =?UTF-8?B?Qg==?= first decodes Qg== to B,
                // with pre ending in the space, then QQ== to A, giving A B with the space between
                // the words kept.
                while (regex1.IsMatch(text))
                {
                    var pre = regex1.Match(text).Result("${pre}");       // $1に該当する部分
                    var charset = regex1.Match(text).Result("${encode}"); // $2に該当する部分
                    var type = regex1.Match(text).Result("${type}");    // $3に該当する部分
                    var encodedText = regex1.Match(text).Result("${japEncode}"); // $4に該当する部分
                    var suffix = regex1.Match(text).Result("${su}");     // $5に該当する部分

                    string newString;

                    switch (type.ToUpper())
                    {
                        case "B":
                            try
                            {
                                var bytes = Convert.FromBase64String(encodedText);

                                // IndexOf(...) == 0 is a prefix test on the upper-cased charset
                                // name.
                                if (charset.ToUpper().IndexOf("ISO-2022-JP") == 0)
                                {
                                    txt_decoded = CodeConv.jis2sjis(bytes);
                                    newString = Charmap.Sjis2004Byte2String(txt_decoded);
                                }
                                else if (charset.ToUpper().IndexOf("X-ISO-2022-JP") == 0)
                                {
                                    txt_decoded = CodeConv.jis2sjis(bytes);
                                    newString = Charmap.Sjis2004Byte2String(txt_decoded);
                                }
                                else if (charset.ToUpper().IndexOf("SHIFT_JIS") == 0)
                                {
                                    newString = Charmap.Sjis2004Byte2String(bytes);
                                }
                                else
                                {
                                    // Other charsets are looked up by name; an unknown name throws
                                    // and the catch keeps the still-encoded text.
                                    newString = Encoding.GetEncoding(charset).GetString(bytes);
                                }
                            }
                            catch
                            {
                                // On failure the encoded text replaces the whole word, so its =?
                                // and ?= marks are gone and this word is not matched again.
                                newString = encodedText;
                            }

                            break;

                        case "Q":
                            try
                            {
                                var bytes = DecodeQuotedPrintable(encodedText);

                                if (charset.ToUpper().IndexOf("ISO-2022-JP") == 0)
                                {
                                   txt_decoded = CodeConv.jis2sjis(bytes);
                                    newString = Charmap.Sjis2004Byte2String(txt_decoded);
                                }
                                else if (charset.ToUpper().IndexOf("X-ISO-2022-JP") == 0)
                                {
                                    txt_decoded = CodeConv.jis2sjis(bytes);
                                    newString = Charmap.Sjis2004Byte2String(txt_decoded);
                                }
                                else if (charset.ToUpper().IndexOf("SHIFT_JIS") == 0)
                                {
                                    newString = Charmap.Sjis2004Byte2String(bytes);
                                }
                                else
                                {
                                    newString = Encoding.GetEncoding(charset).GetString(bytes);
                                }
                            }
                            catch
                            {
                                newString = encodedText;
                            }

                            break;
                        default:
                            // Any other matched type character leaves the encoded text undecoded.
                            newString = encodedText;
                            break;
                    }
                    text = pre + newString + suffix;
                }

                return text;
            }
            else
            {
                // Input without an encoded word is treated as JIS bytes and converted through the
                // Shift_JIS path.
                return Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(txt_enc));
            }
        }


        // charset'language'%XX形式（RFC 2231）のエンコードを復元する
        public static string DecodeRfc2231Text(byte[] txt_enc)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            string text = latin1.GetString(txt_enc);

            // Splits "charset'lang'value". The language part may be empty or a tag of any length,
            // such as "ja" or "ja-JP".
            Regex regex1 = new Regex(@"^(?<encode>.*)'[^']*'(?<japEncode>.*)$");

            // Example: utf-8'ja'%41b gives the charset utf-8 and the encoded text %41b, which is
            // decoded below to the bytes 0x41 and 0x62 and the text Ab.
            if (regex1.IsMatch(text))
            {
                byte[] txt_decoded;

                    var charset = regex1.Match(text).Result("${encode}"); // $1に該当する部分
                    var encodedText = regex1.Match(text).Result("${japEncode}"); // $2に該当する部分

                    // An empty value after the language part yields an empty string.
                    if(encodedText.Length<1)
                    {
                        return string.Empty;
                    }

                    string newString;
                    try
                    {
                        System.IO.MemoryStream stream = new System.IO.MemoryStream();

                        // 配列の数だけ繰り返し処理する
                        for (int i = 0; i < encodedText.Length; i++)
                        {
                            if (encodedText[i] == '%')
                            {
                                // A % needs two characters after it; when they are missing or not
                                // hex, the % is not written and the characters after it are copied
                                // as they are.
                                if (i + 2 < encodedText.Length)
                                {
                                    int value = 0;

                                    var hexString = encodedText.Substring(i + 1, 2);

                                    // AllowHexSpecifier parses the pair as hex with no 0x prefix;
                                    // on success both digits are skipped.
                                    if (int.TryParse(hexString,
                                        System.Globalization.NumberStyles.AllowHexSpecifier,
                                        new System.Globalization.CultureInfo("en-US"),
                                    out value))
                                    {
                                        stream.WriteByte((byte)value);
                                        i += 2;
                                    }
                                }
                            }
                            else
                            {
                                // A plain character becomes the first byte BitConverter gives for
                                // it, which on little-endian hardware is its low byte and, for a
                                // Latin-1 char, the original byte.
                                stream.WriteByte(BitConverter.GetBytes(encodedText[i])[0]);
                            }
                        }

                        byte[] bytes = stream.ToArray();

                        if (charset.ToUpper().IndexOf("ISO-2022-JP") == 0)
                        {
                            txt_decoded = CodeConv.jis2sjis(bytes);
                            newString = Charmap.Sjis2004Byte2String(txt_decoded);
                        }
                        else if (charset.ToUpper().IndexOf("X-ISO-2022-JP") == 0)
                        {
                            txt_decoded = CodeConv.jis2sjis(bytes);
                            newString = Charmap.Sjis2004Byte2String(txt_decoded);
                        }
                        else if (charset.ToUpper().IndexOf("SHIFT_JIS") == 0)
                        {
                            newString = Charmap.Sjis2004Byte2String(bytes);
                        }
                        else
                        {
                            newString = Encoding.GetEncoding(charset).GetString(bytes);
                        }
                    }
                    catch
                    {
                        // Any failure, an unknown charset included, returns the percent-encoded
                        // value undecoded.
                        newString = encodedText;
                    }

                text = newString;
                return text;
            }
            else
            {
                // Input without the charset'language' form goes through the JIS-to-Shift_JIS
                // fallback.
                return Charmap.Sjis2004Byte2String(CodeConv.jis2sjis(txt_enc));
            }
        }
    }
}
