/*
 * Downloads one medic document of the given type as raw bytes.
 */
using Chartplanner.GetHoldingsServiceReference;

namespace Chartplanner.Services.HoldingsService
{
    public interface IGetMedicDocumentClient
    {
        byte[] Get(MedicDocumentType documentType);
    }
}
