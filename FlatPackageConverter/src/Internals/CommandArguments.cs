/*
 * Holds shared command-line values that the static constructor sets once, before first use. These
 * are an empty string pair, a message argument built through an F# printf format, and a retry
 * count that starts at zero.
 */
namespace Internals
{
    internal static class CommandArguments
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static global::System.Tuple<string, string> DefaultPair;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string MessageArgument;
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Retries;
        static CommandArguments()
        {
            DefaultPair = new global::System.Tuple<string, string>("", "");
            // The "%s" format turns into a one-string F# function, and invoking it puts the given
            // text in quotes after -m.
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> messageFormat = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("-m \"%s\""));
            // This yields -m "Перевод на плоскую структуру".
            MessageArgument = messageFormat.Invoke("Перевод на плоскую структуру");
        }
    }
}
