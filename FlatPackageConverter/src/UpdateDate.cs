/*
 * Raises the ModifiedOnUtc date number by one in each package's trunk/descriptor.json under a
 * working copy. updateModifiedDate gets the paths from VersionDeleter.getDesriptorPaths and runs
 * updateDate on each through UpdateDateAction. updateDate checks the text with the predicate,
 * finds the number with pattern and calls replaceDateNumber.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class UpdateDate
{
  /// <summary>
  /// The number inside ModifiedOnUtc's "\/Date(...)\/", as the first group.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  public static string pattern
  {
    get { return @"(?<=""ModifiedOnUtc""\s*:\s*""\\/Date\()(\d+)"; }
  }

  /// <summary>
  /// Writes the descriptor back with the date number raised by one, as UTF-8 with BOM.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1, 1})]
  public static void replaceDateNumber(string content, string descriptorPath, long date)
  {
    // A count of 1 replaces only the first match. The lookbehind keeps the prefix outside the
    // match, so only the digits change: "\/Date(100)\/" becomes "\/Date(101)\/".
    string contents = new Regex(UpdateDate.pattern).Replace(content, (date + 1).ToString(), 1);
    File.WriteAllText(descriptorPath, contents, new UTF8Encoding(true));
  }

  /// <summary>
  /// The file is left untouched when the predicate rejects its text or the pattern has no match.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1})]
  public static void updateDate(FSharpFunc<string, bool> predicate, string descriptorPath)
  {
    var content = File.ReadAllText(descriptorPath);
    if (!predicate.Invoke(content))
      return;

    var matchResult = Common.MatchGroups(UpdateDate.pattern, content);
    // null is F#'s None, meaning no match.
    if (matchResult == null)
      return;

    // \d+ lets only digits reach long.Parse, but a number too large for long still throws.
    UpdateDate.replaceDateNumber(content, descriptorPath, long.Parse(ListModule.Head<string>(matchResult.Value)));
  }

  /// <summary>
  /// Paths are handled in order. A missing descriptor.json makes File.ReadAllText throw, which
  /// stops the rest.
  /// </summary>
  public static void updateModifiedDate(string wcPath)
  {
    FSharpList<string> descriptorPaths = VersionDeleter.getDesriptorPaths<FSharpFunc<object, bool>>(new UpdateDate.ObjectFilter(), wcPath);
    ListModule.Iterate<string>(new UpdateDate.UpdateDateAction(new UpdateDate.StringFilter()), descriptorPaths);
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
  internal class StringFilter : FSharpFunc<string, bool>
  {
    internal StringFilter()
    {
    }

    public override bool Invoke(string x)
    {
      return Common.any<string>(x);
    }
  }

  [Serializable]
  internal class UpdateDateAction : FSharpFunc<string, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, bool> predicate;

    internal UpdateDateAction(FSharpFunc<string, bool> predicate)
    {
      this.predicate = predicate;
    }

    public override Unit Invoke(string descriptorPath)
    {
      UpdateDate.updateDate(this.predicate, descriptorPath);
      return null;
    }
  }
}
