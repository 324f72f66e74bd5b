// Stand-in for Squirrel's release entry and update information (see UpdateManager): only the members the program reads.
using System;
using System.Collections.Generic;

namespace Squirrel
{
    public class ReleaseEntry
    {
        public Version Version { get; set; }

        public long Filesize { get; set; }

        public string EntryAsString => $"{Version} {Filesize}";
    }

    public class UpdateInfo
    {
        public List<ReleaseEntry> ReleasesToApply { get; } = new List<ReleaseEntry>();

        public ReleaseEntry FutureReleaseEntry { get; set; }
    }
}
