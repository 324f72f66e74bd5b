using System;
using System.Windows.Input;
using Chartplanner.Model;
using Chartplanner.Manager;
using Chartplanner.Rtz.Common.Exceptions;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz
{
    /// <summary>
    /// Entry point for reading and writing RTZ routes. It picks the version-specific serializer and
    /// converter pair for each direction. Each version keeps its own model types, so the serializer
    /// and converter must always come from the same version namespace.
    /// </summary>
    public class RtzManager
    {
        /// <summary>
        /// Imports a route from RTZ XML content.
        /// </summary>
        /// <param name="rtzContent">The RTZ XML content as a string</param>
        /// <returns>A Route object converted from the RTZ content</returns>
        public IRoute ImportRoute(string rtzContent)
        {
            // Whitespace-only content is rejected the same way as null, before any XML parsing is
            // tried.
            if (string.IsNullOrWhiteSpace(rtzContent))
            {
                throw new ArgumentNullException(nameof(rtzContent));
            }

            // Detect RTZ version
            RtzVersion detectedVersion = DetectRtzVersion(rtzContent);

            // Route to appropriate version-specific deserializer
            if (detectedVersion == RtzVersion.V1_0)
            {
                // The deserialized model is passed to the converter of the same version, which
                // expects that version's concrete model types behind IRtzRoute.
                V1_0.RtzSerializer serializer = new V1_0.RtzSerializer();
                IRtzRoute rtzRoute = serializer.Deserialize(rtzContent);
                
                // Convert to generic Route using version-specific converter
                V1_0.Converter converter = new V1_0.Converter();
                return converter.ConvertToRoute(rtzRoute);
            }
            else if (detectedVersion == RtzVersion.V1_1)
            {
                V1_1.RtzSerializer serializer = new V1_1.RtzSerializer();
                IRtzRoute rtzRoute = serializer.Deserialize(rtzContent);
                
                // Convert to generic Route using version-specific converter
                V1_1.Converter converter = new V1_1.Converter();
                return converter.ConvertToRoute(rtzRoute);
            }
            else if (detectedVersion == RtzVersion.V1_2)
            {
                V1_2.RtzSerializer serializer = new V1_2.RtzSerializer();
                IRtzRoute rtzRoute = serializer.Deserialize(rtzContent);
                
                // Convert to generic Route using version-specific converter
                V1_2.Converter converter = new V1_2.Converter();
                return converter.ConvertToRoute(rtzRoute);
            }
            else
            {
                // Reached only if the enum gains a value that has no branch here. DetectRtzVersion
                // itself only returns the three handled versions or throws.
                throw new InvalidRtzException($"RTZ version {detectedVersion} is not supported. Supported versions: V1_0, V1_1, V1_2");
            }
        }

        /// <summary>
        /// Exports a route to RTZ XML content.
        /// </summary>
        /// <param name="route">The route to export</param>
        /// <param name="routeName">The name to use for the exported route</param>
        /// <param name="version">The RTZ version to use for export</param>
        /// <returns>RTZ XML content as a string, or null if the operation was cancelled</returns>
        public string ExportRoute(IRoute route, string routeName, RtzVersion version)
        {
            // A null return means the user cancelled, so argument errors must throw instead of
            // returning null.
            if (route == null)
            {
                throw new ArgumentNullException(nameof(route));
            }
            // The name is required because every converter's ConvertToRtzRoute receives it to
            // build the route element.
            if (string.IsNullOrWhiteSpace(routeName))
            {
                throw new ArgumentNullException(nameof(routeName));
            }

            // Determine the effective export version
            RtzVersion effectiveVersion = version;

            // Check if route was imported and if versions differ
            if (route.ImportedRtzRoute != null)
            {
                // Throws a plain Exception if the stored route carries a version string other than
                // "1.0", "1.1" or "1.2".
                RtzVersion importedVersion = GetImportedRouteVersion(route.ImportedRtzRoute);
                
                if (importedVersion != version)
                {
                    // Show warning dialog
                    VersionMismatchChoice choice = ShowVersionMismatchWarning(importedVersion, version);
                    
                    // Only an explicit choice changes the outcome here. UseExportVersion, or any
                    // other value, falls through with the requested version.
                    if (choice == VersionMismatchChoice.CancelExport)
                    {
                        return null; // User cancelled
                    }
                    else if (choice == VersionMismatchChoice.UseImportedVersion)
                    {
                        effectiveVersion = importedVersion; // User wants to keep original version
                    }
                }
            }

            // Export using the effective version
            if (effectiveVersion == RtzVersion.V1_0)
            {
                V1_0.Converter converter = new V1_0.Converter();
                // The "as" cast yields null if the converter returns another model type, and that
                // null is what gets passed on to Serialize.
                V1_0.Models.Route rtzRoute = converter.ConvertToRtzRoute(route, routeName) as V1_0.Models.Route;
                V1_0.RtzSerializer serializer = new V1_0.RtzSerializer();
                return serializer.Serialize(rtzRoute);
            }
            else if (effectiveVersion == RtzVersion.V1_1)
            {
                V1_1.Converter converter = new V1_1.Converter();
                V1_1.Models.Route rtzRoute = converter.ConvertToRtzRoute(route, routeName) as V1_1.Models.Route;
                V1_1.RtzSerializer serializer = new V1_1.RtzSerializer();
                return serializer.Serialize(rtzRoute);
            }
            else if (effectiveVersion == RtzVersion.V1_2)
            {
                V1_2.Converter converter = new V1_2.Converter();
                V1_2.Models.Route rtzRoute = converter.ConvertToRtzRoute(route, routeName) as V1_2.Models.Route;
                V1_2.RtzSerializer serializer = new V1_2.RtzSerializer();
                return serializer.Serialize(rtzRoute);
            }
            else
            {
                // Only reachable for an enum value with no branch above, because effectiveVersion
                // is either the caller's value or a value mapped from "1.0", "1.1" or "1.2".
                throw new InvalidRtzException($"RTZ version {effectiveVersion} is not supported. Supported versions: V1_0, V1_1, V1_2");
            }
        }

        /// <summary>
        /// Detects the RTZ version from XML content by examining namespace and version attributes.
        /// </summary>
        /// <param name="rtzContent">The RTZ XML content as a string</param>
        /// <returns>The detected RTZ version (V1_0, V1_1 or V1_2)</returns>
        /// <exception cref="InvalidRtzException">Thrown when the content is not valid RTZ or version cannot be determined</exception>
        private RtzVersion DetectRtzVersion(string rtzContent)
        {
            if (string.IsNullOrWhiteSpace(rtzContent))
            {
                throw new ArgumentNullException(nameof(rtzContent));
            }

            // Only XmlException is wrapped here. The InvalidRtzException thrown inside the try
            // propagates unchanged, because the catch does not match it.
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // Parses the entire string. Malformed XML throws XmlException, which the catch
                // below turns into RtzSerializationException.
                doc.LoadXml(rtzContent);

                System.Xml.XmlElement root = doc.DocumentElement;
                // LocalName is compared, so the root is accepted whatever its prefix or namespace.
                // Any root other than "route" is rejected.
                if (root == null || root.LocalName != "route")
                {
                    throw new InvalidRtzException("Invalid RTZ file: missing route element. The file does not appear to be a valid RTZ format file.");
                }

                // Check version attribute (highest priority)
                string versionAttr = root.GetAttribute("version");
                // An explicit version attribute decides the version even when the namespace names
                // a different one. An empty attribute counts as absent, since GetAttribute returns
                // an empty string for a missing attribute.
                if (!string.IsNullOrEmpty(versionAttr))
                {
                    // Only the exact strings "1.0", "1.1" and "1.2" match. Values like "1.10" or "
                    // 1.1" throw instead of falling back to the namespace.
                    switch (versionAttr)
                    {
                        case "1.0":
                            return RtzVersion.V1_0;
                        case "1.1":
                            return RtzVersion.V1_1;
                        case "1.2":
                            return RtzVersion.V1_2;
                        default:
                            throw new InvalidRtzException($"RTZ version {versionAttr} is not supported. Supported versions: 1.0, 1.1, 1.2");
                    }
                }

                // Check namespace if version attribute not found
                string namespaceUri = root.NamespaceURI;
                // Fallback used only when there is no version attribute. A root with no namespace
                // has an empty NamespaceURI and ends in the default case.
                switch (namespaceUri)
                {
                    case "http://www.cirm.org/RTZ/1/0":
                        return RtzVersion.V1_0;
                    case "http://www.cirm.org/RTZ/1/1":
                        return RtzVersion.V1_1;
                    case "http://www.cirm.org/RTZ/1/2":
                        return RtzVersion.V1_2;
                    default:
                        throw new InvalidRtzException($"Unable to determine RTZ version. Invalid or missing namespace: '{namespaceUri}'. Expected 'http://www.cirm.org/RTZ/1/0', 'http://www.cirm.org/RTZ/1/1', or 'http://www.cirm.org/RTZ/1/2'.");
                }
            }
            catch (System.Xml.XmlException ex)
            {
                throw new RtzSerializationException($"Invalid XML content in RTZ file. The file is malformed and cannot be parsed. Details: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Gets the RTZ version from an imported route.
        /// </summary>
        /// <param name="importedRoute">The imported RTZ route</param>
        /// <returns>The RTZ version of the imported route</returns>
        private RtzVersion GetImportedRouteVersion(IRtzRoute importedRoute)
        {
            // Uses the same exact-string mapping as the version attribute in DetectRtzVersion, so
            // both must be kept in step when a version is added.
            switch (importedRoute.Version)
            {
                case "1.0":
                    return RtzVersion.V1_0;
                case "1.1":
                    return RtzVersion.V1_1;
                case "1.2":
                    return RtzVersion.V1_2;
                default:
                    throw new Exception($"Unsupported RTZ version: {importedRoute.Version}. Expected '1.0', '1.1', or '1.2'.");
            }
        }

        /// <summary>
        /// Shows a warning dialog when RTZ versions don't match.
        /// </summary>
        /// <param name="importedVersion">The original imported version</param>
        /// <param name="exportVersion">The chosen export version</param>
        /// <returns>The user's choice</returns>
        private VersionMismatchChoice ShowVersionMismatchWarning(RtzVersion importedVersion, RtzVersion exportVersion)
        {
            // Set default mouse cursor when showing dialog
            Mouse.OverrideCursor = Cursors.Arrow;

            // Stays null unless one of the three button actions runs. That relies on
            // ShowDynamicQuestion invoking the chosen action before it returns.
            VersionMismatchChoice? versionChoice = null;

            // Any version other than V1_0 and V1_1 is labelled "v1.2".
            string importedVersionString = importedVersion == RtzVersion.V1_1 ? "v1.1" : importedVersion == RtzVersion.V1_0 ? "v1.0" : "v1.2";
            string exportVersionString = exportVersion == RtzVersion.V1_1 ? "v1.1" : exportVersion == RtzVersion.V1_0 ? "v1.0" : "v1.2";

            // Create detailed message about potential differences
            string differencesInfo = GetRtzDifferencesBetweenVersions(importedVersion, exportVersion);

            // A new factory is created on every call, and the dialog it shows is modal with
            // respect to this method.
            UserInteractionFactory userInteractionFactory = new UserInteractionFactory();
            string question = $"Version mismatch detected\n\nRoute was imported as RTZ {importedVersionString}\nExporting as RTZ {exportVersionString}\n\n{differencesInfo}\n\nDo you want to continue with the export?";
            
            userInteractionFactory.AskUser.ShowDynamicQuestion(
                "RTZ Version Conversion Warning",
                question,
                new System.Collections.Generic.Dictionary<string, System.Action>
                {
                    { $"Continue with version {exportVersionString}", () => versionChoice = VersionMismatchChoice.UseExportVersion },
                    { $"Export with imported version ({importedVersionString}) instead", () => versionChoice = VersionMismatchChoice.UseImportedVersion },
                    { "Cancel", () => versionChoice = VersionMismatchChoice.CancelExport }
                });

            // Restore wait cursor after dialog
            Mouse.OverrideCursor = Cursors.Wait;

            // If the dialog closes without any action running, this returns the enum's zero value,
            // and ExportRoute acts on whatever choice that value is.
            return versionChoice.GetValueOrDefault();
        }

        /// <summary>
        /// Gets information about what might be different between RTZ versions.
        /// </summary>
        /// <param name="importedVersion">The imported version</param>
        /// <param name="exportVersion">The export version</param>
        /// <returns>A description of the differences</returns>
        private string GetRtzDifferencesBetweenVersions(RtzVersion importedVersion, RtzVersion exportVersion)
        {
            // These texts are shown to the user only. They describe the differences and do not
            // perform any of the listed changes themselves.
            if (importedVersion == RtzVersion.V1_0 && exportVersion == RtzVersion.V1_1)
                return "What will change:\n" +
                       "- Waypoint turning radius is now limited to 5 nautical miles maximum (previously 10 NM)\n" +
                       "- Any manufacturer-specific information will be lost (this doesn't affect the actual route)\n" +
                       "\n" +
                       "What you need to do:\n" +
                       "- Check any waypoints with large turning radii - they'll be automatically reduced to 5 NM if needed";

            if (importedVersion == RtzVersion.V1_0 && exportVersion == RtzVersion.V1_2)
                return "What will change:\n" +
                       "- Waypoint turning radius is now limited to 5 nautical miles maximum (previously 10 NM)\n" +
                       "- Waypoint revision attribute is now required\n" +
                       "- Any manufacturer-specific information will be lost (this doesn't affect the actual route)\n" +
                       "\n" +
                       "What you need to do:\n" +
                       "- Check any waypoints with large turning radii - they'll be automatically reduced to 5 NM if needed";

            if (importedVersion == RtzVersion.V1_1 && exportVersion == RtzVersion.V1_0)
                return "What will change:\n" +
                       "- Waypoint turning radius limit increases to 10 nautical miles maximum (from 5 NM)\n" +
                       "- Any manufacturer-specific information will be lost (this doesn't affect the actual route)";

            if (importedVersion == RtzVersion.V1_1 && exportVersion == RtzVersion.V1_2)
                return "What will change:\n" +
                       "- Waypoint revision attribute is now required (will default to 0 if not present)\n" +
                       "- Leg extensions support is now available";

            if (importedVersion == RtzVersion.V1_2 && exportVersion == RtzVersion.V1_0)
                return "What will change:\n" +
                       "- Waypoint turning radius limit increases to 10 nautical miles maximum (from 5 NM)\n" +
                       "- Waypoint revision attribute becomes optional\n" +
                       "- Any manufacturer-specific information will be lost (this doesn't affect the actual route)";

            if (importedVersion == RtzVersion.V1_2 && exportVersion == RtzVersion.V1_1)
                return "What will change:\n" +
                       "- Waypoint revision attribute becomes optional\n" +
                       "- Leg extensions will be removed";

            // Also returned for any pair not listed above, though ExportRoute only calls this when
            // the two versions differ.
            return "No changes expected between the same versions.";
        }
    }
}
