/*
 * Helpers for code that passes around OperationResult, a two-case value that holds either a result
 * or a failure message. The builder's Bind stops at the first Fail, liftWith maps a success, and
 * the handle functions either give the success value to an F# function or print "[ERROR] message".
 * printfn and printfn2 write each line to the console and also append it to out.txt, so every
 * handled failure is kept in that file as well. Smaller F# interop helpers, regex group capture
 * and a true/false parser produce values that feed these pipelines.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

public static class Common
{
    public static OperationResutBuilder ResultBuilder
    {
        // Returns whatever builder instance Internals.SharedOperationState.SharedBuilder holds at
        // the time of the call.
        get { return Internals.SharedOperationState.SharedBuilder; }
    }

    /// flip f a b = f b a
    public static c flip<a, b, c>(FSharpFunc<a, FSharpFunc<b, c>> f, b x, a y)
    {
        // f takes an a and then a b, so y (the a) goes first and x (the b) second, giving f y x.
        return FSharpFunc<a, b>.InvokeFast(f, y, x);
    }

    /// <summary>
    /// Turns a curried two-argument F# function into a call with both arguments at once, applying
    /// them in the given order.
    /// </summary>
    public static c uncurry2<a, b, c>(FSharpFunc<a, FSharpFunc<b, c>> f, a x, b y)
    {
        return FSharpFunc<a, b>.InvokeFast(f, x, y);
    }

    /// The filter that accepts everything
    public static bool any<a>(a x)
    {
        // Ignores its argument, so a filter built from it keeps every element.
        return true;
    }

    // Aliases for shorter print format syntax
    public static void printfn2<TFirst, TSecond>(PrintfFormat<FSharpFunc<TFirst, FSharpFunc<TSecond, string>>, Unit, string, string> format, TFirst param1, TSecond param2)
    {
        // The curried formatter is applied one argument at a time, first param1 and then param2,
        // to produce the finished string.
        string s = PrintfModule.PrintFormatToStringThen(format).Invoke(param1).Invoke(param2);
        var console = Console.Out;
        console.WriteLine(s);
        // The path is relative, so out.txt lands in the current working directory; a line break is
        // added so appended lines don't run together.
        File.AppendAllText("out.txt", s + "\r\n");
    }

    // Aliases for shorter print format syntax
    public static void printfn<TMessage>(PrintfFormat<FSharpFunc<TMessage, string>, Unit, string, string> format, TMessage message)
    {
        string s = PrintfModule.PrintFormatToStringThen(format).Invoke(message);
        var console = Console.Out;
        console.WriteLine(s);
        File.AppendAllText("out.txt", s + "\r\n");
    }

    /// <summary>
    /// On Fail the message is printed and successAction never runs; on Success the wrapped value is
    /// passed to it.
    /// </summary>
    public static void handleResultWith<T>(FSharpFunc<T, Unit> successAction, OperationResult<T> operationResult)
    {
        var fail = operationResult as OperationResult<T>.Fail;
        if (fail != null)
        {
            printfn(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[ERROR] %s"), fail.item);
            return;
        }
        successAction.Invoke(((OperationResult<T>.Success)operationResult).item);
    }

    public static void handleResult<T>(OperationResult<T> result)
    {
        // Uses a do-nothing success action, so only the failure branch has any visible effect.
        handleResultWith(FuncConvert.ToFSharpFunc(new Action<T>(x => { })), result);
    }

    /// Regex pattern and target input -> returns the values of all capture groups after the whole match.
    public static FSharpOption<FSharpList<string>> MatchGroups(string pattern, string input)
    {
        // Yields F# None for null input as well as for a failed match.
        if (input == null) return null;
        Match r = Regex.Match(input, pattern, RegexOptions.Compiled);
        if (r.Success)
            return FSharpOption<FSharpList<string>>.Some(ListModule.Tail(ListModule.OfSeq(r.Groups.Cast<Group>().Select(g => g.Value))));
        else
            return null;
    }

    public static string LowerFirstChar(string value)
    {
        // Empty input is returned as is, because indexing value[0] below would fail on it.
        if (string.Equals(value, ""))
            return value;
        // Lowercases only the first character, so "FooBar" becomes "fooBar".
        return value[0].ToString().ToLowerInvariant() + value.Substring(1);
    }

    public static OperationResult<bool> ParseFlag(string source)
    {
        // Matching is case-insensitive: "TRUE" and "False" parse, while "yes" falls to the Fail
        // case with a message listing the accepted values.
        switch (source.ToLower())
        {
            case "true":
                return OperationResult<bool>.NewSuccess(true);
            case "false":
                return OperationResult<bool>.NewSuccess(false);
            default:
                return OperationResult<bool>.NewFail("Unknown flag value `" + source + "`. Possible values: true, false.");
        }
    }

    /// Lift a value to an operation result
    public static OperationResult<TResult> liftWith<TValue, TArg, TResult>(FSharpFunc<TValue, FSharpFunc<TArg, TResult>> f, OperationResult<TValue> value, TArg g)
    {
        // A failure is rebuilt with the new result type and the same message, and f is not called.
        var fail = value as OperationResult<TValue>.Fail;
        if (fail != null)
            return OperationResult<TResult>.NewFail(fail.item);
        // f gets the unwrapped value first and the extra argument g second.
        TResult res = f.Invoke(((OperationResult<TValue>.Success)value).item).Invoke(g);
        return OperationResult<TResult>.NewSuccess(res);
    }

    public static void handleAction2<TFirst, TSecond, TValue>(FSharpFunc<TFirst, FSharpFunc<TSecond, FSharpFunc<TValue, Unit>>> successAction, TFirst f, TSecond g, OperationResult<TValue> operationResult)
    {
        // Same flow as handleResultWith, but two fixed arguments are given to successAction before
        // the unwrapped value.
        var fail = operationResult as OperationResult<TValue>.Fail;
        if (fail != null)
        {
            printfn(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[ERROR] %s"), fail.item);
            return;
        }
        successAction.Invoke(f).Invoke(g).Invoke(((OperationResult<TValue>.Success)operationResult).item);
    }

    public static void handleAction<TFirst, TValue>(FSharpFunc<TFirst, FSharpFunc<TValue, Unit>> successAction, TFirst f, OperationResult<TValue> operationResult)
    {
        var fail = operationResult as OperationResult<TValue>.Fail;
        if (fail != null)
        {
            printfn(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("[ERROR] %s"), fail.item);
            return;
        }
        successAction.Invoke(f).Invoke(((OperationResult<TValue>.Success)operationResult).item);
    }

    /// <summary>
    /// Equality, hashing and ordering look at the case first and then at its payload, so results
    /// can be compared and used as keys.
    /// </summary>
    [Serializable]
    public abstract class OperationResult<T> : IEquatable<OperationResult<T>>, IStructuralEquatable, IComparable<OperationResult<T>>, IComparable, IStructuralComparable
    {
        internal OperationResult()
        {
        }

        public static OperationResult<T> NewSuccess(T item)
        {
            return new Success(item);
        }

        public bool IsSuccess
        {
            get { return this is Success; }
        }

        public static OperationResult<T> NewFail(string item)
        {
            return new Fail(item);
        }

        public bool IsFail
        {
            get { return this is Fail; }
        }

        /// <summary>
        /// Success is 0 and Fail is 1, and CompareTo and the hash codes rely on these numbers.
        /// </summary>
        public int Tag
        {
            get { return this is Fail ? 1 : 0; }
        }

        public int CompareTo(OperationResult<T> obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((OperationResult<T>)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            var other = (OperationResult<T>)obj;
            if (other == null)
                return 1;
            int tag = Tag;
            int otherTag = other.Tag;
            // When the cases differ the tag difference decides, so every Success orders before
            // every Fail: Success against Fail gives 0 - 1 = -1.
            if (tag != otherTag)
                return tag - otherTag;
            var success = this as Success;
            if (success != null)
                return LanguagePrimitives.GenericComparisonWithComparer(comp, success.item, ((Success)other).item);
            // Two failures compare their messages ordinally, so the order depends on character
            // codes and ignores culture.
            return string.CompareOrdinal(((Fail)this).item, ((Fail)other).item);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int tag = Tag;
            int itemHash;
            var success = this as Success;
            if (success != null)
            {
                itemHash = LanguagePrimitives.GenericHashWithComparer(comp, success.item);
            }
            else
            {
                string message = ((Fail)this).item;
                // A null failure message hashes as 0 instead of throwing.
                itemHash = message == null ? 0 : message.GetHashCode();
            }
            // Mixes the tag into the payload hash so that a Success and a Fail with equal payload
            // hashes still get different codes; unchecked lets the sum wrap around on overflow.
            return unchecked(-1640531527 + (itemHash + ((tag << 6) + (tag >> 2))));
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            var other = obj as OperationResult<T>;
            if (other == null)
                return false;
            if (Tag != other.Tag)
                return false;
            var success = this as Success;
            if (success != null)
                return LanguagePrimitives.GenericEqualityWithComparer(comp, success.item, ((Success)other).item);
            return string.Equals(((Fail)this).item, ((Fail)other).item);
        }

        public static bool isSuccess<TOther>(OperationResult<TOther> result)
        {
            // Tests only for the Fail case, so it works for a result of any payload type, not just
            // T.
            return !(result is OperationResult<TOther>.Fail);
        }

        public static bool isFail<TOther>(OperationResult<TOther> result)
        {
            return !isSuccess(result);
        }

        public static FSharpOption<T> toOption(OperationResult<T> result)
        {
            var success = result as Success;
            // Checked against Fail rather than against success being non-null, so a Success is
            // always unwrapped into Some.
            if (!(result is Fail))
                return FSharpOption<T>.Some(success.item);
            return null;
        }

        public static bool toBool(OperationResult<T> result)
        {
            return !(result is Fail);
        }

        public bool Equals(OperationResult<T> obj)
        {
            if (obj == null)
                return false;
            if (Tag != obj.Tag)
                return false;
            var success = this as Success;
            if (success != null)
                return LanguagePrimitives.GenericEqualityER(success.item, ((Success)obj).item);
            return string.Equals(((Fail)this).item, ((Fail)obj).item);
        }

        public sealed override bool Equals(object obj)
        {
            var other = obj as OperationResult<T>;
            if (other != null)
                return Equals(other);
            return false;
        }

        [Serializable]
        public class Success : OperationResult<T>
        {
            internal readonly T item;

            internal Success(T item)
            {
                this.item = item;
            }

            public T Item
            {
                get { return item; }
            }
        }

        [Serializable]
        public class Fail : OperationResult<T>
        {
            internal readonly string item;

            internal Fail(string item)
            {
                this.item = item;
            }

            public string Item
            {
                get { return item; }
            }
        }
    }

    [Serializable]
    public class OperationResutBuilder
    {
        public OperationResult<TResult> Bind<TValue, TResult>(OperationResult<TValue> x, FSharpFunc<TValue, OperationResult<TResult>> f)
        {
            var fail = x as OperationResult<TValue>.Fail;
            if (fail != null)
                return OperationResult<TResult>.NewFail(fail.item);
            // Short-circuits: once a Fail appears, later steps in the computation expression do
            // not run.
            return f.Invoke(((OperationResult<TValue>.Success)x).item);
        }

        public T Delay<T>(FSharpFunc<Unit, T> f)
        {
            // Runs the body at once rather than putting it off, passing null as the F# unit value.
            return f.Invoke(null);
        }

        public OperationResult<T> Return<T>(T x)
        {
            return OperationResult<T>.NewSuccess(x);
        }

        public OperationResult<T> ReturnFrom<T>(OperationResult<T> x)
        {
            return x;
        }

        public OperationResult<Unit> Zero()
        {
            // null stands for F# unit here, so a branch with no result becomes a Success carrying
            // unit.
            return OperationResult<Unit>.NewSuccess(null);
        }
    }

    /// <summary>
    /// The constraint makes T the implementing type itself, so addStringAndSlash returns that type
    /// and calls can be chained, while addString returns U.
    /// </summary>
    public interface ISlashed<T, U> where T : ISlashed<T, U>
    {
        T addStringAndSlash(string value);
        U addString(string value);
    }
}
