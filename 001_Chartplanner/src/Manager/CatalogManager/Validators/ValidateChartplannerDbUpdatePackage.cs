/*
 * Checks a downloaded update package text against its MD5 checksum and defines the exception
 * family used for catalog update failures. ValidateChecksum throws InvalidDataException for an
 * empty text, an empty checksum or a mismatch, and returns normally only when all three checks
 * pass. Every exception here derives from ValidationException, so a caller can catch that one type
 * for all of them.
 */
using Chartplanner.Helper.Net.Md5;
using Chartplanner.Helper.Net.String;
using System;

namespace Chartplanner.Manager.CatalogManager.Validators
{
    public class ValidateChartplannerDbUpdatePackage : IValidateChartplannerUpdatePackage
    {
        public void ValidateChecksum(string jsonString, string jsonStringMd5)
        {
            // The checks run in this order, so an empty text is reported before an empty checksum,
            // and no hash is computed when either is empty.
            if (string.IsNullOrEmpty(jsonString))
                throw new InvalidDataException("The Chartplanner update file is empty");

            if (string.IsNullOrEmpty(jsonStringMd5))
                throw new InvalidDataException("The Chartplanner update checksum is empty");
                        
            // The hash is taken over the bytes the string helper produces, so the checksum must
            // have been computed over that same byte form of the text.
            if (!Md5.Check(jsonString.ToByteArray(), jsonStringMd5))
                throw new InvalidDataException("The Chartplanner update file is corrupt. The checksum is invalid");
        }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }

        public ValidationException(string message, Exception ex) : base(message, ex) { }
    }

    public class UnsupportedVersionException : ValidationException
    {
        public UnsupportedVersionException(string message) : base(message) { }
    }

    public class InvalidDataException : ValidationException
    {
        public InvalidDataException(string message) : base(message) { }

        public InvalidDataException(string message, Exception ex) : base(message, ex) { }
    }

    public class IncorrectCatalogException : ValidationException
    {
        public IncorrectCatalogException(string message) : base(message) { }

        public IncorrectCatalogException(string message, Exception ex) : base(message, ex) { }
    }

    public class PublicationNotFoundException : ValidationException
    {
        public PublicationNotFoundException(string message) : base(message) { }

        public PublicationNotFoundException(string message, Exception ex) : base(message, ex) { }
    }

    public class NtmUpdateFailedException : ValidationException
    {
        public NtmUpdateFailedException(string message) : base(message) { }

        public NtmUpdateFailedException(string message, Exception ex) : base(message, ex) { }

        /// <summary>
        /// Carries all per-publication lookup failures in one notice update error; the other
        /// constructors leave this list null.
        /// </summary>
        public NtmUpdateFailedException(string message, System.Collections.Generic.List<PublicationNotFoundException>
        publicationNotFoundExceptions) : base(message)
        {
            PublicationNotFoundExceptions = publicationNotFoundExceptions;
        }

        public System.Collections.Generic.List<PublicationNotFoundException> PublicationNotFoundExceptions { get; set; }
    }
}
