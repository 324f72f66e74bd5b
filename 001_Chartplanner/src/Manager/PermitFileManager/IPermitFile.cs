using System.Collections.Generic;
using Chartplanner.Model;

namespace Chartplanner.Manager.PermitFileManager
{
    /// <summary>
    /// Handler for opening and checking permit files.
    /// </summary>
    public interface IPermitFile
    {
        /// <summary>
        /// Opens the specified permit file.
        /// </summary>
        /// <param name="fileName">
        /// The file to open
        /// </param>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <returns>
        /// a .NET list containing Permit objects
        /// </returns>
        List<Permit> Open(string fileName, IMainModel model);

        /// <summary>
        /// Validates the extension and head of the permit file
        /// </summary>
        /// <param name="fileName">
        /// The name of the permit file to check
        /// </param>
        /// <returns>
        /// Returns true if the permit file is valid; otherwise, false.
        /// </returns>
        bool CheckFile(string fileName);
    }
}
