using System;
using System.Diagnostics;
using Common;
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
        static OperationParsers()
        {
            FSharpFunc<Operation, FSharpList<Params>> b = new j();
            FSharpOption<FSharpFunc<string, string>> c = FSharpOption<FSharpFunc<string, string>>.Some(HelpText.formater);
            // The usage formatter is passed wrapped in Some, so an unknown operation can be
            // reported with the full usage text instead of a bare error.
            k f = new k(b, c);
            ParseOperation = f;
        }
    }
}
