/*
 * Converts between Unicode code points and byte encodings. Unicode2UTF8 encodes one code point as
 * UTF-8. Sjis2004Byte2String decodes Shift_JIS-2004 bytes through the lookup table strarray,
 * calling Standard first when the table is still empty; it writes each decoded code point to a
 * stream as four bytes and reads that stream back as UTF-32.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace jp
{
    public static partial class Charmap
    {
	  /// <summary>
	  /// Maps a single byte, or a lead byte times 0x100 plus a trail byte, to a code point; 0x10000
	  /// entries cover every byte pair.
	  /// </summary>
	  static int[] strarray = new int[0x10000];

      //UTF32→UTF8

      public static byte[] Unicode2UTF8(int f)
      {
          byte[] b;

          // The byte count follows the range of the code point; 0xE9, for example, becomes 0xC3
          // 0xA9.
          if (f <= 0x7f)
          {
              b = new byte[1];
              b[0] = (byte)f;
          }
          else if (f <= 0x7ff)
          {
              b = new byte[2];
              b[0] = (byte)(((f >> 6) & 0x1f) | 0xc0);
              b[1] = (byte)((f & 0x3f) | 0x80);
          }
          else if (f > 0xffff)
          {
              b = new byte[4];
              b[0] = (byte)(((f >> 18) & 0x07) | 0xf0);
              b[1] = (byte)(((f >> 12) & 0x3f) | 0x80);
              b[2] = (byte)(((f >> 6) & 0x3f) | 0x80);
              b[3] = (byte)((f & 0x3f) | 0x80);
          }
          else
          {
              b = new byte[3];
              b[0] = (byte)(((f >> 12) & 0x0f) | 0xe0);
			  b[1] = (byte)(((f >> 6) & 0x3f) | 0x80);
              b[2] = (byte)((f & 0x3f) | 0x80);
          }

          return b;
      }


      /// <summary>
      /// Reads lead bytes below 0xA1 or above 0xDF as the first of a pair and consumes the next
      /// byte too; a lead byte as the last input byte, a cut pair, becomes "?".
      /// </summary>
      public static string Sjis2004Byte2String(byte[] f)
      {
        MemoryStream s= new MemoryStream();

        // A zero in entry 1 is taken to mean the table has not been filled yet.
        if (strarray[1] == 0x00)
        {
            Standard();
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < f.Length; i++)
        {
            if (f[i] < 0x80)
            {
                s.Write(BitConverter.GetBytes((int)f[i]),0,4);
            }
            else
            {
                if (f[i] < 0xa1 || 0xdf < f[i])
                {
                    // Lead 0x81 with trail 0x40 reads entry 0x8140; the pair uses two input bytes,
                    // so i also steps past the trail.
                    int c = i + 1 < f.Length ? strarray[f[i] * 0x100 + f[i + 1]] : '?';
                    s.Write(BitConverter.GetBytes(c), 0, 4);
                    i++;
                }
                else
                {
                   s.Write(BitConverter.GetBytes(strarray[f[i]]), 0, 4);                   
                }
            }
        }

        return Encoding.UTF32.GetString(s.ToArray());
      }
    }
}
