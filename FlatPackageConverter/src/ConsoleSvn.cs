/*
 * Runs the svn command-line client as a child process and wraps its checkout, export, info, copy,
 * commit, delete and list subcommands. The wrappers quote the paths, URLs and values they pass
 * with quoteArgument and turn an SvnComment into a -m or a --file option. They hand a list of
 * argument strings to executeSvn, which puts --non-interactive and the subcommand in front and
 * runs svn with redirected streams. executeSvn then maps the exit code to a Success carrying
 * stdout or a Fail carrying stderr or the exception message. getSubFolders chains executeSvn for
 * svn list through the Common result builder and splits the output into lines, while the nested
 * SvnComment union and the small function classes at the end support these paths.
 */
using static FileSystem;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static class ConsoleSvn
{
  /// <summary>
  /// Wraps a value in double quotes so the child's command-line parser reads it back as one
  /// argument with the same characters. A run of backslashes is written unchanged before an
  /// ordinary character. Before an embedded quote the run is doubled plus one, and at the end it is
  /// doubled so it cannot escape the closing quote. A null value becomes an empty quoted pair.
  /// </summary>
  private static string quoteArgument(string value)
  {
    var builder = new System.Text.StringBuilder("\"");
    // Backslashes are counted instead of appended at once, because how many to write depends on
    // the character that ends the run.
    int backslashes = 0;
    foreach (char c in value ?? string.Empty)
    {
      if (c == '\\')
      {
        backslashes++;
        continue;
      }
      // Trace for the input x\"y: the backslash makes the count 1, then the quote gets 1 * 2 + 1 =
      // 3 backslashes before it, giving "x\\\"y".
      builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
      backslashes = 0;
      builder.Append(c);
    }
    // A trailing run is doubled, so C:\dir\ becomes "C:\dir\\", which the parser reads back as one
    // backslash followed by the closing quote.
    builder.Append('\\', backslashes * 2);
    builder.Append('"');
    return builder.ToString();
  }

  /// <summary>
  /// Picks the svn option that carries the log message: a StringComment becomes -m with the quoted
  /// text, and any other value is cast to FileComment and becomes --file with the quoted path.
  /// Option and value come back as one string, which executeSvn joins unchanged with the other
  /// arguments.
  /// </summary>
  internal static string getCommentArgument(SvnComment comment)
  {
    if (comment is SvnComment.StringComment)
    {
      var stringComment = (SvnComment.StringComment)comment;

      // The format "-m %s" yields a one-argument function, applied to the quoted text; the message
      // hello world gives -m "hello world".
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<string, string>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("-m %s")).Invoke(quoteArgument(stringComment.item));
    }

    var fileComment = (SvnComment.FileComment)comment;

    return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<string, string>>(
      new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("--file %s")).Invoke(quoteArgument(fileComment.item.Path));
  }

  /// <summary>
  /// Exit code 0 gives Success with all of stdout, and any other code gives Fail with all of
  /// stderr. An exception on the way, such as Start failing when svn cannot be found, is caught and
  /// returned as Fail with its message, so callers get a result instead of a throw. The attribute
  /// marks command and args as separate curried groups for F# callers, and input defaults to empty.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Common.OperationResult<string> executeSvn(string command, Microsoft.FSharp.Collections.FSharpList<string> args, string input = "")
  {
    try
    {
      // appendSpace binds a single space into ConcatPair through Common.flip. Inside
      // ComposeFunctions with ConcatFunction it forms the fold step, which adds the space to the
      // text built so far and then appends the next argument.
      Microsoft.FSharp.Core.FSharpFunc<string, string> appendSpace = new FlipPartial(new ConcatPair(), " ");

      // Arguments are joined in list order by plain concatenation, so each element must already be
      // quoted where needed, which the wrappers do. An empty list gives an empty string.
      string argString = Microsoft.FSharp.Collections.ListModule.Fold<string, string>(new ComposeFunctions(appendSpace, new ConcatFunction()), "", args);

      // The two-placeholder format yields a curried function taking the command first and the
      // argument text second. --non-interactive keeps svn from stopping to prompt, since nobody
      // can answer on the redirected streams.
      Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> svnArgumentsFormat =
        Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>(
          new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, Tuple<string, string>>("--non-interactive %s %s"));

      // InvokeFast applies command and argString one after the other through CurriedWrapper.
      var svnArguments =
        Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>(new CurriedWrapper(svnArgumentsFormat), command, argString);

      // The bare name svn is resolved when the process starts, so the client has to be findable,
      // for example on PATH; otherwise Start throws and the catch turns that into Fail.
      ProcessStartInfo processInfo =
         new ProcessStartInfo("svn", svnArguments);
      // The streams must be redirected for the input and the reads below, and that requires
      // UseShellExecute to be false.
      processInfo.RedirectStandardInput = true;
      processInfo.RedirectStandardOutput = true;
      processInfo.RedirectStandardError = true;
      processInfo.UseShellExecute = false;
      processInfo.CreateNoWindow = true;

      using Process process = new Process();
      process.StartInfo = processInfo;
      process.Start();
      // The input, such as a password for --password-from-stdin, goes through stdin rather than
      // the command line, which other users can see.
      process.StandardInput.Write(input);
      // Closing stdin marks the end of input, so svn reading a password from it stops waiting;
      // with the default empty input it sees an empty stream.
      process.StandardInput.Close();
      // Stderr is read in the background while stdout is read to the end, so svn never waits on
      // a full pipe.
      var error = process.StandardError.ReadToEndAsync();
      var output = process.StandardOutput.ReadToEnd();
      // Waiting after stdout reaches its end ensures ExitCode is set before the check below.
      process.WaitForExit();
      // The exit code decides the outcome; svn may print a warning on stderr and still succeed.
      if (process.ExitCode == 0)
      {
        return Common.OperationResult<string>.NewSuccess(output);
      }
      // error.Result blocks until stderr has been read fully; stdout is dropped on failure, so
      // callers get only svn's error text.
      return Common.OperationResult<string>.NewFail(error.Result);
    }
    catch (Exception ex)
    {
      return Common.OperationResult<string>.NewFail(ex.Message);
    }
  }

  /// <summary>
  /// Checks out the repository at pathUri into the folder copyPath.Path; both are quoted so spaces
  /// in them survive, and executeSvn's result is returned unchanged.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Common.OperationResult<string> checkout<T>(Uri pathUri, T copyPath) where T : IFileSystemPath
  {
    return ConsoleSvn.executeSvn("checkout",
      Microsoft.FSharp.Collections.FSharpList<string>.Cons(
        quoteArgument(pathUri.ToString()),
        Microsoft.FSharp.Collections.FSharpList<string>.Cons(quoteArgument(copyPath.Path), Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
  }

  /// <summary>
  /// Same shape as checkout, but svn export writes a plain tree without working-copy metadata.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Common.OperationResult<string> export<T>(Uri pathUri, T copyPath) where T : IFileSystemPath
  {
    return ConsoleSvn.executeSvn("export",
      Microsoft.FSharp.Collections.FSharpList<string>.Cons(
        quoteArgument(pathUri.ToString()),
        Microsoft.FSharp.Collections.FSharpList<string>.Cons(quoteArgument(copyPath.Path), Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
  }

  /// <summary>
  /// Checks the login against the repository with "svn info"; svn keeps it for the calls that
  /// follow, which pass none.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
  public static Common.OperationResult<string> authenticate(Uri repositoryUri, string user, string password)
  {
    // The password is passed as executeSvn's input, so it is written to stdin to match
    // --password-from-stdin. The user name is quoted, while the flag names go in as plain
    // literals.
    return ConsoleSvn.executeSvn("info", Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
      quoteArgument(repositoryUri.ToString()), "--username", quoteArgument(user), "--password-from-stdin" }), password);
  }

  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1 })]
  public static Common.OperationResult<string> copy(Uri sourceUri, Uri destUri, SvnComment comment)
  {
    // Copies sourceUri to destUri in one svn call, with the comment becoming the log message of
    // that change.
    return ConsoleSvn.executeSvn("copy", Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
      quoteArgument(sourceUri.ToString()), quoteArgument(destUri.ToString()), getCommentArgument(comment) }));
  }

  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
  public static Common.OperationResult<string> copyRevision(string revision, Uri sourceUri, Uri destUri, SvnComment comment)
  {
    // -r and its value are two separate arguments ahead of the source, so the copy is taken from
    // that revision of sourceUri; a null or empty revision still yields a quoted empty pair.
    return ConsoleSvn.executeSvn("copy", Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
      "-r", quoteArgument(revision), quoteArgument(sourceUri.ToString()), quoteArgument(destUri.ToString()), getCommentArgument(comment) }));
  }

  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Common.OperationResult<string> commit(string path, SvnComment comment)
  {
    // Commits the working copy at path, which is a plain string here and is quoted like the other
    // values.
    return ConsoleSvn.executeSvn("commit", Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
      quoteArgument(path), getCommentArgument(comment) }));
  }

  [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
  public static Common.OperationResult<string> deleteServerDir(SvnComment comment, Uri dirUri)
  {
    // Deletes the directory at dirUri directly in the repository with the given message; the
    // comment is the first parameter but lands last on the command line.
    return ConsoleSvn.executeSvn("delete", Microsoft.FSharp.Collections.ListModule.OfArray(new[] {
      quoteArgument(dirUri.ToString()), getCommentArgument(comment) }));
  }

  /// <summary>
  /// Lists the entries directly under baseUri with svn list and returns them as lines, exactly as
  /// svn prints them. The work sits in SubFoldersThunk, handed to the builder's Delay, which
  /// decides when it runs; the same builder instance is captured so the Bind and Return inside use
  /// it.
  /// </summary>
  public static Common.OperationResult<Microsoft.FSharp.Collections.FSharpList<string>> getSubFolders(Uri baseUri)
  {
    Common.OperationResutBuilder resultBuilder = Common.ResultBuilder;

    return resultBuilder.Delay<Common.OperationResult<Microsoft.FSharp.Collections.FSharpList<string>>>(new SubFoldersThunk(baseUri, resultBuilder));
  }

  /// <summary>
  /// Two-case union for an svn log message: tag 0, StringComment, holds the text itself, and tag 1,
  /// FileComment, holds an existing file whose contents are the message. Values come from
  /// NewStringComment or NewFileComment because the constructors are internal. getCommentArgument
  /// reads the case to choose -m or --file, and equality, hashing and ordering compare tag first,
  /// then item.
  /// </summary>
  [Serializable]
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  [DebuggerDisplay("{__DebugDisplay(),nq}")]
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
  public abstract class SvnComment : IEquatable<SvnComment>, IStructuralEquatable, IComparable<SvnComment>, IComparable, IStructuralComparable
  {
    [DebuggerNonUserCode]
    internal SvnComment()
    {
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
    public static SvnComment NewStringComment(string item)
    {
      return new SvnComment.StringComment(item);
    }

    /// <summary>
    /// When using F# unions in pattern matching from other .NET languages,
    /// use this property to check if the value is a StringComment.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsStringComment
    {
      [DebuggerNonUserCode]
      get
      {
        return this is SvnComment.StringComment;
      }
    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
    public static SvnComment NewFileComment(ExistentPath<FileSystemPath> item)
    {
      return new SvnComment.FileComment(item);
    }

    /// <summary>
    /// When using F# unions in pattern matching from other .NET languages,
    /// use this property to check if the value is a FileComment.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public bool IsFileComment
    {
      [DebuggerNonUserCode]
      get
      {
        return this is SvnComment.FileComment;
      }
    }

    /// <summary>
    /// Returns an integer indicating the union tag for the value. You will typically not use 
    /// this member from F# code, but it is useful when using unions from other .NET languages.
    /// </summary>
    [DebuggerNonUserCode]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Tag
    {
      [DebuggerNonUserCode]
      get
      {
        // FileComment reports 1 and every other value 0; the ordering and equality methods compare
        // these tags before the items.
        return this is SvnComment.FileComment
          ? 1
          : 0;
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    [DebuggerNonUserCode]
    internal object __DebugDisplay()
    {
      // Renders the value with F# %A structured formatting for the DebuggerDisplay attributes on
      // the union and its cases.
      return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<SvnComment, string>>(
        new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<SvnComment, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Orders by tag first, so every StringComment sorts before every FileComment, then by item
    /// within a case. Texts compare by ordinal char codes, so "B" (66) sorts before "a" (97), and
    /// paths go through GenericComparer. A null argument gives 1, so null sorts first.
    /// </summary>
    public int CompareTo(SvnComment obj)
    {
      if (obj != null)
      {
        int thisTag = this.Tag;
        int otherTag = obj.Tag;

        if (thisTag == otherTag)
        {
          if (this is SvnComment.StringComment)
          {
            var thisComment = (SvnComment.StringComment)this;

            var otherComment = (SvnComment.StringComment)obj;

            return string.CompareOrdinal(thisComment.item, otherComment.item);
          }

          var thisFileComment = (SvnComment.FileComment)this;

          var otherFileComment = (SvnComment.FileComment)obj;

          return thisFileComment.item.CompareTo(otherFileComment.item, Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer);
        }

        // With tags 0 and 1 the difference is -1 or 1.
        return thisTag - otherTag;
      }

      return 1;
    }

    public int CompareTo(object obj)
    {
      // A non-null argument that is not an SvnComment makes the cast throw InvalidCastException;
      // null passes through and gives 1.
      return this.CompareTo((SvnComment)obj);
    }

    /// <summary>
    /// Same order as the typed CompareTo, but the path case uses the comparer passed in, as
    /// IStructuralComparable callers expect.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      SvnComment other = (SvnComment)obj;

      if (other != null)
      {
        int thisTag = this.Tag;
        int otherTag = other.Tag;

        if (thisTag == otherTag)
        {
          if (this is SvnComment.StringComment)
          {
            var thisComment = (SvnComment.StringComment)this;

            var otherComment = (SvnComment.StringComment)other;

            return string.CompareOrdinal(thisComment.item, otherComment.item);
          }

          var thisFileComment = (SvnComment.FileComment)this;

          var otherFileComment = (SvnComment.FileComment)other;

          return thisFileComment.item.CompareTo(otherFileComment.item, comp);
        }

        return thisTag - otherTag;
      }

      return 1;
    }

    /// <summary>
    /// Seeds with the tag and mixes in the item hash. For a StringComment the seed 0 gives
    /// -1640531527 + itemHash, and for a FileComment the seed 1 adds (1 &lt;&lt; 6) + (1 &gt;&gt;
    /// 2) = 64. So equal item hashes still differ by case, and a null text hashes as 0.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
      int hashCode;

      if (this is SvnComment.StringComment)
      {
        var stringComment = (SvnComment.StringComment)this;

        hashCode = 0;

        int itemHash = stringComment.item != null ? stringComment.item.GetHashCode() : 0;

        hashCode = -1640531527 + (itemHash + ((hashCode << 6) + (hashCode >> 2)));

        return hashCode;
      }

      var fileComment = (SvnComment.FileComment)this;

      hashCode = 1;

      hashCode = -1640531527 + (fileComment.item.GetHashCode(comp) + ((hashCode << 6) + (hashCode >> 2)));

      return hashCode;
    }

    public sealed override int GetHashCode()
    {
      // Delegates to the structural version with F#'s GenericEqualityComparer, which the path case
      // receives.
      return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Returns false for null, for non-SvnComment values and for differing cases; texts compare
    /// with ordinal string equality and paths with the passed comparer.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      var other = obj as SvnComment;

      if (other != null)
      {
        int thisTag = this.Tag;
        int otherTag = other.Tag;

        if (thisTag == otherTag)
        {
          if (this is SvnComment.StringComment)
          {
            var thisComment = (SvnComment.StringComment)this;

            var otherComment = (SvnComment.StringComment)other;

            return string.Equals(thisComment.item, otherComment.item);
          }

          var thisFileComment = (SvnComment.FileComment)this;

          var otherFileComment = (SvnComment.FileComment)other;

          return thisFileComment.item.Equals(otherFileComment.item, comp);
        }

        return false;
      }

      return false;
    }

    /// <summary>
    /// Same checks as the structural version, but the path case calls the path's own Equals without
    /// a comparer.
    /// </summary>
    public bool Equals(SvnComment obj)
    {
      if (obj != null)
      {
        int thisTag = this.Tag;
        int otherTag = obj.Tag;

        if (thisTag == otherTag)
        {
          if (this is SvnComment.StringComment)
          {
            var thisComment = (SvnComment.StringComment)this;

            var otherComment = (SvnComment.StringComment)obj;

            return string.Equals(thisComment.item, otherComment.item);
          }

          var thisFileComment = (SvnComment.FileComment)this;

          var otherFileComment = (SvnComment.FileComment)obj;

          return thisFileComment.item.Equals(otherFileComment.item);
        }

        return false;
      }

      return false;
    }

    /// <summary>
    /// Routes any object to the typed Equals; values that are not SvnComment give false.
    /// </summary>
    public sealed override bool Equals(object obj)
    {
      var other = obj as SvnComment;

      if (other != null)
      {
        return this.Equals(other);
      }

      return false;
    }

    /// <summary>
    /// Message-text case; its item may be null, which quoteArgument later writes as an empty quoted
    /// pair.
    /// </summary>
    [Serializable]
    [System.Runtime.CompilerServices.SpecialName]
    [DebuggerTypeProxy(typeof(SvnComment.StringCommentDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class StringComment : SvnComment
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string item;

      [DebuggerNonUserCode]
      internal StringComment(string item)
      {
        this.item = item;
      }

      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public string Item
      {
        [DebuggerNonUserCode]
        get
        {
          return this.item;
        }
      }
    }

    /// <summary>
    /// Message-file case; getCommentArgument passes the wrapped path's Path to --file.
    /// </summary>
    [Serializable]
    [System.Runtime.CompilerServices.SpecialName]
    [DebuggerTypeProxy(typeof(SvnComment.FileCommentDebugView))]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public class FileComment : SvnComment
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly ExistentPath<FileSystemPath> item;

      [DebuggerNonUserCode]
      internal FileComment(ExistentPath<FileSystemPath> item)
      {
        this.item = item;
      }

      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public ExistentPath<FileSystemPath> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return this.item;
        }
      }
    }

    /// <summary>
    /// The debugger views show only the Item of each case, while the raw fields stay hidden from
    /// the debugger.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal class StringCommentDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SvnComment.StringComment _obj;

      [DebuggerNonUserCode]
      public StringCommentDebugView(SvnComment.StringComment obj)
      {
        this._obj = obj;
      }

      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
      [DebuggerNonUserCode]
      public string Item
      {
        [DebuggerNonUserCode]
        get
        {
          return this._obj.item;
        }
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    internal class FileCommentDebugView
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SvnComment.FileComment _obj;

      [DebuggerNonUserCode]
      public FileCommentDebugView(SvnComment.FileComment obj)
      {
        this._obj = obj;
      }

      [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
      [DebuggerNonUserCode]
      public ExistentPath<FileSystemPath> Item
      {
        [DebuggerNonUserCode]
        get
        {
          return this._obj.item;
        }
      }
    }
  }

  /// <summary>
  /// Two-argument string concatenation, x + y, which FlipPartial pairs with a space to build
  /// appendSpace.
  /// </summary>
  [Serializable]
  internal class ConcatPair : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, string, string>
  {
    internal ConcatPair()
    {
    }

    public override string Invoke(string x, string y)
    {
      return x + y;
    }
  }

  /// <summary>
  /// Holds Argument as one input of Function and takes the other at Invoke, combining them through
  /// Common.flip.
  /// </summary>
  [Serializable]
  internal class FlipPartial : Microsoft.FSharp.Core.FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Function;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public string Argument;

    internal FlipPartial(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> function, string argument)
    {
      this.Function = function;
      this.Argument = argument;
    }

    public override string Invoke(string value)
    {
      return Common.flip<string, string, string>(this.Function, this.Argument, value);
    }
  }

  /// <summary>
  /// The same x + y concatenation, used as the second half of the fold step in executeSvn.
  /// </summary>
  [Serializable]
  internal class ConcatFunction : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, string, string>
  {
    internal ConcatFunction()
    {
    }

    public override string Invoke(string x, string y)
    {
      return x + y;
    }
  }

  /// <summary>
  /// Feeds x through First and passes the result to Second, returning the still-open function. In
  /// the fold, the accumulated text goes through First and the next element is applied to what
  /// Second returns.
  /// </summary>
  [Serializable]
  internal class ComposeFunctions : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, string> First;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Second;

    internal ComposeFunctions(Microsoft.FSharp.Core.FSharpFunc<string, string> first, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> second)
    {
      this.First = first;
      this.Second = second;
    }

    public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string x)
    {
      return this.Second.Invoke(this.First.Invoke(x));
    }
  }

  [Serializable]
  internal class ForwardInvoker : Microsoft.FSharp.Core.FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

    internal ForwardInvoker(Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
    {
      this.Inner = inner;
    }

    /// <summary>
    /// Calls Inner with the same value and returns its result unchanged.
    /// </summary>
    public override string Invoke(string value)
    {
      return this.Inner.Invoke(value);
    }
  }

  /// <summary>
  /// Applies Outer to its first argument and wraps the resulting function in ForwardInvoker, so
  /// executeSvn's InvokeFast can supply the format's two arguments in turn.
  /// </summary>
  [Serializable]
  internal class CurriedWrapper : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

    internal CurriedWrapper(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
    {
      this.Outer = outer;
    }

    public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
    {
      return new ForwardInvoker(this.Outer.Invoke(value));
    }
  }

  [Serializable]
  internal class LineSplitter : Microsoft.FSharp.Core.FSharpFunc<string, Common.OperationResult<Microsoft.FSharp.Collections.FSharpList<string>>>
  {
    public Common.OperationResutBuilder Builder;

    internal LineSplitter(Common.OperationResutBuilder builder)
    {
      this.Builder = builder;
    }

    /// <summary>
    /// Splits on both \n and \r and drops empty entries, so either line ending works:
    /// "a/\r\nb/\r\n" gives ["a/", "b/"]. Empty output gives an empty list, wrapped by the
    /// builder's Return.
    /// </summary>
    public override Common.OperationResult<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(string output)
    {
      return this.Builder.Return<Microsoft.FSharp.Collections.FSharpList<string>>(
        Microsoft.FSharp.Collections.ListModule.OfArray<string>(output.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)));
    }
  }

  [Serializable]
  internal class SubFoldersThunk : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Common.OperationResult<Microsoft.FSharp.Collections.FSharpList<string>>>
  {
    public Uri baseUri;

    public Common.OperationResutBuilder Builder;

    internal SubFoldersThunk(Uri baseUri, Common.OperationResutBuilder builder)
    {
      this.baseUri = baseUri;
      this.Builder = builder;
    }

    /// <summary>
    /// Runs svn list on the quoted baseUri and binds that result to LineSplitter through the
    /// captured builder.
    /// </summary>
    public override Common.OperationResult<Microsoft.FSharp.Collections.FSharpList<string>> Invoke(Microsoft.FSharp.Core.Unit unitVar)
    {
      return this.Builder.Bind<string, Microsoft.FSharp.Collections.FSharpList<string>>(
        ConsoleSvn.executeSvn("list", Microsoft.FSharp.Collections.FSharpList<string>.Cons(ConsoleSvn.quoteArgument(this.baseUri.ToString()), Microsoft.FSharp.Collections.FSharpList<string>.Empty)),
        new LineSplitter(this.Builder));
    }
  }
}
