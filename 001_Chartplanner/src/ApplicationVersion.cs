/*
 * Reports the entry assembly's version as major.minor.build, dropping the revision.
 */
using System.Reflection;

namespace Chartplanner
{
  internal static class ApplicationVersion
  {
    public static string GetVersion()
    {
      System.Version version = Assembly.GetEntryAssembly().GetName().Version;
      return $"{version.Major}.{version.Minor}.{version.Build}";
    }
  }
}
