namespace Chartplanner.Windows.ENC4SAT
{
    /// <summary>
    /// Formats a USB stick with the volume label that the chart export looks for.
    /// </summary>
    public partial class WindowUSBFormatOptions : WindowBase
    {
        public WindowUSBFormatOptions()
        {
            InitializeComponent();
        }
    }
}
