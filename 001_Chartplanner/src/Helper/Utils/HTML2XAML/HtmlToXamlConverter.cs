/*
 * Converts an HTML string in two passes. Parse uses HtmlLexer tokens to build a lenient tree of
 * HtmlNode elements and decoded text. AddBlocks, AddBlock and AddInline then walk that tree into
 * XElements in the WPF presentation namespace. Block handling gathers runs of inline content into
 * Paragraphs, and inline handling maps formatting tags to Bold, Italic, Underline, Hyperlink or
 * Span and collapses white space into Runs. The root is a Section or a FlowDocument, written
 * without indentation so no white space is added between elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Chartplanner.Helper.Utils.HTML2XAML
{
    /// <summary>
    /// Turns the HTML the program shows (paragraphs, line breaks, bold, italic, underline, lists,
    /// links, simple tables) into flow-document XAML: a Section that TextRange.Load takes, or a
    /// whole FlowDocument. Tags it does not know keep their text; script and style are dropped.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        /// <summary>
        /// Every element is created in this namespace so the output parses as WPF flow content.
        /// </summary>
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Elements that never take children: Parse does not make them the current element, even
        /// when they are written without a closing slash.
        /// </summary>
        private static readonly HashSet<string> VoidElements = new HashSet<string> { "br", "hr", "img", "meta", "link", "input", "col", "area", "base", "wbr" };
        /// <summary>
        /// Dropped together with everything inside them, at block level and at inline level.
        /// </summary>
        private static readonly HashSet<string> SkippedElements = new HashSet<string> { "head", "script", "style", "title" };
        /// <summary>
        /// Names that end the open paragraph in AddBlocks; inside a paragraph, AddInline turns them
        /// into a line break followed by their content.
        /// </summary>
        private static readonly HashSet<string> BlockElements = new HashSet<string>
        {
            "p", "div", "body", "html", "blockquote", "center", "section", "article", "header", "footer",
            "h1", "h2", "h3", "h4", "h5", "h6", "pre", "ul", "ol", "li", "table", "tbody", "thead", "tr", "hr"
        };

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            // Null input is treated as empty and yields an empty root element.
            HtmlNode html = Parse(htmlString ?? string.Empty);
            var root = new XElement(Xaml + (asFlowDocument ? "FlowDocument" : "Section"));
            AddBlocks(html.Children, root);
            return root.ToString(SaveOptions.DisableFormatting);
        }

        #region XAML

        /// <summary>
        /// Consecutive non-block nodes share one Paragraph, which is opened at the first of them
        /// and forgotten when a block element comes, so content after the block starts a new
        /// Paragraph. For example, 'a&lt;b&gt;b&lt;/b&gt;&lt;p&gt;c&lt;/p&gt;d' gives three
        /// Paragraphs: 'a' with Bold 'b', then 'c', then 'd'.
        /// </summary>
        private static void AddBlocks(IEnumerable<HtmlNode> nodes, XElement blockParent)
        {
            XElement paragraph = null;
            foreach (HtmlNode node in nodes)
            {
                if (node.Name != null && SkippedElements.Contains(node.Name))
                {
                    continue;
                }

                if (node.Name == null || !BlockElements.Contains(node.Name))
                {
                    if (paragraph == null)
                    {
                        // Text between blocks that is only white space makes no paragraph.
                        if (node.Name == null && string.IsNullOrWhiteSpace(node.Text))
                        {
                            continue;
                        }
                        paragraph = new XElement(Xaml + "Paragraph");
                        blockParent.Add(paragraph);
                    }
                    AddInline(node, paragraph);
                    continue;
                }

                paragraph = null;
                AddBlock(node, blockParent);
            }
        }

        private static void AddBlock(HtmlNode node, XElement blockParent)
        {
            switch (node.Name)
            {
                // A table row becomes one Paragraph, and its cells, being unknown tags, end up as
                // Spans side by side in it.
                case "p":
                case "pre":
                case "tr":
                    var paragraph = new XElement(Xaml + "Paragraph");
                    AddInlines(node.Children, paragraph);
                    blockParent.Add(paragraph);
                    break;
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    // The size falls by two per level: h1 gives 22 - 2*1 = 20 and h6 gives 22 -
                    // 2*6 = 10.
                    var heading = new XElement(Xaml + "Paragraph", new XAttribute("FontWeight", "Bold"),
                        new XAttribute("FontSize", 22 - 2 * (node.Name[1] - '0')));
                    AddInlines(node.Children, heading);
                    blockParent.Add(heading);
                    break;
                case "ul":
                case "ol":
                    var list = new XElement(Xaml + "List", new XAttribute("MarkerStyle", node.Name == "ol" ? "Decimal" : "Disc"));
                    // Each non-blank child becomes its own ListItem: an li contributes its
                    // children, and anything else is wrapped as a single node, so stray text
                    // inside a list still shows as an item.
                    foreach (HtmlNode item in node.Children)
                    {
                        if (item.Name == null && string.IsNullOrWhiteSpace(item.Text))
                        {
                            continue;
                        }
                        var listItem = new XElement(Xaml + "ListItem");
                        AddBlocks(item.Name == "li" ? item.Children : new List<HtmlNode> { item }, listItem);
                        list.Add(listItem);
                    }
                    blockParent.Add(list);
                    break;
                case "li":
                    // An li outside ul or ol is shown as a one-item bulleted list.
                    var looseList = new XElement(Xaml + "List", new XAttribute("MarkerStyle", "Disc"));
                    var looseItem = new XElement(Xaml + "ListItem");
                    AddBlocks(node.Children, looseItem);
                    looseList.Add(looseItem);
                    blockParent.Add(looseList);
                    break;
                // At block level hr produces nothing.
                case "hr":
                    break;
                default:
                    // div, body, table and the other containers add their content in place.
                    AddBlocks(node.Children, blockParent);
                    break;
            }
        }

        private static void AddInlines(IEnumerable<HtmlNode> nodes, XElement inlineParent)
        {
            foreach (HtmlNode node in nodes)
            {
                AddInline(node, inlineParent);
            }
        }

        private static void AddInline(HtmlNode node, XElement inlineParent)
        {
            if (node.Name == null)
            {
                // Each run of white space, line breaks included, becomes one space, and leading
                // space is cut while the parent has no content yet. So '\n  Hello   world' at the
                // start of a paragraph gives the Run 'Hello world', and text that ends up empty
                // adds no Run.
                string text = Regex.Replace(node.Text, @"\s+", " ");
                if (!inlineParent.DescendantNodes().Any())
                {
                    text = text.TrimStart();
                }
                if (text.Length > 0)
                {
                    inlineParent.Add(new XElement(Xaml + "Run", new XAttribute("Text", text)));
                }
                return;
            }

            // Skipped elements are dropped here as well, for example a script inside a paragraph.
            if (SkippedElements.Contains(node.Name))
            {
                return;
            }

            XElement element;
            switch (node.Name)
            {
                case "br":
                    inlineParent.Add(new XElement(Xaml + "LineBreak"));
                    return;
                case "b":
                case "strong":
                    element = new XElement(Xaml + "Bold");
                    break;
                case "i":
                case "em":
                    element = new XElement(Xaml + "Italic");
                    break;
                case "u":
                    element = new XElement(Xaml + "Underline");
                    break;
                case "a":
                    // Only an absolute href makes a Hyperlink; a missing or relative one gives a
                    // Span, so the link text stays but cannot be clicked.
                    element = Uri.TryCreate(node.GetAttribute("href"), UriKind.Absolute, out Uri uri)
                        ? new XElement(Xaml + "Hyperlink", new XAttribute("NavigateUri", uri.AbsoluteUri))
                        : new XElement(Xaml + "Span");
                    break;
                default:
                    if (BlockElements.Contains(node.Name))
                    {
                        // A block inside a paragraph starts on a new line.
                        if (inlineParent.DescendantNodes().Any())
                        {
                            inlineParent.Add(new XElement(Xaml + "LineBreak"));
                        }
                        AddInlines(node.Children, inlineParent);
                        return;
                    }
                    // Any other tag keeps its text inside a plain Span.
                    element = new XElement(Xaml + "Span");
                    break;
            }

            AddInlines(node.Children, element);
            inlineParent.Add(element);
        }

        #endregion

        #region HTML

        /// <summary>
        /// One element (Name set, lower case) or one piece of decoded text (Name null).
        /// </summary>
        private class HtmlNode
        {
            public string Name;
            public string Text;
            public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
            public readonly List<HtmlNode> Children = new List<HtmlNode>();
            /// <summary>
            /// Parse climbs this link when an element closes; the root's Parent stays null.
            /// </summary>
            public HtmlNode Parent;

            public string GetAttribute(string name)
            {
                return Attributes.TryGetValue(name, out string value) ? value : null;
            }
        }

        /// <summary>
        /// Builds the element tree leniently: an end tag closes the nearest open element of its
        /// name, an end tag with no open element is ignored, and what is left open closes at the end.
        /// </summary>
        private static HtmlNode Parse(string html)
        {
            // Opening tags must start with a letter, so no parsed element can carry this name, and
            // closing-tag searches stop at this root.
            var document = new HtmlNode { Name = "#document" };
            HtmlNode current = document;
            var lexer = new HtmlLexer(html);

            for (HtmlTokenType token = lexer.Next(); token != HtmlTokenType.Eof; token = lexer.Next())
            {
                switch (token)
                {
                    case HtmlTokenType.Text:
                        // Entities are decoded here, so the converter works with plain characters;
                        // XAttribute escapes them again on output.
                        current.Children.Add(new HtmlNode { Text = WebUtility.HtmlDecode(lexer.Value), Parent = current });
                        break;
                    case HtmlTokenType.OpeningTagStart:
                        if (lexer.Next() != HtmlTokenType.Name)
                        {
                            break;
                        }
                        var element = new HtmlNode { Name = lexer.Value.ToLowerInvariant(), Parent = current };
                        // ReadAttributes consumes the rest of the tag and returns how the tag
                        // ended: TagEnd, EmptyTagEnd or Eof.
                        HtmlTokenType end = ReadAttributes(lexer, element);
                        // A new list item or paragraph closes an open one, as browsers do.
                        if ((element.Name == "li" || element.Name == "p") && current.Name == element.Name)
                        {
                            // Only the current element is checked: '<li>a<li>b' gives two sibling
                            // items, but in '<li><b>a<li>b' the second li nests inside b.
                            current = current.Parent;
                            element.Parent = current;
                        }
                        current.Children.Add(element);
                        // Self-closing, void and unterminated tags stay leaves; only an ordinary
                        // opening tag becomes the parent of what follows.
                        if (end == HtmlTokenType.TagEnd && !VoidElements.Contains(element.Name))
                        {
                            current = element;
                            if (element.Name == "script" || element.Name == "style")
                            {
                                // The lexer jumps to the matching end tag, so script or style
                                // content never becomes tokens or text nodes; that end tag is then
                                // handled as usual.
                                lexer.SkipRawText(element.Name);
                            }
                        }
                        break;
                    case HtmlTokenType.ClosingTagStart:
                        if (lexer.Next() != HtmlTokenType.Name)
                        {
                            break;
                        }
                        string name = lexer.Value.ToLowerInvariant();
                        // Anything between the name and '>' of an end tag is read and dropped;
                        // lexer.Token holds the result of the Next call in the condition.
                        while (lexer.Next() != HtmlTokenType.TagEnd && lexer.Token != HtmlTokenType.Eof)
                        {
                        }
                        // The search runs upward from the current element. A match closes it and
                        // every element opened inside it, so '<b><i>x</b>' closes both b and i. A
                        // name that is not open leaves current unchanged.
                        for (HtmlNode open = current; open != document; open = open.Parent)
                        {
                            if (open.Name == name)
                            {
                                current = open.Parent;
                                break;
                            }
                        }
                        break;
                }
            }

            return document;
        }

        /// <summary>
        /// A Name first stores the attribute with an empty string, so a bare attribute such as
        /// 'checked' is kept with an empty value, and a following Atom overwrites it. EqualSign
        /// needs no action here, and a repeated name keeps its last value.
        /// </summary>
        private static HtmlTokenType ReadAttributes(HtmlLexer lexer, HtmlNode element)
        {
            string attributeName = null;
            while (true)
            {
                HtmlTokenType token = lexer.Next();
                switch (token)
                {
                    case HtmlTokenType.Name:
                        attributeName = lexer.Value.ToLowerInvariant();
                        element.Attributes[attributeName] = string.Empty;
                        break;
                    case HtmlTokenType.Atom:
                        if (attributeName != null)
                        {
                            element.Attributes[attributeName] = WebUtility.HtmlDecode(lexer.Value);
                        }
                        attributeName = null;
                        break;
                    case HtmlTokenType.TagEnd:
                    case HtmlTokenType.EmptyTagEnd:
                    case HtmlTokenType.Eof:
                        return token;
                }
            }
        }

        /// <summary>
        /// Splits HTML into the tokens of HtmlTokenType. Inside a tag it gives names, equal signs
        /// and attribute values (Atom, quotes removed); outside a tag it gives text and comments.
        /// </summary>
        private class HtmlLexer
        {
            private readonly string _html;
            private int _position;
            /// <summary>
            /// _insideTag chooses which scanner Next uses; _afterEqualSign makes the next token
            /// inside a tag an attribute value.
            /// </summary>
            private bool _insideTag;
            private bool _afterEqualSign;

            public HtmlLexer(string html)
            {
                _html = html;
            }

            public HtmlTokenType Token { get; private set; }

            public string Value { get; private set; }

            public HtmlTokenType Next()
            {
                Token = _insideTag ? NextInsideTag() : NextOutsideTag();
                return Token;
            }

            /// <summary>
            /// Moves past the content of script or style up to its end tag.
            /// </summary>
            public void SkipRawText(string name)
            {
                // The search is case-insensitive and starts at the current position; without an
                // end tag the rest of the input is skipped.
                int end = _html.IndexOf("</" + name, _position, StringComparison.OrdinalIgnoreCase);
                _position = end < 0 ? _html.Length : end;
            }

            private HtmlTokenType NextOutsideTag()
            {
                if (_position >= _html.Length)
                {
                    return HtmlTokenType.Eof;
                }

                if (_html[_position] == '<')
                {
                    // The comment's text, up to '-->' or the end of the input, becomes Value;
                    // Parse ignores Comment tokens.
                    if (string.CompareOrdinal(_html, _position, "<!--", 0, 4) == 0)
                    {
                        int end = _html.IndexOf("-->", _position + 4, StringComparison.Ordinal);
                        Value = end < 0 ? _html.Substring(_position + 4) : _html.Substring(_position + 4, end - _position - 4);
                        _position = end < 0 ? _html.Length : end + 3;
                        return HtmlTokenType.Comment;
                    }
                    if (_position + 1 < _html.Length && (_html[_position + 1] == '!' || _html[_position + 1] == '?'))
                    {
                        // A doctype or processing instruction is passed over as a comment.
                        int end = _html.IndexOf('>', _position);
                        Value = string.Empty;
                        _position = end < 0 ? _html.Length : end + 1;
                        return HtmlTokenType.Comment;
                    }
                    // The position is left just after '</', so the next call, now inside the tag,
                    // returns the name.
                    if (_position + 1 < _html.Length && _html[_position + 1] == '/')
                    {
                        _position += 2;
                        _insideTag = true;
                        return HtmlTokenType.ClosingTagStart;
                    }
                    if (_position + 1 < _html.Length && char.IsLetter(_html[_position + 1]))
                    {
                        // Only a letter after '<' starts a tag; the '<' is consumed and the name
                        // follows.
                        _position++;
                        _insideTag = true;
                        return HtmlTokenType.OpeningTagStart;
                    }
                }

                // A '<' that opens no tag is text.
                int next = _html.IndexOf('<', _position + 1);
                if (next < 0)
                {
                    next = _html.Length;
                }
                Value = _html.Substring(_position, next - _position);
                _position = next;
                return HtmlTokenType.Text;
            }

            private HtmlTokenType NextInsideTag()
            {
                // The token after '=' is always read as a value, so 'a=>' gives an empty Atom
                // before TagEnd.
                if (_afterEqualSign)
                {
                    _afterEqualSign = false;
                    return ReadAtom();
                }
                while (_position < _html.Length && char.IsWhiteSpace(_html[_position]))
                {
                    _position++;
                }
                // Input that ends inside a tag gives Eof; _insideTag stays set, so every later
                // call also returns Eof.
                if (_position >= _html.Length)
                {
                    return HtmlTokenType.Eof;
                }

                char c = _html[_position];
                if (c == '>')
                {
                    _position++;
                    _insideTag = false;
                    return HtmlTokenType.TagEnd;
                }
                if (c == '/' && _position + 1 < _html.Length && _html[_position + 1] == '>')
                {
                    _position += 2;
                    _insideTag = false;
                    return HtmlTokenType.EmptyTagEnd;
                }
                if (c == '=')
                {
                    _position++;
                    _afterEqualSign = true;
                    return HtmlTokenType.EqualSign;
                }

                var name = new StringBuilder();
                // A name runs until white space, '=', '>' or '/>', so quotes and other characters
                // stay part of it.
                while (_position < _html.Length && !char.IsWhiteSpace(_html[_position]) && "=>".IndexOf(_html[_position]) < 0
                       && !(_html[_position] == '/' && _position + 1 < _html.Length && _html[_position + 1] == '>'))
                {
                    name.Append(_html[_position++]);
                }
                if (name.Length == 0)
                {
                    // A stray '/' inside a tag.
                    _position++;
                    return NextInsideTag();
                }
                Value = name.ToString();
                return HtmlTokenType.Name;
            }

            /// <summary>
            /// Reads the value after an equal sign: quoted with ' or ", or up to white space or '>'.
            /// </summary>
            private HtmlTokenType ReadAtom()
            {
                while (_position < _html.Length && char.IsWhiteSpace(_html[_position]))
                {
                    _position++;
                }
                // A quoted value ends at the next quote of the same kind, so the other kind may
                // appear inside it: title="it's" gives it's. An unclosed quote takes the rest of
                // the input.
                if (_position < _html.Length && (_html[_position] == '"' || _html[_position] == '\''))
                {
                    char quote = _html[_position];
                    int end = _html.IndexOf(quote, _position + 1);
                    if (end < 0)
                    {
                        end = _html.Length;
                    }
                    Value = _html.Substring(_position + 1, end - _position - 1);
                    // Math.Min keeps the position at the end of the input when the quote was never
                    // closed.
                    _position = Math.Min(end + 1, _html.Length);
                    return HtmlTokenType.Atom;
                }

                int start = _position;
                while (_position < _html.Length && !char.IsWhiteSpace(_html[_position]) && _html[_position] != '>')
                {
                    _position++;
                }
                Value = _html.Substring(start, _position - start);
                return HtmlTokenType.Atom;
            }
        }

        #endregion
    }
}
