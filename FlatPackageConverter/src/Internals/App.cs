/*
 * Defines two closed sets of cases: the operations the program can run and the named options it
 * takes. Each is a sealed class with one shared instance per case. Code tells the cases apart by
 * Tag, numbered 0 to 4 in declaration order. It can also compare by reference, because the
 * constructor is internal and each static property always returns the same instance. Adding a case
 * means adding a tag, a field and a property, and keeping all three in step.
 */
using System;
using Microsoft.FSharp.Core;

namespace App
{
    /// <summary>The operations of the usage text in HelpText.cs.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class Operation
    {
        /// <summary>
        /// Each case is built once, here; code that switches on Tag depends on these numbers
        /// staying as they are.
        /// </summary>
        internal static readonly Operation _unique_DeleteVersions = new Operation(0);
        internal static readonly Operation _unique_UpdateDate = new Operation(1);
        internal static readonly Operation _unique_CheckoutPackagesVersion = new Operation(2);
        internal static readonly Operation _unique_ExportPackagesVersion = new Operation(3);
        internal static readonly Operation _unique_SetPackagesStaticVersion = new Operation(4);
        /// <summary>
        /// The only state, so two instances with the same tag stand for the same case.
        /// </summary>
        internal readonly int _tag;

        internal Operation(int tag)
        {
            _tag = tag;
        }

        public int Tag { get { return _tag; } }

        /// <summary>
        /// Each getter returns the cached instance, so Operation.DeleteVersions ==
        /// Operation.DeleteVersions holds by reference.
        /// </summary>
        public static Operation DeleteVersions { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get { return _unique_DeleteVersions; } }

        public static Operation UpdateDate { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get { return _unique_UpdateDate; } }

        public static Operation CheckoutPackagesVersion { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get { return _unique_CheckoutPackagesVersion; } }

        public static Operation ExportPackagesVersion { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get { return _unique_ExportPackagesVersion; } }

        public static Operation SetPackagesStaticVersion { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get { return _unique_SetPackagesStaticVersion; } }
    }

    /// <summary>The options, typed as --copyPath=..., --repositoryUri=... and so on.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class Params
    {
        /// <summary>
        /// These tags also run from 0 to 4 and overlap with the Operation tags, so a tag only has
        /// meaning together with its type.
        /// </summary>
        internal static readonly Params _unique_CopyPath = new Params(0);
        internal static readonly Params _unique_RepositoryUri = new Params(1);
        internal static readonly Params _unique_User = new Params(2);
        internal static readonly Params _unique_Password = new Params(3);
        internal static readonly Params _unique_Version = new Params(4);
        internal readonly int _tag;

        /// <summary>
        /// Internal, so callers outside the assembly can only use the five cached cases.
        /// </summary>
        internal Params(int tag)
        {
            _tag = tag;
        }

        public int Tag { get { return _tag; } }

        public static Params CopyPath { [CompilationMapping(SourceConstructFlags.UnionCase, 0)] get { return _unique_CopyPath; } }

        public static Params RepositoryUri { [CompilationMapping(SourceConstructFlags.UnionCase, 1)] get { return _unique_RepositoryUri; } }

        public static Params User { [CompilationMapping(SourceConstructFlags.UnionCase, 2)] get { return _unique_User; } }

        public static Params Password { [CompilationMapping(SourceConstructFlags.UnionCase, 3)] get { return _unique_Password; } }

        public static Params Version { [CompilationMapping(SourceConstructFlags.UnionCase, 4)] get { return _unique_Version; } }
    }
}
