using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace GameKit.Logging
{
    public static class LogEx
    {
        /// <summary>
        /// Logs the calling method's name with the given values, e.g. "Init(ScreenMap)".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Method(this ILog log, params object[] args)
        {
            log.Debug(string.Format("{0}({1})", GetCaller(), string.Join(", ", args)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MethodFormat(this ILog log, string format, params object[] args)
        {
            log.Debug(string.Format("{0}: {1}", GetCaller(), string.Format(format, args)));
        }

        /// <summary>
        /// Coroutines and lambdas report the method they were written in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetCaller()
        {
            var method = new StackFrame(2).GetMethod();
            var name = method.Name == "MoveNext" ? method.DeclaringType.Name : method.Name;
            return name.StartsWith("<") ? name.Split('<', '>')[1] : name;
        }
    }
}
