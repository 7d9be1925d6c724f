/*
 * Appends rows to one table of an open VistaDB database. The constructor checks its inputs, opens
 * the table and positions on the first row. WriteRecord reopens the table whenever it is closed,
 * then inserts, fills and posts one row per call. Close releases the table.
 */
using System;
using VistaDB.DDA;

using VistaDB.Diagnostic;

namespace FTM.Data.DB.DDA3.VistaDBReader
{
    public class VistaDB30TableReader
    {
        private IVistaDBDatabase dbase;

        private IVistaDBTable dbTable;

        private string tableName;

        public VistaDB30TableReader(IVistaDBDatabase db, string tblName)
        {
            try
            {
                if (db == null || db.IsClosed)
                {
                    throw new ArgumentException("Database can't be null and should be opened");
                }

                if (string.IsNullOrEmpty(tblName))
                {
                    throw new ArgumentNullException("Table name can't be null or empty");
                }

                dbase = db;
                tableName = tblName;

                dbTable = db.OpenTable(tblName, true, false);

                dbTable.First();

                // A table with no rows is closed at once. The first WriteRecord call then reopens
                // it.
                if (dbTable.EndOfTable)
                {
                    dbTable.Close();
                }
            }
            catch (VistaDBException)
            {
                // VistaDB and argument errors reach the caller. Any other exception is swallowed,
                // so construction still completes.
                throw;                
            }
            catch (ArgumentException)
            {
                throw;
            }

            catch {
                //eat it but provide normal operation
            }
        }

        public void Close()
        {
            // Skips a table that is already closed, so repeated calls do nothing.
            if (dbTable != null && !dbTable.IsClosed)
            {
                dbTable.Close();
            }
        }

        public void WriteRecord(object[] values)
        {
            if (dbTable.IsClosed)
            {
                dbTable = dbase.OpenTable(tableName, true, false);
                dbTable.First();
            }
            dbTable.Insert();

            // Array position i is written to column i, starting at 0. DBNull.Value is stored as
            // null.
            for (var i = 0; i != values.Length; i++)
                dbTable.Put(i, values[i] == System.DBNull.Value ? null : values[i]);

            dbTable.Post();
        }
    }
}
