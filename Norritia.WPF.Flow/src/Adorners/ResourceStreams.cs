using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Adorners
{
  internal class ResourceStreams
  {
    #region [Fields]
    private static readonly object syncRoot;
    private static readonly int maxValue;
    private static readonly int minValue;
    private static readonly System.IO.MemoryStream inputStream = null;
    private static readonly System.IO.MemoryStream outputStream = null;
    private static readonly byte byteValue;
    #endregion

    /// <summary>
    /// Sets every readonly static field. Both memory streams start with zero capacity. Warning 618,
    /// about obsolete members, is suppressed only around their creation.
    /// </summary>
    static ResourceStreams()
    {
      maxValue = Int32.MaxValue;
      minValue = Int32.MinValue;
#pragma warning disable 618
      inputStream = new System.IO.MemoryStream(0);
      outputStream = new System.IO.MemoryStream(0);
#pragma warning restore 618
      syncRoot = new object();
    }

    /// <summary>
    /// Reads the whole stream as it is and decodes nothing; the id is not used. A null stream,
    /// as when the resource is missing, gives an empty array, so the type initializers that call
    /// this never throw.
    /// </summary>
    internal static byte[] ReadBytes(int id, System.IO.Stream stream)
    {
      if (stream == null)
      {
        return new byte[0];
      }
      using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
      {
        stream.CopyTo(memoryStream);
        return memoryStream.ToArray();
      }
    }
  }
}
