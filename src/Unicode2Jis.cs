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
  }
}
