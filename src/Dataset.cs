/*
 * Loads labelled 29x29 character images from a label file and a data file into samples. Each
 * distinct label string gets a dense index in labels, in order of first appearance. read_files
 * only appends to the lists, so reading twice accumulates samples. getSample wraps a stored sample
 * as a normalised Sample.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace tests_gui
{
	public class Dataset
	{
		public List<CharSample> samples;
		public List<string> labels;

		// Reads label and data files from mnist database
		// the format is normalised to 29x29
		BinaryReader lr;
		BinaryReader dr;

		public void read_files(string label_file, string data_file)
		{
			// both files are closed however the read ends
			using (lr = new BinaryReader(File.OpenRead(label_file)))
			using (dr = new BinaryReader(File.OpenRead(data_file)))
			{
				int n , n2;
				int a = 0;

				// The third label-header byte sets the format. 8 means a big-endian sample count
				// and 28x28 images; 9 means 16-char labels; anything else reads 29x29 images.
				n = lr.ReadByte();
				n = lr.ReadByte();
				n = lr.ReadByte();
				int type = n;
				n = lr.ReadByte();

				n = dr.ReadInt32();

				if (type == 8)
				{
					n2 = lr.ReadByte();
					n2 = (n2 << 8) + lr.ReadByte();
					n2 = (n2 << 8) + lr.ReadByte();
					n2 = (n2 << 8) + lr.ReadByte();
				}
				else
					n2 = lr.ReadInt32();

				// These skip the remaining data-file header values, so the image bytes start next.
				n = dr.ReadInt32();
				n = dr.ReadInt32();
				n = dr.ReadInt32();

				for(a = 0; a < n2; a++)
				{
					CharSample s = new CharSample();
					string lb;

					if (type == 9)
					{
						lb = new string(lr.ReadChars(16));
					}
					else
					{
						char lc = lr.ReadChar();
						// Raw digit values 0-9 become the characters '0'-'9'; for example, byte 7
						// is stored as "7".
						if (lc < 10)
							lc = (char) (lc + 48);
						lb = new string(lc,1);
					}

					if (labels.IndexOf(lb) < 0 )
						labels.Add(lb);

					s.label = labels.IndexOf(lb);

					if (type == 8)
					{
						byte[] bytes = dr.ReadBytes(784);
						// A short read means end of data here too.
						if (bytes.Length < 784)
							return;
						// The 28x28 image is copied into the top-left of a 29x29 grid, leaving the
						// last row and column zero.
						s.image = new byte[841];
						for (int i = 0; i < 28 ; i++)
							for (int j = 0; j < 28; j++)
								s.image[i + 29 * j] = bytes[ i + 28 * j];
					}
					else
						s.image = dr.ReadBytes(841);

					if (s.image.Length < 841)
						return;

					s.index = a;
					samples.Add(s);
				}
			}
		}

		public Dataset()
		{
			samples = new List<CharSample>();
			labels = new List<string>();
		}
		
		public Sample getSample(int i)
		{
			return  new Sample(this.samples[i]);
		}
	}
}
