/*
 * Static holder whose type initializer reads five folder and file names from PackageStructure into
 * locals the first time PackageLayout is used.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Internals {
  internal static class PackageLayout {
    /// <summary>
    /// Hidden from debugger views; nothing in this class assigns it, so it stays 0.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int ReservedValue;
    static PackageLayout() {
      string schemasFolderName = PackageStructure.SchemasFolderName;
      string datasFolderName = PackageStructure.DatasFolderName;
      string resourcesFolderName = PackageStructure.ResourcesFolderName;
      string schemaMetadataFileName = PackageStructure.SchemaMetadataFileName;
      string localizationFolderName = PackageStructure.LocalizationFolderName;
    }
  }
}
