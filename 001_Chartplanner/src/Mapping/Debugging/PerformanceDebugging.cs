/*
 * Records where certain methods are first called during one user action. A UserActionScope, used
 * in a using block, names the action after the method that created it and clears the record both
 * when it starts and when it is disposed. Between those points, a method calls TrackMethodCalls,
 * which checks its caller for ShouldBeCalledOncePerUserActionAttribute and stores the stack trace
 * of that caller's first call. Every entry point does nothing unless debug mode is on and the
 * DoPerformanceDebugging setting is true, and that setting is read again on each call.
 */
namespace Chartplanner.Mapping.Debugging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;

    public class UserActionScope : IDisposable
    {
        public UserActionScope()
        {
            // Frame 0 is this constructor, so frame 1 is the method that opened the scope, and its
            // name becomes the current user action.
            var method = new StackTrace().GetFrame(1).GetMethod();
            PerformanceDebugging.UserActionStarted(method.Name);
        }

        public void Dispose()
        {
            PerformanceDebugging.UserActionEnded();
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ShouldBeCalledOncePerUserActionAttribute : Attribute
    {
    }

    static class PerformanceDebugging
    {
        private static readonly Dictionary<string, string> CallsWithinUserAction = new Dictionary<string, string>();
        private static readonly TraceSource Tracer = new TraceSource("Chartplanner.TrackMethodCalls");

        private static string CurrentUserAction;

        public static void TrackMethodCalls()
        {
            if (ApplicationDebugMode.DebugMode == DebugMode.InDebug &&
            Manager.Settings.GlobalSettingsManager.GetSetting<bool>(s => s.DoPerformanceDebugging))
            {
                // Frame 1 is the method that called TrackMethodCalls, so the attribute check
                // applies to that method and not to this one.
                var currentMethod = new StackTrace().GetFrame(1).GetMethod();
                if (ShoulBeCalledOncePerUserAction(currentMethod))
                {
                    // Only the first call is stored and later stack traces are dropped; keys are
                    // bare method names, so overloads share one entry.
                    if (!CallsWithinUserAction.TryGetValue(currentMethod.Name, out _))
                    {
                        CallsWithinUserAction.Add(currentMethod.Name, Environment.StackTrace);
                    }
                }
            }
        }

        private enum TraceEvents
        {
            UserActionStarted,
            FirstCallWithinUserAction,
            SecondMethodCallWithinUserAction,
            MethodCall,
            UserActionEnded,
            NestedUserActionDetected
        }

        private static bool ShoulBeCalledOncePerUserAction(MethodBase method)
        {
            var attributes = method.GetCustomAttributes(typeof(ShouldBeCalledOncePerUserActionAttribute), false);
            return attributes.Length > 0;
        }

        internal static void UserActionStarted(string callingMethodName)
        {
            if (ApplicationDebugMode.DebugMode == DebugMode.InDebug &&
            Manager.Settings.GlobalSettingsManager.GetSetting<bool>(s => s.DoPerformanceDebugging))
            {
                // Clearing on start means every new action begins with no recorded calls, even
                // when an earlier scope has not been disposed yet.
                CallsWithinUserAction.Clear();
                CurrentUserAction = callingMethodName;
            }
        }

        internal static void UserActionEnded()
        {
            if (ApplicationDebugMode.DebugMode == DebugMode.InDebug &&
            Manager.Settings.GlobalSettingsManager.GetSetting<bool>(s => s.DoPerformanceDebugging))
            {
                CallsWithinUserAction.Clear();
                CurrentUserAction = string.Empty;
            }
        }
    }
}
