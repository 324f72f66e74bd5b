using Chartplanner.Helper.Utils;

namespace Chartplanner.Manager.DofManager
{
    public class WriteDofFileFactory : BaseFactory
    {
        /// <summary>
        /// The class which should be used to write dof files
        /// </summary>
        public IWriteDofFile WriteDofFile
        {
            // Callers receive the writer as IWriteDofFile, not as WriteDofFile.
            get { return ServeInstance(() => new WriteDofFile()); }
        }
    }
}
