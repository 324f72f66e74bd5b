/*
 * Holds one part of a publication and normalises its scale text. An empty value becomes "N/A". A
 * value that is a plain integer once "1 :" and spaces are removed is rewritten as "1 : " followed
 * by the number grouped in threes with spaces.
 */
using System;

namespace Chartplanner.Model
{
    public class Part
    {
        public Part(Publication publication, string description, string edition, string scaleOrUsageBand, string id)
        {
            Publication = publication;
            Edition = edition;
            Description = description;
            ScaleOrUsageBand = string.IsNullOrEmpty(scaleOrUsageBand) ? "N/A" : scaleOrUsageBand;
            var repString = ScaleOrUsageBand.Replace("1 :", "").Replace(" ", "");
            if (Int32.TryParse(repString, out int value))
            {
                string valueString = repString;
                // Spaces are inserted from the right every three digits, stopping before index 0.
                // For example, "1500000" gets spaces at index 4 and then index 1, giving "1 500
                // 000".
                for (int i = (valueString.Length - 3); i > 0; i -= 3)
                {
                    valueString = valueString.Insert(i, " ");
                }
                ScaleOrUsageBand = $"1 : {valueString}";
            }
            // A null or empty id is stored as an empty string, so IdDescription then starts with a
            // space.
            Id = string.IsNullOrEmpty(id) ? "" : id;
            
        }
        public Publication Publication { get; private set; }

        public string Description { get; private set; }

        public string Edition { get; private set; }

        public string ScaleOrUsageBand { get; private set; }

        public string Id { get; private set; }
        public string IdDescription
        {
            get
            {
                return Id + " " + Description;
            }
        }


    }
}
