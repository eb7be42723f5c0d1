/*
 * Runs bulk version operations on an SVN repository in which each top-level folder is a package,
 * and each package keeps one folder per version under branches. Each public entry point
 * authenticates, lists the package folders, and picks packages by whether their branches listing
 * holds the requested version. It then copies, deletes, rewrites or inspects those version
 * branches, one package at a time. Descriptor edits go through a temporary checkout under a
 * caller-given folder: check out, rewrite descriptor.json with regular expressions, commit, then
 * delete the folder. Failures of single SVN commands are printed as [ERROR] lines and leave the
 * returned summary message unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using FSharp.Collections.ParallelSeq;

public static partial class NewPackagesVersion
{
    /// <summary>
    /// Shared tail for every SVN call here: a Fail prints its text as an [ERROR] line, and a
    /// Success hands its value to successAction. Nothing is thrown or returned, so callers that
    /// must react to failure have to inspect the result themselves, as checkoutSvn does.
    /// </summary>
    internal static void handleSvnOperationResult<T>(FSharpFunc<T, Unit> successAction, Common.OperationResult<T> operationResult)
    {
        if (operationResult.IsFail)
        {
            string item = ((Common.OperationResult<T>.Fail)operationResult).item;
            Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[ERROR] %s"), item);
        }
        else
        {
            // The cast relies on Success being the only other case of OperationResult once IsFail
            // is false.
            successAction.Invoke(((Common.OperationResult<T>.Success)operationResult).item);
        }
    }

    /// <summary>
    /// Copies a server folder as it is now, taking the commit message from the comment file;
    /// success prints the source URI.
    /// </summary>
    internal static void copySvnDir(FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFilePath, Uri sourcePath, Uri destPath)
    {
        Common.OperationResult<string> operationResult = ConsoleSvn.copy(sourcePath, destPath, ConsoleSvn.SvnComment.NewFileComment(commentFilePath));
        NewPackagesVersion.handleSvnOperationResult<string>(FuncConvert.ToFSharpFunc<string, Unit>(delegate(string output)
        {
            Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s - copied"), sourcePath.ToString());
            return null;
        }), operationResult);
    }

    /// <summary>
    /// Same as copySvnDir but copies the source as it stood at the given revision; this is the
    /// variant the version copy uses.
    /// </summary>
    internal static void copyRevisionSvnDir(string revision, FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFilePath, Uri sourcePath, Uri destPath)
    {
        Common.OperationResult<string> operationResult = ConsoleSvn.copyRevision(revision, sourcePath, destPath, ConsoleSvn.SvnComment.NewFileComment(commentFilePath));
        NewPackagesVersion.handleSvnOperationResult<string>(FuncConvert.ToFSharpFunc<string, Unit>(delegate(string output)
        {
            Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s - copied"), sourcePath.ToString());
            return null;
        }), operationResult);
    }

    /// <summary>
    /// Checks out sourcePath into copyPath and reports whether it worked. Errors are already
    /// printed by the shared handler, so the bool only lets the caller skip work on a failed
    /// checkout.
    /// </summary>
    internal static bool checkoutSvn(string copyPath, Uri sourcePath)
    {
        Common.OperationResult<string> operationResult = ConsoleSvn.checkout(sourcePath, new FileSystem.FileSystemPath(copyPath));
        NewPackagesVersion.handleSvnOperationResult<string>(FuncConvert.ToFSharpFunc<string, Unit>(delegate(string output)
        {
            Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s - checkout"), sourcePath.ToString());
            return null;
        }), operationResult);
        return operationResult.IsSuccess;
    }

    /// <summary>
    /// Commits all changes in the working copy at copyPath, using the comment file as the message.
    /// </summary>
    internal static void commitSvn(string copyPath, FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFilePath)
    {
        Common.OperationResult<string> operationResult = ConsoleSvn.commit(copyPath, ConsoleSvn.SvnComment.NewFileComment(commentFilePath));
        NewPackagesVersion.handleSvnOperationResult<string>(FuncConvert.ToFSharpFunc<string, Unit>(delegate(string output)
        {
            Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s - commited"), copyPath);
            return null;
        }), operationResult);
    }

    /// <summary>
    /// Adds a PackageVersion entry in front of every "Name key in the descriptor, but only when the
    /// file has a DependsOn array. A descriptor without one is left untouched and nothing is
    /// printed.
    /// </summary>
    internal static void addDependenciesVersions(string version, string descriptorPath)
    {
        string input = File.ReadAllText(descriptorPath);
        string pattern = "(DependsOn\"\\s*:\\s*\\[)(.*)\\]";
        // Used only as a guard; the groups of this match are not read. Singleline lets .* run
        // across line breaks up to the last closing bracket.
        Match match = Regex.Match(input, pattern, RegexOptions.Singleline);
        if (match.Success)
        {
            // The first "Name" value in the file supplies the package name for the log line; if
            // none is found the line shows an empty name.
            Match match2 = Regex.Match(input, "Name\"\\s*:\\s*\"([^\"]*)\"", RegexOptions.Multiline);
            string packageName;
            if (match2.Success)
            {
                packageName = match2.Groups[1].Value;
            }
            else
            {
                packageName = "";
            }
            // In the replacement, $1 is the whitespace captured before "Name and is used twice, so
            // the new key copies the indentation of the key it precedes. With version 2.1, a run
            // of newline plus four spaces followed by "Name": "A" becomes newline, four spaces,
            // "PackageVersion": "2.1", then the same newline and spaces, then "Name": "A".
            string replacement = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("$1\"PackageVersion\": \"%s\",$1\"Name")).Invoke(version);
            // The pattern matches every "Name in the whole text, the top-level one included, not
            // only those inside DependsOn. When no whitespace precedes the key, $1 is empty and
            // both keys end up on one line.
            string contents = Regex.Replace(input, "(\\s*)\"Name", replacement, RegexOptions.Singleline);
            // UTF8Encoding(true) writes a byte order mark at the start of the file.
            File.WriteAllText(descriptorPath, contents, new UTF8Encoding(true));
            // Runs after the write, so UpdateDate works on the file that already holds the new
            // version entries.
            UpdateDate.updateDate(FuncConvert.ToFSharpFunc<string, bool>(delegate(string x)
            {
                return Common.any<string>(x);
            }), descriptorPath);
            Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[%s] package updated"), packageName);
        }
    }

    /// <summary>
    /// Deletes a local folder tree. It does nothing if the folder is missing, so it is safe to call
    /// before the folder has been created.
    /// </summary>
    internal static void deleteDir(string dirPath)
    {
        DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
        FSharpFunc<DirectoryInfo, Unit> readOnlyClearer = null;
        // The recursive lambda calls itself through the captured variable, which is why that
        // variable is declared as null first. It resets file attributes only; directory attributes
        // are left as they are.
        readOnlyClearer = FuncConvert.ToFSharpFunc<DirectoryInfo, Unit>(delegate(DirectoryInfo directory)
        {
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                readOnlyClearer.Invoke(subDirectory);
            }
            foreach (FileInfo file in directory.GetFiles())
            {
                // Recursive Directory.Delete fails on read-only files, so every file is set to
                // Normal before the delete below.
                file.Attributes = FileAttributes.Normal;
            }
            return null;
        });
        if (dirInfo.Exists)
        {
            readOnlyClearer.Invoke(dirInfo);
            // Runs only after the whole tree has been cleared, because the clearer walks into
            // subfolders first.
            dirInfo.Delete(true);
        }
    }

    /// <summary>
    /// Gives an action a fresh checkout of sourcePath in a fixed temporary folder, then removes
    /// that folder.
    /// </summary>
    internal static void withDownloadedDescriptor(string destPath, Uri sourcePath, FSharpFunc<string, FSharpFunc<string, Unit>> action)
    {
        // The folder name is fixed, so calls that share the same destPath must not overlap. The
        // list iterations that call this run one package after another.
        string tempPath = destPath + "/TempPackagePath";
        string descriptorPath = tempPath + "/descriptor.json";
        // Clears any folder left over from an earlier run, so the checkout starts from an empty
        // folder.
        NewPackagesVersion.deleteDir(tempPath);
        Directory.CreateDirectory(tempPath);
        // The action receives the descriptor path, then the working copy folder, and runs only
        // after a successful checkout. If the action throws, the temporary folder is left behind
        // until the next call clears it.
        if (NewPackagesVersion.checkoutSvn(tempPath, sourcePath))
            action.Invoke(descriptorPath).Invoke(tempPath);
        NewPackagesVersion.deleteDir(tempPath);
    }

    /// <summary>
    /// Checks out one version branch, replaces its PackageVersion entries with the given version
    /// and commits the result with the comment file as the message.
    /// </summary>
    internal static void setVersion(string destPath, string version, FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFilePath, Uri sourcePath)
    {
        FSharpFunc<string, FSharpFunc<string, Unit>> descriptorUpdater = FuncConvert.ToFSharpFunc<string, FSharpFunc<string, Unit>>(delegate(string descriptorPath)
        {
            return FuncConvert.ToFSharpFunc<string, Unit>(delegate(string tempPath)
            {
                // Existing PackageVersion entries are removed before new ones are inserted.
                // Without this step, a rerun for the same version would leave duplicate keys
                // beside every Name. Insertion needs a DependsOn array, and so does the removal.
                if (Regex.IsMatch(File.ReadAllText(descriptorPath), "DependsOn\"\\s*:\\s*\\["))
                    VersionDeleter.removeVersion("PackageVersion", descriptorPath);
                // Has no effect when the descriptor lacks a DependsOn array, which matches the
                // guard on the removal above.
                NewPackagesVersion.addDependenciesVersions(version, descriptorPath);
                // Commits even when nothing was changed; what svn does with an unchanged working
                // copy decides the output.
                NewPackagesVersion.commitSvn(tempPath, commentFilePath);
                return null;
            });
        });
        NewPackagesVersion.withDownloadedDescriptor(destPath, sourcePath, descriptorUpdater);
    }

    /// <summary>
    /// Prints a warning when a PackageVersion value found in a descriptor differs from the expected
    /// version. For example, expected 2.0 and found 1.9 gives "[WARNING] &lt;branch uri&gt;
    /// contains version 1.9". Equal values print nothing.
    /// </summary>
    internal static void checkMatch(string version, string sourcePath, Match versionMatch)
    {
        string foundVersion;
        if (versionMatch.Success)
        {
            foundVersion = versionMatch.Groups[1].Value;
        }
        else
        {
            foundVersion = "";
        }
        // Matches taken from Regex.Matches are always successful, so in practice only the string
        // comparison decides. That comparison is ordinal and case-sensitive.
        if (versionMatch.Success && !string.Equals(foundVersion, version))
        {
            Common.printfn2<string, string>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("[WARNING] %s contains version %s"), sourcePath.ToString(), foundVersion);
        }
    }

    /// <summary>
    /// Checks out one branch and compares every PackageVersion value in its descriptor against the
    /// expected version. Nothing is changed or committed.
    /// </summary>
    internal static void checkVersion(string destPath, string version, Uri sourcePath)
    {
        FSharpFunc<string, FSharpFunc<string, Unit>> versionChecker = FuncConvert.ToFSharpFunc<string, FSharpFunc<string, Unit>>(delegate(string descriptorPath)
        {
            return FuncConvert.ToFSharpFunc<string, Unit>(delegate(string tempPath)
            {
                // Singleline here has no effect on the pattern; each match captures the quoted
                // value after one PackageVersion key.
                IEnumerator<Match> enumerator = Regex.Matches(File.ReadAllText(descriptorPath), "\"PackageVersion\"\\s*:\\s*\"([^\"]*)\"", RegexOptions.Singleline).Cast<Match>().GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Match current = enumerator.Current;
                    NewPackagesVersion.checkMatch(version, sourcePath.ToString(), current);
                }
                return null;
            });
        });
        NewPackagesVersion.withDownloadedDescriptor(destPath, sourcePath, versionChecker);
    }

    /// <summary>
    /// Reports whether the folder built by pathCreator from baseUri and subPath lists a child
    /// folder named folderName. When the listing fails, failValue is returned instead, so the
    /// caller decides how an unreadable folder counts.
    /// </summary>
    internal static bool containsFolder(string folderName, FSharpFunc<Uri, FSharpFunc<string, Uri>> pathCreator, bool failValue, Uri baseUri, string subPath)
    {
        // The listed names are compared with a slash appended, so an entry only counts when it
        // carries that trailing slash. The comparison is exact and case-sensitive: with folderName
        // 1.1, only the entry 1.1/ matches.
        string x = folderName + "/";
        Common.OperationResult<FSharpList<string>> subFolders = ConsoleSvn.getSubFolders(pathCreator.Invoke(baseUri).Invoke(subPath));
        bool value;
        if (subFolders.IsFail)
        {
            value = failValue;
        }
        else
        {
            FSharpList<string> folders = ((Common.OperationResult<FSharpList<string>>.Success)subFolders).item;
            // Returns true on the first equal entry; an empty listing gives false.
            value = ListModule.Exists<string>(FuncConvert.ToFSharpFunc<string, bool>(delegate(string y)
            {
                return string.Equals(x, y);
            }), folders);
        }
        return value;
    }

    /// <summary>
    /// Builds the branches folder URI of a package. Because packageSubPath is placed directly
    /// before "branches/", it is expected to end with a slash, as in PkgA/ giving PkgA/branches/.
    /// </summary>
    internal static Uri createBranchesPath(Uri baseUri, string packageSubPath)
    {
        return Uris.op_LessPlusHatGreater(baseUri, packageSubPath + "branches/");
    }

    /// <summary>
    /// Returns a predicate over package subpaths that tells whether the package's branches folder
    /// holds a version folder. Listing failures count as true, so a package whose branches cannot
    /// be listed is treated as already having the version.
    /// </summary>
    internal static FSharpFunc<string, bool> containsNewVersion(string version, Uri baseUri)
    {
        FSharpFunc<Uri, FSharpFunc<string, Uri>> branchPathCreator = FuncConvert.ToFSharpFunc<Uri, FSharpFunc<string, Uri>>(delegate(Uri packagesUri)
        {
            return FuncConvert.ToFSharpFunc<string, Uri>(delegate(string packageSubPath)
            {
                return NewPackagesVersion.createBranchesPath(packagesUri, packageSubPath);
            });
        });
        return FuncConvert.ToFSharpFunc<string, bool>(delegate(string subPath)
        {
            return NewPackagesVersion.containsFolder(version, branchPathCreator, true, baseUri, subPath);
        });
    }

    /// <summary>
    /// Turns the package subpaths into the URIs of their version branch, keeping only packages
    /// whose branches listing contains the version or could not be read. For example, with repoUri
    /// R and subPath PkgA/ holding branches/1.1/, version 1.1 gives R combined with
    /// PkgA/branches/1.1.
    /// </summary>
    public static FSharpList<Uri> filterOutVersionPaths(string version, Uri repoUri, FSharpList<string> subPaths)
    {
        FSharpFunc<string, bool> contains = NewPackagesVersion.containsNewVersion(version, repoUri);
        // The PSeq filter runs the listing predicate in parallel, one SVN listing per package.
        ParallelQuery<string> versionSubPaths = PSeqModule.filter<string>(contains, subPaths);
        FSharpFunc<string, Uri> versionPathCreator = FuncConvert.ToFSharpFunc<string, Uri>(delegate(string subPath)
        {
            return Uris.op_LessPlusHatGreater(repoUri, subPath + "branches/" + version);
        });
        ParallelQuery<Uri> versionPaths = PSeqModule.map<string, Uri>(versionPathCreator, versionSubPaths);
        return PSeqModule.toList<Uri>(versionPaths);
    }

    /// <summary>
    /// Creates the version branch for each package that lacks it by copying the sourceVersion
    /// branch at the given revision. The credentials are used only for the authenticate call; each
    /// step is bound through Common.ResultBuilder.
    /// </summary>
    public static Common.OperationResult<string> copyPackagesToNewVersionInSvn(Uris.SlashedUri slashedRepoUri, string revision, string version, string user, string password, string sourceVersion, FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFilePath)
    {
        Uri repoUri = slashedRepoUri.item;
        Common.OperationResutBuilder builder = Common.ResultBuilder;
        return builder.Delay<Common.OperationResult<string>>(FuncConvert.ToFSharpFunc<Unit, Common.OperationResult<string>>(delegate(Unit unitVar)
        {
            return builder.Bind<string, string>(ConsoleSvn.authenticate(repoUri, user, password), FuncConvert.ToFSharpFunc<string, Common.OperationResult<string>>(delegate(string authResult)
            {
                return builder.Bind<FSharpList<string>, string>(ConsoleSvn.getSubFolders(repoUri), FuncConvert.ToFSharpFunc<FSharpList<string>, Common.OperationResult<string>>(delegate(FSharpList<string> subFolders)
                {
                    FSharpFunc<string, Tuple<Uri, Uri>> map = FuncConvert.ToFSharpFunc<string, Tuple<Uri, Uri>>(delegate(string subPath)
                    {
                        return new Tuple<Uri, Uri>(Uris.op_LessPlusHatGreater(repoUri, subPath + "branches/" + sourceVersion), Uris.op_LessPlusHatGreater(repoUri, subPath + "branches/" + version));
                    });
                    FSharpFunc<string, bool> contains = NewPackagesVersion.containsNewVersion(version, repoUri);
                    // Keeps only packages where the version folder is not listed. Packages whose
                    // branches listing fails are skipped as well, because such failures count as
                    // containing the version. The kept packages are then paired as source and
                    // destination branch URIs.
                    FSharpList<Tuple<Uri, Uri>> copyPairs = ListModule.Map<string, Tuple<Uri, Uri>>(map, ListModule.Filter<string>(FuncConvert.ToFSharpFunc<string, bool>(delegate(string subPath)
                    {
                        return !contains.Invoke(subPath);
                    }), subFolders));
                    FSharpFunc<Tuple<Uri, Uri>, Unit> copyDir = FuncConvert.ToFSharpFunc<Tuple<Uri, Uri>, Unit>(delegate(Tuple<Uri, Uri> tupledArg)
                    {
                        Uri copySource = tupledArg.Item1;
                        Uri copyDest = tupledArg.Item2;
                        // With subPath PkgA/, sourceVersion 1.0 and version 1.1, this copies
                        // PkgA/branches/1.0 at the revision to PkgA/branches/1.1. A failed copy is
                        // printed and the loop goes on.
                        NewPackagesVersion.copyRevisionSvnDir(revision, commentFilePath, copySource, copyDest);
                        return null;
                    });
                    // Copies run one after another. The returned message is the same whether or
                    // not single copies failed.
                    ListModule.Iterate<Tuple<Uri, Uri>>(copyDir, copyPairs);
                    return builder.Return<string>(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Пакеты %s перенесены в версию %s")).Invoke(sourceVersion).Invoke(version));
                }));
            }));
        }));
    }

    /// <summary>
    /// Writes the version into the descriptors of every package that has that version branch,
    /// committing each package separately.
    /// </summary>
    public static Common.OperationResult<string> setVersionToDependencies(Uris.SlashedUri slashedRepoUri, string copyPath, string version, string user, string password, FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFilePath)
    {
        Uri repoUri = slashedRepoUri.item;
        Common.OperationResutBuilder builder = Common.ResultBuilder;
        return builder.Delay<Common.OperationResult<string>>(FuncConvert.ToFSharpFunc<Unit, Common.OperationResult<string>>(delegate(Unit unitVar)
        {
            return builder.Bind<string, string>(ConsoleSvn.authenticate(repoUri, user, password), FuncConvert.ToFSharpFunc<string, Common.OperationResult<string>>(delegate(string authResult)
            {
                return builder.Bind<FSharpList<string>, string>(ConsoleSvn.getSubFolders(repoUri), FuncConvert.ToFSharpFunc<FSharpList<string>, Common.OperationResult<string>>(delegate(FSharpList<string> subFolders)
                {
                    // Packages whose branches listing cannot be read are included here and then
                    // fail or succeed at checkout.
                    FSharpList<Uri> versionPaths = NewPackagesVersion.filterOutVersionPaths(version, repoUri, subFolders);
                    FSharpFunc<Uri, Unit> action = FuncConvert.ToFSharpFunc<Uri, Unit>(delegate(Uri sourcePath)
                    {
                        NewPackagesVersion.setVersion(copyPath, version, commentFilePath, sourcePath);
                        return null;
                    });
                    // This must stay sequential: every setVersion call reuses the same
                    // TempPackagePath under copyPath, so parallel runs would overwrite each
                    // other's checkout.
                    ListModule.Iterate<Uri>(action, versionPaths);
                    return builder.Return<string>("Проставление версий " + version + " зависимостей завершено");
                }));
            }));
        }));
    }

    /// <summary>
    /// Prints the URI and passes it through, so the deletion target can be logged inline where it
    /// is used as an argument.
    /// </summary>
    internal static Uri printUriDeletion(Uri uri)
    {
        Common.printfn<string>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s"), uri.ToString());
        return uri;
    }

    /// <summary>
    /// Deletes the version branch of every package that has it, on the server, with the comment
    /// file as the message.
    /// </summary>
    public static Common.OperationResult<string> deleteVersion(Uris.SlashedUri slashedRepoUri, string version, string user, string password, FileSystem.ExistentPath<FileSystem.FileSystemPath> commentFile)
    {
        Uri repoUri = slashedRepoUri.item;
        Common.OperationResutBuilder builder = Common.ResultBuilder;
        return builder.Delay<Common.OperationResult<string>>(FuncConvert.ToFSharpFunc<Unit, Common.OperationResult<string>>(delegate(Unit unitVar)
        {
            return builder.Bind<string, string>(ConsoleSvn.authenticate(repoUri, user, password), FuncConvert.ToFSharpFunc<string, Common.OperationResult<string>>(delegate(string authResult)
            {
                return builder.Bind<FSharpList<string>, string>(ConsoleSvn.getSubFolders(repoUri), FuncConvert.ToFSharpFunc<FSharpList<string>, Common.OperationResult<string>>(delegate(FSharpList<string> subFolders)
                {
                    FSharpList<Uri> versionPaths = NewPackagesVersion.filterOutVersionPaths(version, repoUri, subFolders);
                    // One comment value is built once and shared by every delete in the loop.
                    ConsoleSvn.SvnComment comment = ConsoleSvn.SvnComment.NewFileComment(commentFile);
                    FSharpFunc<Uri, Unit> deleteDirectory = FuncConvert.ToFSharpFunc<Uri, Unit>(delegate(Uri dirUri)
                    {
                        // A failed delete is printed as an [ERROR] line; the returned message does
                        // not report it.
                        Common.OperationResult<string> deleteResult = ConsoleSvn.deleteServerDir(comment, NewPackagesVersion.printUriDeletion(dirUri));
                        NewPackagesVersion.handleSvnOperationResult<string>(FuncConvert.ToFSharpFunc<string, Unit>(output => null), deleteResult);
                        return null;
                    });
                    ListModule.Iterate<Uri>(deleteDirectory, versionPaths);
                    return builder.Return<string>(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Версия %s пакета удалена")).Invoke(version));
                }));
            }));
        }));
    }

    /// <summary>
    /// Checks that descriptors carry the expected dependency version. Here packageVersion selects
    /// which branches are checked out, while versionInDescriptor is the value every PackageVersion
    /// entry is compared with. With packageVersion 3.0 and versionInDescriptor 2.5, each 3.0 branch
    /// is read and any entry other than 2.5 is warned about.
    /// </summary>
    public static Common.OperationResult<string> checkVersionExistence(Uris.SlashedUri slashedRepoUri, string versionInDescriptor, string packageVersion, string copyPath, string user, string password)
    {
        Uri repoUri = slashedRepoUri.item;
        Common.OperationResutBuilder builder = Common.ResultBuilder;
        return builder.Delay<Common.OperationResult<string>>(FuncConvert.ToFSharpFunc<Unit, Common.OperationResult<string>>(delegate(Unit unitVar)
        {
            return builder.Bind<string, string>(ConsoleSvn.authenticate(repoUri, user, password), FuncConvert.ToFSharpFunc<string, Common.OperationResult<string>>(delegate(string authResult)
            {
                return builder.Bind<FSharpList<string>, string>(ConsoleSvn.getSubFolders(repoUri), FuncConvert.ToFSharpFunc<FSharpList<string>, Common.OperationResult<string>>(delegate(FSharpList<string> subFolders)
                {
                    FSharpList<Uri> versionPaths = NewPackagesVersion.filterOutVersionPaths(packageVersion, repoUri, subFolders);
                    FSharpFunc<Uri, Unit> action = FuncConvert.ToFSharpFunc<Uri, Unit>(delegate(Uri sourcePath)
                    {
                        NewPackagesVersion.checkVersion(copyPath, versionInDescriptor, sourcePath);
                        return null;
                    });
                    ListModule.Iterate<Uri>(action, versionPaths);
                    return builder.Return<string>(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("Проверка версии %s зависимости, в версии %s пакета завершена")).Invoke(versionInDescriptor).Invoke(packageVersion));
                }));
            }));
        }));
    }

    /// <summary>
    /// Lists the packages whose version branch has no Resources folder, one subpath per line,
    /// inside the returned success message.
    /// </summary>
    public static Common.OperationResult<string> checkNoResourcePackages(Uris.SlashedUri slashedRepoUri, string version, string user, string password)
    {
        Uri repoUri = slashedRepoUri.item;
        Common.OperationResutBuilder builder = Common.ResultBuilder;
        return builder.Delay<Common.OperationResult<string>>(FuncConvert.ToFSharpFunc<Unit, Common.OperationResult<string>>(delegate(Unit unitVar)
        {
            return builder.Bind<string, string>(ConsoleSvn.authenticate(repoUri, user, password), FuncConvert.ToFSharpFunc<string, Common.OperationResult<string>>(delegate(string authResult)
            {
                return builder.Bind<FSharpList<string>, string>(ConsoleSvn.getSubFolders(repoUri), FuncConvert.ToFSharpFunc<FSharpList<string>, Common.OperationResult<string>>(delegate(FSharpList<string> subFolders)
                {
                    // As elsewhere, packages whose branches cannot be listed pass this first
                    // filter.
                    ParallelQuery<string> versionPackages = PSeqModule.filter<string>(NewPackagesVersion.containsNewVersion(version, repoUri), subFolders);
                    FSharpFunc<Uri, FSharpFunc<string, Uri>> versionBranchPathCreator = FuncConvert.ToFSharpFunc<Uri, FSharpFunc<string, Uri>>(delegate(Uri packagesUri)
                    {
                        return FuncConvert.ToFSharpFunc<string, Uri>(delegate(string packageSubPath)
                        {
                            // Points the listing at branches/<version> of the package, the folder
                            // where Resources is looked for.
                            return Uris.op_LessPlusHatGreater(NewPackagesVersion.createBranchesPath(packagesUri, packageSubPath), version);
                        });
                    });
                    FSharpFunc<string, bool> withoutResources = FuncConvert.ToFSharpFunc<string, bool>(delegate(string subPath)
                    {
                        // A failed listing of the version folder counts as having Resources, so
                        // such packages are left out of the report rather than flagged.
                        return !NewPackagesVersion.containsFolder("Resources", versionBranchPathCreator, true, repoUri, subPath);
                    });
                    FSharpList<string> packagesWithoutResources = PSeqModule.toList<string>(PSeqModule.filter<string>(withoutResources, versionPackages));
                    // An empty result gives an empty list after the heading; nothing marks that
                    // case as different.
                    string value = string.Join(Environment.NewLine, packagesWithoutResources);
                    return builder.Return<string>(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Packages without resources:\n %s")).Invoke(value));
                }));
            }));
        }));
    }
}
