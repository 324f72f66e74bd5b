using System;
using System.IO;

namespace Dalmefen.PdfUtils;

/// <summary>
/// A unique temp path that is deleted on dispose; the file itself is never created here.
/// </summary>
internal class TempFile : IDisposable
{
    public string Path { get; }

    public TempFile(string extension)
    {
        // Accepts the extension with or without a leading dot.
        if (!extension.StartsWith("."))
        {
            extension = "." + extension;
        }

        Path = System.IO.Path.Combine(
            System.IO.Path.GetTempPath(),
            $"{System.IO.Path.GetRandomFileName()}{extension}");
    }

    public void Dispose()
    {
        if (File.Exists(Path))
        {
            try
            {
                File.Delete(Path);
            }
            catch
            {
                // ignore at all cost here because temp files will be cleaned up by the OS anyway:
            }
        }
    }
}
