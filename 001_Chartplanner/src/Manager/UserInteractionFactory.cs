using System.Diagnostics;
using Chartplanner.Helper.Utils;
using Chartplanner.Manager.UserInteraction;

namespace Chartplanner.Manager
{
    /// <summary>
    /// Exposes all the actors beloning to user interaction to ease the programming by shared
    /// components
    /// </summary>
    [DebuggerStepThrough]
    public class UserInteractionFactory : BaseFactory
    {

        /// <summary>
        /// Exposes an actor for presenting a modal question
        /// </summary>
        public IAskUser AskUser
        {
            // Each actor is created by the lambda only when ServeInstance has none to serve.
            get { return ServeInstance<IAskUser>(() => new AskUser()); }
        }

        /// <summary>
        /// Exposes an actor for presenting a modal information
        /// </summary>
        public IInformUser InformUser
        {
            get { return ServeInstance<IInformUser>(() => new InformUser()); }
        }

        /// <summary>
        /// Exposes an actor for presenting a modal progress window
        /// </summary>
        public IShowProgressIndicator ShowProgressIndicator
        {
            get { return ServeInstance<IShowProgressIndicator>(() => new ShowProgressIndicatorWpf()); }
        }

        /// <summary>
        /// Exposed an actor for showing the wait mousecursor
        /// </summary>
        public IWaitMouseCursor WaitMouseCursor
        {
            get { return ServeInstance<IWaitMouseCursor>(() => new WaitMouseCursor()); }
        }

        /// <summary>
        /// Exposes an actor for showing a modal warning
        /// </summary>
        public IErrorManager Error
        {
            get { return ServeInstance<IErrorManager>(() => new ErrorManager()); }
        }

        /// <summary>
        /// Exposes an actor for showing a window for a user to supply a text value
        /// </summary>
        public IGetTextInput GetTextInput
        {
            get { return ServeInstance<IGetTextInput>(() => new GetTextInput());}
        }
    }
}
