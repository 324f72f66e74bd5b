using System;
using System.Linq;
using System.Data.Entity;
using System.Data.SQLite;
using Chartplanner.DbModel;

namespace Chartplanner.Manager.DatabaseManager.Migration.Migrations
{
    /// <summary>
    /// This migration should always be in this solution
    /// When it is executed on the database, the migration bookkeeping in cpsettings is set up and the publication and part columns are recreated
    /// </summary>
    public class Migration1 : IExecuteMigration
    {
        /// <summary>
        /// Executed 1st
        /// </summary>
        public int SequenceNumber
        {
            // Runs first. The three steps that follow it check for existence first, so they do
            // nothing when repeated. The column rebuilds after them are not guarded.
            get { return 1; }
        }

        /// <summary>
        /// Adds the column LastExecutedDatabaseMigration to cpsettings, drops the obsolete column DatabaseVersion and table cpmigrations
        /// and recreates the Edition, Publication and Part columns
        /// </summary>
        /// <param name="database"></param>
        public void Execute(Database database)
        {
            if (database == null)
            {
                throw new ArgumentNullException("database");
            }

            if (!ColumnExists(database, "CpSettings", "LastExecutedDatabaseMigration"))
            {
                // SQLite only accepts ADD COLUMN with NOT NULL when a non-null default is given,
                // so existing rows start at 0.
                database.ExecuteSqlCommand("alter Table CpSettings add column LastExecutedDatabaseMigration int not null default(0);");                
            }

            if (ColumnExists(database, "CpSettings", "DatabaseVersion"))
            {
                database.ExecuteSqlCommand("alter Table CpSettings drop column DatabaseVersion;");
            }
            
            if (TableExists(database, "cpmigrations"))
            {
                database.ExecuteSqlCommand("drop table cpmigrations;");
            }

            // Edition is copied out by id, the column is dropped and re-added as a nullable
            // NVARCHAR(255), and then the values are copied back. The temp index serves the
            // per-row correlated lookup.
            database.ExecuteSqlCommand(@"       
                Create TABLE PublicationTmp as select id, edition from Publication;
                CREATE INDEX idx_publicationTmp on PublicationTmp(Id);
                Alter Table Publication Drop COLUMN Edition;
                ALTER TABLE Publication ADD COLUMN Edition NVARCHAR(255) NULL;

                Update Publication as p SET Edition = (select p1.Edition from PublicationTmp p1 where p.Id = p1.Id);
                                                
                DROP index idx_publicationTmp;
                DROP TABLE PublicationTmp;
                ");

            // SQLite will not drop a column that an index uses, so both indexes on Publication are
            // dropped first and recreated after the copy-back. Any existing null Publication value
            // would break the NOT NULL column on copy-back.
            database.ExecuteSqlCommand(@"
                Create TABLE PublicationTmp as select id, Publication from Publication;
                CREATE INDEX idx_publicationTmp on PublicationTmp(Id);

                DROP index idx_Publication_NameType;
                Drop index PublicationString;

                Alter Table Publication Drop COLUMN Publication;                                           
                ALTER TABLE Publication ADD COLUMN Publication NVARCHAR(20) NOT NULL DEFAULT('');

                Update Publication as p SET Publication = (select p1.Publication from PublicationTmp p1 where p.Id = p1.Id);

                CREATE INDEX idx_Publication_NameType ON Publication (publication,type);
                CREATE INDEX [PublicationString] ON [Publication] ([Publication] ASC);

                DROP TABLE PublicationTmp;");

            // Same rebuild for Part. No index is recreated here, and dropping PartTmp also drops
            // idx_PartTmp.
            database.ExecuteSqlCommand(@"
                Create TABLE PartTmp as select id, Part from Part;
                CREATE INDEX idx_PartTmp on PartTmp(Id);

                Alter Table Part Drop COLUMN Part;
                ALTER TABLE Part ADD COLUMN Part NVARCHAR(20) NOT NULL DEFAULT('');

                Update Part as p SET Part = (select p1.Part from PartTmp p1 where p.Id = p1.Id);
                DROP TABLE PartTmp;");
        }

        /// <summary>
        /// Checks if a column exists in a table of a database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="tableName"></param>
        /// <param name="colName"></param>
        /// <returns></returns>
        private bool ColumnExists(Database database, string tableName, string colName)
        {
            // Compares table and column names case-insensitively. Returns false when the table
            // itself is missing.
            return database
               .SqlQuery<int>(@"
                select count(1) 
                FROM sqlite_master t 
                left outer join pragma_table_info((t.name)) p 
                where lower(t.type)='table'
                and lower(t.name) = lower(@tableName) 
                and lower(p.Name) = lower(@colName)", new SQLiteParameter("tableName", tableName)
                                                    , new SQLiteParameter("colName", colName)).Single() > 0;
        }

        /// <summary>
        /// Checks if a table exists in a database
        /// </summary>
        /// <param name="database"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool TableExists(Database database, string tableName)
        {
            // Lowercases the argument here, so the match is case-insensitive like ColumnExists.
            return database
                .SqlQuery<int>(@"
                select count(1) 
                from sqlite_master 
                where lower(type)='table' 
                and lower(name)=@tableName", new SQLiteParameter("tableName", tableName.ToLower()))
                .Single() > 0;
        }

    }
}
