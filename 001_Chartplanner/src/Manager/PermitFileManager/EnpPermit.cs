/*
 * Reads ENP permits from an XML permit file by deserialising it into the UKHOeNPPermitFile
 * classes. It takes the first Systems item and turns each of its permits that has a matching "ENP"
 * publication into a Permit. CheckFile accepts only .xml files under 1 MiB whose text contains the
 * root tag.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Chartplanner.Model;
using System.Collections.Generic;
using System.Linq;

namespace Chartplanner.Manager.PermitFileManager
{
    public class EnpPermit : IPermitFile
    {

        public List<Permit> Open(string fileName, IMainModel model)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(UKHOeNPPermitFile));
            List<Permit> permits = new List<Permit>();
            using (var stream = File.OpenRead(fileName))
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {

                var permitFile = (UKHOeNPPermitFile)serializer.Deserialize(reader);
                // First throws InvalidOperationException when the file holds no Systems item.
                var permits2 = permitFile.Items.Where(i => i.GetType() == typeof(UKHOeNPPermitFileSystems)).First() as UKHOeNPPermitFileSystems;
                foreach (UKHOeNPPermitFileSystemsPermits permit in permits2.Permits)
                {
                    Publication? publication = model.GetPublicationByTypeAndName("ENP" + permit.PublicationID);
                    if (publication != null)
                    {
                        // The expiry date is taken from the XML as deserialised; no end-of-month
                        // adjustment is made as in the ARCS reader.
                        permits.Add(new Permit(publication, permit.ExpireDate, 0));
                    }
                }
                stream.Close();
                return permits;
            }
        }

        public bool CheckFile(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // The checks stop at the first failure, so the length test runs before the whole file
            // is read. Lower-casing makes "<UKHOeNPPermitFile>" match, but a root tag with
            // attributes does not.
            return Path.GetExtension(fileName).ToLower() == ".xml"
                   && fi.Length < 1 * 1024 * 1024
                   // Fast check if this is an EnpFile
                   && File.ReadAllText(fileName).ToLower().Contains("<ukhoenppermitfile>");
        }
    }
}
