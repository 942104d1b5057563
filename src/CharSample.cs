namespace tests_gui
{
	public class CharSample
	{
		public int label;
		public int index;
		public int size;
		/// <summary>
		/// Stored column-major by Dataset: pixel (row i, column j) is at i + 29*j.
		/// </summary>
		public byte[] image; // 841 px, image normalized at 29x29
		public bool test;
	}
}
