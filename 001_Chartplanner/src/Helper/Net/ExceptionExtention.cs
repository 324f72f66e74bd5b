/*
 * Extension methods that flatten an exception tree into text. The short form collects messages,
 * and the long form adds type names and stack traces. Both recurse into every inner exception of
 * an AggregateException, or else into the single InnerException. Both also expand the loader
 * exceptions of a ReflectionTypeLoadException and the publication-not-found exceptions carried by
 * an NtmUpdateFailedException.
 */
using System;
using System.Linq;
using System.Reflection;
using Chartplanner.Manager.CatalogManager.Validators;

namespace Chartplanner.Helper.Net
{
    public static class ExceptionExtention
    {
        public static string ExceptionMessagesToString(this Exception ex)
        {
            var innerExeptions = "";
            var aggregateException = ex as AggregateException;

            if (aggregateException != null)
            {
                // For an AggregateException only InnerExceptions are walked, so its InnerException
                // property is not added a second time.
                innerExeptions += string.Join(Environment.NewLine,
                    aggregateException.InnerExceptions.Select(e => e.ExceptionMessagesToString()));
            }
            else if (ex.InnerException != null)
            {
                innerExeptions = ex.InnerException.ExceptionMessagesToString();
            }

            var message = ex.Message + Environment.NewLine;


            var reflectionException = ex as ReflectionTypeLoadException;
            if (reflectionException != null)
            {
                foreach (var loaderException in reflectionException.LoaderExceptions)
                {
                    message += loaderException.Message + Environment.NewLine;
                }
            }


            var updateException = ex as NtmUpdateFailedException;
            if (updateException != null)
            {
                foreach (var publicationNotFound in updateException.PublicationNotFoundExceptions)
                {
                    // Each nested publication exception is indented with "  - " and adds its own
                    // recursive message text.
                    message += "  - " + publicationNotFound.ExceptionMessagesToString();
                }
            }

            return message + (string.IsNullOrWhiteSpace(innerExeptions) ? "" : innerExeptions);
        }

        public static string ExceptionToString(this Exception ex)
        {
            var innerExeptions = "";
            var aggregateException = ex as AggregateException;

            if (aggregateException != null)
            {
                var count = 0;
                innerExeptions += string.Join(Environment.NewLine,
                    aggregateException.InnerExceptions.Select(e => string.Format("[{0}] of aggregate: {1}", ++count, e.ExceptionToString())));
            }
            else if (ex.InnerException != null)
            {
                // A single inner exception gets a trailing newline, while aggregate entries are
                // joined by newlines with none at the end.
                innerExeptions = ex.InnerException.ExceptionToString() + Environment.NewLine;
            }


            var exceptionsString = "";

            exceptionsString += string.Format(
                "EXCEPTION: [{0}]{1}MESSAGE: {2}{3}STACKTRACE: {4}{5}",
                ex.GetType(),
                Environment.NewLine,
                ex.Message,
                Environment.NewLine,
                ex.StackTrace,
                Environment.NewLine
            );

            var reflectionException = ex as ReflectionTypeLoadException;
            if (reflectionException != null)
            {
                foreach (var loaderException in reflectionException.LoaderExceptions)
                {
                    exceptionsString += loaderException.Message + Environment.NewLine + loaderException.StackTrace + Environment.NewLine + Environment.NewLine;

                }
            }


            var updateException = ex as NtmUpdateFailedException;
            if (updateException != null)
            {
                foreach (var publicationNotFound in updateException.PublicationNotFoundExceptions)
                {
                    exceptionsString += "  - " + publicationNotFound.ExceptionToString();
                }
            }

            // The inner text follows the outer text with an "INNER " prefix, for example "INNER
            // [1] of aggregate: EXCEPTION: ...". Each deeper level repeats the prefix.
            return exceptionsString + (string.IsNullOrWhiteSpace(innerExeptions) ? "" : "INNER " + innerExeptions);
        }
    }
}
