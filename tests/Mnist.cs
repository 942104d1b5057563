using System.IO;

namespace tests_gui.tests
{
	// small data files in MNIST's format, written by the tests themselves
	static class Mnist
	{
		public static string dir()
		{
			string d = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(d);
			return d;
		}

		static byte[] be(int v)
		{
			return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
		}

		// a type-8 pair: one label byte and 28 x 28 bytes (row after row) for each sample
		public static void write8(string labels, string images, byte[] lb, byte[][] img)
		{
			using (BinaryWriter l = new BinaryWriter(File.Create(labels)), d = new BinaryWriter(File.Create(images)))
			{
				l.Write(new byte[] { 0, 0, 8, 1 });
				l.Write(be(lb.Length));
				l.Write(lb);
				d.Write(be(0x803)); d.Write(be(img.Length)); d.Write(be(28)); d.Write(be(28));
				foreach (byte[] i in img)
					d.Write(i);
			}
		}

		// a Dataset read from such a pair
		public static Dataset read8(byte[] lb, params byte[][] img)
		{
			string d = dir();
			write8(Path.Combine(d, "l"), Path.Combine(d, "i"), lb, img);
			Dataset set = new Dataset();
			set.read_files(Path.Combine(d, "l"), Path.Combine(d, "i"));
			return set;
		}

		// a 28 x 28 image, dark but for a bright bar: row r if horizontal, else column r
		public static byte[] bar(int r, bool horizontal)
		{
			byte[] b = new byte[784];
			for (int k = 0; k < 28; k++)
				b[horizontal ? r * 28 + k : k * 28 + r] = 255;
			return b;
		}
	}
}
