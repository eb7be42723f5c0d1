/*
 * Checks two helpers. The first is how package, data and schema paths are joined under a root for
 * each kind of root. The second is that ListOp.iter stops at the first failing result.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

namespace Tests
{
    public class StructureTests
    {
        [Fact]
        public void PackagePathsFollowTheirRoot()
        {
            // The root gets a trailing slash, so every path below is joined under /w/PkgA/.
            FileSystem.SlashedPath root = FileSystem.ensureTrailingEndSlash("/w/PkgA");

            // A package root puts the Data or Schemas folder before the name, while the all-datas
            // and all-schemas roots join the name straight under the root.
            Assert.Equal("/w/PkgA/Data/D1", PackageStructure.createDataPath(PackageStructure.DataPathType<FileSystem.SlashedPath, FileSystem.FileSystemPath>.NewPackageRoot(root), "D1").Path);
            Assert.Equal("/w/PkgA/D1", PackageStructure.createDataPath(PackageStructure.DataPathType<FileSystem.SlashedPath, FileSystem.FileSystemPath>.NewAllDatasRoot(root), "D1").Path);
            Assert.Equal("/w/PkgA/Schemas/S1/metadata.json", PackageStructure.createSchemaPartPath("metadata.json", PackageStructure.SchemaPathType<FileSystem.SlashedPath, FileSystem.FileSystemPath>.NewPackageRoot(root), "S1").Path);
            // A schema root is already the schema's own folder, so the name S1 is not used and the
            // part sits directly under it.
            Assert.Equal("/w/PkgA/metadata.json", PackageStructure.createSchemaPartPath("metadata.json", PackageStructure.SchemaPathType<FileSystem.SlashedPath, FileSystem.FileSystemPath>.NewSchemaRoot(root), "S1").Path);
            Assert.Equal("/w/PkgA/S1/metadata.json", PackageStructure.createSchemaPartPath("metadata.json", PackageStructure.SchemaPathType<FileSystem.SlashedPath, FileSystem.FileSystemPath>.NewAllSchemasRoot(root), "S1").Path);
        }

        [Fact]
        public void IterStopsAtTheFirstFail()
        {
            var seen = new List<int>();
            // For 1 the function returns Zero, the success value. For 2 it returns Fail, and iter
            // hands back that Fail without calling the function for 3.
            var result = ListOp.iter(FuncConvert.FromFunc<int, Common.OperationResult<Unit>>(x =>
            {
                seen.Add(x);
                return x == 2 ? Common.OperationResult<Unit>.NewFail("два") : Common.ResultBuilder.Zero();
            }), ListModule.OfArray(new[] { 1, 2, 3 }));

            Assert.Equal("два", ((Common.OperationResult<Unit>.Fail)result).Item);
            // seen holds only 1 and 2, which shows the list is walked in order and 3 is never
            // reached.
            Assert.Equal(new[] { 1, 2 }, seen);
        }
    }
}
