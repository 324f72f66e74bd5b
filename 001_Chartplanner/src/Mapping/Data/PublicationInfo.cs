/*
 * Holds display text for a publication: Name as given, with Edition and ExpireDate as labelled
 * text, or empty strings when null or empty.
 */
namespace Chartplanner.Mapping.Data
{
    public class PublicationInfo
    {
        public PublicationInfo(string name, string edition = null, string expireDate = null)
        {
            Name = name;
            Edition = string.IsNullOrEmpty(edition) ? "" : $"Edition {edition}";
            ExpireDate = string.IsNullOrEmpty(expireDate) ? "" : $"Expire Date {expireDate}";
        }

        public string Name { get; set; }
        public string Edition { get; }
        public string ExpireDate { get; }
    }
}
