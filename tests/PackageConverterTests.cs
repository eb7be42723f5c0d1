/*
 * Checks PackageConverter.convert and the two executeSvn helpers against throwaway repositories
 * made by Svn.Repository. The checks cover the resulting layout, the commit message, the console
 * output and the svn command lines.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Tests
{
    public class PackageConverterTests
    {
        [Fact]
        public void ConvertMakesEveryPackageFlat()
        {
            // Flat already has trunk, branches and tags, while Plain keeps its descriptor at the
            // top level, so convert must move it under trunk.
            string repo = Svn.Repository(("Flat/trunk/descriptor.json", "{}"), ("Flat/branches/", null), ("Flat/tags/", null), ("Plain/descriptor.json", "{}"));
            // Credentials is static shared state and is set before convert runs.
            PackageConverter.Credentials = Tuple.Create("u", "pass-7431");
            Common.OperationResult<string> result = null;
            string output = null;

            // The calls are nested so that the command lines and the console output of one run are
            // captured together; the URI is passed without its trailing slash.
            string commands = Svn.CommandLines(() => output = Svn.Output(() => result = PackageConverter.convert(ListModule.OfArray(new[] { repo.TrimEnd('/') }))));

            Assert.Equal("Конвертирование завершено", ((Common.OperationResult<string>.Success)result).Item);
            Assert.Equal(new[] { "branches/", "tags/", "trunk/" }, Svn.List(repo + "Plain"));
            Assert.Equal(new[] { "descriptor.json" }, Svn.List(repo + "Plain/trunk"));
            Assert.Equal(new[] { "Flat/", "Plain/" }, Svn.List(repo));
            Assert.Equal(new[] { "descriptor.json" }, Svn.List(repo + "Flat/trunk"));
            Assert.Contains("[" + repo + "Flat/] - Уже плоский", output);
            Assert.Contains("Перевод на плоскую структуру", Svn.Run("svn", "log", "-l1", repo));
            Assert.Contains("--username", commands);
            Assert.DoesNotContain("pass-7431", commands);
        }

        [Fact]
        public void BothExecuteSvnReadALongErrorOutputToTheEnd()
        {
            string repo = Svn.Repository(("Pkg/", null));
            // With 1,500 missing targets, svn writes a long error output. svn blocks once the
            // stderr pipe is full, so executeSvn must keep reading it until the end.
            var missing = ListModule.OfSeq(Enumerable.Range(0, 1500).Select(i => repo + "missing" + i));

            foreach (var run in new Func<Common.OperationResult<string>>[] { () => ConsoleSvn.executeSvn("info", missing), () => PackageConverter.executeSvn("info", missing) })
            {
                var task = Task.Run(run);
                // The one-minute cap turns a hang into a test failure.
                Assert.True(task.Wait(TimeSpan.FromMinutes(1)), "svn and executeSvn wait on each other");
                Assert.EndsWith("svn: E200009: Could not display info for all targets because some targets don't exist\n", ((Common.OperationResult<string>.Fail)task.Result).Item);
            }
        }

        [Fact]
        public void ConvertFailsOnAnUnreachableRepository()
        {
            var result = PackageConverter.convert(ListModule.OfArray(new[] { new Uri(Svn.TempDir()).AbsoluteUri + "/missing" }));

            Assert.StartsWith("svn: E170013", ((Common.OperationResult<string>.Fail)result).Item);
        }
    }
}
