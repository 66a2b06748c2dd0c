namespace qhConsts {
	public class Separator {
		/// <summary>
		/// Line breaks of text files, Windows or Unix.
		/// </summary>
		public static readonly string[] NewLine = { "\r\n", "\n" };
	}
}
