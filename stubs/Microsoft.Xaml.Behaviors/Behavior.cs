// Stand-in for Microsoft.Xaml.Behaviors' Behavior<T>: attaches to an element, then calls OnAttached / OnDetaching.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> where T : class
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            // Attaching the already attached object again throws here; the library's Attach does
            // nothing then.
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached.");
            }

            AssociatedObject = associatedObject ?? throw new ArgumentNullException(nameof(associatedObject));
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
