/*
 * Models a catalogue publication for selection lists. The full constructor derives display and
 * sort strings from the type name, and setting Permit rebuilds SortKey from the permit's expiry
 * date and the name. Parts and coverages are added afterwards through AddPart and AddCoverage,
 * with coverages grouped per layer. IsSelected, ShowDetails, Permit and SortKey raise change
 * notifications for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

using Chartplanner.Manager.CatalogUpdateManager.Repository;
using Chartplanner.WpfUtils;

namespace Chartplanner.Model
{
    public class Publication : ObservableBase
    {
        List<Part> _parts;
        readonly List<Coverage> _coverages;
        bool _isSelected;
        Permit _permit;

        public Publication(string name)
        {
            Name = name;
        }

        public Publication(long id, string name, PublicationType type, string description, string edition, string scaleOrUsageBand)
        {
            Id = id;
            Name = name;
            Type = type;
            Description = description;
            Edition = edition;
            // ENC types show the display name from EncCatalogTypeFactory; other types show their
            // own name.
            TypeName = type.Name == "ENC" ? new EncCatalogTypeFactory().EncCatalogType.DisplayName : type.Name;
            ScaleOrUsageBand = string.IsNullOrEmpty(scaleOrUsageBand) ? "N/A" : scaleOrUsageBand;
            if (Type.Name == "ARCS" || Type.Name == "PAPER")
            {
                // The pattern drops any single character in parentheses, such as "(A)", before the
                // number is extracted.
                var nameWithoutTags = Regex.Replace(Name, @"([(].[)])", string.Empty);
                if (nameWithoutTags.StartsWith("AUS"))
                {
                    // Names with these prefixes are zero-padded to 12 characters and given a
                    // leading digit that differs per prefix. For example, "AUS123" becomes
                    // "1000000AUS123", and then "1000000123" once the letters are stripped.
                    nameWithoutTags = "1" + nameWithoutTags.PadLeft(12, '0');
                }
                if (nameWithoutTags.StartsWith("JP"))
                {
                    nameWithoutTags = "2" + nameWithoutTags.PadLeft(12, '0');
                }
                if (nameWithoutTags.StartsWith("NZ"))
                {
                    nameWithoutTags = "3" + nameWithoutTags.PadLeft(12, '0');
                }
                // Letters are removed and the result is right-aligned in 10 characters with
                // spaces, so text comparison orders numbers of up to 10 digits by value.
                SortId = Regex.Replace(nameWithoutTags, @"[a-z]|[A-Z]", string.Empty).PadLeft(10);
                ScaleOrUsageBandSort = ScaleOrUsageBand.Replace("1 :", "").Replace(" ", "");
                if (Int32.TryParse(ScaleOrUsageBandSort, out int value))
                {
                    string valueString = ScaleOrUsageBandSort;
                    // The sort copy is right-aligned to 10 characters, while valueString keeps the
                    // unpadded digits for grouping. For example, "50000" sorts as "     50000" and
                    // displays as "1 : 50 000".
                    ScaleOrUsageBandSort = ScaleOrUsageBandSort.PadLeft(10);
                    for (int i = (valueString.Length - 3); i > 0; i -= 3)
                    {
                        valueString = valueString.Insert(i, " ");
                    }
                    ScaleOrUsageBand = "1 : " + valueString;
                }
            }
            else if (Type.Name == "NP" || Type.Name == "eNP" || (Type.Name == "MISC" && Name.Contains("NP")))
            {
                // Hyphens are removed here along with letters and a parenthesised character. For
                // example, "NP-100(A)" gives "100", padded to 10 characters.
                SortId = Regex.Replace(Regex.Replace(Name, @"([(].[)])", string.Empty), @"[a-z]|[A-Z]|-", string.Empty)
                    .PadLeft(10);
                ScaleOrUsageBandSort = ScaleOrUsageBand;
            }
            else
            {
                ScaleOrUsageBandSort = ScaleOrUsageBand;
                // Other types sort by their raw name and raw scale text.
                SortId = Name;
            }
            _coverages = new List<Coverage>(1);
            Coverages = new ReadOnlyCollection<Coverage>(_coverages);
            // Going through the setter gives SortKey its initial value, which is "000000" followed
            // by the name.
            Permit = null;
        }

        public long Id { get; private set; }

        public string Name { get; private set; }

        public string SortId { get; set; }

        public PublicationType Type { get; private set; }

        public string TypeName { get; private set; }

        public string Description { get; private set; }

        public string Edition { get; private set; }

        public string ScaleOrUsageBand { get; private set; }

        public string ScaleOrUsageBandSort { get; private set; }

        public ReadOnlyCollection<Part> Parts { get; private set; }

        public ReadOnlyCollection<Coverage> Coverages { get; private set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public Permit Permit
        {
            get
            {
                return _permit;
            }
            set
            {
                _permit = value;
                RaisePropertyChanged("Permit");
                // With no permit the key starts with "000000"; otherwise it starts with the expiry
                // date as yyyyMMdd. Keys therefore compare by that prefix first and then by name.
                string keyString = ((this.Permit == null ? "000000" : this.Permit.ExpireDate.ToString("yyyyMMdd")) + this.Name);
                // Permit is raised on every set, but SortKey is raised only when its text actually
                // changes.
                if (this.SortKey != keyString)
                {
                    this.SortKey = keyString;
                    RaisePropertyChanged("SortKey");
                }
            }
        }

        public bool HasParts { get; private set; }

        bool? _showDetails = false;

        public bool? ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                if (value != _showDetails)
                {
                    _showDetails = value;
                    RaisePropertyChanged("ShowDetails");
                }
            }
        }

        public string SortKey { get; private set; }

        internal void AddPart(Part part)
        {
            // Parts is created on first use, so it is null and HasParts is false until the first
            // AddPart. HasParts raises no change notification.
            if (_parts == null)
            {
                _parts = new List<Part>(1);
                Parts = new ReadOnlyCollection<Part>(_parts);
            }
            _parts.Add(part);
            HasParts = true;
        }

        internal void AddCoverage(PublicationLayer layer, Geometry geometry)
        {
            // Layers are matched by reference, so two equal but distinct PublicationLayer objects
            // produce two Coverage entries. A match appends the geometry and returns early.
            foreach (var coverage in _coverages)
            {
                if (ReferenceEquals(coverage.Layer, layer))
                {
                    coverage.AddGeometry(geometry);
                    return;
                }
            }
            _coverages.Add(new Coverage(this, layer, geometry));

        }
    }
}
