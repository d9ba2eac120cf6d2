/*
 * Converts Shift_JIS bytes into a 7-bit JIS stream that uses ISO-2022 escape sequences. The
 * byte-array overload walks the input once and sorts each lead byte into ASCII, half-width
 * katakana or a two-byte character. It tracks the currently designated set in jismode so that an
 * escape is written only when the set changes. hanlat and hankana handle the single-byte cases and
 * update that shared mode through ref parameters. Two-byte characters are remapped arithmetically
 * into JIS row and cell bytes, and the output is returned to ASCII at the end.
 */
using System;
using System.Text;
using System.IO;

namespace jp
{
    /// <summary>
    /// Shift_JIS から JISコードへの変換
    /// </summary>
    internal static class Sjis2Jis
    {
        /// <summary>
        /// Shift_JISコードからJISコードへの変換
        /// </summary>
        /// <param name="sjisString">変換対象文字列</param>
        /// <returns>JISに変換された文字列のデータ</returns>
        public static byte[] sjis2Jis(String sjisString)
        {
            Encoding enc = Encoding.GetEncoding("Shift_JIS");

            // Passing 0 selects JIS X 0208 output for the encoded string.
            return sjis2Jis(enc.GetBytes(sjisString), 0);
        }

        /// <summary>
        /// Shift_JISデータからJISデータへの変換。
        /// JISデータはASCIIテータと見分けのつかない1つまたは複数のバイトの組み合わせで
        /// 表現された個々の文字にエスケープシーケンスという表現単位を付加する形で表現される。
        /// エスケープシーケンスを追加することにより文字表現コードを指定する。
        /// </summary>
        /// <param name="sjis">変換対象Shift_JISデータ</param>
        /// <param name="mojicode">0:JIS X 0208 1:JIS X 0213</param>
        /// <returns>JISに変換されたデータ</returns>
        public static byte[] sjis2Jis(byte[] sjis, Int32 mojicode)
        {
            MemoryStream ms = new MemoryStream();

            int sjissuu = sjis.Length;
            int y = 0;

            byte ken1;
            byte ken2;
            // 0 is ASCII, 1 is the JIS X 0208 or JIS X 0213 plane-1 set, 2 is JIS X 0213 plane 2,
            // and 3 is half-width katakana. The stream starts in ASCII.
            int jismode = 0;
            int mojitype = 0;

            while (y < sjissuu)
            {
                ken1 = sjis[y++];

                // Bytes below 0x80 are ASCII and 0xA0 to 0xDF are half-width katakana. Any other
                // byte is taken as the lead of a two-byte character.
                if (ken1 < 0x80)
                {
                    hanlat(ref ken1, ref jismode, ref ms);
                }
                else if (ken1 >= 0xA0 && ken1 < 0xE0)
                {
                    hankana(ref ken1, ref jismode, ref ms);
                }
                else
                {
                    ken2 = sjis[y++];

                    if (mojicode != 0 || ken1 < 0xF8)
                    {
                        // In JIS X 0213 mode, lead bytes 0xF0 and above belong to plane 2, and
                        // each one is replaced by a substitute lead byte that the shared
                        // arithmetic maps to the right row. For example, 0xF0 with trail 0xA0
                        // becomes 0x84, which yields row byte 0x28.
                        if (mojicode == 1 && ken1 >= 0xF0)
                        {
                            mojitype = 2;
                            if (ken1 >= 0xF5)
                            {
                                // Lead 0xF5 becomes 0xE8, which yields row bytes 0x6F and 0x70.
                                ken1 -= 0x0D;
                            }
                            else if (ken1 == 0xF0)
                            {
                                if (ken2 <= 0x9E)
                                {
                                    ken1 = 0x81;
                                }
                                else
                                {
                                    ken1 = 0x84;
                                }
                            }
                            else if (ken1 == 0xF1)
                            {
                                ken1 = 0x82;
                            }
                            else if (ken1 == 0xF2)
                            {
                                if (ken2 <= 0x9E)
                                {
                                    ken1 = 0x83;
                                }
                                else
                                {
                                    ken1 = 0x86;
                                }
                            }
                            else if (ken1 == 0xF3)
                            {
                                ken1 = 0x87;
                            }
                            else if (ken1 == 0xF4)
                            {
                                if (ken2 <= 0x9E)
                                {
                                    ken1 = 0x88;
                                }
                                else
                                {
                                    ken1 = 0xE7;
                                }
                            }
                        }
                        else
                        {
                            mojitype = 1;
                        }
                    }

                    // Subtracting 0x71 (for leads up to 0x9F) or 0xB1 (for higher leads), then
                    // doubling and adding one, gives the odd row byte, and a trail above 0x9E
                    // moves it to the next even row. For example, 0x82 becomes 0x11 and then 0x23,
                    // and with trail 0xA0 it becomes 0x24.
                    if (ken1 <= 0x9f)
                    {
                        ken1 -= 0x71;
                    }
                    else
                    {
                        ken1 -= 0xB1;
                    }
                    ken1 = (byte)((ken1 << 1) + 1);

                    if (ken2 > 0x9E)
                    {
                        ken1++;
                    }

                    // Trail bytes skip 0x7F, so values above it shift down by one. After that
                    // shift, 0x9E and above subtract 0x7D and lower values subtract 0x1F. For
                    // example, 82 A0 becomes 24 22, and 81 40 becomes 21 21.
                    if (ken2 > 0x7F)
                    {
                        ken2--;
                    }

                    if (ken2 >= 0x9E)
                    {
                        ken2 -= 0x7D;
                    }
                    else
                    {
                        ken2 -= 0x1F;
                    }

                    // ESC $ B designates JIS X 0208 and ESC $ ( O designates JIS X 0213 plane 1.
                    // The escape is skipped while that set is already active.
                    if (mojitype == 1)
                    {
                        if (jismode != 1)
                        {
                            ms.WriteByte(0x1b);
                            ms.WriteByte(0x24);

                            if (mojicode == 1)
                            {
                                ms.WriteByte(0x28);
                                ms.WriteByte(0x4f);
                            }
                            else
                            {
                                ms.WriteByte(0x42);
                            }
                        }
                        jismode = 1;
                    }
                    else
                    {
                        // ESC $ ( P designates JIS X 0213 plane 2.
                        if (jismode != 2)
                        {
                            ms.WriteByte(0x1b);
                            ms.WriteByte(0x24);
                            ms.WriteByte(0x28);
                            ms.WriteByte(0x50);
                        }
                        jismode = 2;
                    }

                    ms.WriteByte(ken1);
                    ms.WriteByte(ken2);

                }
            }

            // ESC ( B leaves the stream in ASCII so that anything appended after it reads as
            // ASCII.
            if (jismode != 0)
            {
                ms.WriteByte(0x1b);
                ms.WriteByte(0x28);
                ms.WriteByte(0x42);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// 半角文字用
        /// </summary>
        /// <param name="ken1"></param>
        /// <param name="jismode"></param>
        /// <param name="ms"></param>
        private static void hanlat(ref byte ken1, ref Int32 jismode, ref MemoryStream ms)
        {
            // The switch back to ASCII is written only when another set is active, so runs of
            // ASCII carry no extra escapes.
            if (jismode != 0)
            {
                ms.WriteByte(0x1b);
                ms.WriteByte(0x28);
                ms.WriteByte(0x42);

                jismode = 0;
            }

            ms.WriteByte(ken1);
        }

        /// <summary>
        /// 半角カナ用
        /// </summary>
        /// <param name="ken1"></param>
        /// <param name="jismode"></param>
        /// <param name="ms"></param>
        private static void hankana(ref byte ken1, ref Int32 jismode, ref MemoryStream ms)
        {
            if (jismode != 3)
            {
                ms.WriteByte(0x1b);
                ms.WriteByte(0x28);
                ms.WriteByte(0x49);

                jismode = 3;
            }

            // Each katakana is sent as its Shift_JIS byte minus 0x80, so 0xB1 becomes 0x31.
            ms.WriteByte((Byte)(ken1 - 0x80));
        }
    }
}
