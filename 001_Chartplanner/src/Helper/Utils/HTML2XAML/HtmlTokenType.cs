/*
 * Token kinds an HTML-to-XAML tokenizer emits; Eof marks the end of the input.
 */
namespace Chartplanner.Helper.Utils.HTML2XAML
{
    enum HtmlTokenType
    {
        OpeningTagStart, // <
        ClosingTagStart, // </
        TagEnd, // >
        EmptyTagEnd, // />
        EqualSign, // =
        Name,
        Atom,
        Text,
        Comment,
        Eof
    }
}
