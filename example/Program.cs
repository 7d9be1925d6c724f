/*
 * Takes exactly one file path, checks it with the DDA3 provider factory's CanOpen, then prints the
 * version, counts and home person from the file info that GetFileInfo returns.
 */
using System;
using FTM.Data.DB.DDA3;

// prints what the DDA3 provider reads from a family file
class Program {
	static int Main(string[] args) {
		if(args.Length != 1) {
			Console.WriteLine("Usage: mono Example.exe <file>");
			// Exit code 2 marks a wrong argument count, and 1 marks a file that cannot be read.
			return 2;
		}
		var factory = new Dda3ProviderFactory();
		if(!factory.CanOpen(args[0])) {
			Console.WriteLine("{0} is missing or not a DDA3 file", args[0]);
			return 1;
		}
		var info = factory.GetFileInfo(args[0]);
		if(info == null) {
			Console.WriteLine("{0} cannot be opened", args[0]);
			return 1;
		}
		Console.WriteLine("Version: {0}.{1}", info.Version, info.Revision);
		Console.WriteLine("People: {0}", info.PeopleCount);
		Console.WriteLine("Media files: {0}", info.MediaCount);
		Console.WriteLine("Home person: {0}", info.HomePersonName);
		return 0;
	}
}
