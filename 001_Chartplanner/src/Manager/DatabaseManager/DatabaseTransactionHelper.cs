/*
 * Splits a long run of database work into transactions of about a thousand actions each. The
 * constructor opens the first one, callers call PrepairNextAction before each action, and Dispose
 * commits whatever transaction is still open.
 */
using System;
using System.Data.Entity;

namespace Chartplanner.Manager.DatabaseManager
{
    public class DatabaseTransactionHelper : IDisposable
    {
        private int _actions = 1000;
        private readonly Database _database;
        private DbContextTransaction _transaction;

        public DatabaseTransactionHelper(Database database)
        {
            _database = database;
            BeginTransaction();
        }

        public void BeginTransaction()
        {
            _transaction?.Commit();
            _transaction = _database.BeginTransaction();
        }

        public void CommitTransaction()
        {
            // This commits without starting a new transaction; the finished transaction is dropped
            // so PrepairNextAction or Dispose afterwards do not commit it again.
            _transaction?.Commit();
            _transaction = null;
            _actions = 1000;
        }

        public void PrepairNextAction()
        {
            // The check uses post-decrement. Starting from 1000, calls 1 to 1000 only count down.
            // Call 1001 sees 0, commits, opens a fresh transaction and resets the counter. After
            // CommitTransaction, this is also what reopens a transaction.
            if (_actions-- == 0)
            {
                _transaction?.Commit();
                _transaction = _database.BeginTransaction();
                _actions = 1000;
            }
        }

        public void Dispose()
        {
            _transaction?.Commit();
        }
    }
}
