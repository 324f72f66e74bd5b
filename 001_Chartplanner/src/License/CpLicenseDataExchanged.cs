/*
 * Data contract model of the license file exchanged as JSON: a properties block plus a base64
 * signature string. ToLicenseString flattens the properties into the exact text whose signature is
 * verified, so its field order and formatting must match the text that was signed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dalmefen.Shared.Net.DateTimeHelpers;
using System.Text;
using System.Globalization;


namespace Chartplanner.License
{
    [DataContract]
    public class CpLicenseDataExchanged
    {
        [DataMember]
        public ChartPlannerProperties ChartplannerProperties { get; set; }


        [DataMember] public string Signature { get; set; }



        [DataContract]
        public class ChartPlannerProperties
        {
            [DataMember]
            public int ShipId { get; set; }

            [DataMember]
            public string ShipName { get; set; }

            [DataMember]
            public int? Imo { get; set; }

            [DataMember]
            public string ApiKey { get; set; }

            [DataMember]
            public DateTime TimeStamp { get; set; }

            [DataMember]
            public Feature[] ChartplannerFeatures { get; set; }

            [DataMember]
            public EncViewer EncViewer { get; set; }

            /// <summary>
            /// Concatenates the values with no separators in a fixed order: ship id, name, IMO, API
            /// key, time stamp, then each feature's name and stop date in array order. A null IMO
            /// appends nothing, so ShipId 12, name "A", no IMO and key "k" start the text as
            /// "12Ak". Dates are printed with the invariant culture, so the text does not follow
            /// the machine's regional settings, and a null feature array throws here.
            /// </summary>
            public string ToLicenseString()
            {
                var data = new StringBuilder();
                data.Append(ShipId);
                data.Append(ShipName);
                data.Append(Imo);
                data.Append(ApiKey);
                data.Append(TimeStamp.ConvertToUnspecified().ToString(CultureInfo.InvariantCulture));

                foreach (var feature in this.ChartplannerFeatures)
                {
                    data.Append(feature.FeatureName);

                    data.Append(feature.FeatureSubscriptionStopDate.ConvertToUnspecified().ToString(CultureInfo.InvariantCulture));
                }
                return data.ToString();
            }



            /// <summary>
            /// Gives the name of one licensed module and the moment its subscription ends;
            /// ModuleLicense treats the module as enabled up to and including that moment.
            /// </summary>
            [DataContract]
            public class Feature
            {
                [DataMember]
                public string FeatureName { get; set; }

                [DataMember]
                public DateTime FeatureSubscriptionStopDate { get; set; }
            }
        }

        [DataContract]
        public class EncViewer
        {
            [DataMember]
            public bool IsEnabled { get; set; }

            [DataMember]
            public List<EncViewerLicense> EncViewerLicenses { get; set; }
        }

        [DataContract]
        public class EncViewerLicense
        {
            [DataMember]
            public string InstallationId { get; set; }

            [DataMember]
            public string DongleContent { get; set; }

            [DataMember]
            public string PermitName { get; set; }
        }
    }
}
