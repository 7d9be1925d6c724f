// Stand-in for VistaDB 3, which no package registry serves: only the members that the DDA3 provider calls.
// Its file format is its own: the 18 bytes of the DDA3 signature, the password on the first line,
// then each table as a line "#Name<TAB>Column<TAB>..." followed by its rows, cells split by tabs.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using VistaDB.DDA;
using VistaDB.Diagnostic;

namespace VistaDB {
	public enum VistaDBDatabaseOpenMode {
		ExclusiveReadWrite
	}

	public static class VistaDBEngine {
		public static class Connections {
			public static IVistaDBDDA OpenDDA() {
				return new Database();
			}
		}
	}
}

namespace VistaDB.Diagnostic {
	public class VistaDBException : Exception {
		public VistaDBException(string message) : base(message) {
		}
	}
}

namespace VistaDB.DDA {
	public interface IVistaDBDDA {
		IVistaDBDatabase OpenDatabase(string fileName, VistaDBDatabaseOpenMode mode, string password);
	}

	public interface IVistaDBDatabase {
		bool IsClosed { get; }
		void Close();
		IVistaDBTable OpenTable(string name, bool exclusive, bool readOnly);
	}

	public interface IVistaDBTable : IDisposable {
		long RowCount { get; }
		bool EndOfTable { get; }
		bool IsClosed { get; }
		void First();
		void Last();
		void Close();
		void Insert();
		void Put(int column, object value);
		void Post();
		void SetFilter(string expression, bool optimize);
		void ResetFilter();
		object Get(int column);
		object Get(string column);
		bool Find(string key, string indexName, bool partialMatching, bool softPosition);
	}

	class Database : IVistaDBDDA, IVistaDBDatabase {
		static readonly byte[] signature = { 0x24, 0, 0, 0, 5, 0, 0, 0, 0, 8, 0, 0, 0, 0, 0, 0, 1, 0 };
		static readonly HashSet<string> openFiles = new HashSet<string>();
		readonly DataSet tables = new DataSet();
		string fileName;
		string password;

		public bool IsClosed { get; private set; }

		public IVistaDBDatabase OpenDatabase(string fileName, VistaDBDatabaseOpenMode mode, string password) {
			// The open mode is ignored here, and the static openFiles set only keeps a second open
			// of the same path out within this process, unlike VistaDB, whose exclusive mode keeps
			// other connections to the file out.
			var bytes = File.ReadAllBytes(fileName);
			if(!bytes.Take(signature.Length).SequenceEqual(signature)) {
				throw new VistaDBException(fileName + " is not a VistaDB database");
			}
			var lines = Encoding.UTF8.GetString(bytes, signature.Length, bytes.Length - signature.Length).Split('\n');
			if(lines[0] != password) {
				throw new VistaDBException("Invalid password");
			}
			DataTable table = null;
			foreach(var line in lines.Skip(1).Where(l => l.Length > 0)) {
				var cells = line.Split('\t');
				if(line[0] == '#') {
					table = tables.Tables.Add(cells[0].Substring(1));
					foreach(var column in cells.Skip(1)) {
						table.Columns.Add(column);
					}
				}
				else {
					table.Rows.Add(cells);
				}
			}
			if(!openFiles.Add(Path.GetFullPath(fileName))) {
				throw new VistaDBException(fileName + " is already open");
			}
			this.fileName = fileName;
			this.password = password;
			return this;
		}

		public void Close() {
			openFiles.Remove(Path.GetFullPath(fileName));
			IsClosed = true;
		}

		public IVistaDBTable OpenTable(string name, bool exclusive, bool readOnly) {
			var table = tables.Tables[name];
			if(table == null) {
				throw new VistaDBException("Table " + name + " does not exist");
			}
			return new Table(this, table, readOnly);
		}

		public void Save() {
			var text = new StringBuilder(password + "\n");
			foreach(DataTable table in tables.Tables) {
				text.Append("#" + table.TableName + "\t" + string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) + "\n");
				foreach(DataRow row in table.Rows) {
					text.Append(string.Join("\t", row.ItemArray) + "\n");
				}
			}
			File.WriteAllBytes(fileName, signature.Concat(Encoding.UTF8.GetBytes(text.ToString())).ToArray());
		}
	}

	class Table : IVistaDBTable {
		readonly Database database;
		readonly DataView view;
		readonly bool readOnly;
		DataRow inserted;
		int position;

		public Table(Database database, DataTable table, bool readOnly) {
			this.database = database;
			this.readOnly = readOnly;
			view = new DataView(table);
		}

		public long RowCount {
			get { return view.Table.Rows.Count; }
		}

		public bool EndOfTable {
			get { return position < 0 || position >= view.Count; }
		}

		public bool IsClosed { get; private set; }

		public void First() {
			position = 0;
		}

		public void Last() {
			position = view.Count - 1;
		}

		public void Close() {
			IsClosed = true;
		}

		public void Dispose() {
			Close();
		}

		public void Insert() {
			if(IsClosed || readOnly) {
				throw new VistaDBException("Table " + view.Table.TableName + " is closed or read-only");
			}
			inserted = view.Table.NewRow();
		}

		public void Put(int column, object value) {
			inserted[column] = value ?? DBNull.Value;
		}

		public void Post() {
			view.Table.Rows.Add(inserted);
			database.Save();
		}

		public void SetFilter(string expression, bool optimize) {
			view.RowFilter = expression;
		}

		public void ResetFilter() {
			view.RowFilter = "";
		}

		public object Get(int column) {
			return Current[column];
		}

		public object Get(string column) {
			return Current[column];
		}

		// moves to the first row whose column has the value, for keys such as "ID:5"
		public bool Find(string key, string indexName, bool partialMatching, bool softPosition) {
			// The index name, partial matching and soft positioning are ignored here, unlike
			// VistaDB, which searches the named index; this stub scans the filtered rows in order
			// and compares the text of the column named before the colon with the text after it.
			var parts = key.Split(':');
			for(position = 0; position < view.Count; position++) {
				if(view[position][parts[0]].ToString() == parts[1]) {
					return true;
				}
			}
			return false;
		}

		DataRowView Current {
			get {
				if(EndOfTable) {
					throw new VistaDBException("No current row in " + view.Table.TableName);
				}
				return view[position];
			}
		}
	}
}
