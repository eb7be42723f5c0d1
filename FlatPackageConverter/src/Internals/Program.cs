/*
 * Turns the command-line arguments into an operation plus its option/value pairs, then runs that
 * operation. OperationParsers builds the parser once, from OperationParameters (the options each
 * operation needs) and the usage formatter. Main passes argv through the parser and hands the
 * result, together with OperationRunner, to handleResultWith. OperationRunner reads the copy path
 * for every operation, and the repository URI, version, user and password for the rest, printing
 * each remote operation's result through printResult.
 */
using System;
using System.Diagnostics;
using System.IO;
using static Common;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Internals
{
    using App;

    /// <summary>
    /// Static holder for the operation parser: a function from the raw argument array to an
    /// OperationResult carrying the chosen Operation and its parameter/value pairs.
    /// </summary>
    internal static class OperationParsers
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<string[], OperationResult<Tuple<Operation, FSharpList<Tuple<Params, string>>>>> ParseOperation;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int ParserInitializationFlag;
        /// <summary>
        /// The static constructor runs once, before ParseOperation is first read, so every call to
        /// Main shares one parser instance.
        /// </summary>
        static OperationParsers()
        {
            // The usage formatter is passed wrapped in Some, so an unknown operation can be
            // reported with the full usage text instead of a bare error.
            ParseOperation = new OperationParser(new OperationParameters(), FSharpOption<FSharpFunc<string, string>>.Some(HelpText.formater));
        }
    }

    /// <summary>
    /// The options each operation requires, as the usage text lists them.
    /// </summary>
    [Serializable]
    internal class OperationParameters : FSharpFunc<Operation, FSharpList<Params>>
    {
        public override FSharpList<Params> Invoke(Operation operation)
        {
            // DeleteVersions and UpdateDate receive only the copy path in OperationRunner, so
            // CopyPath is the only option they require. Every other operation requires all five
            // options.
            if (operation.Tag == Operation.DeleteVersions.Tag || operation.Tag == Operation.UpdateDate.Tag)
                return ListModule.OfArray(new[] { Params.CopyPath });
            return ListModule.OfArray(new[] { Params.RepositoryUri, Params.User, Params.Password, Params.Version, Params.CopyPath });
        }
    }

    [Serializable]
    internal class OperationParser : FSharpFunc<string[], OperationResult<Tuple<Operation, FSharpList<Tuple<Params, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<Operation, FSharpList<Params>> operationParameters;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpOption<FSharpFunc<string, string>> helpText;

        internal OperationParser(FSharpFunc<Operation, FSharpList<Params>> operationParameters, FSharpOption<FSharpFunc<string, string>> helpText)
        {
            this.operationParameters = operationParameters;
            this.helpText = helpText;
        }

        public override OperationResult<Tuple<Operation, FSharpList<Tuple<Params, string>>>> Invoke(string[] argv)
        {
            // The option table and the optional usage formatter stored at construction are passed
            // through unchanged with each argument array.
            return ArgParsing.parsing(operationParameters, helpText, argv);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Parses the arguments and runs the chosen operation; a failure is printed as "[ERROR] ...".
        /// </summary>
        public static int Main(string[] argv)
        {
            Common.handleResultWith(new OperationRunner(), OperationParsers.ParseOperation.Invoke(argv));
            // The exit code is 0 whenever Main completes, because the return value does not depend
            // on the parse or operation result.
            return 0;
        }

        internal static string argument(Params key, FSharpList<Tuple<Params, string>> paramsList)
        {
            // Pairs are matched by union case Tag, and Find returns the first match, so a repeated
            // option takes its first value. A missing option makes Find throw
            // KeyNotFoundException.
            return ListModule.Find(FSharpFunc<Tuple<Params, string>, bool>.FromConverter(pair => pair.Item1.Tag == key.Tag), paramsList).Item2;
        }

        internal static void printResult(OperationResult<string> result)
        {
            Common.handleResultWith(FSharpFunc<string, Unit>.FromConverter(message =>
            {
                // A successful result string is printed as is, on its own line.
                Common.printfn(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("%s"), message);
                return null;
            }), result);
        }
    }

    [Serializable]
    internal class OperationRunner : FSharpFunc<Tuple<Operation, FSharpList<Tuple<Params, string>>>, Unit>
    {
        public override Unit Invoke(Tuple<Operation, FSharpList<Tuple<Params, string>>> parsed)
        {
            FSharpList<Tuple<Params, string>> paramsList = parsed.Item2;
            // CopyPath is read before branching because it is the one option every operation
            // requires.
            string copyPath = Program.argument(Params.CopyPath, paramsList);
            if (parsed.Item1.Tag == Operation.DeleteVersions.Tag)
            {
                VersionDeleter.cleanVersionsInWorkingCopy(copyPath);
                return null;
            }
            if (parsed.Item1.Tag == Operation.UpdateDate.Tag)
            {
                UpdateDate.updateModifiedDate(copyPath);
                return null;
            }
            // The Uri(string) constructor throws UriFormatException unless the value is an
            // absolute URI.
            Uri repositoryUri = new Uri(Program.argument(Params.RepositoryUri, paramsList));
            string version = Program.argument(Params.Version, paramsList);
            string user = Program.argument(Params.User, paramsList);
            string password = Program.argument(Params.Password, paramsList);
            if (parsed.Item1.Tag == Operation.SetPackagesStaticVersion.Tag)
            {
                // The commits take their message from a file.
                string commentFile = Path.GetTempFileName();
                // For example, version "2.1" gives the message "Проставление версии 2.1
                // зависимостям".
                File.WriteAllText(commentFile, "Проставление версии " + version + " зависимостям");
                // The trailing slash makes relative package paths join under the repository root
                // instead of replacing its last segment.
                Program.printResult(NewPackagesVersion.setVersionToDependencies(Uris.ensureTrailingEndSlash(repositoryUri), copyPath, version, user, password,
                    FileSystem.ExistentPath<FileSystem.FileSystemPath>.NewExistentPath(new FileSystem.FileSystemPath(commentFile))));
                File.Delete(commentFile);
                return null;
            }
            // Any operation not handled above, other than CheckoutPackagesVersion, falls through
            // to the export path.
            var download = parsed.Item1.Tag == Operation.CheckoutPackagesVersion.Tag ? PackagesVersion.checkoutPackagesVersion : PackagesVersion.exportPackagesVersion;
            // InvokeFast applies the curried function to all five arguments in one call. Unlike
            // the set-version branch, the URI is passed here without a trailing slash being
            // ensured.
            Program.printResult(FSharpFunc<Uri, string>.InvokeFast(download, repositoryUri, copyPath, version, user, password));
            return null;
        }
    }
}
