/*
 * Plain data holder that pairs a file's name and path with its NtmFileType.
 */
namespace Chartplanner.NTM.Model
{
    public class NtmFile
    {
        public string Name { get; set; }
        public string Path { get; set; }

        public NtmFileType NtmFileType { get; set; }
    }
}
