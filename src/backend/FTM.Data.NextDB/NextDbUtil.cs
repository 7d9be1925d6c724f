namespace FTM.Data.NextDB {
	public static class NextDbUtil {
		// the passwords that DDA3 files are written with (the real ones are not known here)
		private static readonly string[] passwords = { "ftm2006", "ftmdda3", "ftmfamily" };

		/// <summary>
		/// n must be 0 to 2; any other value throws IndexOutOfRangeException.
		/// </summary>
		public static string GetPassword(int n) {
			return passwords[n];
		}
	}
}
