namespace Chartplanner.Helper.Utils.MAPI
{
    /// <summary>
    /// Hands out new mail messages; a registered ICreateMessage replaces the Simple MAPI one.
    /// </summary>
    public class MapiFactory : BaseFactory
    {
        public IMessage NewMessage => ServeInstance<ICreateMessage>(() => new CreateMessage()).Create();

        private class CreateMessage : ICreateMessage
        {
            public IMessage Create()
            {
                return new Message();
            }
        }
    }
}
