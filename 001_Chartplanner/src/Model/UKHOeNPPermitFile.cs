using System;
using System.Xml.Serialization;

namespace Chartplanner.Model
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class UKHOeNPPermitFile
    {
        private object[] itemsField;

        [System.Xml.Serialization.XmlElementAttribute("Systems", typeof(UKHOeNPPermitFileSystems), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("Vessel", typeof(UKHOeNPPermitFileVessel), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class UKHOeNPPermitFileSystems
    {

        private UKHOeNPPermitFileSystemsSystemMetadata[] systemMetadataField;

        private UKHOeNPPermitFileSystemsPermits[] permitsField;

        [System.Xml.Serialization.XmlElementAttribute("SystemMetadata", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UKHOeNPPermitFileSystemsSystemMetadata[] SystemMetadata
        {
            get
            {
                return this.systemMetadataField;
            }
            set
            {
                this.systemMetadataField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Permits", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UKHOeNPPermitFileSystemsPermits[] Permits
        {
            get
            {
                return this.permitsField;
            }
            set
            {
                this.permitsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class UKHOeNPPermitFileSystemsSystemMetadata
    {
        private string systemIdentifierField;

        private string machineIDField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SystemIdentifier
        {
            get
            {
                return this.systemIdentifierField;
            }
            set
            {
                this.systemIdentifierField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MachineID
        {
            get
            {
                return this.machineIDField;
            }
            set
            {
                this.machineIDField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class UKHOeNPPermitFileSystemsPermits
    {
        private string publicationIDField;

        private string editionNameField;

        private string expiryDateField;

        private string encryptedPayloadField;

        private string publicationFileField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PublicationID
        {
            get
            {
                return this.publicationIDField;
            }
            set
            {
                this.publicationIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EditionName
        {
            get
            {
                return this.editionNameField;
            }
            set
            {
                this.editionNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpiryDate
        {
            get
            {
                return this.expiryDateField;
            }
            set
            {
                this.expiryDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EncryptedPayload
        {
            get
            {
                return this.encryptedPayloadField;
            }
            set
            {
                this.encryptedPayloadField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PublicationFile
        {
            get
            {
                return this.publicationFileField;
            }
            set
            {
                this.publicationFileField = value;
            }
        }

        public DateTime ExpireDate
        {
            get
            {
                if (!String.IsNullOrEmpty(ExpiryDate))
                {
                    return DateTime.ParseExact(ExpiryDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                }
                return DateTime.MinValue;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class UKHOeNPPermitFileVessel
    {
        private string licenceIDField;

        private string vesselNameField;

        private string vesselIMOField;

        private string vesselLicenceTypeField;

        private string permitIssueDateField;
        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LicenceID
        {
            get
            {
                return this.licenceIDField;
            }
            set
            {
                this.licenceIDField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VesselName
        {
            get
            {
                return this.vesselNameField;
            }
            set
            {
                this.vesselNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VesselIMO
        {
            get
            {
                return this.vesselIMOField;
            }
            set
            {
                this.vesselIMOField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VesselLicenceType
        {
            get
            {
                return this.vesselLicenceTypeField;
            }
            set
            {
                this.vesselLicenceTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PermitIssueDate
        {
            get
            {
                return this.permitIssueDateField;
            }
            set
            {
                this.permitIssueDateField = value;
            }
        }
    }
}
