using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Text.RegularExpressions;
using Chartplanner.Rtz.Common.Exceptions;
using Chartplanner.Rtz.Common.Models;

namespace Chartplanner.Rtz.Common
{
    /// <summary>
    /// Base class for RTZ serialization and deserialization operations.
    /// </summary>
    /// <typeparam name="TRoute">The version-specific route type.</typeparam>
    public abstract class RtzSerializer<TRoute> where TRoute : IRtzRoute
    {
        private readonly XmlSerializer _serializer;
        private readonly XmlSerializerNamespaces _namespaces;
        private readonly string _xmlNamespace;

        /// <summary>
        /// Initializes a new instance of the RtzSerializer class.
        /// </summary>
        /// <param name="xmlNamespace">The XML namespace for the RTZ format.</param>
        protected RtzSerializer(string xmlNamespace)
        {
            // Blank or whitespace namespaces are rejected, since the root element would otherwise
            // be written with an unusable default namespace.
            if (string.IsNullOrWhiteSpace(xmlNamespace))
                throw new ArgumentNullException(nameof(xmlNamespace));

            _xmlNamespace = xmlNamespace;
            // Built once per instance and reused; the serializer works on the concrete TRoute
            // type, not the interface.
            _serializer = new XmlSerializer(typeof(TRoute));
            _namespaces = new XmlSerializerNamespaces();
            // An empty prefix makes the RTZ namespace the default, so elements are written without
            // a prefix.
            _namespaces.Add(string.Empty, xmlNamespace);
            _namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
        }

        /// <summary>
        /// Deserializes an RTZ XML string to a route object.
        /// </summary>
        /// <param name="rtzContent">The RTZ XML content as a string.</param>
        /// <returns>The deserialized route object.</returns>
        /// <exception cref="RtzSerializationException">Thrown when deserialization fails.</exception>
        public IRtzRoute Deserialize(string rtzContent)
        {
            if (rtzContent == null)
                throw new ArgumentNullException(nameof(rtzContent));

            try
            {
                // Normalize namespaces in the XML content to support multiple schema versions
                var normalizedContent = NormalizeRootNamespace(rtzContent);
                // Remove extension type attributes to prevent XmlSerializer conflicts with dynamic types
                normalizedContent = RemoveExtensionTypeAttributes(normalizedContent);
                
                using var stringReader = new StringReader(normalizedContent);
                using var xmlReader = XmlReader.Create(stringReader);
                
                // An element that cannot be cast to TRoute surfaces as InvalidCastException, which
                // neither catch block handles.
                var route = (TRoute)_serializer.Deserialize(xmlReader);
                
                // Validate the deserialized route
                ValidateRoute(route);
                
                return route;
            }
            catch (InvalidOperationException ex) when (
                ex.Message.Contains("The DateTime represented by the string is not supported") ||
                ex.InnerException?.Message?.Contains("The DateTime represented by the string is not supported") == true)
            {
                // Provide a clear validation error for invalid dates
                throw new RtzValidationException(
                    "Invalid date format found in RTZ file. The date contains an invalid day (e.g., February 30th). " +
                    "Please check all date values in the schedule elements for validity.");
            }
            catch (InvalidOperationException ex)
            {
                throw new RtzSerializationException(
                    $"Failed to deserialize RTZ content. The XML content is malformed or does not match the expected RTZ schema. Details: {ex.Message}", 
                    ex);
            }
        }

        /// <summary>
        /// Normalizes the root element namespace to the expected namespace for this serializer version.
        /// </summary>
        /// <param name="xmlContent">The XML content to normalize.</param>
        /// <returns>The XML content with normalized root namespace.</returns>
        private string NormalizeRootNamespace(string xmlContent)
        {
            // The first occurrence of "<route" is taken, so a match inside an earlier comment or
            // processing instruction would be rewritten instead; a root such as "<routeX" also
            // matches.
            var rootStart = xmlContent.IndexOf("<route");
            if (rootStart == -1)
                return xmlContent;

            // The first '>' after the tag start is taken as its end, so a '>' inside an attribute
            // value would cut the tag short.
            var tagEnd = xmlContent.IndexOf('>', rootStart);
            if (tagEnd == -1)
                return xmlContent;

            var rootTag = xmlContent.Substring(rootStart, tagEnd - rootStart + 1);
            // Only the default xmlns attribute is removed; prefixed declarations such as xmlns:xsi
            // have a colon and stay intact.
            var updatedTag = System.Text.RegularExpressions.Regex.Replace(
                rootTag,
                $"\\s+xmlns\\s*=\\s*\\\"[^\\\"]*\\\"",
                string.Empty);

            // A self-closing root like "<route/>" becomes "<route/ xmlns=...>", because only '>'
            // is trimmed.
            updatedTag = updatedTag.TrimEnd('>').TrimEnd() + $" xmlns=\"{_xmlNamespace}\">";

            return xmlContent.Substring(0, rootStart) + updatedTag + xmlContent.Substring(tagEnd + 1);
        }
        
