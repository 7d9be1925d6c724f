/*
 * Empty interface, with no members, that CreateStorageProvider returns.
 */
namespace FTM.Data.NextDB {
	public interface IFtmFileDatabase {
	}
}
