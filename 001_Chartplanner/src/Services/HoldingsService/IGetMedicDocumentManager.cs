/*
 * Saves a medic document of a given type into a directory and reports success, and gives the
 * document folder and the current ship's file path for each type.
 */
using Chartplanner.GetHoldingsServiceReference;

namespace Chartplanner.Services.HoldingsService
{
    public interface IGetMedicDocumentManager
    {
        bool Get(string dirNameToSaveTheFile, MedicDocumentType documentType);

        string GetMedicDocumentFolder{ get; }

        string GetMedicDocumentFullFileNameOfCurrentShip(MedicDocumentType documentType);
    }
}
