/*
 * Writes a catalog-update request as JSON. It fills a Dof3 with version 6, type UpdateCatalog, the
 * last catalog update date, the license number and the ENC catalog's AVCS flag, then serializes it
 * with DataContractJsonSerializer.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using Chartplanner.Manager.CatalogUpdateManager.Repository;

namespace Chartplanner.Manager.DofManager
{
    public class DofFileWriter
    {
        public static void WriteUpdateCatalogDof(String fileName, string licenseNr)
        {
            // License numbers shorter than 7 characters are typed SCHEEPSID and longer ones IMO:
            // "12345" gives SCHEEPSID, "1234567" gives IMO.
            Dof3 thisDof = new Dof3()
                {
                    Version = 6,
                    Type = "UpdateCatalog",
                    DateFrom = ApplicationInformation.LastCatalogUpdate,
                    LicenceNumber = licenseNr,
                    LicenceNumberType = licenseNr.Length < 7 ? "SCHEEPSID" : "IMO",
                    UseAvcs = new EncCatalogTypeFactory().EncCatalogType.IsAvcs
                };
            DataContractJsonSerializer serilizer = new DataContractJsonSerializer(typeof(Dof3));

            using (FileStream stream = File.Create(fileName))
            {
                serilizer.WriteObject(stream, thisDof);
            }
        }
    }
}
