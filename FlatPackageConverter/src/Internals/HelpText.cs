/*
 * Builds a function that takes an operation name and returns a usage message. The message reports
 * that operation as unsupported and lists the available operations with their required parameters
 * and examples. HelpTextData's static constructor turns a printf-style format with a single %s
 * into a string-to-string function, wraps it in FormatterClosure and stores it in a readonly
 * static field. HelpText.formater hands out that stored instance, and each Invoke forwards the
 * operation name to the wrapped function.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static class HelpText
{
    /// <summary>
    /// Reading this property first runs HelpTextData's static constructor if it has not run yet.
    /// Because the backing field is readonly, every read returns the same instance.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Value)]
    public static FSharpFunc<string, string> formater
    {
        get
        {
            return Internals.HelpTextData.UsageFormatter;
        }
    }

    /// <summary>
    /// Adds no behavior of its own: it holds one function and forwards each call to it unchanged.
    /// </summary>
    [Serializable]
    internal class FormatterClosure : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> formatter;

        internal FormatterClosure(FSharpFunc<string, string> formatter)
        {
            this.formatter = formatter;
        }

        /// <summary>
        /// For example, passing "foo" yields the usage text with foo between the square brackets of
        /// its first line. A null argument is passed through as is.
        /// </summary>
        public override string Invoke(string operation)
        {
            return formatter.Invoke(operation);
        }
    }
}

namespace Internals
{
    internal static class HelpTextData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<string, string> UsageFormatter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int HelpInitializationFlag;

        /// <summary>
        /// The runtime runs this once, before UsageFormatter is first read, so the formatter is
        /// ready whenever HelpText.formater is used.
        /// </summary>
        static HelpTextData()
        {
            // The format has exactly one %s placeholder, so PrintFormatToString returns a function
            // that takes one string. The text is fixed to \r\n line endings whatever the platform.
            FSharpFunc<string, string> usageFormat = ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, string>>(
                new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(
                    "\r\nОперация [%s] не поддерживается, доступные операции:\r\n\r\ndeleteVersions\r\n      Удаляет свойство версий пакетов из файла дескриптора, в том числе и в зависимостях пакета\r\n      Обязательные параметры: \r\n        --copyPath - Путь к директории с пакетами\r\n      Пример:\r\n        FlatPackageConverter.exe deleteVersions --copyPath=C:\\Path\\To\\WorkingCopy\r\n\r\nupdateDate\r\n      Увеличивает дату изменения пакета посредством её увеличения в дескрипторе пакета\r\n      Обязательные параметры: \r\n        --copyPath - Путь к директории с пакетами\r\n      Пример:\r\n        FlatPackageConverter.exe updateDate --copyPath=C:\\Path\\To\\WorkingCopy\r\n\r\ncheckoutPackagesVersion\r\n      Делает checkout всех пакетов версии --version, указанных по пути к Svn --repositoryUri\r\n      Обязательные параметры: \r\n        --repositoryUri - Путь к Svn с пакетами\r\n        --user - Пользователь Svn\r\n        --password - Пароль пользователя Svn\r\n        --version - Версия пакетов\r\n        --copyPath - Локальный путь куда выкачать пакеты\r\n      Пример:\r\n        FlatPackageConverter.exe checkoutPackagesVersion --repositoryUri=svn://test/repo --copyPath=C:\\Path\\To\\WorkingCopy\r\n            --user=svnuser --password=svnpassword --version=1.0.0\r\n\r\nexportPackagesVersion\r\n      Делает export(исходники без контроля версий) всех пакетов версии --version, указанных по пути к Svn --repositoryUri\r\n      Обязательные параметры: \r\n        --repositoryUri - Путь к Svn с пакетами\r\n        --user - Пользователь Svn\r\n        --password - Пароль пользователя Svn\r\n        --version - Версия пакетов\r\n        --copyPath - Локальный путь куда выкачать пакеты\r\n      Пример:\r\n        FlatPackageConverter.exe exportPackagesVersion --repositoryUri=svn://test/repo --copyPath=C:\\Path\\To\\WorkingCopy\r\n            --user=svnuser --password=svnpassword --version=1.0.0\r\n\r\nsetPackagesStaticVersion\r\n      Поочередно делает checkout всех пакетов по пути к Svn --repositoryUri версии --version и сохраняет локально\r\n      по пути --copyPath. Из файла descriptor.json удлаляет все свойства PackageVersion, а всем зависимостям значение\r\n      этого свойства равным --version. Заливает отбратно в Svn.\r\n\r\n      Обязательные параметры: \r\n        --repositoryUri - Путь к Svn с пакетами\r\n        --user - Пользователь Svn\r\n        --password - Пароль пользователя Svn\r\n        --version - Версия пакетов\r\n        --copyPath - Локальный путь куда выкачать пакеты\r\n      Пример:\r\n        FlatPackageConverter.exe setPackagesStaticVersion --repositoryUri=svn://test/repo --user=svnuser --password=svnpassword\r\n            --version=1.0.0\r\n"));
            // This is the only place the readonly field is assigned.
            UsageFormatter = new HelpText.FormatterClosure(usageFormat);
        }
    }
}
