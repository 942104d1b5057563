/*
 * Writes small type-8 and type-9 file pairs and reads them into Dataset. The checks cover label
 * order, sharing a label list between sets, how images are placed, and stopping when the image
 * data runs short.
 */
using System.IO;
using System.Text;
using Xunit;

namespace tests_gui.tests
{
	public class DatasetTests
	{
		[Fact]
		public void readsType8PairsIntoSharedLabels()
		{
			string d = Mnist.dir();
			byte[] img = Mnist.bar(3, true);
			// This sets row 5, column 7 of the file image, at byte 5·28+7.
			img[5 * 28 + 7] = 100;
			Mnist.write8(Path.Combine(d, "tl"), Path.Combine(d, "ti"), new byte[] { 5, 7 }, new[] { img, img });

			Dataset train = Mnist.read8(new byte[] { 3, 7, 3 }, img, Mnist.bar(4, false), img);
			Dataset test = new Dataset();
			test.labels = train.labels;
			test.read_files(Path.Combine(d, "tl"), Path.Combine(d, "ti"));

			Assert.Equal(3, train.samples.Count);
			// Labels are listed in the order first seen. The test set's 5 is appended after the
			// training set's 3 and 7.
			Assert.Equal(new[] { "3", "7", "5" }, train.labels);
			Assert.Equal(new[] { 0, 1, 0 }, train.samples.ConvertAll(s => s.label));
			// Label 5 is new, so it gets index 2. Label 7 reuses index 1.
			Assert.Equal(new[] { 2, 1 }, test.samples.ConvertAll(s => s.label));
			// row r, column c of the file is at c + 29 * r; the 29th row and column stay 0
			Assert.Equal(255, train.samples[0].image[10 + 29 * 3]);
			Assert.Equal(100, train.samples[0].image[7 + 29 * 5]);
			Assert.Equal(0, train.samples[0].image[28 + 29 * 3]);
			Assert.Equal(0, train.samples[0].image[3 + 29 * 28]);
		}

		[Fact]
		public void readsType9Pairs()
		{
			string d = Mnist.dir();
			using (BinaryWriter l = new BinaryWriter(File.Create(Path.Combine(d, "l"))), i = new BinaryWriter(File.Create(Path.Combine(d, "i"))))
			{
				// BinaryWriter writes ints little-endian here, unlike the big-endian headers in
				// write8.
				l.Write(new byte[] { 0, 0, 9, 0 });
				l.Write(2);
				l.Write(Encoding.ASCII.GetBytes("alpha           beta            "));
				i.Write(0); i.Write(2); i.Write(29); i.Write(29);
				for (int k = 0; k < 2 * 841; k++)
					i.Write((byte)(k % 251));
			}

			Dataset set = new Dataset();
			set.read_files(Path.Combine(d, "l"), Path.Combine(d, "i"));

			// The names are fixed 16-byte fields and keep their padding spaces.
			Assert.Equal(new[] { "alpha           ", "beta            " }, set.labels);
			Assert.Equal(1, set.samples[1].label);
			// The second image starts at byte 841, so its first value is 841 % 251 = 88 and its
			// last is 1681 % 251 = 175.
			Assert.Equal((byte)(841 % 251), set.samples[1].image[0]);
			Assert.Equal((byte)(1681 % 251), set.samples[1].image[840]);
		}

		[Fact]
		public void keepsSamplesBeforeShortData()
		{
			// The header claims three samples but only two images follow, and both are kept.
			Dataset set = Mnist.read8(new byte[] { 1, 2, 3 }, Mnist.bar(1, true), Mnist.bar(2, true));

			Assert.Equal(2, set.samples.Count);
		}
	}
}
