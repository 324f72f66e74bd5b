/*
 * Joins path parts after trimming each one and stripping one leading and one trailing backslash,
 * then passes them to Path.Combine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Chartplanner.Helper.Utils
{
    public static class PathUtils
    {
        [Obsolete("Probeer hier af te blijven. Gebruik System.IO.Path.Combine() ! De VerySpecialCombine() doet net iets anders, vooral als er een absoluut path tussen zit; is niet bruikbaar als je eerste path een absoluut path is want dan ga je een backslah missen.")]
        public static string VerySpecialCombine(params string[] paths)
        {
            // Example: C:\Data\ , \charts and a.txt become C:\Data, charts and a.txt and join to
            // C:\Data\charts\a.txt. A rooted later part loses its backslash and no longer resets
            // Combine, and a first part like \Data becomes relative.
            var newPaths = new List<string>();
            foreach (var pathRaw in paths.ToList())
            {
                var path = pathRaw.Trim();
                if (path.EndsWith("\\"))
                {
                    path = path.Substring(0, path.Length - 1);
                }
                if (path.StartsWith("\\"))
                {
                    path = path.Substring(1, path.Length - 1);
                }
                newPaths.Add(path);
            }
            return System.IO.Path.Combine(newPaths.ToArray());
        }
    }
}
