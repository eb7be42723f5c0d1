/*
 * Runs the version jobs of NewPackagesVersion and SvnPackages against throwaway svn repositories
 * built by Svn.Repository. It then checks the returned OperationResult, the repository listings,
 * the svn log and the console output. Each test builds its own repository, so no state carries
 * over between tests. The last test points every job at a missing repository and expects the same
 * connection error from each one.
 */
using System;
using System.IO;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Tests
{
    /// <summary>The version jobs of NewPackagesVersion and SvnPackages, on repositories the tests make.</summary>
    public class NewPackagesVersionTests
    {
        /// <summary>
        /// PkgA has branch 1.0 with a descriptor whose package version is "7.8" and dependency
        /// version "7.9", plus a Resources folder. PkgB has branches 1.0 and 2.0, and PkgC has only
        /// 2.0. All of it arrives in one commit, revision 1.
        /// </summary>
        private static string Repository()
        {
            return Svn.Repository(
                ("PkgA/branches/1.0/descriptor.json", Svn.Descriptor("PkgA", "7.8", "7.9")),
                ("PkgA/branches/1.0/Resources/", null),
                ("PkgB/branches/1.0/descriptor.json", Svn.Descriptor("PkgB")),
                ("PkgB/branches/2.0/own.txt", "own"),
                ("PkgC/branches/2.0/descriptor.json", Svn.Descriptor("PkgC")));
        }

        private static Uris.SlashedUri Slashed(string uri)
        {
            // The jobs append package names to this URI, so it needs the trailing slash.
            return Uris.ensureTrailingEndSlash(new Uri(uri));
        }

        private static string Success(Common.OperationResult<string> result)
        {
            // On failure the Fail text becomes the assertion message, so a failing job shows svn's
            // own error.
            Assert.True(result.IsSuccess, result.IsFail ? ((Common.OperationResult<string>.Fail)result).Item : null);
            return ((Common.OperationResult<string>.Success)result).Item;
        }

        [Fact]
        public void CopyPackagesToNewVersionCopiesTheRevisionWhereTheVersionIsMissing()
        {
            string repo = Repository();
            // This mkdir makes revision 2; the job copies revision "1", so Later must not show up
            // in the 2.0 copy.
            Svn.Run("svn", "mkdir", repo + "PkgA/branches/1.0/Later", "-m", Svn.Message);

            string result = Success(NewPackagesVersion.copyPackagesToNewVersionInSvn(Slashed(repo), "1", "2.0", "u", "p", "1.0", Svn.CommentFile()));

            Assert.Equal("Пакеты 1.0 перенесены в версию 2.0", result);
            // PkgA had no 2.0 branch and gets the 1.0 content as of revision 1. PkgB already had
            // 2.0, and it still holds only own.txt.
            Assert.Equal(new[] { "Resources/", "descriptor.json" }, Svn.List(repo + "PkgA/branches/2.0"));
            Assert.Equal(new[] { "own.txt" }, Svn.List(repo + "PkgB/branches/2.0"));
            // The text of the comment file becomes the commit message.
            Assert.Contains(Svn.Message, Svn.Run("svn", "log", "-l1", repo));
        }

        [Fact]
        public void DeleteVersionDeletesTheVersionBranches()
        {
            string repo = Repository();

            string output = Svn.Output(() => Assert.Equal("Версия 1.0 пакета удалена", Success(NewPackagesVersion.deleteVersion(Slashed(repo), "1.0", "u", "p", Svn.CommentFile()))));

            // Only branches named 1.0 go: PkgA keeps an empty branches folder and PkgB keeps 2.0.
            Assert.Empty(Svn.List(repo + "PkgA/branches"));
            Assert.Equal(new[] { "2.0/" }, Svn.List(repo + "PkgB/branches"));
            // Each deleted URL is printed on its own line.
            Assert.Contains(repo + "PkgA/branches/1.0\n", output);
        }

        [Fact]
        public void CheckVersionExistenceWarnsOfEachDifferingVersion()
        {
            string copyPath = Path.Combine(Svn.TempDir(), "copy path");
            string repo = Repository();
            // NotFlat has no branches folder, so checking it gives an svn error, which is printed
            // while the run goes on.
            Svn.Run("svn", "mkdir", repo + "NotFlat", "-m", Svn.Message);

            string output = Svn.Output(() => Success(NewPackagesVersion.checkVersionExistence(Slashed(repo), "7.8", "1.0", copyPath, "u", "p")));

            string warning = Assert.Single(output.Split('\n'), line => line.StartsWith("[WARNING]"));
            // PkgA's descriptor holds "7.9" as its dependency version, so it is the one warning,
            // while PkgB's descriptor matches "7.8".
            Assert.EndsWith("PkgA/branches/1.0 contains version 7.9", warning);
            Assert.Contains("[ERROR] svn: E170000: URL '" + repo + "NotFlat/branches/1.0' doesn't exist", output);
            // The temporary checkout folder is removed after the check.
            Assert.False(Directory.Exists(Path.Combine(copyPath, "TempPackagePath")));
        }

        [Fact]
        public void CheckNoResourcePackagesListsTheVersionBranchesWithoutResources()
        {
            // Only PkgB/ is listed, since PkgA's 1.0 branch has Resources/. The password must
            // never appear on an svn command line, even though info calls are made.
            string commands = Svn.CommandLines(() => Assert.Equal("Packages without resources:\n PkgB/", Success(NewPackagesVersion.checkNoResourcePackages(Slashed(Repository()), "1.0", "u", "pass-7431"))));

            Assert.Contains("info", commands);
            Assert.DoesNotContain("pass-7431", commands);
        }

        [Fact]
        public void SvnPackagesWorkOnTheDescriptorsOfTheVersion()
        {
            string repo = Repository();
            string folder = Svn.TempDir();
            string read = null;
            // The action receives the downloaded descriptor path and a temp path, and records the
            // descriptor text for the assertion below.
            FSharpFunc<string, FSharpFunc<string, Common.OperationResult<Unit>>> action = FuncConvert.FromFunc<string, string, Common.OperationResult<Unit>>((descriptor, tempPath) =>
            {
                read = File.ReadAllText(descriptor);
                return Common.ResultBuilder.Zero();
            });

            // Checks out PkgB's 1.0 branch under folder, runs the action on its descriptor and
            // returns svn's checkout output.
            var result = SvnPackages.withDownloadedDescriptor(FileSystem.ExistentPath<FileSystem.SlashedPath>.NewExistentPath(FileSystem.ensureTrailingEndSlash(folder)), new Uri(repo + "PkgB/branches/1.0"), action);

            Assert.Contains("Checked out revision 1", Success(result));
            Assert.Equal(Svn.Descriptor("PkgB"), read);
            Assert.False(Directory.Exists(Path.Combine(folder, "TempPackagePath")));
            var paths = SvnPackages.filterOutVersionPaths("2.0", new Uri(repo), ListModule.OfArray(new[] { "PkgA/", "PkgB/", "PkgC/" }));
            // PkgA has no 2.0 branch and drops out. The result is sorted before comparing, so the
            // list order is not part of the check.
            Assert.Equal(new[] { repo + "PkgB/branches/2.0", repo + "PkgC/branches/2.0" }, ListModule.Sort(ListModule.Map(FuncConvert.FromFunc<Uri, string>(uri => uri.ToString()), paths)));
        }

        [Fact]
        public void AWrongRepositoryEndsEachJobInTheAuthenticateFailure()
        {
            // A file URI under a fresh empty folder, so no repository answers there.
            string repo = new Uri(Path.Combine(Svn.TempDir(), "missing")).AbsoluteUri + "/";
            string copyPath = Path.Combine(Svn.TempDir(), "co");
            var failures = new[]
            {
                NewPackagesVersion.copyPackagesToNewVersionInSvn(Slashed(repo), "1", "2.0", "u", "p", "1.0", Svn.CommentFile()),
                NewPackagesVersion.setVersionToDependencies(Slashed(repo), copyPath, "1.0", "u", "p", Svn.CommentFile()),
                NewPackagesVersion.deleteVersion(Slashed(repo), "1.0", "u", "p", Svn.CommentFile()),
                NewPackagesVersion.checkVersionExistence(Slashed(repo), "7.8", "1.0", copyPath, "u", "p"),
                NewPackagesVersion.checkNoResourcePackages(Slashed(repo), "1.0", "u", "p"),
                FSharpFunc<Uri, string>.InvokeFast(PackagesVersion.exportPackagesVersion, new Uri(repo), copyPath, "1.0", "u", "p"),
            };

            foreach (var failure in failures)
                Assert.StartsWith("svn: E170013: Unable to connect to a repository at URL", ((Common.OperationResult<string>.Fail)failure).Item);
            // No failing job leaves a checkout folder behind.
            Assert.False(Directory.Exists(copyPath));
            // Through Main, the same error reaches the console with an [ERROR] prefix.
            Assert.StartsWith("[ERROR] svn: E170013", Svn.Main("checkoutPackagesVersion", "--repositoryUri=" + repo, "--user=u", "--password=p", "--version=1.0", "--copyPath=" + copyPath));
        }
    }
}
