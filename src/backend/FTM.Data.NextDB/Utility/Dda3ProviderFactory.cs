/*
 * Recognises and inspects VistaDB DDA3 files for the DbProviderFactory scheme. CanOpen compares
 * the file's first bytes with a fixed header. GetFileDescriptor and GetFileInfo open the file
 * through VistaDB30Reader and read version settings from the Setting table, plus row counts from
 * Person and MediaFile. The database is closed in a finally block once it has opened. Failures
 * come back as -1 versions or a null result instead of exceptions. CreateStorageProvider returns
 * null.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Utilities.IO;

namespace FTM.Data.DB.DDA3 {
	public class Dda3ProviderFactory : DbProviderFactory {
		public override bool CanOpen(string filename) {
			var signatureDDA3 = new byte[] {0x24, 0, 0, 0, 5, 0, 0, 0, 0, 8, 0, 0, 0, 0, 0, 0, 1, 0};
			var buffer = new byte[signatureDDA3.Length];

			try {
				using(
					var fs = new FileStream(filename, FileMode.Open, FileSystemRights.ReadData, FileShare.None, signatureDDA3.Length, FileOptions.SequentialScan))
				{
					fs.Read(buffer, 0, signatureDDA3.Length);
					fs.Close();
				}
				
				// True only when all 18 leading bytes match. IO, access, security and
				// unsupported-path errors all yield false.
				return buffer.SequenceEqual(signatureDDA3);
			}
			catch(IOException) {
				return false;
			}
			catch(UnauthorizedAccessException) {
				return false;
			}
			catch(SecurityException) {
				return false;
			}
			catch(NotSupportedException) {
				return false;
			}

		}

		public override IFtmFileDatabase CreateStorageProvider(string filename) {
			return null;
		}

		public override FileDescriptor GetFileDescriptor(string filename) {
			var vista = new VistaDBReader.VistaDB30Reader(filename);
			try {
				vista.OpenDatabase();
				var version = -1;
				var revision = -1;
				try {
					GetFileVersion(vista.DB, out version, out revision);
				}
				finally {
					vista.CloseDatabase();
				}
				return new FileDescriptor(version, revision, 1);
			}
			catch {
				// Any failure while opening or reading gives version and revision -1.
				return new FileDescriptor(-1, -1, 1);
			}
		}

		public override FtmFileInfo GetFileInfo(string filename) {
			var vista = new VistaDBReader.VistaDB30Reader(filename);
			try {
				vista.OpenDatabase();
				try {
					return GetFileInfo(vista.DB);
				}
				finally {
					vista.CloseDatabase();
				}
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Reads column 2 of the last Setting row whose Name matches, first for FileVersion and
		/// then for FileRevision. Text that does not parse becomes -1, so "12" gives 12 and "abc"
		/// gives -1.
		/// </summary>
		void GetFileVersion(VistaDB.DDA.IVistaDBDatabase vistaDB, out int version, out int revision) {
			revision = -1;
			version = 0;

			var tbl = vistaDB.OpenTable("Setting", true, false);

			tbl.SetFilter("Name = 'FileVersion'", true);
			tbl.Last();

			var str = tbl.Get(2).ToString();

			tbl.ResetFilter();
			tbl.SetFilter("Name = 'FileRevision'", true);
			tbl.Last();

			// The version string is parsed only after the filter has moved to FileRevision.
			if(!Int32.TryParse(str, out version)) {
				version = -1;
			}

			var rev = tbl.Get(2).ToString();

			if(!Int32.TryParse(rev, out revision)) {
				revision = -1;
            }

			tbl.ResetFilter();
			tbl.Close();
		}

		private FtmFileInfo GetFileInfo(VistaDB.DDA.IVistaDBDatabase vista) {
			var inf = new FtmFileInfo();

			GetFileVersion(vista, out inf.Version, out inf.Revision);

			// Person stays open until the home person lookup finishes and is closed afterwards.
			var per = vista.OpenTable("Person", true, false);
			inf.PeopleCount = per.RowCount;

			var tbl = vista.OpenTable("MediaFile", true, false);
			inf.MediaCount = tbl.RowCount;
			tbl.Close();

			tbl = vista.OpenTable("Setting", true, false);
			tbl.SetFilter("Name = 'HomePerson'", true);
			tbl.Last();

			int homePersonId;

			// The name is set only when a HomePerson row exists, its value parses as an int, and
			// Person_ID_IDX finds that key. For example, "5" searches for "ID:5".
			if(!tbl.EndOfTable && Int32.TryParse(tbl.Get(2).ToString(), out homePersonId)
				&& per.Find(string.Format("ID:{0}", homePersonId), "Person_ID_IDX", false, false)) {
				inf.HomePersonName = per.Get("Name").ToString();
			}

			per.Close();

			tbl.ResetFilter();
			tbl.Close();

			return inf;
		}

		public override Guid GetProjectID(string filename) {
			// Defers entirely to the base implementation.
			return base.GetProjectID(filename);
		}
    }
}
