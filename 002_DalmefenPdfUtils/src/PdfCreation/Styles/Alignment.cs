/*
 * Horizontal text placement; TextGroup centres Center and left-aligns any other value.
 */
namespace Dalmefen.PdfUtils.PdfCreation.Styles;

public enum Alignment
{
    Center
}
