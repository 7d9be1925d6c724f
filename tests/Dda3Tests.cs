using System;
using System.IO;
using FTM.Data.DB.DDA3;
using FTM.Data.DB.DDA3.VistaDBReader;
using VistaDB.Diagnostic;
using Xunit;

public class Dda3Tests {
	readonly Dda3ProviderFactory factory = new Dda3ProviderFactory();

	/// <summary>
	/// Each test works on a temp copy, since posting a record rewrites the file and the sample must
	/// stay unchanged.
	/// </summary>
	static string Copy() {
		var path = Path.GetTempFileName();
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.dda3"), path, true);
		return path;
	}

	/// <summary>
	/// Replaces the text anywhere in the file; the signature bytes are all below 0x80, so the UTF-8
	/// round trip keeps them.
	/// </summary>
	static string Edited(string from, string to) {
		var path = Copy();
		File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
		return path;
	}

	// a DDA3 file whose password is none of the known ones
	static string Locked() {
		// Relies on the sample's password being the string replaced here.
		return Edited("ftmdda3", "other");
	}

	[Fact]
	public void CanOpenTellsDda3FilesBySignature() {
		var other = Path.GetTempFileName();
		File.WriteAllText(other, "not a family file at all");
		Assert.True(factory.CanOpen(Copy()));
		Assert.False(factory.CanOpen(other));
		Assert.False(factory.CanOpen(other + ".missing"));
	}

	[Fact]
	public void GetFileDescriptorReadsVersionAndRevision() {
		var descriptor = factory.GetFileDescriptor(Copy());
		Assert.Equal(16, descriptor.Version);
		Assert.Equal(3, descriptor.Revision);
		descriptor = factory.GetFileDescriptor(Locked());
		Assert.Equal(-1, descriptor.Version);
		Assert.Equal(-1, descriptor.Revision);
		Assert.Equal(16, factory.GetFileDescriptor(Edited("Revision\t3", "Revision\t16")).Revision);
		var path = Edited("FileRevision", "Other");
		Assert.Equal(-1, factory.GetFileDescriptor(path).Version);
		// Would throw "already open" in the stub if GetFileDescriptor had left the database open.
		new VistaDB30Reader(path).OpenDatabase();
		Assert.Equal(Guid.Empty, factory.GetProjectID(Copy()));
	}

	[Fact]
	public void GetFileInfoCountsAndNamesHomePerson() {
		var info = factory.GetFileInfo(Copy());
		Assert.Equal(16, info.Version);
		Assert.Equal(3, info.Revision);
		Assert.Equal(2, info.PeopleCount);
		Assert.Equal(0, info.MediaCount);
		Assert.Equal("Mary Smith", info.HomePersonName);
		Assert.Null(factory.GetFileInfo(Locked()));
	}

	[Fact]
	public void ReaderRefusesUnknownPasswordAndNullDatabase() {
		Assert.Throws<VistaDBException>(() => new VistaDB30Reader(Locked()).OpenDatabase());
		Assert.Throws<ArgumentNullException>(() => new VistaDB30Reader((VistaDB.DDA.IVistaDBDatabase)null));
		Assert.Throws<ArgumentException>(() => new VistaDB30TableReader(null, "Person"));
	}

	[Fact]
	public void WriteRecordAppendsToTables() {
		var path = Copy();
		var reader = new VistaDB30Reader(path);
		reader.OpenDatabase();
		// MediaFile starts empty, so this also covers WriteRecord reopening a table the
		// constructor closed.
		new VistaDB30TableReader(reader.DB, "MediaFile").WriteRecord(new object[] { 1 });
		new VistaDB30TableReader(reader.DB, "Person").WriteRecord(new object[] { 3, DBNull.Value });
		Assert.Equal(1, reader.GetTableRowCount("MediaFile"));
		Assert.Equal(3, reader.GetTableRowCount("Person"));
		// The stub refuses to open a file twice, so the database is closed before GetFileInfo
		// reads it.
		reader.CloseDatabase();
		var info = factory.GetFileInfo(path);
		Assert.Equal(3, info.PeopleCount);
		Assert.Equal(1, info.MediaCount);
	}
}
