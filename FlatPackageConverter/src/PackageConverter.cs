/*
 * Converts each package directly under a Subversion repository URL into the trunk/branches/tags
 * layout by running the svn command-line client. convert lists the repository root and hands each
 * entry to convertPackage, which asks isInFlatStructure whether the three folders are already
 * there. If they are not, toFlat moves the content to a sibling temp folder, recreates the package
 * with branches and tags, and moves the content back in as trunk. Every svn call goes through
 * executeSvn using the shared Credentials, and the steps are chained through Common.ResultBuilder,
 * so each continuation receives the previous step's success value. A package's failure is printed,
 * not returned.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static partial class PackageConverter {
    /// <summary>
    /// Item1 is passed to svn as the user name and Item2 is written to the process's stdin as the
    /// password; every svn call made here reads this shared pair.
    /// </summary>
    public static Tuple<string, string> Credentials {
        get {
            return Internals.CommandArguments.DefaultPair;
        }
        set {
            Internals.CommandArguments.DefaultPair = value;
        }
    }

    /// <summary>
    /// Passed to svn mkdir and move as-is, without quoteArgument, so any quoting it needs must
    /// already be part of the value.
    /// </summary>
    internal static string commitMessage {
        get {
            return Internals.CommandArguments.MessageArgument;
        }
    }

    /// <summary>
    /// Wraps a C# delegate as an F# function value so it can be handed to the builder's Delay and
    /// Bind.
    /// </summary>
    static FSharpFunc<T, U> func<T, U>(Converter<T, U> f) {
        return FSharpFunc<T, U>.FromConverter(f);
    }

    /// <summary>
    /// The format must take exactly one %s, which receives value.
    /// </summary>
    static void printLine(string format, string value) {
        Common.printfn(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(format), value);
    }

    /// <summary>
    /// Escapes a value as one quoted command-line argument: backslashes that precede a quote are
    /// doubled and the quote is escaped, so a\"b becomes "a\\\"b". A null value becomes "".
    /// </summary>
    static string quoteArgument(string value) {
        var escaped = Regex.Replace(value ?? "", @"(\\*)""", @"$1$1\""");
        // Trailing backslashes are doubled so that they do not escape the closing quote: dir\
        // becomes "dir\\".
        escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
        return "\"" + escaped + "\"";
    }

    /// <summary>
    /// Runs one svn command and returns its stdout on exit code 0, or its stderr text otherwise.
    /// </summary>
    public static Common.OperationResult<string> executeSvn(string command, FSharpList<string> args) {
        try {
            // Each argument gets a leading space and is not quoted here, so callers quote URLs
            // themselves.
            var allArgs = args.Aggregate("", (x, y) => x + " " + y);
            // The password goes through stdin, as the command line is visible to other users.
            string svnArgs = String.Format("--non-interactive --username {0} --password-from-stdin {1} {2}", quoteArgument(Credentials.Item1), command, allArgs);
            var procStartInfo = new ProcessStartInfo("svn", svnArgs)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using var proc = new Process() { StartInfo = procStartInfo };
            proc.Start();
            // Stdin is closed straight after the password is written, so svn reads end of input
            // instead of waiting for more.
            proc.StandardInput.Write(Credentials.Item2);
            proc.StandardInput.Close();
            // Stderr is read in the background while stdout is read to the end, so the child never
            // waits on a full pipe.
            var resultError = proc.StandardError.ReadToEndAsync();
            var result = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            // The exit code decides the outcome; a warning on stderr alone is no failure.
            return proc.ExitCode == 0
                ? Common.OperationResult<string>.NewSuccess(result)
                : Common.OperationResult<string>.NewFail(resultError.Result);

        }
        catch (Exception e) {
            // A start or I/O error, such as svn not being found, becomes a Fail carrying the
            // exception message instead of propagating.
            return Common.OperationResult<string>.NewFail(e.Message);
        }
    }

    /// <summary>
    /// Splits the svn list output on CR and LF and drops empty entries. svn list marks directories
    /// with a trailing slash, so entries look like "pkg/".
    /// </summary>
    public static Common.OperationResult<FSharpList<string>> getSubPaths(string baseUri) {
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(executeSvn("list", ListModule.OfArray(new[] { quoteArgument(baseUri) })), func((string a) =>
                builder.Return(ListModule.OfArray(a.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)))))));
    }

    public static Common.OperationResult<Unit> createDir(string locationUri, string dirName) {
        // Plain concatenation, so locationUri must already end with a slash.
        string dirPath = locationUri + dirName;
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(executeSvn("mkdir", ListModule.OfArray(new[] { quoteArgument(dirPath), commitMessage })), func((string a) => {
                printLine("Создана директория [%s]", dirPath);
                return builder.Zero();
            }))));
    }


    public static void printPackageDetection(bool isFlat, string packageUri) {
        if (isFlat) {
            printLine("  [%s] - Уже плоский", packageUri);
        }
        else {
            printLine("  [%s] - Конвертирование", packageUri);

        }
    }

    public static Common.OperationResult<bool> isInFlatStructure(string packageUri) {
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(getSubPaths(packageUri), func((FSharpList<string> a) => {
                // The package counts as flat only if all three folders are present; other entries
                // alongside them do not matter.
                var isFlat = SetModule.IsSubset(SetModule.OfArray(new[] { "trunk/", "branches/", "tags/" }), SetModule.OfList(a));
                printPackageDetection(isFlat, packageUri);
                return builder.Return(isFlat);
            }))));
    }

    /// <summary>
    /// Creates the package folder and then its branches and tags; trunk is not created here,
    /// because moveContentToTrunk's move produces it.
    /// </summary>
    public static Common.OperationResult<Unit> createDirs(string baseUri, string packageSubpath) {
        var packageUri = baseUri + packageSubpath;
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(createDir(baseUri, packageSubpath), func((Unit a) =>
                builder.Bind(createDir(packageUri, "branches"), func((Unit b) =>
                    builder.Bind(createDir(packageUri, "tags"), func((Unit c) =>
                        builder.Return((Unit)null)))))))));
    }

    /// <summary>
    /// For base/ and a/b/, the result is base/ab__tmp/, since every slash in the subpath is
    /// removed.
    /// </summary>
    public static string makeTmpDirUri(string baseUri, string packageSubpath) {
        return  baseUri + packageSubpath.Replace("/", "") + "__tmp/";
    }

    public static Common.OperationResult<Unit> moveContentToTemp(string baseUri, string packageSubpath) {
        var tmpDirUri = makeTmpDirUri(baseUri, packageSubpath);
        var packageUri = baseUri + packageSubpath;
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(executeSvn("move", ListModule.OfArray(new[] { quoteArgument(packageUri), quoteArgument(tmpDirUri), commitMessage })), func((string src) => {
                printLine("Контент пакета перенесен в [%s]", tmpDirUri);
                return builder.Zero();
            }))));
    }

    public static Common.OperationResult<Unit> moveContentToTrunk(string baseUri, string packageSubpath) {
        var tmpDirUri = makeTmpDirUri(baseUri, packageSubpath);
        // The subpath from svn list ends with a slash, so pkg/ gives base/pkg/trunk.
        var packageTrunkUri = baseUri + packageSubpath + "trunk";
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(executeSvn("move", ListModule.OfArray(new[] { quoteArgument(tmpDirUri), quoteArgument(packageTrunkUri), commitMessage })), func((string a) => {
                printLine("Контент пакета перенесен в [%s]", packageTrunkUri);
                return builder.Zero();
            }))));
    }

    /// <summary>
    /// Moves the package's content to the temp folder, recreates the package with branches and
    /// tags, then moves the content into its trunk; the first failure stops the rest.
    /// </summary>
    public static Common.OperationResult<Unit> toFlat(string baseUri, string packageSubpath) {
        var builder = Common.ResultBuilder;
        return builder.Delay(func((Unit unit) =>
            builder.Bind(moveContentToTemp(baseUri, packageSubpath), func((Unit a) =>
                builder.Bind(createDirs(baseUri, packageSubpath), func((Unit b) =>
                    builder.ReturnFrom(moveContentToTrunk(baseUri, packageSubpath))))))));
    }

    /// <summary>
    /// Returns nothing: a failure is only printed, so one bad package does not stop the loop in
    /// convert.
    /// </summary>
    public static void convertPackage(string baseUri, string packageSubpath) {
        printLine("Конвертирование пакета [%s]", packageSubpath);
        var packageUri = baseUri + packageSubpath;
        var builder = Common.ResultBuilder;
        var result = builder.Delay(func((Unit unit) =>
            builder.Bind(isInFlatStructure(packageUri), func((bool isFlat) =>
                builder.ReturnFrom(isFlat
                    ? Common.OperationResult<Unit>.NewSuccess(null)
                    : toFlat(baseUri, packageSubpath))))));

        // Any result that is not a Fail is treated as done, which includes a package that was
        // already flat.
        var fail = result as Common.OperationResult<Unit>.Fail;
        if (fail == null) {
            printLine("%s", new String('=', 10));
        }
        else {
            printLine("Не удалось конвертировать пакет [ошибка]: %s", fail.Item);
        }
    }

    public static string ensureTrailingSlash(string baseUri) {
        return baseUri.EndsWith("/")
            ? baseUri
            : baseUri + "/";
    }

    /// <summary>
    /// Only the first list element is used as the repository URL, so the list must not be empty.
    /// </summary>
    public static Common.OperationResult<string> convert(FSharpList<string> repos) {
        var baseUri = ensureTrailingSlash(repos.Head);

        var builder = Common.ResultBuilder;
        var result = builder.Delay(func((Unit unit) =>
            builder.Bind(getSubPaths(baseUri), func((FSharpList<string> subPaths) => {
                // Packages are converted one after another, and the final message is returned even
                // if some of them failed; the result is a Fail only when listing the root fails.
                foreach (var subPath in subPaths) {
                    convertPackage(baseUri, subPath);
                }
                return builder.Return("Конвертирование завершено");
            }))));
        return result;
    }
}
