using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Reflection.Emit;
using System.Xml.Serialization;

namespace jp
{
  public static partial class Unicode2Jis
  {
    /// <summary>
    /// Sorted by key, so lookups by code point are binary searches; adding a key already present
    /// throws instead of overwriting.
    /// </summary>
    private static System.Collections.Generic.SortedList<Int32, Int32> u2j = new System.Collections.Generic.SortedList<Int32, Int32>();
    /// <summary>
    /// Holds Int16 values, so every entry must fit in the range -32768 to 32767.
    /// </summary>
    private static System.Collections.Generic.SortedList<Int32, Int16> u2jm = new System.Collections.Generic.SortedList<Int32, Int16>();

    /// <summary>
    /// JIS X 0208 within the Shift_JIS-2004 codes, as ranges of first and last code.
    /// </summary>
    private static readonly int[] jisx0208 = {
      0x8140, 0x81AC, 0x81B8, 0x81BF, 0x81C8, 0x81CE, 0x81DA, 0x81E8, 0x81F0, 0x81F7, 0x81FC, 0x81FC,
      0x824F, 0x8258, 0x8260, 0x8279, 0x8281, 0x829A, 0x829F, 0x82F1, 0x8340, 0x8396, 0x839F, 0x83B6,
      0x83BF, 0x83D6, 0x8440, 0x8460, 0x8470, 0x8491, 0x849F, 0x84BE, 0x889F, 0x9872, 0x989F, 0xEAA4 };

    /// <summary>
    /// Fills u2j (double-byte codes) and u2jm (ASCII and half-width kana) anew from the
    /// Shift_JIS-2004 table; where two codes give one code point, the lower code is kept.
    /// </summary>
    public static void Renew()
    {
      u2j.Clear();
      u2jm.Clear();
      for (int code = 0; code <= 0xFCFC; code++)
      {
        int lead = code >> 8, trail = code & 0xFF;
        string s;
        if (lead == 0 && (code < 0x80 || (code >= 0xA1 && code <= 0xDF)))
        {
          s = Charmap.Sjis2004Byte2String(new byte[] { (byte)code });
        }
        else if (((lead >= 0x81 && lead <= 0x9F) || lead >= 0xE0) && trail >= 0x40 && trail <= 0xFC && trail != 0x7F)
        {
          s = Charmap.Sjis2004Byte2String(new byte[] { (byte)lead, (byte)trail });
        }
        else
        {
          continue;
        }
        int c = char.ConvertToUtf32(s, 0);
        if (lead == 0 && !u2jm.ContainsKey(c))
        {
          u2jm.Add(c, (Int16)code);
        }
        else if (lead != 0 && c != 0 && !u2j.ContainsKey(c))
        {
          u2j.Add(c, code);
        }
      }
    }

    /// <summary>
    /// Text to mail bytes in the charset picked by index: 0 ISO-2022-JP, 1 ISO-2022-JP-3,
    /// 2 ISO-2022-JP-2004, 3 Shift_JIS-2004, 4 UTF-7, 5 UTF-8. A character that the charset
    /// lacks (not in JIS X 0213, or for 0 not in JIS X 0208) becomes "?".
    /// </summary>
    public static byte[] u2Jis(string text, int mojicode)
    {
      if (mojicode == 4)
      {
        return System.Text.Encoding.UTF7.GetBytes(text);
      }
      if (u2j.Count == 0)
      {
        Renew();
      }
      System.IO.MemoryStream ms = new System.IO.MemoryStream();
      for (int i = 0; i < text.Length; i++)
      {
        int c = char.IsSurrogatePair(text, i) ? char.ConvertToUtf32(text, i++) : text[i];
        Int16 single;
        int code;
        if (mojicode == 5)
        {
          byte[] u = Charmap.Unicode2UTF8(c);
          ms.Write(u, 0, u.Length);
        }
        else if (u2jm.TryGetValue(c, out single))
        {
          ms.WriteByte((byte)single);
        }
        else if (u2j.TryGetValue(c, out code) && (mojicode != 0 || IsJisX0208(code)))
        {
          ms.WriteByte((byte)(code >> 8));
          ms.WriteByte((byte)code);
        }
        else
        {
          ms.WriteByte((byte)'?');
        }
      }
      if (mojicode == 3 || mojicode == 5)
      {
        return ms.ToArray();
      }
      byte[] jis = Sjis2Jis.sjis2Jis(ms.ToArray(), mojicode == 0 ? 0 : 1);
      for (int i = 3; mojicode == 2 && i < jis.Length; i++)
      {
        // ISO-2022-JP-2004 designates plane 1 as JIS X 0213:2004, ESC $ ( Q instead of ESC $ ( O.
        if (jis[i - 3] == 0x1B && jis[i - 2] == 0x24 && jis[i - 1] == 0x28 && jis[i] == 0x4F)
        {
          jis[i] = 0x51;
        }
      }
      return jis;
    }

    private static bool IsJisX0208(int code)
    {
      for (int i = 0; i < jisx0208.Length; i += 2)
      {
        if (code >= jisx0208[i] && code <= jisx0208[i + 1])
        {
          return true;
        }
      }
      return false;
    }
  }
}
