/*
 * Builds package paths for schemas, schema parts and data objects from one of several kinds of
 * starting root. Callers wrap a root path in a SchemaPathType or DataPathType case, which records
 * where that root sits in the package layout. The create methods switch on that case to decide
 * which fixed folder names to put before the caller's name. Both root types act as tagged unions:
 * each case carries one ISlashed item, and equality and hashing combine the case tag with that
 * item. No state is shared beyond the constant folder names, so the methods can be called in any
 * order.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

/// <summary>
/// Functonality for building  FlatPackageFile paths depending on Package/AllSchemas/AllDatas/Schema/Data roots 
/// </summary>
public static partial class PackageStructure
{
    /// <summary>
    /// Folder that holds every schema under a package root; createSchemasPath appends it, and
    /// createSchemaPartPath reaches it through that method only for a PackageRoot.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static string SchemasFolderName { get { return "Schemas"; } }

    /// <summary>
    /// Folder name put before a data name only when createDataPath starts from a PackageRoot; an
    /// AllDatasRoot gets the data name appended directly.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static string DatasFolderName { get { return "Data"; } }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static string ResourcesFolderName { get { return "Resources"; } }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static string SchemaMetadataFileName { get { return "metadata.json"; } }

    [CompilationMapping(SourceConstructFlags.Value)]
    public static string LocalizationFolderName { get { return "Localization"; } }

    /// <summary>
    /// The schemas folder under a package root.
    /// </summary>
    public static T createSchemasPath<T, U>(Common.ISlashed<T, U> root)
        where T : Common.ISlashed<T, U>
    {
        // Returns the slashed type T rather than the leaf type U, so createSchemaPartPath can
        // append further segments to the result.
        return root.addStringAndSlash(SchemasFolderName);
    }

    /// <summary>
    /// Create a path within  a Schema part folder or sub folder
    /// Always include the Schema Folder and the Part Folder. 
    /// If the partName contains extra subfolders they will also be included on the path. 
    /// </summary>
    /// <param name="partName">the unqualified name of the lumpFileSchema</param>
    /// <param name="rootPath">the path to append to</param> 
    /// <param name="schemaName">the name of the schema</param> 
    /// <typeparam name="T">The slashed path type to append to</typeparam>
    /// <typeparam name="U">The underlying path type, either Path or Uri</typeparam>
    /// <returns>A path object of the appropriate type</returns>
    internal static U createSchemaPartPath<T, U>(string partName, SchemaPathType<T, U> rootPath, string schemaName)
        where T : Common.ISlashed<T, U>
        where U : FileSystem.IFileSystemPath
    {
        // schemaName/partName is built once because two of the three cases need it. Path.Combine
        // uses the platform separator, throws on a null argument even when the SchemaRoot case
        // won't use the result, and returns partName alone if partName is rooted. Subfolders
        // inside partName, such as sub/part, are carried along unchanged.
        string path = Path.Combine(schemaName, partName);

        // An AllSchemasRoot points at the folder holding every schema, so schemaName/partName is
        // added: root X with schema S and part P gives X/S/P.
        var allSchemasRoot = rootPath as SchemaPathType<T, U>.AllSchemasRoot;
        if (allSchemasRoot != null)
        {
            return allSchemasRoot.item.addString(path);
        }

        // A SchemaRoot already points inside one schema folder, so schemaName is not used and only
        // partName is appended: root X with part P gives X/P.
        var schemaRoot = rootPath as SchemaPathType<T, U>.SchemaRoot;
        if (schemaRoot != null)
        {
            return schemaRoot.item.addString(partName);
        }

        // PackageRoot is the only case left of the three; a null rootPath gets through this cast
        // as null and then throws NullReferenceException on item.
        var packageRoot = (SchemaPathType<T, U>.PackageRoot)rootPath;
        // A package root first gets the Schemas folder and then schemaName/partName: root R with
        // schema S and part P gives R/Schemas/S/P.
        T schemaPath = createSchemasPath<T, U>(packageRoot.item);
        return schemaPath.addString(path);
    }

    /// <summary>
    /// Create path to a data object in FlatPackage database.
    /// Returns <c>rootPath/DatasFolderName/dataName</c> for a PackageRoot
    /// and <c>rootPath/dataName</c> for an AllDatasRoot.
    /// </summary>
    /// <param name="rootPath">the path to append to</param> 
    /// <param name="dataName">the name of the data</param> 
    /// <returns>A path object of the appropriate type</returns>
    /// <typeparam name="T">type of leaf node path to return </typeparam>
    /// <typeparam name="U">type of path (Path|URI)to append to</typeparam>
    public static U createDataPath<T, U>(DataPathType<T, U> rootPath, string dataName)
        where T : Common.ISlashed<T, U>
        where U : FileSystem.IFileSystemPath
    {
        // Built before the case test, so a null dataName throws from Path.Combine even for an
        // AllDatasRoot, where only dataName itself is appended.
        string dataPath = Path.Combine(DatasFolderName, dataName);

        // An AllDatasRoot already points at the data folder: root D with data N gives D/N.
        var allDatasRoot = rootPath as DataPathType<T, U>.AllDatasRoot;
        if (allDatasRoot != null)
        {
            return allDatasRoot.item.addString(dataName);
        }

        // Otherwise the root is a PackageRoot and gets Data/N appended: root R with data N gives
        // R/Data/N. A null rootPath passes this cast and throws on item.
        var packageRoot = (DataPathType<T, U>.PackageRoot)rootPath;
        return packageRoot.item.addString(dataPath);
    }

    /// <summary>
    /// indicates a path starting  from the package root
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class SchemaPathType<T, U> : IEquatable<SchemaPathType<T, U>>, IStructuralEquatable
        where T : Common.ISlashed<T, U>
    {
        /// <summary>
        /// Union of the three roots a schema path can start from. The internal constructor keeps
        /// subclasses inside this assembly, so outside code builds values only through the New
        /// factory methods.
        /// </summary>
        internal SchemaPathType() { }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static SchemaPathType<T, U> NewPackageRoot(Common.ISlashed<T, U> item) { return new PackageRoot(item); }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPackageRoot { get { return this is PackageRoot; } }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static SchemaPathType<T, U> NewSchemaRoot(Common.ISlashed<T, U> item) { return new SchemaRoot(item); }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsSchemaRoot { get { return this is SchemaRoot; } }

        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static SchemaPathType<T, U> NewAllSchemasRoot(Common.ISlashed<T, U> item) { return new AllSchemasRoot(item); }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAllSchemasRoot { get { return this is AllSchemasRoot; } }

        /// <summary>
        /// Numbers the cases 0 PackageRoot, 1 SchemaRoot and 2 AllSchemasRoot, matching the
        /// UnionCase attributes. Equality and hashing read it, so two cases holding the same item
        /// stay distinct.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            get
            {
                if (this is AllSchemasRoot) return 2;
                else if (this is SchemaRoot) return 1;
                else return 0;
            }
        }

        /// <summary>
        /// Gives the single item of whichever case this is, so equality and hashing need not switch
        /// on the case themselves.
        /// </summary>
        private Common.ISlashed<T, U> CaseItem
        {
            get
            {
                var allSchemasRoot = this as AllSchemasRoot;
                if (allSchemasRoot != null) return allSchemasRoot.item;
                var schemaRoot = this as SchemaRoot;
                if (schemaRoot != null) return schemaRoot.item;
                return ((PackageRoot)this).item;
            }
        }

        [SpecialName]
        internal object __DebugDisplay()
        {
            // Formats the value with FSharp.Core's printf and the structured %A specifier; the
            // DebuggerDisplay attributes call this to show the case and its item.
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<SchemaPathType<T, U>, string>, Unit, string, string, string>("%+0.8A"))
                .Invoke(this);
        }

        /// <summary>
        /// Mixes the tag into the item's hash. The shift term is (2&lt;&lt;6)+(2&gt;&gt;2) = 128
        /// for Tag 2, 64 for Tag 1 and 0 for Tag 0. That term plus the item hash is added to a
        /// fixed constant, so the same item under different cases usually hashes differently.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = Tag;
            hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, CaseItem) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Hashes the item with FSharp.Core's generic equality comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Null, or a value of another type, gives false. Differing tags give false before the
        /// items are compared with the supplied comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as SchemaPathType<T, U>;
            if (other == null) return false;
            if (Tag != other.Tag) return false;
            return HashCompare.GenericEqualityWithComparerIntrinsic(comp, CaseItem, other.CaseItem);
        }

        /// <summary>
        /// The same tag-then-item test as above, but the items are compared with FSharp.Core's
        /// generic ER equality instead of a supplied comparer.
        /// </summary>
        public bool Equals(SchemaPathType<T, U> obj)
        {
            if (obj == null) return false;
            if (Tag != obj.Tag) return false;
            return HashCompare.GenericEqualityERIntrinsic(CaseItem, obj.CaseItem);
        }

        /// <summary>
        /// Sends object equality to the typed Equals, so null or a non-SchemaPathType gives false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var other = obj as SchemaPathType<T, U>;
            if (other == null) return false;
            return Equals(other);
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(SchemaPathType<,>.SchemaPackageRootView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class PackageRoot : SchemaPathType<T, U>
        {
            /// <summary>
            /// The wrapped package root. It is set once by the internal constructor;
            /// createSchemaPartPath adds Schemas, schemaName and partName to it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Common.ISlashed<T, U> item;
            internal PackageRoot(Common.ISlashed<T, U> item) { this.item = item; }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Common.ISlashed<T, U> Item { get { return item; } }
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(SchemaPathType<,>.SchemaRootView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class SchemaRoot : SchemaPathType<T, U>
        {
            /// <summary>
            /// A root already inside one schema folder; createSchemaPartPath appends only partName
            /// to it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Common.ISlashed<T, U> item;
            internal SchemaRoot(Common.ISlashed<T, U> item) { this.item = item; }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Common.ISlashed<T, U> Item { get { return item; } }
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(SchemaPathType<,>.SchemaAllSchemasRootView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AllSchemasRoot : SchemaPathType<T, U>
        {
            /// <summary>
            /// The folder holding all schemas; createSchemaPartPath appends schemaName/partName to
            /// it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Common.ISlashed<T, U> item;
            internal AllSchemasRoot(Common.ISlashed<T, U> item) { this.item = item; }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public Common.ISlashed<T, U> Item { get { return item; } }
        }

        /// <summary>
        /// Debugger proxy that shows a PackageRoot's Item in place of its hidden field; the two
        /// views below do the same for their cases.
        /// </summary>
        internal class SchemaPackageRootView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PackageRoot _obj;
            public SchemaPackageRootView(PackageRoot obj) { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Common.ISlashed<T, U> Item { get { return _obj.item; } }
        }

        internal class SchemaRootView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal SchemaRoot _obj;
            public SchemaRootView(SchemaRoot obj) { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Common.ISlashed<T, U> Item { get { return _obj.item; } }
        }

        internal class SchemaAllSchemasRootView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AllSchemasRoot _obj;
            public SchemaAllSchemasRootView(AllSchemasRoot obj) { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public Common.ISlashed<T, U> Item { get { return _obj.item; } }
        }
    }

    /// <summary>
    /// Indicates a  path to start from. 
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class DataPathType<T, U> : IEquatable<DataPathType<T, U>>, IStructuralEquatable
        where T : Common.ISlashed<T, U>
    {
        /// <summary>
        /// Two-case counterpart of SchemaPathType for data paths, with the same internal
        /// constructor, factory methods, tag-first equality and hashing.
        /// </summary>
        internal DataPathType() { }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static DataPathType<T, U> NewPackageRoot(Common.ISlashed<T, U> item) { return new PackageRoot(item); }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPackageRoot { get { return this is PackageRoot; } }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static DataPathType<T, U> NewAllDatasRoot(Common.ISlashed<T, U> item) { return new AllDatasRoot(item); }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAllDatasRoot { get { return this is AllDatasRoot; } }

        /// <summary>
        /// With only two cases, AllDatasRoot is 1 and PackageRoot falls to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            get
            {
                if (this is AllDatasRoot) return 1;
                else return 0;
            }
        }

        /// <summary>
        /// Anything that is not a PackageRoot is cast to AllDatasRoot, the only other case.
        /// </summary>
        private Common.ISlashed<T, U> CaseItem
        {
            get
            {
                var packageRoot = this as PackageRoot;
                if (packageRoot != null) return packageRoot.item;
                return ((AllDatasRoot)this).item;
            }
        }

        [SpecialName]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<DataPathType<T, U>, string>, Unit, string, string, string>("%+0.8A"))
                .Invoke(this);
        }

        /// <summary>
        /// Same tag mixing as SchemaPathType: the added shift term is 64 for AllDatasRoot and 0 for
        /// PackageRoot, so the same item under the two cases usually hashes differently.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = Tag;
            hash = -1640531527 + (HashCompare.GenericHashWithComparerIntrinsic(comp, CaseItem) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Null or a foreign type gives false, and so does a tag mismatch; only then are the items
        /// compared with the supplied comparer.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as DataPathType<T, U>;
            if (other == null) return false;
            if (Tag != other.Tag) return false;
            return HashCompare.GenericEqualityWithComparerIntrinsic(comp, CaseItem, other.CaseItem);
        }

        public bool Equals(DataPathType<T, U> obj)
        {
            if (obj == null) return false;
            if (Tag != obj.Tag) return false;
            return HashCompare.GenericEqualityERIntrinsic(CaseItem, obj.CaseItem);
        }

        public sealed override bool Equals(object obj)
        {
            var other = obj as DataPathType<T, U>;
            if (other == null) return false;
            return Equals(other);
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(DataPathType<,>.DataPackageRootView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class PackageRoot : DataPathType<T, U>
        {
            /// <summary>
            /// The wrapped package root; createDataPath appends Data/dataName to it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Common.ISlashed<T, U> item;
            internal PackageRoot(Common.ISlashed<T, U> item) { this.item = item; }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Common.ISlashed<T, U> Item { get { return item; } }
        }

        [Serializable]
        [DebuggerTypeProxy(typeof(DataPathType<,>.DataAllDatasRootView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class AllDatasRoot : DataPathType<T, U>
        {
            /// <summary>
            /// The data folder itself; createDataPath appends only dataName to it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Common.ISlashed<T, U> item;
            internal AllDatasRoot(Common.ISlashed<T, U> item) { this.item = item; }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Common.ISlashed<T, U> Item { get { return item; } }
        }

        /// <summary>
        /// Debugger proxies that show each case's Item in place of the hidden field.
        /// </summary>
        internal class DataPackageRootView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal PackageRoot _obj;
            public DataPackageRootView(PackageRoot obj) { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Common.ISlashed<T, U> Item { get { return _obj.item; } }
        }

        internal class DataAllDatasRootView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal AllDatasRoot _obj;
            public DataAllDatasRootView(AllDatasRoot obj) { _obj = obj; }

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Common.ISlashed<T, U> Item { get { return _obj.item; } }
        }
    }
}
