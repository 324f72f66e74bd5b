/*
 * Reads the LatLonBox of a KML ground overlay on top of the colour, draw order and images that
 * Overlay and its base already parsed. It also exposes a SelectedImage index that raises
 * PropertyChanged when it changes. The box edges and rotation come from the latLonBox child
 * elements, whose names are matched case-insensitively, and are exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Xml;

namespace Chartplanner.Model
{
    internal class GroundOverlay : Overlay, INotifyPropertyChanged
    {
        private int _selectedImage;

        public GroundOverlay(XmlNode item, List<Style> styles, Uri uri)
            : base(item, styles, uri)
        {
            // The field already starts at 0, so this assignment raises no PropertyChanged event.
            SelectedImage = 0;

            for (int i = 0; i < item.ChildNodes.Count; i++)
            {
                if (item.ChildNodes[i].Name.ToLower() == "latlonbox")
                {
                    // Edges missing from the box stay 0, and if there are several latLonBox
                    // elements the last one wins.
                    double north = 0;
                    double south = 0;
                    double east = 0;
                    double west = 0;

                    for (int j = 0; j < item.ChildNodes[i].ChildNodes.Count; j++)
                    {
                        // Values are parsed with the invariant culture, so a dot is the decimal
                        // separator, and text that is not a number throws.
                        if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "north")
                            north = double.Parse(item.ChildNodes[i].ChildNodes[j].InnerText, CultureInfo.InvariantCulture);
                        else if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "south")
                            south = double.Parse(item.ChildNodes[i].ChildNodes[j].InnerText, CultureInfo.InvariantCulture);
                        else if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "east")
                            east = double.Parse(item.ChildNodes[i].ChildNodes[j].InnerText, CultureInfo.InvariantCulture);
                        else if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "west")
                            west = double.Parse(item.ChildNodes[i].ChildNodes[j].InnerText, CultureInfo.InvariantCulture);
                        else if (item.ChildNodes[i].ChildNodes[j].Name.ToLower() == "rotation")
                            Rotation = double.Parse(item.ChildNodes[i].ChildNodes[j].InnerText, CultureInfo.InvariantCulture);
                    }

                    // Rect normalises the two corners, so X is the smaller of west and east and Y
                    // the smaller of south and north; west 4, south 52, east 5, north 53 gives X
                    // 4, Y 52, width 1, height 1.
                    LatLonBox = new Rect(new Point(west, south), new Point(east, north));
                }
            }
        }

        #region Property Changed Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One shared args instance, reused on every SelectedImage change.
        /// </summary>
        static readonly PropertyChangedEventArgs _selectedImageChangedEventArgs = new PropertyChangedEventArgs("SelectedImage");

        private void RaisePropertyChangedEvent(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null) PropertyChanged(this, e);
        }
        #endregion

        public Rect LatLonBox { get; private set; }

        public double Rotation { get; private set; }

        public int SelectedImage
        {
            get { return _selectedImage; }
            set
            {
                if (_selectedImage != value)
                {
                    _selectedImage = value;
                    RaisePropertyChangedEvent(_selectedImageChangedEventArgs);
                }
            }
        }
    }
}
