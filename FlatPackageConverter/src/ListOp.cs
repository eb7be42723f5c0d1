/*
 * Runs a result-returning action on each list element in order and stops at the first failure;
 * iter seeds the ListIterator closure with a success, and the closure loops rather than recursing.
 */
using System;
using Microsoft.FSharp;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


[CompilationMapping(SourceConstructFlags.Module)]
public static class ListOp {
  
  [CompilationArgumentCounts(new int[] {
          1, 
          1})]
  public static Common.OperationResult<Unit> iter<a>(FSharpFunc<a, Common.OperationResult<Unit>> action, FSharpList<a> list) {
    return new ListIterator<a>(action).Invoke(list, Common.OperationResult<Unit>.NewSuccess(null));
  }
  
  [Serializable()]
  internal class ListIterator<a> : OptimizedClosures.FSharpFunc<FSharpList<a>, Common.OperationResult<Unit>, Common.OperationResult<Unit>> {
    
    public FSharpFunc<a, Common.OperationResult<Unit>> action;
    
    internal ListIterator(FSharpFunc<a, Common.OperationResult<Unit>> action) {
      this.action = action;
    }
    
    public override Common.OperationResult<Unit> Invoke(FSharpList<a> list, Common.OperationResult<Unit> result) {
      for(;;) {
        Tuple<FSharpList<a>, Common.OperationResult<Unit>> state = new Tuple<FSharpList<a>, Common.OperationResult<Unit>>(list, result);
        // The previous result is checked before the end of the list, so a failure from the last
        // element is still returned. For example, with [x; y] where y gives Fail e, x runs, y
        // runs, and the next pass returns Fail e.
        if ((state.Item2 is Common.OperationResult<Unit>.Fail)) {
          Common.OperationResult<Unit>.Fail failure = ((Common.OperationResult<Unit>.Fail)(state.Item2));
          return Common.OperationResult<Unit>.NewFail(failure.item);
        }
        else {
          // An empty F# list has a null tail.
          if ((state.Item1.TailOrNull == null)) {
            return Common.OperationResult<Unit>.NewSuccess(null);
          }
          else {
            FSharpList<a> current = state.Item1;
            result = this.action.Invoke(current.HeadOrDefault);
            list = current.TailOrNull;
          }
        }
      }
    }
  }
}
