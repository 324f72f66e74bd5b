/*
 * Parses the parts shared by KML overlays after the Feature base constructor has run. The color
 * element becomes a frozen brush and drawOrder becomes an integer. Each href inside an icon
 * element is resolved against the document uri and loaded as an image appended to Images. Brush
 * defaults to transparent and DrawOrder to 0 when their elements are absent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Chartplanner.Model
{
    internal abstract class Overlay : Feature
    {
        public Overlay(XmlNode item, List<Style> styles, Uri uri)
            : base(item, styles, uri)
        {
            // Must be created before the loop, because assigning the private Uri property appends
            // to this list.
            Images = new List<ImageSource>();

            Brush = Brushes.Transparent;
            DrawOrder = 0;

            for (int j = 0; j < item.ChildNodes.Count; j++)
            {
                if (item.ChildNodes[j].Name.ToLower() == "color")
                {
                    string p = item.ChildNodes[j].InnerText;

                    // Expects at least eight hex digits. The first byte becomes alpha and the next
                    // three are read as B, G and R in that order, so "80ff0000" gives
                    // alpha 128 and B 255.
                    Brush = new SolidColorBrush(
                            Color.FromArgb(Convert.ToByte(p.Substring(0, 2), 16),
                            Convert.ToByte(p.Substring(6, 2), 16),
                            Convert.ToByte(p.Substring(4, 2), 16),
                            Convert.ToByte(p.Substring(2, 2), 16)));

                    // Freezing makes the brush read-only and usable from other threads.
                    Brush.Freeze();
                }
                else if (item.ChildNodes[j].Name.ToLower() == "draworder")
                {
                    // Parsed with the current culture; text that is not a number throws.
                    DrawOrder = int.Parse(item.ChildNodes[j].InnerText);
                }
                else if (item.ChildNodes[j].Name.ToLower() == "icon")
                {
                    for (int k = 0; k < item.ChildNodes[j].ChildNodes.Count; k++)
                    {
                        if (item.ChildNodes[j].ChildNodes[k].Name.ToLower() == "href")
                        {
                            string value = item.ChildNodes[j].ChildNodes[k].InnerText;
                            // A relative href is resolved against the uri given to the
                            // constructor, and several href elements add several images.
                            Uri = new Uri(uri, value);
                        }
                    }
                }
            }
        }

        public SolidColorBrush Brush { get; private set; }

        public int DrawOrder { get; private set; }

        private Uri Uri
        {
            // Write-only: each assignment loads a bitmap frame from the uri and appends it, and
            // nothing else is stored.
            set { Images.Add(BitmapFrame.Create(value)); }
        }

        public List<ImageSource> Images { get; set; }
    }
}
