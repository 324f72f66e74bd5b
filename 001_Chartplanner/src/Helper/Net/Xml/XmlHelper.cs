using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Chartplanner.Helper.Net.Xml
{
    public class XmlHelper
    {
        /// <summary>
        /// Validates the Xml Document against the Xsd schema.
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="targetNamespace">Schema Target Namespace</param>
        /// <param name="schemaDocument">Schema XML formatted string</param>
        public void ValidateFileAgainstSchema(XDocument doc, string targetNamespace, string schemaDocument)
        {
            // Warnings are collected into the message but only an error makes the method throw.
            var hasErrors = false;
            var sb = new StringBuilder();
            using (var sr = new StringReader(schemaDocument))
            using (var r = XmlReader.Create(sr))
            {
                var schemas = new XmlSchemaSet();
                // The schema is added under targetNamespace; a document in another namespace is
                // not checked against it.
                schemas.Add(targetNamespace, r);
                doc.Validate(schemas, (o, e) =>
                {
                    if (e.Severity == XmlSeverityType.Error) hasErrors = true;
                    sb.AppendLine($"{e.Severity}: {e.Message}");

                });
            }
            if (hasErrors) throw new Exception($"Xml document fails schema check ({targetNamespace}): {sb.ToString()}");
        }


        /// <summary>
        /// Removes any unwanted namespace declaration.
        /// </summary>
        /// <param name="doc">document to strip from unwanted namespaces</param>
        /// <param name="allowedNamespace">letft untouched</param>
        public void StripUnwantedNamespaces(XDocument doc, string allowedNamespace)
        {
            // Find namespaces to be removed.
            var namespacesToBeRemoved =
                doc.Root.Attributes()
                    .Where(
                        a => a.IsNamespaceDeclaration && !a.Value.Equals(allowedNamespace))
                    .Select(a => a.Value);

            // Remove attributes referring to the unwanted namespace.
            doc.Root.Descendants()
                .SelectMany(xelement => xelement.Attributes())
                .Where(
                    xattribute =>
                        namespacesToBeRemoved.Contains(xattribute.Name.NamespaceName))
                .ToList()
                .ForEach(xattribute => xattribute.Remove());

            // Remove unwanted namespace declarations.
            doc.Root.Attributes()
                .Where(
                    a =>
                        a.IsNamespaceDeclaration && !a.Value.Equals(allowedNamespace))
                .ToList()
                .ForEach(xattribute => xattribute.Remove());
        }

        /// <summary>
        /// Removes all unwanted elements with a specific name from an XDocument instance.
        /// </summary>
        /// <param name="doc">Document to be cleaned up</param>
        /// <param name="ongewenst">Xname element to be removed</param>
        public void StripUnwantedElements(XDocument doc, XName ongewenst)
        {
            // Descendants exclude the root itself; ToList is needed because removing while
            // enumerating would break the query.
            doc.Root.Descendants()
                .Where(el => el.Name == ongewenst)
                .ToList()
                .ForEach(el => el.Remove());
        }

        /// <summary>
        /// Removes all attributes with a specific name from an XDocument instance.
        /// </summary>
        /// <param name="doc">Document to be cleaned up</param>
        /// <param name="attributeName">Attribute to be removed</param>
        public void StripAttribute(XDocument doc, string attributeName)
        {
            // The root is handled on its own to skip namespace declarations there; descendant
            // attributes are removed without that check.
            var xattributesToBeRemoved = doc.Root.Attributes()
                .Where(xattribute => !xattribute.IsNamespaceDeclaration && xattribute.Name == attributeName)
                .ToList();

            xattributesToBeRemoved.AddRange(doc.Root.Descendants()
                .SelectMany(xelement => xelement.Attributes())
                .Where(xattribute => xattribute.Name == attributeName)
                .ToList());

            xattributesToBeRemoved.ForEach(xattribute => xattribute.Remove());
        }
    }
}
