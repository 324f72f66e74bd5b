/*
 * Reads the placement of a KML screen overlay. The screenXY element's attributes fill a Position
 * with an anchor point and per-axis units. The size element's attributes set a size and its units,
 * and a rotation element sets Rotation. The Size getter then turns the stored size into display
 * dimensions using the first image that the Overlay base loaded, and falls back to the raw size
 * when no image was loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Xml;

namespace Chartplanner.Model
{
    internal class ScreenOverlay : Overlay
    {
        /// <summary>
        /// Holds the size as parsed, clamped to non-negative values, and the public Size getter
        /// derives display values from it.
        /// </summary>
        private Size _size;

        public ScreenOverlay(XmlNode item, List<Style> styles, Uri uri)
            : base(item, styles, uri)
        {
            for (int i = 0; i < item.ChildNodes.Count; i++)
            {
                if (item.ChildNodes[i].Name.ToLower() == "screenxy")
                {
                    // ScreenPosition is only created here, so it stays null when there is no
                    // screenXY element.
                    if (item.ChildNodes[i].Attributes != null)
                    {
                        ScreenPosition = new Position();

                        // A missing x or y attribute leaves that coordinate at 0.
                        double x = 0, y = 0;

                        for (int j = 0; j < item.ChildNodes[i].Attributes.Count; j++)
                        {
                            if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "x")
                                x = double.Parse(item.ChildNodes[i].Attributes[j].Value, CultureInfo.InvariantCulture);
                            else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "y")
                                y = double.Parse(item.ChildNodes[i].Attributes[j].Value, CultureInfo.InvariantCulture);
                            else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "xunits")
                            {
                                string units = item.ChildNodes[i].Attributes[j].Value.ToLower();
                                // Unrecognised unit names leave the Fraction default set by the
                                // Position constructor.
                                if (units == "fraction")
                                    ScreenPosition.XUnit = OffsetUnit.Fraction;
                                else if (units == "pixels")
                                    ScreenPosition.XUnit = OffsetUnit.Pixels;
                                else if (units == "insetpixels")
                                    ScreenPosition.XUnit = OffsetUnit.InsetPixels;
                            }
                            else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "yunits")
                            {
                                string units = item.ChildNodes[i].Attributes[j].Value.ToLower();
                                if (units == "fraction")
                                    ScreenPosition.YUnit = OffsetUnit.Fraction;
                                else if (units == "pixels")
                                    ScreenPosition.YUnit = OffsetUnit.Pixels;
                                else if (units == "insetpixels")
                                    ScreenPosition.YUnit = OffsetUnit.InsetPixels;
                            }
                        }

                        // The point is built after all attributes are read, so attribute order
                        // does not matter.
                        ScreenPosition.LowerLeftAnchorPoint = new Point(x, y);
                    }
                }
                else if (item.ChildNodes[i].Name.ToLower() == "size")
                {
                    double x = 0, y = 0;

                    // Only fraction and pixels are recognised for size units, so a missing or
                    // other unit keeps the property's current value.
                    for (int j = 0; j < item.ChildNodes[i].Attributes.Count; j++)
                    {
                        if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "x")
                            x = double.Parse(item.ChildNodes[i].Attributes[j].Value, CultureInfo.InvariantCulture);
                        else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "y")
                            y = double.Parse(item.ChildNodes[i].Attributes[j].Value, CultureInfo.InvariantCulture);
                        else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "xunits")
                        {
                            string units = item.ChildNodes[i].Attributes[j].Value.ToLower();
                            if (units == "fraction")
                                XUnitSize = OffsetUnit.Fraction;
                            else if (units == "pixels")
                                XUnitSize = OffsetUnit.Pixels;
                        }
                        else if (item.ChildNodes[i].Attributes[j].Name.ToLower() == "yunits")
                        {
                            string units = item.ChildNodes[i].Attributes[j].Value.ToLower();
                            if (units == "fraction")
                                YUnitSize = OffsetUnit.Fraction;
                            else if (units == "pixels")
                                YUnitSize = OffsetUnit.Pixels;
                        }
                    }

                    // No negative sizes
                    if (x < 0) x = 0;
                    // A size of -1 is thus stored as 0, which the Size getter treats as "use the
                    // image's own dimension".
                    if (y < 0) y = 0;

                    // Goes through the private setter, which only stores the value in _size.
                    Size = new Size(x, y);
                }
                else if (item.ChildNodes[i].Name.ToLower() == "rotation")
                    Rotation = float.Parse(item.ChildNodes[i].InnerText, CultureInfo.InvariantCulture);
            }
        }

        public Position ScreenPosition { get; private set; }

        /// <summary>
        /// Set only from the size element's xunits attribute, and read by the Size getter to decide
        /// how the width is interpreted.
        /// </summary>
        private OffsetUnit XUnitSize { get; set; }

        private OffsetUnit YUnitSize { get; set; }

        public Size Size
        {
            get
            {
                // With no loaded image the stored size is returned unchanged, in whatever units
                // were given.
                if (Images.Count > 0)
                {
                    // A dimension whose unit is neither Pixels nor Fraction stays 0.
                    double height = 0;
                    double width = 0;

                    // Calculate the size of the image to show on the map.
                    if (_size.Width == 0)
                        // When width is set to 0 use image width
                        width = Images[0].Width;
                    else if (XUnitSize == OffsetUnit.Pixels)
                        // When width is expressed in pixels use it
                        width = _size.Width;
                    else if (XUnitSize == OffsetUnit.Fraction)
                        // When width is expressed as a fraction use it to scale the image width
                        width = Images[0].Width < 0 ? Images[0].Width * _size.Width * -1 : Images[0].Width * _size.Width;

                    // Height follows the same rules as width: an image 200 high with y 0.5 in
                    // fraction units gives 100, y 50 in pixels gives 50, and y 0 gives 200.
                    if (_size.Height == 0)
                        // When height is set to 0 use image height
                        height = Images[0].Height;
                    else if (YUnitSize == OffsetUnit.Pixels)
                        // When height is expressed in pixels use it
                        height = _size.Height;
                    else if (YUnitSize == OffsetUnit.Fraction)
                        // When height is expressed as a fraction use it to scale the image height
                        height = Images[0].Height * _size.Height;

                    return new Size(width, height);
                }

                return _size;
            }
            private set { _size = value; }
        }

        /// <summary>
        /// Parsed from the overlay's own rotation element as a float with the invariant culture.
        /// </summary>
        public float Rotation { get; private set; }
    }
}
