/*
 * Plain summary fields that a provider fills in GetFileInfo for callers to print.
 */
namespace FTM.Data.NextDB {
	public class FtmFileInfo {
		public int Version;
		public int Revision;
		public long PeopleCount;
		public long MediaCount;
		public string HomePersonName;
	}
}
