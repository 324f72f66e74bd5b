/*
 * Writes NtM request files through the general DOF writer and accepts only the update and sync
 * types. For an update, the subject and the edition number are both built from the requested year
 * and week.
 */
using System;
using Chartplanner.Helper.Net;
using Chartplanner.Manager.DofManager;

namespace Chartplanner.Services.NtmUpdateService
{
    public class WriteNtmDofFileRequest
    {
        public int Week { get; set; }
        public int Year { get; set; }
        public DofType DofType { get; set; }
        public string FileName { get; set; }
    }

    public class WriteNtmDofFile : IWriteNtmDofFile
    {
        public void Write(WriteNtmDofFileRequest request)
        {
            Check.Argument.HasNullProperties(request, "request");

            // Only these two types pass, so the switch below always sets a subject.
            if (request.DofType != DofType.NtmUpdate && request.DofType != DofType.NtmSync)
            {
                throw new NotSupportedException("DofType");
            }

            var subject = "";
            switch (request.DofType)
            {
                case DofType.NtmUpdate:
                    subject = string.Format("NtM update {0}/{1}", request.Year, request.Week);
                    break;
                case DofType.NtmSync:
                    subject = "NtM synchronize outfit";
                    break;
            }

            // The edition packs year and week into one number as Year*100+Week, so week 7 of year
            // Y gives Y*100+7. Sync files get a null edition.
            int? ntmEdition = (request.DofType == DofType.NtmUpdate) ? (request.Year*100) + request.Week : (int?) null;
            new WriteDofFileFactory().WriteDofFile.Write(request.FileName, request.DofType, subject, "0", "0", null, null, ntmEdition);
        }
    }
}