        /// <summary>
        /// Removes type attributes from extension elements to prevent conflicts with XmlSerializer.
        /// Some RTZ files include extensions with type attributes, but our dynamic Extension class
        /// doesn't support these attributes and causes serialization conflicts.
        /// </summary>
        /// <param name="xmlContent">The XML content to process.</param>
        /// <returns>The XML content with type attributes removed from extension elements.</returns>
        private string RemoveExtensionTypeAttributes(string xmlContent)
        {
            // Remove xsi:type attributes from extension elements using regex
            // Pattern matches: <extension ... xsi:type="..." ...>
            var pattern = @"(<extension\s+[^>]*?)\s*\w+:type\s*=\s*[""'][^""']*[""']";
            var replacement = "$1";
            
            // IgnoreCase means "<Extension" tags are also matched.
            return Regex.Replace(xmlContent, pattern, replacement, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Serializes a route object to an RTZ XML string.
        /// </summary>
        /// <param name="route">The route object to serialize.</param>
        /// <returns>The RTZ XML content as a string.</returns>
        public string Serialize(IRtzRoute route)
        {
            if (route == null)
                throw new ArgumentNullException(nameof(route));

            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "    ",
                OmitXmlDeclaration = false,
                Encoding = new UTF8Encoding(false) // No BOM
            };

            // A byte stream is used instead of a StringWriter so the declaration reports the
            // configured UTF-8 rather than UTF-16.
            using var stringWriter = new MemoryStream();
            using var xmlWriter = XmlWriter.Create(stringWriter, settings);
            
            _serializer.Serialize(xmlWriter, route, _namespaces);
            // Flushing before ToArray is required; the writer is disposed only at method exit, so
            // unflushed output would be missing.
            xmlWriter.Flush();
            
            // Convert to string using UTF-8 without BOM
            var utf8Encoding = new UTF8Encoding(false);
            // Decoding the same BOM-less UTF-8 keeps the returned string free of a leading U+FEFF.
            return utf8Encoding.GetString(stringWriter.ToArray());
        }

        /// <summary>
        /// Validates a deserialized route object.
        /// </summary>
        /// <param name="route">The route to validate.</param>
        /// <exception cref="RtzValidationException">Thrown when route validation fails.</exception>
        private void ValidateRoute(IRtzRoute route)
        {
            // Validate RouteInfo if present
            var routeInfo = route?.RouteInfo;
            if (routeInfo != null)
            {
                RtzValidationHelper.ValidateRouteInfo(routeInfo);
            }

            // Validate waypoints
            var waypoints = GetWaypoints(route);
            // The getters never return null, so these null checks always pass.
            if (waypoints != null)
            {
                RtzValidationHelper.ValidateWaypointIds(waypoints);
            }

            // Validate schedules
            var schedules = GetSchedules(route);
            if (schedules != null)
            {
                foreach (var schedule in schedules)
                {
                    // Validate manual schedule elements
                    var manualElements = GetManualScheduleElements(schedule);
                    if (manualElements != null)
                    {
                        // Each list goes through both the value checks and the waypoint reference
                        // checks.
                        var manualElementsList = manualElements.ToList();
                        RtzValidationHelper.ValidateScheduleElements(manualElementsList);
                        
                        if (waypoints != null)
                        {
                            RtzValidationHelper.ValidateScheduleElementWaypointIds(manualElementsList, waypoints);
                        }
                    }

                    // Validate calculated schedule elements
                    var calculatedElements = GetCalculatedScheduleElements(schedule);
                    if (calculatedElements != null)
                    {
                        var calculatedElementsList = calculatedElements.ToList();
                        RtzValidationHelper.ValidateScheduleElements(calculatedElementsList);
                        
                        if (waypoints != null)
                        {
                            RtzValidationHelper.ValidateScheduleElementWaypointIds(calculatedElementsList, waypoints);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts waypoints from a route object.
        /// </summary>
        /// <param name="route">The route object.</param>
        /// <returns>List of waypoints.</returns>
        protected List<IWaypoint> GetWaypoints(IRtzRoute route)
        {
            // Each getter copies into a new list, so validation never modifies the route's own
            // collections.
            return route.Waypoints?.WaypointList?.ToList() ?? [];
        }

        /// <summary>
        /// Extracts schedules from a route object.
        /// </summary>
        /// <param name="route">The route object.</param>
        /// <returns>List of schedules.</returns>
        protected List<ISchedule> GetSchedules(IRtzRoute route)
        {
            return route.Schedules?.ScheduleList?.ToList() ?? [];
        }

        /// <summary>
        /// Extracts manual schedule elements from a schedule object.
        /// </summary>
        /// <param name="schedule">The schedule object.</param>
        /// <returns>List of manual schedule elements.</returns>
        protected List<IScheduleElement> GetManualScheduleElements(ISchedule schedule)
        {
            // A schedule without manual or calculated elements yields an empty list, so it adds
            // nothing to validation.
            return schedule?.Manual?.ScheduleElements?.ToList() ?? [];
        }

        /// <summary>
        /// Extracts calculated schedule elements from a schedule object.
        /// </summary>
        /// <param name="schedule">The schedule object.</param>
        /// <returns>List of calculated schedule elements.</returns>
        protected List<IScheduleElement> GetCalculatedScheduleElements(ISchedule schedule)
        {
            return schedule?.Calculated?.ScheduleElements?.ToList() ?? [];
        }
    }
}
