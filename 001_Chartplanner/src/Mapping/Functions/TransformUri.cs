using System;
using Chartplanner.Storage;

namespace Chartplanner.Mapping.Functions
{
    public static class TransformUri
    {
        public static Uri Transform(string uri)
        {
            // A leading slash marks a path relative to local storage. The storage root must end
            // with a separator, because the two are simply concatenated.
            if (uri.StartsWith("/"))
            {
                var newPath = uri.Substring(1);
                return new Uri("file://" + IO.StorageRootPath + newPath);
            }
            return new Uri(uri);
        }
    }
}
