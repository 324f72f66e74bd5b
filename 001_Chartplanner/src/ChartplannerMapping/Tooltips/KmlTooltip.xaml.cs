using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Chartplanner.Mapping.Functions;
using ChartplannerMapping.Visuals;

namespace ChartplannerMapping.Tooltips
{
    /// <summary>
    /// Hover details of a KML placemark: its name and its HTML description, in which the links
    /// can be clicked. The DataContext is the hovered KmlPlacemarkVisual; the popup closes on a
    /// delay (PopupManager), so the mouse can reach a link.
    /// </summary>
    public partial class KmlTooltip : UserControl
    {
        private static readonly Regex _link = new Regex("<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex _lineBreak = new Regex("<br\\s*/?>|</p>|</div>|</tr>", RegexOptions.IgnoreCase);
        private static readonly Regex _tag = new Regex("<[^>]*>");

        public KmlTooltip()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var placemark = (e.NewValue as KmlPlacemarkVisual)?.Placemark;
            NameText.Text = placemark?.Name;
            DescriptionText.Inlines.Clear();

            var description = placemark?.Description ?? string.Empty;
            var index = 0;
            foreach (Match match in _link.Matches(description))
            {
                AddDescriptionText(description.Substring(index, match.Index - index));
                var hyperlink = new Hyperlink(new Run(ToText(match.Groups[2].Value)));
                hyperlink.NavigateUri = new Uri(match.Groups[1].Value, UriKind.RelativeOrAbsolute);
                hyperlink.RequestNavigate += OnRequestNavigate;
                DescriptionText.Inlines.Add(hyperlink);
                index = match.Index + match.Length;
            }
            AddDescriptionText(description.Substring(index));
        }

        private void AddDescriptionText(string html)
        {
            if (html.Length > 0)
            {
                DescriptionText.Inlines.Add(new Run(ToText(html)));
            }
        }

        /// <summary>
        /// Line breaks become new lines, other tags are dropped and entities are decoded.
        /// </summary>
        private static string ToText(string html) =>
            WebUtility.HtmlDecode(_tag.Replace(_lineBreak.Replace(html, Environment.NewLine), string.Empty));

        private static void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            ShowHtml.Show(e.Uri.OriginalString);
            e.Handled = true;
        }
    }
}
