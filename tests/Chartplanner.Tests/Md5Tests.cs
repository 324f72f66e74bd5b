using System.IO;
using Chartplanner.Helper.Net.Md5;
using Xunit;

namespace Chartplanner.Tests
{
    public class Md5Tests
    {
        // A downloaded dataset file is kept only when its MD5 matches the index's hash.
        [Fact]
        public void DownloadedFileMatchesOnlyItsOwnHash()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Md5.Create(file));
            Assert.True(Md5.Check(file, "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(Md5.Check(file, "00000000000000000000000000000000"));
            File.Delete(file);
        }
    }
}
