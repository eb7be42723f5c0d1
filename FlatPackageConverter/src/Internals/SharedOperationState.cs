/*
 * Holds static state shared across the process: one builder instance, created once when the class
 * is first used, and a writable integer counter.
 */
namespace Internals {
   internal static class SharedOperationState {

      /// <summary>
      /// Hidden from debugger variable windows, as is the counter below.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Common.OperationResutBuilder SharedBuilder;

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static int OperationCount;

      static SharedOperationState() {
         Internals.SharedOperationState.SharedBuilder = new global::Common.OperationResutBuilder();
      }
   }
}
