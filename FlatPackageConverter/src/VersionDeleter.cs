/*
 * Removes version properties from every package's trunk/descriptor.json under a working copy.
 * cleanVersionsInWorkingCopy gets the paths from getDesriptorPaths and calls removeVersion on each
 * with the caption "Version". removeVersion rewrites the file as UTF-8 with BOM, without the
 * matched lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class VersionDeleter
{
  /// <summary>
  /// Maps each directory from FileSystem.getChildDirsExceptSvn to subDir +
  /// "/trunk/descriptor.json", so "wc/pkgA" gives "wc/pkgA/trunk/descriptor.json". The paths are
  /// not checked for existence.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1})]
  public static FSharpList<string> getDesriptorPaths<a>(a filter, string wcPath)
  {
    return ListModule.Map<string, string>(new VersionDeleter.DescriptorPathBuilder(), FileSystem.getChildDirsExceptSvn(wcPath));
  }

  /// <summary>
  /// Removes, line and all, every property whose key ends in caption, so "Version" and
  /// "PackageVersion" both remove the "PackageVersion" lines, those in DependsOn included.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1})]
  public static void removeVersion(string caption, string filePath)
  {
    // Multiline makes ^ match at each line start. A line matches only if it ends in \n, so a
    // matching property on a last line with no newline after it stays. Regex.Escape keeps every
    // character of caption literal.
    string pattern = @"^[ \t]*""[^""\r\n]*" + Regex.Escape(caption) + @"""\s*:[^\r\n]*\r?\n";
    string contents = Regex.Replace(File.ReadAllText(filePath), pattern, "", RegexOptions.Multiline);
    File.WriteAllText(filePath, contents, new UTF8Encoding(true));
  }

  public static void cleanVersionsInWorkingCopy(string wcPath)
  {
    FSharpList<string> desriptorPaths = VersionDeleter.getDesriptorPaths<FSharpFunc<object, bool>>(new VersionDeleter.ObjectFilter(), wcPath);
    string versionCaption = "Version";
    // Iterates in path order. A missing descriptor makes File.ReadAllText throw, which stops the
    // remaining files.
    ListModule.Iterate<string>(new VersionDeleter.VersionRemover(versionCaption), desriptorPaths);
  }

  [Serializable]
  internal class DescriptorPathBuilder : FSharpFunc<string, string>
  {
    internal DescriptorPathBuilder()
    {
    }

    public override string Invoke(string subDir)
    {
      return subDir + "/trunk/descriptor.json";
    }
  }

  [Serializable]
  internal class ObjectFilter : FSharpFunc<object, bool>
  {
    internal ObjectFilter()
    {
    }

    public override bool Invoke(object x)
    {
      return Common.any<object>(x);
    }
  }

  [Serializable]
  internal class VersionRemover : FSharpFunc<string, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string versionCaption;

    internal VersionRemover(string versionCaption)
    {
      this.versionCaption = versionCaption;
    }

    public override Unit Invoke(string filePath)
    {
      VersionDeleter.removeVersion(this.versionCaption, filePath);
      return null;
    }
  }
}
