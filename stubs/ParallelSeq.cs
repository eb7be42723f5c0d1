// Stand-in for the FSharp.Collections.ParallelSeq package, which no registry here serves: only the
// three functions that NewPackagesVersion.cs and SvnPackages.cs call, handing the work on to PLINQ.
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FSharp.Collections.ParallelSeq
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class PSeqModule
    {
        public static ParallelQuery<T> filter<T>(FSharpFunc<T, bool> predicate, IEnumerable<T> source)
        {
            return source.AsParallel().Where(predicate.Invoke);
        }

        public static ParallelQuery<U> map<T, U>(FSharpFunc<T, U> mapping, IEnumerable<T> source)
        {
            return source.AsParallel().Select(mapping.Invoke);
        }

        public static FSharpList<T> toList<T>(IEnumerable<T> source)
        {
            return ListModule.OfSeq(source);
        }
    }
}
