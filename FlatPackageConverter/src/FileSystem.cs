/*
 * Wraps path strings in small types so callers can tell a plain path from a folder path ending in
 * a slash, and from one recorded as existing. From outside this assembly, ensureTrailingEndSlash
 * is the only way to build a SlashedPath, and addStringAndSlash sends its result back through it.
 * ExistentPath wraps either kind and compares and hashes by path text alone. The module functions
 * hand the string and disk work to PackagesVersion, NewPackagesVersion and System.IO.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

/// <summary>Typed file system paths: plain, slashed (a folder ending in "/") and known to exist.</summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class FileSystem
{
    public interface IFileSystemPath
    {
        string Path { get; }
    }

    [Serializable]
    public class FileSystemPath : IFileSystemPath
    {
        /// <summary>
        /// Path returns this unchanged, with no normalisation and no check on disk.
        /// </summary>
        internal readonly string item;

        public FileSystemPath(string item)
        {
            this.item = item;
        }

        public string Path
        {
            get { return item; }
        }
    }

    /// <summary>A folder path that always ends in "/", so names can be appended to it.</summary>
    [Serializable]
    public class SlashedPath : IFileSystemPath, Common.ISlashed<SlashedPath, FileSystemPath>
    {
        internal readonly string item;

        /// <summary>
        /// Internal, so outside callers must go through ensureTrailingEndSlash.
        /// </summary>
        internal SlashedPath(string item)
        {
            this.item = item;
        }

        public string Path
        {
            get { return item; }
        }

        public SlashedPath addStringAndSlash(string value)
        {
            // The joined text goes back through ensureTrailingEndSlash, so the appended name is
            // treated like any new SlashedPath.
            return ensureTrailingEndSlash(item + value);
        }

        public FileSystemPath addString(string value)
        {
            // No slash is added, so "C:/work/" plus "a.txt" gives the plain path "C:/work/a.txt".
            return new FileSystemPath(item + value);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class ExistentPath<T> : IFileSystemPath where T : IFileSystemPath
    {
        internal readonly T item;

        /// <summary>
        /// Nothing here checks that the path exists; NewExistentPath is the public way to build
        /// one.
        /// </summary>
        internal ExistentPath(T item)
        {
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static ExistentPath<T> NewExistentPath(T item)
        {
            return new ExistentPath<T>(item);
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public T Item
        {
            get { return item; }
        }

        public string Path
        {
            get { return item.Path; }
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // Ordinal comparison of the path text, so case matters and "B/" sorts before "a/".
            return string.CompareOrdinal(Path, ((ExistentPath<T>)obj).Path);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as ExistentPath<T>;
            // Equal only when obj is an ExistentPath of the same T with identical path text; null
            // gives false.
            return other != null && string.Equals(Path, other.Path);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            // Uses the same path text as Equals, so equal paths hash alike.
            return Path.GetHashCode();
        }
    }

    public static SlashedPath ensureTrailingEndSlash(string path)
    {
        return new SlashedPath(PackagesVersion.ensureTrailingEndSlash(path));
    }

    /// <summary>The paths of the child folders of wcPath, its .svn folder left out.</summary>
    public static FSharpList<string> getChildDirsExceptSvn(string wcPath)
    {
        // Only the last segment is compared, by exact name; full paths come back in the order
        // Directory.GetDirectories gives.
        return ListModule.OfSeq(Directory.GetDirectories(wcPath).Where(dir => System.IO.Path.GetFileName(dir) != ".svn"));
    }

    public static void deleteDir(IFileSystemPath path)
    {
        // Only the path string is passed on, so any IFileSystemPath kind can be deleted.
        NewPackagesVersion.deleteDir(path.Path);
    }
}
