// The string table read here is a manifest resource that is not in this repository and is not
// recreated. GetString and ez decode nothing: with the table absent they return a placeholder
// name built from the id ("S" followed by the id). Such a name is non-empty, differs for each id
// and is a valid element name, so Item's dependency properties and InPlaceTextBox.Name still
// work. What needs the real text (the FlowResources messages, the hint brush) stays unavailable,
// and the licence heads compared with ez never match an unset head.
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

    /// <summary>
    /// Returns the string with the given id. The table is not in the repository, so the
    /// placeholder name described at the top of this file is returned; for example 724 gives
    /// "S724".
    /// </summary>
    internal static string GetString(int id)
    {
      return "S" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same read as GetString.
    /// </summary>
    internal static string ez(int id)
    {
      return GetString(id);
    }
    }
}
