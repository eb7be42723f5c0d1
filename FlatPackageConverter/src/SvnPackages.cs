/*
 * Queries an svn repository for package sub-paths that have a branch folder for a given version,
 * and runs an action against a package checked out into a scratch folder. filterOutVersionPaths
 * gets a predicate from containsNewVersion, a FolderPresenceCheck over BranchPathBuilder, filters
 * sub-paths in parallel with it, and maps the survivors to branch URIs with BranchUriBuilder.
 * withDownloadedDescriptor resets a TempPackagePath folder, then builds a delayed chain:
 * CheckoutPackage checks out, ApplyDescriptorAction runs the action, and CleanupAndReturn deletes
 * the folder and yields the checkout's string. The nested classes are closure objects that capture
 * what each step needs.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using System;
using System.Diagnostics;
using FSharp.Collections.ParallelSeq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

/// <summary>Functions for dealing with svn packages, getting versions etc.</summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class SvnPackages
{
    #region Functions
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1 })]
    public static bool containsFolder(string folderName, FSharpFunc<Uri, FSharpFunc<string, Uri>> pathCreator, bool failValue, Uri baseUri, string subPath)
    {
      // Listing entries are matched exactly against the name plus a slash, so "1.2" only matches
      // an entry "1.2/".
      string slashedFolderName = folderName + "/";
      // Prints the slashed name on a new line after a "[-->]" prefix before the svn lookup.
      Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("\r\n[-->] %s"), slashedFolderName);
      Common.OperationResult<FSharpList<string>> folders = ConsoleSvn.getSubFolders(pathCreator.Invoke(baseUri).Invoke(subPath));
      // A failed listing returns the caller-chosen failValue rather than false, so a lookup error
      // can count as the folder being present.
      if (folders is Common.OperationResult<FSharpList<string>>.Fail)
        return failValue;
      FSharpList<string> item = ((Common.OperationResult<FSharpList<string>>.Success)folders).item;
      // string.Equals is ordinal and case-sensitive; an empty listing gives false.
      return ListModule.Exists<string>(new SvnPackages.StringEquals(slashedFolderName), item);
    }

    /// <summary>
    /// Builds a one-argument predicate over sub-paths. With failValue true, a sub-path whose
    /// "branches/" listing fails is kept by filterOutVersionPaths.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static FSharpFunc<string, bool> containsNewVersion(string version, Uri baseUri)
    {
      FSharpFunc<Uri, FSharpFunc<string, Uri>> pathCreator = new SvnPackages.BranchPathBuilder();
      bool failValue = true;
      return new SvnPackages.FolderPresenceCheck(version, pathCreator, failValue, baseUri);
    }

    /// <summary>
    /// The action receives the descriptor.json path first and the temp folder path second.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static Common.OperationResult<string> withDownloadedDescriptor(FileSystem.ExistentPath<FileSystem.SlashedPath> path, Uri sourcePath, FSharpFunc<string, FSharpFunc<string, Common.OperationResult<Unit>>> action)
    {
      FileSystem.SlashedPath tempPath = path.item.addStringAndSlash("TempPackagePath");
      FileSystem.FileSystemPath descriptorPath = tempPath.addString("descriptor.json");
      // Removing any earlier temp folder before recreating it gives the checkout an empty target.
      FileSystem.deleteDir(tempPath);
      Directory.CreateDirectory(tempPath.Path);
      Common.OperationResutBuilder builder = Common.ResultBuilder;
      // The checkout's string result flows through ApplyDescriptorAction into CleanupAndReturn,
      // which makes it the chain's final value.
      return builder.Delay<Common.OperationResult<string>>(new SvnPackages.CheckoutPackage(sourcePath, action, tempPath, descriptorPath, builder));
    }

    /// <summary>
    /// For version "2.0" and sub-path "pkg/", the listing of repoUri &lt;+^&gt; "pkg/branches/" is
    /// searched for "2.0/", and a match yields repoUri &lt;+^&gt; "pkg/branches/2.0". Sub-paths are
    /// concatenated as-is, so they need a trailing slash.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static FSharpList<Uri> filterOutVersionPaths(string version, Uri repoUri, FSharpList<string> subPaths)
    {
      FSharpFunc<string, bool> predicate = SvnPackages.containsNewVersion(version, repoUri);
      ParallelQuery<string> parallelQuery = PSeqModule.filter<string>(predicate, subPaths);
      FSharpFunc<string, Uri> mapping = new SvnPackages.BranchUriBuilder(version, repoUri);
      // PLINQ does not guarantee that the resulting list keeps the order of subPaths.
      return PSeqModule.toList<Uri>(PSeqModule.map<string, Uri>(mapping, parallelQuery));
    }
    #endregion

    #region Nested Types
    [Serializable]
    internal class StringEquals : FSharpFunc<string, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public string x;

      internal StringEquals(string x)
      {
        this.x = x;
      }

      public override bool Invoke(string y)
      {
        return string.Equals(x, y);
      }
    }

    [Serializable]
    internal class BranchPathBuilder : OptimizedClosures.FSharpFunc<Uri, string, Uri>
    {
      internal BranchPathBuilder()
      {
      }

      public override Uri Invoke(Uri baseUri, string packageSubPath)
      {
        return Uris.op_LessPlusHatGreater(baseUri, packageSubPath + "branches/");
      }
    }

    [Serializable]
    internal class FolderPresenceCheck : FSharpFunc<string, bool>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public string folderName;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<Uri, FSharpFunc<string, Uri>> pathCreator;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool failValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public Uri baseUri;

      internal FolderPresenceCheck(string folderName, FSharpFunc<Uri, FSharpFunc<string, Uri>> pathCreator, bool failValue, Uri baseUri)
      {
        this.folderName = folderName;
        this.pathCreator = pathCreator;
        this.failValue = failValue;
        this.baseUri = baseUri;
      }

      public override bool Invoke(string subPath)
      {
        return SvnPackages.containsFolder(folderName, pathCreator, failValue, baseUri, subPath);
      }
    }

    [Serializable]
    internal class CleanupAndReturn : FSharpFunc<Unit, Common.OperationResult<string>>
    {
      public FileSystem.SlashedPath tempPath;
      public Common.OperationResutBuilder CleanupBuilder;
      public string result;

      internal CleanupAndReturn(FileSystem.SlashedPath tempPath, Common.OperationResutBuilder builder, string result)
      {
        this.tempPath = tempPath;
        this.CleanupBuilder = builder;
        this.result = result;
      }

      public override Common.OperationResult<string> Invoke(Unit actionResult)
      {
        FileSystem.deleteDir(tempPath);
        return CleanupBuilder.Return<string>(this.result);
      }
    }

    [Serializable]
    internal class ApplyDescriptorAction : FSharpFunc<string, Common.OperationResult<string>>
    {
      public FSharpFunc<string, FSharpFunc<string, Common.OperationResult<Unit>>> action;
      public FileSystem.SlashedPath tempPath;
      public FileSystem.FileSystemPath descriptorPath;
      public Common.OperationResutBuilder ActionBuilder;

      internal ApplyDescriptorAction(FSharpFunc<string, FSharpFunc<string, Common.OperationResult<Unit>>> action, FileSystem.SlashedPath tempPath, FileSystem.FileSystemPath descriptorPath, Common.OperationResutBuilder builder)
      {
        this.action = action;
        this.tempPath = tempPath;
        this.descriptorPath = descriptorPath;
        this.ActionBuilder = builder;
      }

      public override Common.OperationResult<string> Invoke(string checkoutResult)
      {
        return ActionBuilder.Bind<Unit, string>(action.Invoke(descriptorPath.Path).Invoke(tempPath.Path), new SvnPackages.CleanupAndReturn(tempPath, ActionBuilder, checkoutResult));
      }
    }

    [Serializable]
    internal class CheckoutPackage : FSharpFunc<Unit, Common.OperationResult<string>>
    {
      public Uri sourcePath;
      public FSharpFunc<string, FSharpFunc<string, Common.OperationResult<Unit>>> action;
      public FileSystem.SlashedPath tempPath;
      public FileSystem.FileSystemPath descriptorPath;
      public Common.OperationResutBuilder CheckoutBuilder;

      internal CheckoutPackage(Uri sourcePath, FSharpFunc<string, FSharpFunc<string, Common.OperationResult<Unit>>> action, FileSystem.SlashedPath tempPath, FileSystem.FileSystemPath descriptorPath, Common.OperationResutBuilder builder)
      {
        this.sourcePath = sourcePath;
        this.action = action;
        this.tempPath = tempPath;
        this.descriptorPath = descriptorPath;
        this.CheckoutBuilder = builder;
      }

      public override Common.OperationResult<string> Invoke(Unit unitVar)
      {
        return CheckoutBuilder.Bind<string, string>(ConsoleSvn.checkout<FileSystem.SlashedPath>(sourcePath, tempPath), new SvnPackages.ApplyDescriptorAction(action, tempPath, descriptorPath, CheckoutBuilder));
      }
    }

    [Serializable]
    internal class BranchUriBuilder : FSharpFunc<string, Uri>
    {
      public string version;
      public Uri repoUri;

      internal BranchUriBuilder(string version, Uri repoUri)
      {
        this.version = version;
        this.repoUri = repoUri;
      }

      public override Uri Invoke(string subPath)
      {
        return Uris.op_LessPlusHatGreater(repoUri, subPath + "branches/" + version);
      }
    }
    #endregion
}
