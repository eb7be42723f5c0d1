/*
 * Runs the program's operations end to end through Svn.Main, which takes command-line arguments
 * and returns the printed output as a string. Each operation runs against a temporary working copy
 * or repository built by the Svn helpers. Each test checks both the files or repository contents
 * the operation leaves behind and the lines it prints, including the parser's error lines.
 */
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Each operation of the usage text, started through Main.</summary>
    public class ProgramTests
    {
        /// <summary>
        /// Each call builds a new temporary folder holding PkgA's trunk descriptor, so the tests
        /// share no files.
        /// </summary>
        private static string WorkingCopy()
        {
            // An empty .svn folder beside the package: reading it as a package would throw.
            return Svn.Write(Svn.TempDir(), (".svn/", null), ("PkgA/trunk/descriptor.json", Svn.Descriptor("PkgA")));
        }

        [Fact]
        public void DeleteVersionsRemovesEveryPackageVersionLine()
        {
            string wc = WorkingCopy();

            Svn.Main("deleteVersions", "--copyPath=" + wc);

            // The 8-space line is removed before the 4-space one because the 4-space pattern also
            // matches inside the 8-space line, so the reverse order would leave four stray spaces
            // behind.
            string expected = Svn.Descriptor("PkgA").Replace("        \"PackageVersion\": \"7.8\",\n", "").Replace("    \"PackageVersion\": \"7.8\",\n", "");
            Assert.Equal(expected, File.ReadAllText(Path.Combine(wc, "PkgA/trunk/descriptor.json")));
        }

        [Fact]
        public void UpdateDateRaisesTheModifiedDate()
        {
            string wc = WorkingCopy();

            Svn.Main("updateDate", "--copyPath=" + wc);

            // The operation raises the descriptor's modified value by one, from 1522657730000 to
            // 1522657730001, and leaves every other character as it was.
            Assert.Equal(Svn.Descriptor("PkgA").Replace("1522657730000", "1522657730001"), File.ReadAllText(Path.Combine(wc, "PkgA/trunk/descriptor.json")));
        }

        private static string VersionRepository()
        {
            // PkgA has a 1.0 branch and PkgB only a 2.0 branch, so a request for version 1.0
            // matches PkgA alone.
            return Svn.Repository(("PkgA/branches/1.0/descriptor.json", Svn.Descriptor("PkgA")), ("PkgB/branches/2.0/descriptor.json", Svn.Descriptor("PkgB")));
        }

        /// <summary>Runs a download operation for version 1.0 and checks what both download.</summary>
        private static string Download(string operation)
        {
            // Points at a packages subfolder that this helper does not create, so the operation
            // must create it itself.
            string copyPath = Path.Combine(Svn.TempDir(), "packages");
            string output = Svn.Main(operation, "--repositoryUri=" + VersionRepository(), "--user=u", "--password=p", "--version=1.0", "--copyPath=" + copyPath);
            Assert.Equal(Svn.Descriptor("PkgA"), File.ReadAllText(Path.Combine(copyPath, "PkgA/descriptor.json")));
            Assert.False(Directory.Exists(Path.Combine(copyPath, "PkgB")));
            // The output holds an svn E170000 error line yet still ends with the completion line
            // for version 1.0.
            Assert.Contains("[ERROR]: svn: E170000", output);
            Assert.EndsWith("Выкачана версия пакетов 1.0\n", output);
            return copyPath;
        }

        [Fact]
        public void CheckoutPackagesVersionChecksOutEachPackageHavingTheVersion()
        {
            // A checkout keeps PkgA's .svn folder, while the export test below expects none.
            Assert.True(Directory.Exists(Path.Combine(Download("checkoutPackagesVersion"), "PkgA/.svn")));
        }

        [Fact]
        public void ExportPackagesVersionExportsWithoutSvnFolder()
        {
            Assert.False(Directory.Exists(Path.Combine(Download("exportPackagesVersion"), "PkgA/.svn")));
        }

        [Fact]
        public void SetPackagesStaticVersionCommitsTheVersionIntoEachDescriptor()
        {
            string repo = VersionRepository();
            string copyPath = Svn.TempDir();

            string output = Svn.Main("setPackagesStaticVersion", "--repositoryUri=" + repo, "--user=u", "--password=p", "--version=1.0", "--copyPath=" + copyPath);

            // Descriptor("PkgA", "1.0", "1.0") is the descriptor with the version written in, and
            // the commit also raises its modified value by one, as updateDate does.
            string expected = Svn.Descriptor("PkgA", "1.0", "1.0").Replace("1522657730000", "1522657730001");
            Assert.Equal(expected, Svn.Run("svn", "cat", repo + "PkgA/branches/1.0/descriptor.json"));
            // PkgB has no 1.0 branch, so its descriptor must stay as it was.
            Assert.Equal(Svn.Descriptor("PkgB"), Svn.Run("svn", "cat", repo + "PkgB/branches/2.0/descriptor.json"));
            Assert.Contains("Проставление версии 1.0 зависимостям", Svn.Run("svn", "log", "-l1", repo));
            // The temporary checkout made under copyPath is removed once the commit is done.
            Assert.False(Directory.Exists(Path.Combine(copyPath, "TempPackagePath")));
            Assert.EndsWith("Проставление версий 1.0 зависимостей завершено\n", output);
        }

        [Fact]
        public void ParserErrorsArePrintedAsOneErrorLine()
        {
            // These are three parser failures: no operation at all, an unknown operation whose
            // message lists the supported ones, and a misspelled --copy in place of the required
            // --copyPath.
            Assert.Equal("[ERROR] Не указана операция\n", Svn.Main());
            string unknown = Svn.Main("convert", "--copyPath=x");
            // Unlike the other two messages, this one has a \r\n right after the prefix.
            Assert.StartsWith("[ERROR] \r\nОперация [convert] не поддерживается, доступные операции:", unknown);
            Assert.Contains("setPackagesStaticVersion", unknown);
            Assert.Equal("[ERROR] Параметр [--copyPath] не задан\n", Svn.Main("updateDate", "--copy=x"));
        }
    }
}
