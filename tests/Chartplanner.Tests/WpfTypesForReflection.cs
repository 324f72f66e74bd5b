using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Chartplanner.Tests
{
    /// <summary>
    /// Test plumbing for Mono, which has no WPF: Entity Framework lists every type of the
    /// Chartplanner assembly when it builds its model, and under Mono that fails on the window
    /// classes. When an assembly such as PresentationFramework cannot be found, this loads the
    /// .NET Framework reference assembly of that name from the restored NuGet package (whose
    /// metadata is all that listing types needs) after renaming its ReferenceAssemblyAttribute,
    /// which Mono refuses to load. Mono's own WindowsBase and System.Xaml lack types that these
    /// name, so they are pointed at the reference copies of those two, renamed. No WPF code runs
    /// through it: the reference assemblies' methods have no bodies.
    /// </summary>
    public static class WpfTypesForReflection
    {
        // Runs as the test assembly loads, before any test: Mono remembers a referenced assembly
        // that it once failed to find, so a test that touched a WPF type first would leave every
        // later one without it.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;

            var packages = Environment.GetEnvironmentVariable("NUGET_PACKAGES")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
            var package = Path.Combine(packages, "microsoft.netframework.referenceassemblies.net48");
            if (!Directory.Exists(package))
                return;
            var folder = Directory.GetDirectories(package)
                .Select(version => Path.Combine(version, "build", ".NETFramework", "v4.8"))
                .FirstOrDefault(Directory.Exists);
            if (folder == null)
                return;

            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                var renamed = Renamed.FirstOrDefault(r => r.Value == name);
                var file = Path.Combine(folder, (renamed.Key ?? name) + ".dll");
                if (!File.Exists(file))
                    return null;
                var bytes = File.ReadAllBytes(file);
                Replace(bytes, "ReferenceAssemblyAttribute", "ReferenceAssemblyAttributX");
                foreach (var pair in Renamed)
                    Replace(bytes, pair.Key, pair.Value);
                return Assembly.Load(bytes);
            };
        }

        // Names of the same length, so that the metadata's string heap keeps its layout.
        private static readonly KeyValuePair<string, string>[] Renamed =
        {
            new KeyValuePair<string, string>("WindowsBase", "WindowsBasX"),
            new KeyValuePair<string, string>("System.Xaml", "System.XamX")
        };

        private static void Replace(byte[] bytes, string from, string to)
        {
            var find = Encoding.ASCII.GetBytes(from + "\0");
            var with = Encoding.ASCII.GetBytes(to);
            for (var i = 0; i + find.Length <= bytes.Length; i++)
            {
                var j = 0;
                while (j < find.Length && bytes[i + j] == find[j])
                    j++;
                if (j == find.Length)
                    Array.Copy(with, 0, bytes, i, with.Length);
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    // Not in .NET Framework 4.8; the compiler needs only its name.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
