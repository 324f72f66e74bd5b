using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;

namespace Chartplanner.Tests
{
    /// <summary>
    /// Test plumbing for Mono, which has no WPF. Entity Framework lists every type of the
    /// Chartplanner assembly when it builds its model; on .NET Framework it skips the types that
    /// cannot load, but Mono lists them lazily, past EF's catch, and the window classes (whose
    /// base types are in PresentationFramework) fail. This patches EF's listing to leave out the
    /// types that do not load here, as it does on Windows (with WpfTypesForReflection a few still
    /// fail, e.g. a Behavior of a WPF element). It touches nothing but that listing.
    /// </summary>
    public static class EntityFrameworkUnderMono
    {
        private static bool _patched;

        public static void Patch()
        {
            if (_patched || Type.GetType("Mono.Runtime") == null)
                return;
            _patched = true;

            var listing = typeof(System.Data.Entity.DbContext).Assembly
                .GetType("System.Data.Entity.Utilities.AssemblyExtensions")
                .GetMethod("GetAccessibleTypes", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            new Harmony("Chartplanner.Tests.EntityFrameworkUnderMono")
                .Patch(listing, prefix: new HarmonyMethod(typeof(EntityFrameworkUnderMono), nameof(LoadableTypes)));
        }

        private static bool LoadableTypes(Assembly assembly, ref IEnumerable<Type> __result)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            __result = types.Where(Loads).ToList();
            return false;
        }

        private static bool Loads(Type type)
        {
            try
            {
                // Sets the class up (fields, parents), as EF's checks on it do.
                return typeof(object).IsAssignableFrom(type) || true;
            }
            catch (TypeLoadException)
            {
                return false;
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
        }
    }
}
