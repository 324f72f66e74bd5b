/*
 * Creates WPF adorners on UI elements, adds them to the element's adorner layer and keeps a list
 * of them, then reacts to the update events the badges raise. Create builds a BadgeAdorner or a
 * TrafficColorBadge, subscribes Update to its UpdateAdorner event through Bind, and adds it to the
 * layer. When a badge raises that event, Update puts a new traffic badge in place if the status
 * differs, then shows or hides the adorner on the UI thread. RemoveAdorners takes the tracked
 * adorners off the layer of a given element.
 */
using Chartplanner.Helper.Net.Enums;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace Chartplanner.Helper.Utils
{
    public class AdornerController
    {
        /// <summary>
        /// Each adorner made by Create, of either kind; RemoveAdorners walks this list.
        /// </summary>
        private readonly List<Adorner> _adornerElements;

        public AdornerController()
        {
            _adornerElements = new List<Adorner>();
        }

        /// <summary>
        /// healthStatus is read only for TrafficColor and offset only for Badge. Any other enum
        /// value throws before the adorner layer is touched.
        /// </summary>
        public Adorner Create(AdornerTypeEnum adornerType, UIElement uIElement,
            HealthStatus healthStatus = HealthStatus.Bad, Point offset = new Point())
        {
            Adorner adorner = null;
            switch (adornerType)
            {
                case AdornerTypeEnum.Badge:
                    {
                        adorner = new BadgeAdorner(uIElement, offset)
                        {
                            Visibility = Visibility.Visible
                        };
                        Bind(adorner);
                        _adornerElements.Add(adorner);
                    }
                    break;
                case AdornerTypeEnum.TrafficColor:

                    adorner = new TrafficColorBadge(uIElement, healthStatus);
                    _adornerElements.Add(adorner);
                    Bind(adorner);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(adornerType));
            }
            // GetAdornerLayer walks up the visual tree from uIElement to the nearest adorner
            // layer, which a window supplies.
            var layer = AdornerLayer.GetAdornerLayer(uIElement);
            layer.Add(adorner);
            return adorner;
        }

        private void Bind(Adorner adorner)
        {
            if (adorner is BadgeAdorner badgeAdorner)
            {
                badgeAdorner.UpdateAdorner += new BadgeAdorner.UpdateAdornerEventHandler(Update);
            }
            if (adorner is TrafficColorBadge trafficColorBadge)
            {
                trafficColorBadge.UpdateAdorner += new TrafficColorBadge.UpdateAdornerEventHandler(Update);
            }
        }

        private void Remove(UIElement adornedElement, Adorner adorner)
        {            
            var layer = AdornerLayer.GetAdornerLayer(adornedElement);
            layer.Remove(adorner);
        }

        private void Update(object sender, AdornerEventArgs eventArgs)
        {
            if (eventArgs.Adorner is TrafficColorBadge trafficColorBadge)
            {
                if (trafficColorBadge.HealthStatus != eventArgs.HealthStatus)
                {
                    // Status cannot change in place, so a new badge with the new status is created,
                    // which Create binds, and the old one is removed from the layer.
                    var updatedTaffic = Create(AdornerTypeEnum.TrafficColor, eventArgs.AdornedElement, eventArgs.HealthStatus);
                    Remove(eventArgs.AdornedElement, eventArgs.Adorner);
                }
            }

            // IsVisible comes from the badge's Update call; TrafficColorBadge always sends true,
            // so only a BadgeAdorner can be hidden through this path.
            if (!eventArgs.IsVisible)
            {
                MakeAdornerHidden(eventArgs.Adorner);
            }
            else
            {
                MakeAdornerVisible(eventArgs.Adorner);
            }
        }

        /// <summary>
        /// Removes every tracked adorner from the layer found for uiElement, whichever element the
        /// adorner was created for; the tracking list itself is not changed.
        /// </summary>
        public void RemoveAdorners(UIElement uiElement)
        {
            foreach (var adornerElement in _adornerElements)
            {
                Remove(uiElement, adornerElement);
            }
        }


        private void MakeAdornerVisible(UIElement uiAdorner)
        {
            // Hidden is 1 and Collapsed is 2, so HasFlag(Hidden) is true only for Hidden and a
            // collapsed adorner stays collapsed.
            if (uiAdorner.Visibility.HasFlag(Visibility.Hidden))
            {
                // Invoke runs the change synchronously on the UI thread, so the event may be
                // raised from another thread; with no current Application nothing happens.
                System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
                {
                    return uiAdorner.Visibility = Visibility.Visible;
                });
            }
        }

        private void MakeAdornerHidden(UIElement uiAdorner)
        {
            if (uiAdorner.Visibility.HasFlag(Visibility.Visible))
            {
                System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
                {
                    return uiAdorner.Visibility = Visibility.Hidden;
                });
            }
        }
    }
}
