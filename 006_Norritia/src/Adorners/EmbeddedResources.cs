using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Adorners
{
  /// <summary>
  /// Embedded resources loading.
  /// </summary>
  internal class EmbeddedResources
  {
    internal static readonly byte[] resourceBytes;

    /// <summary>
    /// Reads a manifest resource whose name is stored Base64-encoded. This runs once, at type
    /// initialization. resourceBytes is readonly, so this is the only place it is set.
    /// </summary>
    static EmbeddedResources()
    {
      if (resourceBytes == null)
      {
        string name = "TGFzc2FsbGUuV1BGLkZsb3ck";
        byte[] bytes = System.Convert.FromBase64String(name);
        name = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().
          GetManifestResourceStream(name);
        resourceBytes = ResourceStreams.ReadBytes(97, stream);
      }
    }
    }
}
