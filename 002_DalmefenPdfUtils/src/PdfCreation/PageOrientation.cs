/*
 * Orientation a page's writer gives to every sheet it adds.
 */
namespace Dalmefen.PdfUtils.PdfCreation;

public enum PageOrientation
{
    Portrait,
    Landscape
}
