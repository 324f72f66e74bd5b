// Stand-in for Squirrel's release entries: one line of a RELEASES file ("SHA1 File-1.2.3-full.nupkg size") and the updates found in it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Squirrel
{
    public class ReleaseEntry
    {
        private static readonly Regex PackageName = new Regex(@"-(?<version>\d+(\.\d+){1,3})-(?<kind>full|delta)\.nupkg$", RegexOptions.IgnoreCase);

        public string SHA1 { get; private set; }
        public string Filename { get; private set; }
        public long Filesize { get; private set; }
        public Version Version { get; private set; }
        public bool IsDelta { get; private set; }

        public string EntryAsString => $"{SHA1} {Filename} {Filesize}";

        internal static List<ReleaseEntry> ParseReleaseFile(string content) =>
            (content ?? string.Empty)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(parts => parts.Length == 3 && PackageName.IsMatch(parts[1]))
                .Select(parts =>
                {
                    var match = PackageName.Match(parts[1]);
                    return new ReleaseEntry
                    {
                        SHA1 = parts[0],
                        Filename = parts[1],
                        Filesize = long.Parse(parts[2]),
                        Version = new Version(match.Groups["version"].Value),
                        IsDelta = match.Groups["kind"].Value.Equals("delta", StringComparison.OrdinalIgnoreCase)
                    };
                })
                .ToList();
    }

    public class UpdateInfo
    {
        public UpdateInfo(Version currentlyInstalledVersion, IEnumerable<ReleaseEntry> releases)
        {
            ReleasesToApply = releases.Where(r => r.Version > currentlyInstalledVersion).OrderBy(r => r.Version).ToList();
            FutureReleaseEntry = ReleasesToApply.LastOrDefault(r => !r.IsDelta) ?? ReleasesToApply.LastOrDefault();
        }

        public List<ReleaseEntry> ReleasesToApply { get; }
        public ReleaseEntry FutureReleaseEntry { get; }
    }
}
