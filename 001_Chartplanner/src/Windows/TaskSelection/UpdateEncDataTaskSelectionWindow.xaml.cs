/*
 * Code-behind for the ENC update task window; it only loads its markup.
 */
namespace Chartplanner.Windows.TaskSelection
{
    public partial class UpdateEncDataTaskSelectionWindow : WindowBase
    {
        public UpdateEncDataTaskSelectionWindow()
        {
            InitializeComponent();
        }
    }
}
