/*
 * Registers System.Data.SQLite with Entity Framework 6 through code-based configuration.
 * SQLiteDbConfiguration adds a dependency resolver that answers EF's requests for the provider
 * invariant name, the provider factory, and a factory resolver. Any other service type is passed
 * to SQLiteProviderFactory's own GetService. GetServices wraps that single answer and yields
 * nothing when it is null.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.SQLite;
using System.Data.Common;
using System.Data.SQLite.EF6;

namespace Chartplanner.DbModel.SQLite
{
    public class SQLiteProviderInvariantName : IProviderInvariantName
    {
        public const string ProviderName = "System.Data.SQLite.EF6";
        /// <summary>
        /// Single shared instance; the private constructor prevents others.
        /// </summary>
        public static readonly SQLiteProviderInvariantName Instance = new SQLiteProviderInvariantName();

        private SQLiteProviderInvariantName() { }

        public string Name { get { return ProviderName; } }
    }

    internal class SQLiteDbDependencyResolver : IDbDependencyResolver
    {
        public object GetService(System.Type type, object key)
        {
            if (type == typeof(IProviderInvariantName))
            {
                return SQLiteProviderInvariantName.Instance;
            }

            if (type == typeof(DbProviderFactory))
            {
                return SQLiteProviderFactory.Instance;
            }

            if (type == typeof(IDbProviderFactoryResolver))
            {
                return SQLiteProviderFactoryResolver.Instance;
            }

            // A null reply here leaves the request to EF's other resolvers.
            return SQLiteProviderFactory.Instance.GetService(type);
        }

        public IEnumerable<object> GetServices(System.Type type, object key)
        {
            var service = GetService(type, key);
            if (service != null)
            {
                yield return service;
            }
        }
    }

    /// <summary>
    /// Names the factory of a connection; System.Data.SQLite's SQLiteConnection names none itself.
    /// </summary>
    internal class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
    {
        public static readonly SQLiteProviderFactoryResolver Instance = new SQLiteProviderFactoryResolver();

        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            // Other connection types fall back to the DbProviderFactories lookup.
            return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }

    internal class SQLiteDbConfiguration : DbConfiguration
    {
        public SQLiteDbConfiguration()
        {
            AddDependencyResolver(new SQLiteDbDependencyResolver());
        }
    }
}
