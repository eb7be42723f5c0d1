/*
 * Downloads one version of each package sub-folder of a repository into a local folder, using
 * ConsoleSvn.checkout or ConsoleSvn.export as the per-folder download action.
 * downloadPackagesVersion adds trailing slashes to the repository URI and the destination, then
 * gives Common.ResultBuilder a chain of closures: AuthenticatingStep, then SubFoldersBinder, then
 * VersionFolderDownloader. Each closure receives the shared state through its constructor and
 * passes it on to the next. VersionFolderDownloader turns each sub-folder into a branch URI and a
 * target path, downloads it, and prints any Fail. It then returns a message naming the version.
 * The public checkoutPackagesVersion and exportPackagesVersion values are this routine with the
 * action fixed, and PackageHolders builds them once.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class PackagesVersion
{
  /// <summary>
  /// Only the Fail case prints, as "[ERROR]: " followed by its message through Common.printfn.
  /// Every other OperationResult case returns without output, so successful downloads print nothing
  /// here.
  /// </summary>
  internal static void printFailedResult(Common.OperationResult<string> result)
  {
    if (!(result is Common.OperationResult<string>.Fail))
      return;

    var errStr = ((Common.OperationResult<string>.Fail) result).item;
    Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[ERROR]: %s"), errStr);
  }

  /// <summary>
  /// The URI goes through NewPackagesVersion.printUriDeletion, and that call's return value becomes
  /// the tuple's first item. destPath passes through untouched. The generic T lets the pair carry
  /// any path type; UriPrinter uses it with ExistentPath.
  /// </summary>
  internal static Tuple<Uri, T> printUriDeletion<T>(Uri uri, T destPath)
  {
    return new Tuple<Uri, T>(NewPackagesVersion.printUriDeletion(uri), destPath);
  }

  /// <summary>
  /// A "/" is appended only when the string doesn't already end with one: "pkg" gives "pkg/", and
  /// "pkg/" stays as is. Only the forward slash is checked, so "pkg\" becomes "pkg\/".
  /// </summary>
  internal static string ensureTrailingEndSlash(string copyPath)
  {
    return copyPath.EndsWith("/") ? copyPath : (copyPath + "/");
  }

  /// <summary>
  /// Runs the whole download for one version: authenticate with user and password, list the
  /// repository's sub-folders, then fetch each sub-folder's branch named version. downloadFn is
  /// curried: it takes the source URI first, then the target path. It is the only thing that
  /// differs between checkout and export.
  /// </summary>
  [CompilationArgumentCounts(new int[] {1, 1, 1, 1, 1, 1})]
  internal static Common.OperationResult<string> downloadPackagesVersion(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn, Uri repositoryUri, string copyPath, string version, string user, string password)
  {
    // Uris.ensureTrailingEndSlash returns a wrapper whose item is the adjusted Uri. From here on
    // that Uri, not repositoryUri, is used for authentication, listing and branch URIs.
    var repoUri = Uris.ensureTrailingEndSlash(repositoryUri).item;

    // destPath is a SlashedPath; BranchTargetMapper extends it per sub-folder with addString.
    var destPath = FileSystem.ensureTrailingEndSlash(copyPath);
    var op = Common.ResultBuilder;

    // Every argument the later steps need goes into one AuthenticatingStep closure. The nested
    // closures get their state only through their constructors.
    return op.Delay<Common.OperationResult<string>>(new PackagesVersion.AuthenticatingStep(downloadFn, version, user, password, repoUri, destPath, op));
  }

  /// <summary>
  /// Curried in the order repositoryUri, copyPath, version, user, password. PackageHolders builds
  /// the shared function once, with ConsoleSvn.checkout as the download action.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  public static FSharpFunc<Uri, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Common.OperationResult<string>>>>>> checkoutPackagesVersion
  {
    get
    {
      return Internals.PackageHolders.CheckoutFunction;
    }
  }

  /// <summary>
  /// Same argument order as checkoutPackagesVersion; the only difference is that the shared
  /// function downloads with ConsoleSvn.export.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Value)]
  public static FSharpFunc<Uri, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Common.OperationResult<string>>>>>> exportPackagesVersion
  {
    get
    {
      return Internals.PackageHolders.ExportFunction;
    }
  }

  /// <summary>
  /// Maps a sub-folder name to its branch source and its local target. With subPath "pkgA/" and
  /// version "7.1", the text passed to Uris.op_LessPlusHatGreater is "pkgA/branches/7.1", and the
  /// target is destPath.addString("pkgA/"). The name is joined by plain concatenation, so
  /// "branches/" starts a new segment only when subPath ends in a slash; "pkgA" would give
  /// "pkgAbranches/7.1".
  /// </summary>
  [Serializable]
  internal class BranchTargetMapper : FSharpFunc<string, Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>>
  {
    public string version;
    public Uri repoUri;
    public FileSystem.SlashedPath destPath;

    internal BranchTargetMapper(string version, Uri repoUri, FileSystem.SlashedPath destPath)
    {
      this.version = version;
      this.repoUri = repoUri;
      this.destPath = destPath;
    }

    public override Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>> Invoke(string subPath)
    {
      return new Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>(Uris.op_LessPlusHatGreater(this.repoUri, subPath + "branches/" + this.version), FileSystem.ExistentPath<FileSystem.FileSystemPath>.NewExistentPath(this.destPath.addString(subPath)));
    }
  }

  /// <summary>
  /// Wraps printUriDeletion as a function over the (URI, target) pair so it can be the first stage
  /// of DownloadPipeline.
  /// </summary>
  [Serializable]
  internal class UriPrinter : FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>>
  {
    internal UriPrinter()
    {
    }

    public override Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>> Invoke(Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>> tupledArg)
    {
      return PackagesVersion.printUriDeletion<FileSystem.ExistentPath<FileSystem.FileSystemPath>>(tupledArg.Item1, tupledArg.Item2);
    }
  }

  /// <summary>
  /// Adapts the curried downloadFn to a single (URI, target) tuple by handing both items to it
  /// through Common.uncurry2. This lets it serve as DownloadPipeline's second stage.
  /// </summary>
  [Serializable]
  internal class DownloadUncurrier : FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> f;

    internal DownloadUncurrier(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> f)
    {
      this.f = f;
    }

    public override Common.OperationResult<string> Invoke(Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>> tupledArg)
    {
      return Common.uncurry2<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>(this.f, tupledArg.Item1, tupledArg.Item2);
    }
  }

  /// <summary>
  /// Composes two stages: f runs first and g receives f's output. Here the pair returned by
  /// printUriDeletion is what gets downloaded.
  /// </summary>
  [Serializable]
  internal class DownloadPipeline : FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>> f;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>> g;

    internal DownloadPipeline(FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>> f, FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>> g)
    {
      this.f = f;
      this.g = g;
    }

    public override Common.OperationResult<string> Invoke(Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>> x)
    {
      return this.g.Invoke(this.f.Invoke(x));
    }
  }

  /// <summary>
  /// Adapts printFailedResult to a function returning Unit so it can be the last stage of
  /// DownloadAndPrint.
  /// </summary>
  [Serializable]
  internal class FailedResultPrinter : FSharpFunc<Common.OperationResult<string>, Unit>
  {
    internal FailedResultPrinter()
    {
    }

    public override Unit Invoke(Common.OperationResult<string> result)
    {
      PackagesVersion.printFailedResult(result);
      // .NET represents F# unit as null, so null is the value to return.
      return null;
    }
  }

  /// <summary>
  /// Runs the download stage f and passes its result to g, the failure printer. The result is
  /// reported and then dropped.
  /// </summary>
  [Serializable]
  internal class DownloadAndPrint : FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Unit>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>> f;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Common.OperationResult<string>, Unit> g;

    internal DownloadAndPrint(FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>> f, FSharpFunc<Common.OperationResult<string>, Unit> g)
    {
      this.f = f;
      this.g = g;
    }

    public override Unit Invoke(Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>> x)
    {
      return this.g.Invoke(this.f.Invoke(x));
    }
  }

  /// <summary>
  /// Last step of the chain. It receives the sub-folder list and holds the same state as the
  /// earlier steps, plus the builder for the closing Return.
  /// </summary>
  [Serializable]
  internal class VersionFolderDownloader : FSharpFunc<FSharpList<string>, Common.OperationResult<string>>
  {
    public FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn;
    public string version;
    public Uri repoUri;
    public FileSystem.SlashedPath destPath;
    public Common.OperationResutBuilder Builder;

    internal VersionFolderDownloader(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn, string version, Uri repoUri, FileSystem.SlashedPath destPath, Common.OperationResutBuilder builder)
    {
      this.downloadFn = downloadFn;
      this.version = version;
      this.repoUri = repoUri;
      this.destPath = destPath;
      this.Builder = builder;
    }

    public override Common.OperationResult<string> Invoke(FSharpList<string> subDirList)
    {
      // Each name becomes a (branch URI, target path) pair, and the list keeps the sub-folder
      // order. An empty list means no downloads, but the success message below is still returned.
      var pathUriAndCopyPathList = ListModule.Map<string, Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>>(new PackagesVersion.BranchTargetMapper(this.version, this.repoUri, this.destPath), subDirList);

      // For each pair, printUriDeletion runs on the URI first. downloadFn is then called with the
      // URI it returned and the target path.
      FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Common.OperationResult<string>> f1 = new PackagesVersion.DownloadPipeline(new PackagesVersion.UriPrinter(), new PackagesVersion.DownloadUncurrier(this.downloadFn));

      FSharpFunc<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>, Unit> action = new PackagesVersion.DownloadAndPrint(f1, new PackagesVersion.FailedResultPrinter());
      // Iterate works through the pairs in order. A Fail from one download is only printed: it
      // doesn't stop the remaining sub-folders and doesn't change the returned result.
      ListModule.Iterate<Tuple<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>>>(action, pathUriAndCopyPathList);
      // Reached once every pair has been attempted; the message names the version.
      return this.Builder.Return<string>("Выкачана версия пакетов " + this.version);
    }
  }

  /// <summary>
  /// Second step of the chain. Its argument is the value from authentication, which it doesn't use.
  /// </summary>
  [Serializable]
  internal class SubFoldersBinder : FSharpFunc<string, Common.OperationResult<string>>
  {
    public FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn;
    public string version;
    public Uri repoUri;
    public FileSystem.SlashedPath destPath;
    public Common.OperationResutBuilder Builder;

    internal SubFoldersBinder(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn, string version, Uri repoUri, FileSystem.SlashedPath destPath, Common.OperationResutBuilder builder)
    {
      this.downloadFn = downloadFn;
      this.version = version;
      this.repoUri = repoUri;
      this.destPath = destPath;
      this.Builder = builder;
    }

    /// <summary>
    /// Binds the result of ConsoleSvn.getSubFolders on the normalized repoUri to
    /// VersionFolderDownloader. The listing therefore comes after authentication, and its list
    /// feeds the per-folder downloads.
    /// </summary>
    public override Common.OperationResult<string> Invoke(string authResult)
    {
      return this.Builder.Bind<FSharpList<string>, string>(ConsoleSvn.getSubFolders(this.repoUri), new PackagesVersion.VersionFolderDownloader(this.downloadFn, this.version, this.repoUri, this.destPath, this.Builder));
    }
  }

  /// <summary>
  /// First step of the chain, given to the builder's Delay. It holds all the arguments, including
  /// the credentials, which only this step uses.
  /// </summary>
  [Serializable]
  internal class AuthenticatingStep : FSharpFunc<Unit, Common.OperationResult<string>>
  {
    public FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn;
    public string version;
    public string user;
    public string password;
    public Uri repoUri;
    public FileSystem.SlashedPath destPath;
    public Common.OperationResutBuilder Builder;

    internal AuthenticatingStep(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn, string version, string user, string password, Uri repoUri, FileSystem.SlashedPath destPath, Common.OperationResutBuilder builder)
    {
      this.downloadFn = downloadFn;
      this.version = version;
      this.user = user;
      this.password = password;
      this.repoUri = repoUri;
      this.destPath = destPath;
      this.Builder = builder;
    }

    /// <summary>
    /// Authenticates against repoUri with user and password, then binds the outcome to
    /// SubFoldersBinder. This Bind is what puts authentication before listing.
    /// </summary>
    public override Common.OperationResult<string> Invoke(Unit unitVar)
    {
      return this.Builder.Bind<string, string>(ConsoleSvn.authenticate(this.repoUri, this.user, this.password), new PackagesVersion.SubFoldersBinder(this.downloadFn, this.version, this.repoUri, this.destPath, this.Builder));
    }
  }

  /// <summary>
  /// Download action for the checkout function: ConsoleSvn.checkout is called with the branch URI
  /// and the target path. Its OptimizedClosures two-argument base lets it be invoked directly when
  /// both arguments arrive together.
  /// </summary>
  [Serializable]
  internal class CheckoutAction : OptimizedClosures.FSharpFunc<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>
  {
    internal CheckoutAction()
    {
    }

    public override Common.OperationResult<string> Invoke(Uri pathUri, FileSystem.ExistentPath<FileSystem.FileSystemPath> copyPath)
    {
      return ConsoleSvn.checkout<FileSystem.ExistentPath<FileSystem.FileSystemPath>>(pathUri, copyPath);
    }
  }

  /// <summary>
  /// Five-argument closure behind checkoutPackagesVersion. It forwards its arguments unchanged to
  /// downloadPackagesVersion, together with its fixed downloadFn. The OptimizedClosures base lets
  /// callers apply the arguments one at a time or all at once.
  /// </summary>
  [Serializable]
  internal class DownloadPackagesClosure : OptimizedClosures.FSharpFunc<Uri, string, string, string, string, Common.OperationResult<string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn;

    internal DownloadPackagesClosure(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn)
    {
      this.downloadFn = downloadFn;
    }

    public override Common.OperationResult<string> Invoke(Uri repositoryUri, string copyPath, string version, string user, string password)
    {
      return PackagesVersion.downloadPackagesVersion(this.downloadFn, repositoryUri, copyPath, version, user, password);
    }
  }

  /// <summary>
  /// Identical to CheckoutAction except that it calls ConsoleSvn.export. This choice is the only
  /// thing separating the export function from the checkout function.
  /// </summary>
  [Serializable]
  internal class ExportAction : OptimizedClosures.FSharpFunc<Uri, FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>
  {
    internal ExportAction()
    {
    }

    public override Common.OperationResult<string> Invoke(Uri pathUri, FileSystem.ExistentPath<FileSystem.FileSystemPath> copyPath)
    {
      return ConsoleSvn.export<FileSystem.ExistentPath<FileSystem.FileSystemPath>>(pathUri, copyPath);
    }
  }

  /// <summary>
  /// Same forwarding as DownloadPackagesClosure, built with ExportAction for exportPackagesVersion.
  /// </summary>
  [Serializable]
  internal class DownloadPackagesFunction : OptimizedClosures.FSharpFunc<Uri, string, string, string, string, Common.OperationResult<string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn;

    internal DownloadPackagesFunction(FSharpFunc<Uri, FSharpFunc<FileSystem.ExistentPath<FileSystem.FileSystemPath>, Common.OperationResult<string>>> downloadFn)
    {
      this.downloadFn = downloadFn;
    }

    public override Common.OperationResult<string> Invoke(Uri repositoryUri, string copyPath, string version, string user, string password)
    {
      return PackagesVersion.downloadPackagesVersion(this.downloadFn, repositoryUri, copyPath, version, user, password);
    }
  }
}

namespace Internals
{
  /// <summary>
  /// Holds the two shared curried functions. They keep only their download action, and each call
  /// builds its own closures in downloadPackagesVersion, so reusing them across calls carries no
  /// state over.
  /// </summary>
  internal static class PackageHolders
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<Uri, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Common.OperationResult<string>>>>>> CheckoutFunction;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<Uri, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, Common.OperationResult<string>>>>>> ExportFunction;

    /// <summary>
    /// The static constructor runs before either field is first read, so both properties see fully
    /// built functions.
    /// </summary>
    static PackageHolders()
    {
      CheckoutFunction = new PackagesVersion.DownloadPackagesClosure(new PackagesVersion.CheckoutAction());
      ExportFunction = new PackagesVersion.DownloadPackagesFunction(new PackagesVersion.ExportAction());
    }
  }
}
