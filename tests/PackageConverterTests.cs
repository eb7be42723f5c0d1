using System;
using Microsoft.FSharp.Collections;
using Xunit;

namespace Tests
{
    public class PackageConverterTests
    {
        [Fact]
        public void ConvertMakesEveryPackageFlat()
        {
            // Flat already has trunk/branches/tags. Plain keeps its descriptor at the root and
            // must be moved under trunk.
            string repo = Svn.Repository(("Flat/trunk/descriptor.json", "{}"), ("Flat/branches/", null), ("Flat/tags/", null), ("Plain/descriptor.json", "{}"));
            // The credentials are static and must be set before convert runs.
            PackageConverter.Credentials = Tuple.Create("u", "p");
            Common.OperationResult<string> result = null;

            // The URI is passed without a trailing slash. The output shows it with one.
            string output = Svn.Output(() => result = PackageConverter.convert(ListModule.OfArray(new[] { repo.TrimEnd('/') })));

            Assert.Equal("Конвертирование завершено", ((Common.OperationResult<string>.Success)result).Item);
            Assert.Equal(new[] { "branches/", "tags/", "trunk/" }, Svn.List(repo + "Plain"));
            Assert.Equal(new[] { "descriptor.json" }, Svn.List(repo + "Plain/trunk"));
            Assert.Equal(new[] { "Flat/", "Plain/" }, Svn.List(repo));
            Assert.Equal(new[] { "descriptor.json" }, Svn.List(repo + "Flat/trunk"));
            Assert.Contains("[" + repo + "Flat/] - Уже плоский", output);
            Assert.Contains("Перевод на плоскую структуру", Svn.Run("svn", "log", "-l1", repo));
        }

        [Fact]
        public void ConvertFailsOnAnUnreachableRepository()
        {
            // An unreachable repository comes back as Fail with the svn error rather than as an
            // exception.
            var result = PackageConverter.convert(ListModule.OfArray(new[] { new Uri(Svn.TempDir()).AbsoluteUri + "/missing" }));

            Assert.StartsWith("svn: E170013", ((Common.OperationResult<string>.Fail)result).Item);
        }
    }
}
