/*
 * Holds version, revision and format numbers that the constructor sets and that only readers see
 * afterwards; GetFileDescriptor returns one.
 */
namespace FTM.Data.NextDB.Utilities.IO {
	public class FileDescriptor {
		public FileDescriptor(int version, int revision, int format) {
			Version = version;
			Revision = revision;
			Format = format;
		}

		public int Version { get; private set; }

		public int Revision { get; private set; }

		public int Format { get; private set; }
	}
}
