using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Fonts;

namespace Dalmefen.PdfUtils;

/// <summary>
/// Font source for PDFsharp where the platform gives none (PDFsharp reads Windows fonts only under
/// Windows): finds TrueType files in the usual font folders, the family's own file first, then
/// Liberation and DejaVu faces of the same kind (serif for Times and serif families, else sans).
/// A missing bold or italic face is simulated from the regular one.
/// </summary>
internal class FontFolderResolver : IFontResolver
{
    private static readonly string[] FontFolders =
    {
        Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
        "/usr/share/fonts",
        "/usr/local/share/fonts",
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
    };

    private readonly Lazy<Dictionary<string, string>> _fontFiles = new(FindFontFiles);

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
    {
        var serif = familyName.IndexOf("Times", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    familyName.IndexOf("Serif", StringComparison.OrdinalIgnoreCase) >= 0;
        var bases = new[]
        {
            familyName.Replace(" ", ""),
            serif ? "LiberationSerif" : "LiberationSans",
            serif ? "DejaVuSerif" : "DejaVuSans"
        };
        var suffixes = bold && italic ? new[] { "-BoldItalic", "-BoldOblique" }
            : bold ? new[] { "-Bold" }
            : italic ? new[] { "-Italic", "-Oblique" }
            : new[] { "-Regular", "" };

        foreach (var name in bases)
        {
            foreach (var suffix in suffixes)
            {
                if (_fontFiles.Value.TryGetValue(name + suffix, out var path))
                {
                    return new FontResolverInfo(path);
                }
            }
        }

        foreach (var name in bases)
        {
            if (_fontFiles.Value.TryGetValue(name + "-Regular", out var path) ||
                _fontFiles.Value.TryGetValue(name, out path))
            {
                return new FontResolverInfo(path, bold, italic);
            }
        }

        return null;
    }

    public byte[]? GetFont(string faceName)
    {
        return File.Exists(faceName) ? File.ReadAllBytes(faceName) : null;
    }

    /// <summary>
    /// Maps each .ttf file name without extension (any case) to its path; the first found wins.
    /// </summary>
    private static Dictionary<string, string> FindFontFiles()
    {
        var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var folder in FontFolders)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                continue;
            }

            foreach (var file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (!files.ContainsKey(name))
                {
                    files.Add(name, file);
                }
            }
        }

        return files;
    }
}
