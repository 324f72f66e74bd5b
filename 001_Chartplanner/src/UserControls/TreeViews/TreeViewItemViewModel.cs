namespace Chartplanner.UserControls.TreeViews
{
}
