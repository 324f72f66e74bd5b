/*
 * Checks that HtmlToXamlConverter.ConvertHtmlToXaml turns notice HTML into WPF presentation XAML.
 * Each test parses the returned string and walks its elements by local name. The second argument
 * picks the root: a Section when false, a FlowDocument when true.
 */
using System.Linq;
using System.Xml.Linq;
using Chartplanner.Helper.Utils.HTML2XAML;
using Xunit;

namespace Chartplanner.Tests
{
    public class HtmlToXamlTests
    {
        /// <summary>
        /// Output elements carry this namespace, so each Name comparison and Element lookup joins
        /// it with the local name.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        // The NtM and notice texts are HTML; the flow document converter loads this XAML.
        [Fact]
        public void HtmlBecomesParagraphsListsAndLinks()
        {
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(
                "<p>Hello <b>bold</b> &amp; <i>it</i><br>next</p><ul><li>one<li>two</ul>" +
                "<a href=\"https://example.org/x\">link</a><script>var a = '<p>';</script>", false);

            XElement section = XElement.Parse(xaml);
            Assert.Equal(Xaml + "Section", section.Name);
            var blocks = section.Elements().ToList();
            // The hyperlink after the list gets a Paragraph of its own. The script adds no block.
            Assert.Equal(new[] { "Paragraph", "List", "Paragraph" }, blocks.Select(b => b.Name.LocalName));

            var first = blocks[0].Elements().ToList();
            Assert.Equal(new[] { "Run", "Bold", "Run", "Italic", "LineBreak", "Run" }, first.Select(e => e.Name.LocalName));
            Assert.Equal("Hello ", (string)first[0].Attribute("Text"));
            Assert.Equal("bold", (string)first[1].Element(Xaml + "Run").Attribute("Text"));
            // The Run's Text holds a bare ampersand, because the &amp; entity is decoded.
            Assert.Equal(" & ", (string)first[2].Attribute("Text"));

            Assert.Equal(new[] { "one", "two" }, blocks[1].Elements(Xaml + "ListItem").Select(li => (string)li.Descendants(Xaml + "Run").Single().Attribute("Text")));
            Assert.Equal("https://example.org/x", (string)blocks[2].Element(Xaml + "Hyperlink").Attribute("NavigateUri"));
            // The script body is dropped rather than read as markup, including its '<p>' literal.
            Assert.DoesNotContain("var a", xaml);
        }

        [Fact]
        public void AsFlowDocumentGivesAFlowDocumentRoot()
        {
            XElement root = XElement.Parse(HtmlToXamlConverter.ConvertHtmlToXaml("plain text", true));
            Assert.Equal(Xaml + "FlowDocument", root.Name);
            Assert.Equal("plain text", (string)root.Element(Xaml + "Paragraph").Element(Xaml + "Run").Attribute("Text"));
        }
    }
}
