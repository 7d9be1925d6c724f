/*
 * Wraps a VistaDB DDA database, either taking one that is already open or opening one later from a
 * file name. When built from a name, OpenDatabase must run before DB, GetTableRowCount or
 * CloseDatabase are used. OpenDatabase opens the file in exclusive read-write mode, retrying only
 * on password rejections.
 */
using FTM.Data.NextDB;
using System;
using System.Linq;
using VistaDB;
using VistaDB.DDA;
using VistaDB.Diagnostic;

namespace FTM.Data.DB.DDA3.VistaDBReader {
	public class VistaDB30Reader {
		private IVistaDBDatabase dataBase;
		private string nameDB;

		public VistaDB30Reader(IVistaDBDatabase db) {
			if(db == null || db.IsClosed) {
				throw new ArgumentNullException("Database can't be null and should be opened");
			}

			dataBase = db;
		}

		public VistaDB30Reader(string databaseName) {
			nameDB = databaseName;
		}

		public void CloseDatabase() {
			dataBase.Close();
		}

		public long GetTableRowCount(string tblName) {
			using(var vistaTable = dataBase.OpenTable(tblName, true, true)) {
				return vistaTable.RowCount;
			}
		}

		public void OpenDatabase() {
			var another_trial = 3; //лимит повторных попыток
			while(true) {
				try {
					var db = VistaDBEngine.Connections.OpenDDA();
					// The counter is decremented before each attempt, so GetPassword receives 2
					// and then 1. A first "Invalid password" failure leaves the counter at 2 and
					// retries. A second failure rethrows, as does any VistaDB error with another
					// message.
					dataBase = db.OpenDatabase(nameDB, VistaDBDatabaseOpenMode.ExclusiveReadWrite, NextDbUtil.GetPassword(--another_trial));
				}
				catch(VistaDBException x) {
					if(another_trial <= 1)
						throw;
					if (!x.Message.Contains("Invalid password"))
						throw;
					continue;
				}
				break;
			}
		}

		public IVistaDBDatabase DB {
			get { return dataBase; }
		}
	}
}
