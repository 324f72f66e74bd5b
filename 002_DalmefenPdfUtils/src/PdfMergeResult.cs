/*
 * Describes a merge outcome: success, success with warnings (message and exception kept), or
 * failure with its exception.
 */
using System;

namespace Dalmefen.PdfUtils;

public class PdfMergeResult
{
    public bool Success { get; set; }
    public string? Warnings { get; set; }
    public Exception? Exception { get; set; }
    /// <summary>
    /// Derived from Warnings, so only results made with a non-empty warning text report warnings.
    /// </summary>
    public bool HasWarnings => !string.IsNullOrEmpty(Warnings);

    public static PdfMergeResult CreateSuccess()
    {
        return new PdfMergeResult { Success = true };
    }

    public static PdfMergeResult CreateSuccessWithWarnings(string warnings, Exception exception)
    {
        return new PdfMergeResult { Success = true, Warnings = warnings, Exception = exception };
    }

    public static PdfMergeResult CreateFailure(Exception exception)
    {
        return new PdfMergeResult { Success = false, Exception = exception };
    }
}
