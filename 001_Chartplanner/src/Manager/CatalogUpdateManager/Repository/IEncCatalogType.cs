/*
 * The current ENC catalog type: read it through Get, change it through Set, with IsSet, IsAvcs,
 * DbType and DisplayName as helpers.
 */
namespace Chartplanner.Manager.CatalogUpdateManager.Repository
{
    public interface IEncCatalogType
    {
        string Get { get; }

        string DbType { get; }

        void Set(string encType);

        bool IsAvcs { get; }

        bool IsSet { get; }

        string DisplayName { get; }
    }
}
