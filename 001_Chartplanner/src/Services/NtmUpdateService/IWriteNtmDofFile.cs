/*
 * Writes an NTM DOF file as described by the request.
 */
namespace Chartplanner.Services.NtmUpdateService
{
    public interface IWriteNtmDofFile
    {
        void Write(WriteNtmDofFileRequest request);
    }
}
