/*
 * Lets an ancestor react to the mouse wheel. The preview wheel event is marked handled, so the
 * element does not scroll itself, and a copy is raised as a bubbling MouseWheel event from the
 * element.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;


namespace Chartplanner.Helper.Net
{
  public sealed class BubbleScrollEvent : Behavior<UIElement>
  {
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.PreviewMouseWheel += this.AssociatedObject_PreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
      AssociatedObject.PreviewMouseWheel -= this.AssociatedObject_PreviewMouseWheel;
      base.OnDetaching();
    }

    private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (!e.Handled)
      {
        // Handled is checked and set first, so an event already handled by someone else is left
        // alone, and each wheel event is forwarded only once.
        e.Handled = true;
        var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        eventArg.RoutedEvent = UIElement.MouseWheelEvent;
        AssociatedObject.RaiseEvent(eventArg);
      }
    }
  }
}
