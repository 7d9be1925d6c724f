/*
 * Abstract base for format-specific providers: each subclass says whether a path can be opened and
 * supplies its storage provider, descriptor and summary info.
 */
using System;
using FTM.Data.NextDB.Utilities.IO;

namespace FTM.Data.NextDB {
	public abstract class DbProviderFactory {
		public abstract bool CanOpen(string filename);

		public abstract IFtmFileDatabase CreateStorageProvider(string filename);

		public abstract FileDescriptor GetFileDescriptor(string filename);

		public abstract FtmFileInfo GetFileInfo(string filename);

		public virtual Guid GetProjectID(string filename) {
			return Guid.Empty;
		}
	}
}
