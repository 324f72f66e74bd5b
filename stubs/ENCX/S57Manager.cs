// Stand-in for the ENCX chart renderer SDK's S57 manager: a SENC opens only under a valid DFS licence, which the stand-in never has.
using System;
using System.Runtime.InteropServices;

namespace ENCX
{
    public class S57ManagerInitialisationData
    {
        public bool ReadOnly { get; set; }
        public string SencPath { get; set; }
    }

    public class S57Manager
    {
        private S57ManagerInitialisationData _openSenc;

        /// <summary>
        /// Opens the SENC at <c>SencPath</c>; refused unless the library holds a valid DFS licence.
        /// </summary>
        public void OpenSenc2(Library library, S57ManagerInitialisationData initialisationData)
        {
            if (library == null || !library.ValidDFSFile)
            {
                throw new COMException("No valid DFS licence: the SENC cannot be opened.");
            }

            _openSenc = initialisationData;
        }

        public S57FeatureInfo FeatureInfo(S57FeatureIdentifier featureId)
        {
            EnsureOpen();
            // The stand-in holds no chart data, so no feature is known.
            return null;
        }

        internal void EnsureOpen()
        {
            if (_openSenc == null)
            {
                throw new InvalidOperationException("No SENC is open.");
            }
        }
    }

    public class S57FeatureIdentifier
    {
        public string Id { get; private set; }

        public void FromString(string id)
        {
            Id = id;
        }

        public override string ToString() => Id;
    }

    public class S57ObjectClass
    {
        public string Description { get; set; }
    }

    public class S57Attribute
    {
        public string Name { get; set; }
    }

    public class S57AttributeValue
    {
        public S57Attribute Attribute { get; set; }
        public string Value { get; set; }
    }

    public class S57FeatureInfo
    {
        public S57FeatureIdentifier FeatureID { get; set; }
        public S57ObjectClass ObjectClass { get; set; }
        public S57AttributeValue[] Attributes { get; set; } = new S57AttributeValue[0];
    }

    public class S57DrawnFeature
    {
        public S57FeatureIdentifier FeatureID { get; set; }
        public S57DrawnFeature[] Slaves { get; set; } = new S57DrawnFeature[0];
    }
}
