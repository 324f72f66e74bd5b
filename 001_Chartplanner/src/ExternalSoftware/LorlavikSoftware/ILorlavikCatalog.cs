/*
 * Try-style lookup of when a Lorlavik catalog was last updated; catalogFile may be omitted.
 */
using System;

namespace Chartplanner.ExternalSoftware.LorlavikSoftware
{
    public interface ILorlavikCatalog
    {
        bool TryDetermineCatalogLastupdated(out DateTime? lastUpdate, string catalogFile = null);
    }
}
