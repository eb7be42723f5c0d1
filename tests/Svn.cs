/*
 * Test helpers that build svn repositories with svnadmin and svn import, and run programs that
 * fail the test on a nonzero exit. They also capture what code prints or which svn commands it
 * runs. Capturing swaps process-wide state, Console.Out or PATH, and restores it in finally. Every
 * repository and file lives in a fresh temp folder, so calls never share files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The tests share the console and make their own svn repositories, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class Svn
    {
        public const string Message = "Проверка";

        /// <summary>
        /// The defaults give matching package and dependency versions of "7.8"; pass a different
        /// dependencyVersion to make checkVersionExistence warn.
        /// </summary>
        public static string Descriptor(string name, string version = "7.8", string dependencyVersion = "7.8")
        {
            return "{\n  \"Descriptor\": {\n    \"UId\": \"2d0e5f0a-0000-0000-0000-000000000001\",\n    \"PackageVersion\": \"" + version + "\",\n"
                + "    \"Name\": \"" + name + "\",\n    \"ModifiedOnUtc\": \"\\/Date(1522657730000)\\/\",\n    \"Maintainer\": \"Customer\",\n"
                + "    \"DependsOn\": [\n      {\n        \"UId\": \"2d0e5f0a-0000-0000-0000-000000000002\",\n"
                + "        \"PackageVersion\": \"" + dependencyVersion + "\",\n        \"Name\": \"Base\"\n      }\n    ]\n  }\n}\n";
        }

        public static string TempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets a new folder.
            string dir = Path.Combine(Path.GetTempPath(), "fpc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes each (path, content) under dir; a path ending in "/" is a folder.</summary>
        public static string Write(string dir, params (string Path, string Content)[] files)
        {
            foreach (var file in files)
            {
                string path = Path.Combine(dir, file.Path);
                // A folder entry creates itself and a file entry creates its parent; for folders
                // the content is ignored and may be null.
                Directory.CreateDirectory(file.Path.EndsWith("/") ? path : Path.GetDirectoryName(path));
                if (!file.Path.EndsWith("/")) File.WriteAllText(path, file.Content);
            }
            return dir;
        }

        /// <summary>A new repository holding the files, at revision 1; gives its file:// URI with a slash.</summary>
        public static string Repository(params (string Path, string Content)[] files)
        {
            string dir = TempDir();
            Run("svnadmin", "create", Path.Combine(dir, "repo"));
            string uri = new Uri(Path.Combine(dir, "repo")).AbsoluteUri + "/";
            // A single import commit, so the whole tree is at revision 1.
            Run("svn", "import", Write(Path.Combine(dir, "import"), files), uri, "-m", Message);
            return uri;
        }

        public static string[] List(string uri)
        {
            // svn list prints one entry per line, with folders ending in "/"; RemoveEmptyEntries
            // drops the empty piece after the last newline.
            return Run("svn", "list", uri).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        public static string Run(string program, params string[] args)
        {
            var info = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true };
            // ArgumentList passes each argument whole, so paths with spaces survive.
            foreach (string arg in args) info.ArgumentList.Add(arg);
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit fails the test, with stderr as the message.
                Assert.True(process.ExitCode == 0, error);
                return output;
            }
        }

        public static FileSystem.ExistentPath<FileSystem.FileSystemPath> CommentFile()
        {
            string path = Path.Combine(TempDir(), "comment.txt");
            File.WriteAllText(path, Message);
            return FileSystem.ExistentPath<FileSystem.FileSystemPath>.NewExistentPath(new FileSystem.FileSystemPath(path));
        }

        /// <summary>The svn command lines that the action runs, logged by an svn put first on PATH.</summary>
        public static string CommandLines(Action action)
        {
            string dir = TempDir(), svn = Path.Combine(dir, "svn"), path = Environment.GetEnvironmentVariable("PATH");
            // The wrapper appends its arguments to dir/log and then execs the svn that was found
            // before PATH changed; it needs sh, so it only works on Unix.
            File.WriteAllText(svn, "#!/bin/sh\necho \"$*\" >> " + dir + "/log\nexec " + Run("sh", "-c", "command -v svn").Trim() + " \"$@\"\n");
            File.SetUnixFileMode(svn, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            // Putting dir first makes the wrapper win the lookup; PATH is restored in finally even
            // if the action throws.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // If the action runs no svn at all, the log is never created and this read throws.
            return File.ReadAllText(Path.Combine(dir, "log"));
        }

        /// <summary>What the action prints on the console.</summary>
        public static string Output(Action action)
        {
            var writer = new StringWriter();
            TextWriter console = Console.Out;
            // SetOut is process-wide, so everything written to Console.Out during the action lands
            // in writer.
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return writer.ToString();
        }

        public static string Main(params string[] args)
        {
            // Runs the program's entry point with these arguments and returns what it printed.
            return Output(() => Internals.Program.Main(args));
        }
    }
}
