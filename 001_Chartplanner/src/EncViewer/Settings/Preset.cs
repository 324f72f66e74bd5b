/*
 * Preset codes with explicit gaps: Standard is 2, Full 3, AmlOther 9.
 */
namespace Chartplanner.EncViewer.Settings
{
    internal enum Preset
    {
        Base = 1,
        Standard,
        Full,
        Aio = 5,
        Aml = 8,
        AmlOther,
        Text = 52
    } 
}
