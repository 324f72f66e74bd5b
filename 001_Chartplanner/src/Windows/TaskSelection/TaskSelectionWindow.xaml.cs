namespace Chartplanner.Windows.TaskSelection
{
    /// <summary>
    /// The window of a task selection: a title, a text and one button per task.
    /// </summary>
    public partial class TaskSelectionWindow : WindowBase
    {
        public TaskSelectionWindow()
        {
            InitializeComponent();
        }
    }
}
