/*
 * Turns a command-line string array into an operation value plus a list of parameter/value pairs.
 * Operations and parameters are F# union types, matched by case name through reflection. parsing
 * reads argv[0] as the operation through toOperation, then asks the caller's operationParameters
 * for the parameters that operation needs. Each parameter becomes a parser built from parseParam,
 * and parseParams folds those parsers over the remaining arguments using findParameter. Every step
 * returns a Common.OperationResult, chained with Common.ResultBuilder, so the first failure met
 * becomes the result. getEightArgs then pulls eight values out of a parsed list by key, and
 * ParameterReqiredness is a two-case union that carries a parameter with a Required or Optional
 * marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;

/// <summary>
/// Module of stateless generic functions; the type parameters stand for the caller's union types
/// (operation o, parameter p).
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class ArgParsing
{
    /// <summary>
    /// Pairs every case of union type u with its name passed through Common.LowerFirstChar, keeping
    /// the declaration order that FSharpType.GetUnionCases returns; toOperation compares user input
    /// against these names.
    /// </summary>
    internal static FSharpList<Tuple<UnionCaseInfo, string>> unionLowercaseNames<u>()
    {
        return ListModule.Map(FSharpFunc<UnionCaseInfo, Tuple<UnionCaseInfo, string>>.FromConverter(unionCase => new Tuple<UnionCaseInfo, string>(unionCase, Common.LowerFirstChar(unionCase.Name))),
                ListModule.OfArray(FSharpType.GetUnionCases(typeof(u), null)));
    }

    /// <summary>
    /// Reads which union case the value param is and returns that case's name through
    /// Common.LowerFirstChar; any fields the case carries are ignored.
    /// </summary>
    internal static string getParameterName<p>(p param)
    {
        return Common.LowerFirstChar(FSharpValue.GetUnionFields(param, typeof(p), null).Item1.Name);
    }


    /// <summary>
    /// Tries to read one parameter from one argument string, returning Success (parameter, value)
    /// or Fail with a message that names the expected --name flag.
    /// </summary>
    internal static Common.OperationResult<Tuple<p, string>> parseParam<p>(p parameter, string param)
    {
        string parameterName = ArgParsing.getParameterName(parameter);
        // Builds the pattern "--<name>=(.+)"; for a case named InputFile, if LowerFirstChar gives
        // "inputFile", the pattern is "--inputFile=(.+)" and the argument "--inputFile=a.txt"
        // yields the value taken from the match groups.
        string matchString = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("--%s=(.+)")).Invoke
        (parameterName);
        Common.OperationResult<string> parameterValue;
        // A None result from Common.MatchGroups means this argument is not this parameter; the
        // Fail built below lets findParameter go on to other arguments.
        FSharpOption<FSharpList<string>> parameterMatch = Common.MatchGroups(matchString, param);
        if (parameterMatch != null)
        {
            FSharpList<String> groups = parameterMatch.Value;
            // The value is the first element of the list MatchGroups returns; because the pattern
            // needs (.+), "--inputFile=" with nothing after it does not match.
            string value = ListModule.Head(groups);
            parameterValue = Common.OperationResult<string>.NewSuccess(value);
        }
        else
        {
            string err = Microsoft.FSharp.Core.ExtraTopLevelOperators.
                PrintFormatToString<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Параметр [--%s] не задан")).Invoke
                (parameterName);
            parameterValue = Common.OperationResult<string>.NewFail(err);

        }
        // Passes parameterValue through the result builder: a Success value is paired with the
        // parameter, and a Fail becomes the function's result.
        var builder = Common.ResultBuilder;
        {
            return builder.Delay<Common.OperationResult<Tuple<p, string>>>(FSharpFunc<Unit, Common.OperationResult<Tuple<p, string>>>.FromConverter(delegate (Unit unitVar)
            {
                return builder.Bind<string, Tuple<p, string>>(parameterValue, FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>.FromConverter(delegate (string value)
                {
                    return builder.Return<Tuple<p, string>>(new Tuple<p, string>(parameter, value));
                }));
            }));
        }

    }

    /// <summary>
    /// Runs one parameter's parser over every argument and returns the first Success, so when a
    /// flag appears twice the earlier one wins.
    /// </summary>
    internal static Common.OperationResult<Tuple<p, string>> findParameter<p>(FSharpFunc<string, Common.OperationResult<Tuple<p, string>>> parser, FSharpList<string> argv)
    {
        // Every argument is parsed before the search, so the parser runs argv.Length times even if
        // the first argument matches.
        FSharpList<Common.OperationResult<Tuple<p, string>>> result = ListModule.Map(parser, argv);
        // The match uses isSuccess through OperationResult<object>; only the generic argument
        // Tuple<p, string> decides which values it checks.
        FSharpOption<Common.OperationResult<Tuple<p, string>>> parameter = ListModule.TryFind(FSharpFunc<Common.OperationResult<Tuple<p, string>>, bool>.FromConverter(w =>
        {
            return Common.OperationResult<object>.isSuccess<Tuple<p, string>>(w);
        }), result);

        if (parameter != null)
        {
            return parameter.Value;
        }
        else
        {
            // With no Success, the first Fail is returned. ListModule.Find raises
            // KeyNotFoundException when no element passes, as with an empty argv; parsing passes a
            // one-element list in that case so a Fail comes back instead.
            return ListModule.Find(FSharpFunc<Common.OperationResult<Tuple<p, string>>, bool>.FromConverter(w =>
            {
                return Common.OperationResult<object>.isFail<Tuple<p, string>>(w);
            }), result);
        }

    }

    /// <summary>
    /// Folds the parsers over argv, starting from Success of an empty list, and collects one
    /// (parameter, value) pair per parser; every parser in the list is treated as required.
    /// </summary>
    internal static Common.OperationResult<FSharpList<Tuple<p, string>>> parseParams<p>(FSharpList<FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>> parsers, FSharpList<string> argv)
    {
        // Folder (acc, parser): looks up this parser's parameter first and only then binds the
        // accumulator, so this parser's Fail is returned before an earlier Fail held in acc is
        // looked at.
        var f = FSharpFunc<Common.OperationResult<FSharpList<Tuple<p, string>>>, FSharpFunc<FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>, Common.OperationResult<FSharpList<Tuple<p, string>>>>>.FromConverter(acc =>
            FSharpFunc<FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>, Common.OperationResult<FSharpList<Tuple<p, string>>>>.FromConverter(parser =>
            {
                var builder = Common.ResultBuilder;
                return builder.Delay<Common.OperationResult<FSharpList<Tuple<p, string>>>>(FSharpFunc<Unit, Common.OperationResult<FSharpList<Tuple<p, string>>>>.FromConverter(delegate (Unit unitVar)
                {
                    // Trace for parsers A then B where both fail: after A acc is FailA, then B's
                    // findParameter gives FailB, which is returned, so the error reported is the
                    // one from the last parser that failed.
                    return builder.Bind<Tuple<p, string>, FSharpList<Tuple<p, string>>>(findParameter<p>(parser, argv), FSharpFunc<Tuple<p, string>, Common.OperationResult<FSharpList<Tuple<p, string>>>>.FromConverter(delegate (Tuple<p, string> parameter)
                    {
                        return builder.Bind<FSharpList<Tuple<p, string>>, FSharpList<Tuple<p, string>>>(acc, FSharpFunc<FSharpList<Tuple<p, string>>, Common.OperationResult<FSharpList<Tuple<p, string>>>>.FromConverter(delegate (FSharpList<Tuple<p, string>> list)
                        {
                            // Cons puts the newest pair in front, so parsers [A; B] give [(B, vB);
                            // (A, vA)], the reverse of their order; callers look values up by key
                            // rather than by position.
                            return builder.Return<FSharpList<Tuple<p, string>>>(FSharpList<Tuple<p, string>>.Cons(parameter, list));
                        }));
                    }));
                }));
            }));
        // With an empty parser list the fold returns Success of an empty list whatever argv holds.
        return ListModule.Fold(
            f,
            Common.OperationResult<FSharpList<Tuple<p, string>>>.NewSuccess(FSharpList<Tuple<p, string>>.Empty),
            parsers);
    }

    /// <summary>
    /// Maps the operation text to a field-less case of union o, matched by exact, case-sensitive
    /// string equality against the names from unionLowercaseNames.
    /// </summary>
    internal static Common.OperationResult<o> toOperation<o>(string operationStr, FSharpOption<FSharpFunc<string, string>> helpTextFormater)
    {
        var casesLw = unionLowercaseNames<o>();
        FSharpFunc<string, string> helpText;
        // Default message format used when the caller passes None; either formatter receives the
        // operation text as typed.
        FSharpFunc<string, string> defaultHelpText = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("Операция [%s] не поддерживается"));
        if (helpTextFormater != null)
        {
            helpText = helpTextFormater.Value;
        }

        else
        {
            helpText = defaultHelpText;
        }

        // The first case whose lowered name equals operationStr wins; unionLowercaseNames keeps
        // declaration order, so if two cases differ only in their first letter's case, the earlier
        // one is picked.
        FSharpOption<Tuple<UnionCaseInfo, string>> node = ListModule.TryFind(FSharpFunc<Tuple<UnionCaseInfo, string>, bool>.FromConverter(a =>
        {
            return string.Equals(operationStr, a.Item2);
        }), casesLw);
        if (node != null)
        {
            UnionCaseInfo unionCase = node.Value.Item1;
            // MakeUnion gets an empty argument array, so the matched case must take no fields; a
            // case with fields makes FSharpValue.MakeUnion throw instead of returning Fail.
            return Common.OperationResult<o>.NewSuccess((o)FSharpValue.MakeUnion(unionCase, new object[0], null));
        }
        else
        {
            // Unknown operation: the chosen help-text formatter builds the Fail message from the
            // text the user gave.
            string error = helpText.Invoke(operationStr);
            return Common.OperationResult<o>.NewFail(error);
        }
    }
    /// <summary>
    /// Entry point: argv[0] names the operation, and the remaining entries are "--name=value"
    /// arguments in any order. On success it returns the operation with the list of parameter
    /// values that operationParameters asked for.
    /// </summary>
    public static Common.OperationResult<Tuple<o, FSharpList<Tuple<p, string>>>> parsing<o, p>(FSharpFunc<o, FSharpList<p>> operationParameters, FSharpOption<FSharpFunc<string, string>> helpText, string[] argv)
    {
        {
            // No arguments at all gives a Fail and never touches argv[0].
            if (argv.Length < 1)
            {
                return Common.OperationResult<Tuple<o, FSharpList<Tuple<p, string>>>>.NewFail("Не указана операция");
            }

            else
            {
                var op = Common.ResultBuilder;
                return op.Delay<Common.OperationResult<Tuple<o, FSharpList<Tuple<p, string>>>>>(FSharpFunc<Unit, Common.OperationResult<Tuple<o, FSharpList<Tuple<p, string>>>>>.FromConverter(delegate (Unit unitVar)
                {
                    return op.Bind<o, Tuple<o, FSharpList<Tuple<p, string>>>>(toOperation<o>(argv[0], helpText), FSharpFunc<o, Common.OperationResult<Tuple<o, FSharpList<Tuple<p, string>>>>>.FromConverter(delegate (o operation)
                    {
                        // Asks operationParameters which parameter values the chosen operation
                        // needs and wraps each in parseParam, giving one parser per required
                        // parameter.
                        FSharpList<FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>> paramsParsers = ListModule.Map(FSharpFunc<p, FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>>.FromConverter(x => FSharpFunc<string, Common.OperationResult<Tuple<p, string>>>.FromConverter(param => parseParam<p>(x, param))), operationParameters.Invoke(operation));

                        FSharpList<string> argv2;
                        // With only the operation given, a list holding one empty string is used
                        // instead of an empty list; "" matches no pattern, so each required
                        // parameter yields its Fail message rather than findParameter's
                        // ListModule.Find throwing on an empty list.
                        if (argv.Length == 1)
                        {
                            argv2 = FSharpList<string>.Cons("", FSharpList<string>.Empty);
                        }

                        else
                        {
                            argv2 = ListModule.Tail(ListModule.OfArray(argv));
                        }


                        // Any parameter that is missing or has no value fails the whole call;
                        // otherwise the operation is paired with the collected list, which is in
                        // reverse parser order.
                        return op.Bind<FSharpList<Tuple<p, string>>, Tuple<o, FSharpList<Tuple<p, string>>>>(ArgParsing.parseParams<p>(paramsParsers, argv2), FSharpFunc<FSharpList<Tuple<p, string>>, Common.OperationResult<Tuple<o, FSharpList<Tuple<p, string>>>>>.FromConverter(delegate (FSharpList<Tuple<p, string>> paramsList)
                        {
                            return op.Return<Tuple<o, FSharpList<Tuple<p, string>>>>(new Tuple<o, FSharpList<Tuple<p, string>>>(operation, paramsList));
                        }));
                    }));
                }));
            }
        }
    }

    /// <summary>
    /// Looks up eight keys in a parsed list and returns their values in the argument order. The
    /// eighth value sits in the nested Tuple&lt;string&gt;, which is how an eight-element
    /// System.Tuple holds its last item.
    /// </summary>
    public static Tuple<string, string, string, string, string, string, string, Tuple<string>> getEightArgs<a>(a param1,
        a param2, a param3, a param4, a param5, a param6, a param7, a param8, FSharpList<Tuple<a, string>> paramsList)
    {
        // Keys are compared with F# generic (structural) equality and the first matching pair is
        // used. ListModule.Find throws KeyNotFoundException for a key that is not in paramsList,
        // so every key must have come from the parsed parameters.
        string par1 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param1, pair.Item1);
        }), paramsList).Item2;

        string par2 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param2, pair.Item1);
        }), paramsList).Item2;

        string par3 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param3, pair.Item1);
        }), paramsList).Item2;

        string par4 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param4, pair.Item1);
        }), paramsList).Item2;

        string par5 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param5, pair.Item1);
        }), paramsList).Item2;

        string par6 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param6, pair.Item1);
        }), paramsList).Item2;

        string par7 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param7, pair.Item1);
        }), paramsList).Item2;

        string par8 = ListModule.Find(FSharpFunc<Tuple<a, string>, bool>.FromConverter(pair =>
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<a>(param8, pair.Item1);
        }), paramsList).Item2;


        // Values par1 to par7 fill Item1 to Item7, and par8 is reached as Rest.Item1.
        return new Tuple<string, string, string, string, string, string, string, Tuple<string>>(
        par1, par2, par3, par4, par5, par6, par7, new Tuple<string>(par8));
    }

    /// <summary>
    /// Two-case union over t: Required (Tag 0) and Optional (Tag 1), each holding one item.
    /// Equality, ordering and hashing compare the case first and then the item.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class ParameterReqiredness<t> : IEquatable<ArgParsing.ParameterReqiredness<t>>, IStructuralEquatable,
        IComparable<ArgParsing.ParameterReqiredness<t>>, IComparable, IStructuralComparable
    {
        [DebuggerNonUserCode]
        internal ParameterReqiredness()
        {
        }

        /// <summary>
        /// Case constructors; the nested classes' constructors are internal, so these factories are
        /// the way to create values from outside the assembly.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static ArgParsing.ParameterReqiredness<t> NewRequired(t item)
        {
            return new Required(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRequired
        {
            [DebuggerNonUserCode]
            get
            {
                return this is Required;
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static ArgParsing.ParameterReqiredness<t> NewOptional(t item)
        {
            return new Optional(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsOptional
        {
            [DebuggerNonUserCode]
            get
            {
                return this is Optional;
            }
        }

        /// <summary>
        /// Derived from the runtime subclass: Optional gives 1 and any other instance gives 0;
        /// CompareTo and Equals use it to tell the cases apart.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                int result;
                if (this is Optional)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
                return result;
            }
        }

        /// <summary>
        /// Text shown by the DebuggerDisplay attributes, produced with F# structured %A formatting
        /// of this value.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ParameterReqiredness<t>, string>>(new PrintfFormat<FSharpFunc<ParameterReqiredness<t>,
                string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Orders Required before Optional, then compares items with the F# generic comparer; a
        /// null argument ranks below any instance.
        /// </summary>
        public int CompareTo(ParameterReqiredness<t> obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.Tag == obj.Tag)
                    {
                        if (this is ParameterReqiredness<t>.Required)
                        {
                            ParameterReqiredness<t>.Required required = (ParameterReqiredness<t>.Required)this;
                            ParameterReqiredness<t>.Required required2 = (ParameterReqiredness<t>.Required)obj;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<t>(LanguagePrimitives.GenericComparer, required.item, required2.item);
                        }
                        else
                        {
                            ParameterReqiredness<t>.Optional optional = (ParameterReqiredness<t>.Optional)this;
                            ParameterReqiredness<t>.Optional optional2 = (ParameterReqiredness<t>.Optional)obj;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<t>(LanguagePrimitives.GenericComparer, optional.item, optional2.item);
                        }
                    }
                    else
                    {
                        // Tags are only 0 or 1, so the difference is -1, 0 or 1: Required compared
                        // with Optional gives 0 - 1 = -1.
                        return this.Tag - obj.Tag;
                    }
                }
                else
                {
                    // A non-null value compares greater than null.
                    return 1;
                }
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is of another type; null passes through
        /// and compares as above.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((ParameterReqiredness<t>)obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(ParameterReqiredness), but the items are compared with the
        /// caller's IComparer, as IStructuralComparable expects.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            ParameterReqiredness<t> parameterReqiredness = (ParameterReqiredness<t>)obj;
            if (this != null)
            {
                if (parameterReqiredness != null)
                {
                    if (this.Tag == parameterReqiredness.Tag)
                    {
                        if (this is ParameterReqiredness<t>.Required)
                        {
                            ParameterReqiredness<t>.Required required = (ParameterReqiredness<t>.Required)this;
                            ParameterReqiredness<t>.Required required2 = (ParameterReqiredness<t>.Required)parameterReqiredness;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<t>(comp, required.item, required2.item);
                        }
                        else
                        {
                            ParameterReqiredness<t>.Optional optional = (ParameterReqiredness<t>.Optional)this;
                            ParameterReqiredness<t>.Optional optional2 = (ParameterReqiredness<t>.Optional)parameterReqiredness;
                            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<t>(comp, optional.item, optional2.item);
                        }
                    }
                    else
                    {
                        return this.Tag - parameterReqiredness.Tag;
                    }
                }
                else
                {
                    return 1;
                }
            }
            else if (parameterReqiredness != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Hash combines the case tag and the item's hash under the caller's comparer, so equal
        /// values under that comparer hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num;
                if (this is ParameterReqiredness<t>.Required)
                {
                    ParameterReqiredness<t>.Required required = (ParameterReqiredness<t>.Required)this;
                    num = 0;
                    // Required starts num at 0, so the shift terms add 0 and the hash is
                    // -1640531527 plus the item hash.
                    num = -1640531527 +
                              (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<t>(comp, required.item)
                                  + ((num << 6) + (num >> 2)));
                    return num;
                }
                else
                {
                    ParameterReqiredness<t>.Optional optional = (ParameterReqiredness<t>.Optional)this;
                    num = 1;
                    // Optional starts num at 1: (1 << 6) + (1 >> 2) = 64 + 0 = 64, so the hash is
                    // -1640531527 plus the item hash plus 64, which separates the two cases even
                    // when the items are equal.
                    num = -1640531527 +
                              (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<t>(comp, optional.item)
                                  + ((num << 6) + (num >> 2)));
                    return num;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses F#'s generic equality comparer so the hash agrees with Equals(object).
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality: same case and items equal under the given comparer. An object of
        /// another type gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                ParameterReqiredness<t> parameterReqiredness = obj as ParameterReqiredness<t>;
                if (parameterReqiredness != null)
                {
                    if (this.Tag == parameterReqiredness.Tag)
                    {
                        if (this is ParameterReqiredness<t>.Required)
                        {
                            ParameterReqiredness<t>.Required required = (ParameterReqiredness<t>.Required)this;
                            ParameterReqiredness<t>.Required required2 = (ParameterReqiredness<t>.Required)parameterReqiredness;
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<t>(comp, required.item, required2.item);
                        }
                        else
                        {
                            ParameterReqiredness<t>.Optional optional = (ParameterReqiredness<t>.Optional)this;
                            ParameterReqiredness<t>.Optional optional2 = (ParameterReqiredness<t>.Optional)parameterReqiredness;
                            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<t>(comp, optional.item, optional2.item);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Kept for symmetry with the other branches: a null receiver equals only null.
                return obj == null;
            }
        }

        /// <summary>
        /// Typed equality: same tag and items equal under F# generic equality with
        /// equivalence-relation semantics, in which NaN equals NaN.
        /// </summary>
        public bool Equals(ParameterReqiredness<t> obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.Tag == obj.Tag)
                    {
                        if (this is ParameterReqiredness<t>.Required)
                        {
                            ParameterReqiredness<t>.Required required = (ParameterReqiredness<t>.Required)this;
                            ParameterReqiredness<t>.Required required2 = (ParameterReqiredness<t>.Required)obj;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<t>(required.item, required2.item);
                        }
                        else
                        {
                            ParameterReqiredness<t>.Optional optional = (ParameterReqiredness<t>.Optional)this;
                            ParameterReqiredness<t>.Optional optional2 = (ParameterReqiredness<t>.Optional)obj;
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<t>(optional.item, optional2.item);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return obj == null;
            }
        }

        /// <summary>
        /// Non-ParameterReqiredness objects and null give false; otherwise this defers to the typed
        /// Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            ParameterReqiredness<t> parameterReqiredness = obj as ParameterReqiredness<t>;
            if (parameterReqiredness != null)
            {
                return this.Equals(parameterReqiredness);
            }
            return false;
        }

        /// <summary>
        /// Case 0; Item exposes the value stored at construction, and the field never changes
        /// afterwards.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ArgParsing.ParameterReqiredness<>.RequiredDebugView))]
        [Serializable]
        public class Required : ArgParsing.ParameterReqiredness<t>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly t item;

            [DebuggerNonUserCode]
            internal Required(t item)
            {
                this.item = item;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public t Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }
        /// <summary>
        /// Case 1, laid out like Required; the Optional type itself is what sets Tag to 1.
        /// </summary>
        [SpecialName]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [DebuggerTypeProxy(typeof(ArgParsing.ParameterReqiredness<>.OptionalDebugView))]
        [Serializable]
        public class Optional : ArgParsing.ParameterReqiredness<t>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly t item;

            [DebuggerNonUserCode]
            internal Optional(t item)
            {
                this.item = item;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public t Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Debugger proxy named in Required's DebuggerTypeProxy; it shows only Item and hides the
        /// wrapped object.
        /// </summary>
        [SpecialName]
        internal class RequiredDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ArgParsing.ParameterReqiredness<t>.Required _obj;

            [DebuggerNonUserCode]
            public RequiredDebugView(ArgParsing.ParameterReqiredness<t>.Required obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public t Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger proxy for Optional, matching RequiredDebugView, so a debugger shows only the
        /// carried item.
        /// </summary>
        [SpecialName]
        internal class OptionalDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal ArgParsing.ParameterReqiredness<t>.Optional _obj;
            [DebuggerNonUserCode]
            public OptionalDebugView(ArgParsing.ParameterReqiredness<t>.Optional obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public t Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }
    }
}
