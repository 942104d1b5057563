/*
 * Records test-set recognition errors for each epoch into a per-run folder under the application
 * start path. The constructor registers itself as the trainer's td, so Trainer.debug_test_result
 * feeds addError. startEpoch must come before addError and endEpoch, because it creates the epoch
 * folder and the error lists. endEpoch writes the sorted error lines and a tiled image of the
 * misread samples.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace tests_gui
{
	public class TrainerDebug
	{
		StreamWriter sw;
		int N = 20; // size of errors image N x N
		Bitmap big;

		public Trainer trainer;
		public Dataset dataset;
		int epoch;
		System.Collections.Generic.List<string> lines;
		System.Collections.Generic.List<int> indexes;

		string dir;

		public TrainerDebug(Trainer trainer, Dataset testset)
		{
			string stime;

			// Colons and slashes in the current time are replaced with dashes so the string can
			// serve as a single folder name.
			stime = System.DateTime.Now.ToString();
			stime = stime.Replace(':','-');
			stime = stime.Replace('/','-');
			dir = Path.Combine(System.Windows.Forms.Application.StartupPath, stime);
			Directory.CreateDirectory( getDir() );

			this.trainer = trainer;
			trainer.td = this;
			dataset = testset;
		}

		public void startEpoch(int epoch)
		{
			this.epoch = epoch;
			Directory.CreateDirectory( getEpochDir() );

			lines = new System.Collections.Generic.List<string>();
			indexes = new System.Collections.Generic.List<int>();
		}

		public string getDir() { return dir;}
		public string getEpochDir() { return Path.Combine(dir, epoch.ToString());}

		/// <summary>
		/// label and recog_result are label indices carried in chars and used to index
		/// dataset.labels. image_index refers to the test set passed to the constructor.
		/// </summary>
		public void addError(int image_index, char label, char recog_result)
		{
			lines.Add( dataset.labels[label] + "->" + dataset.labels[recog_result] + "  index:" + image_index.ToString()  );
			indexes.Add(image_index);
		}

		public void log(string[] lines)
		{
			// Each call overwrites log.txt in the run folder.
			sw = new StreamWriter(Path.Combine(getDir(), "log.txt"));
			
			foreach(string l in lines)
			{
				sw.WriteLine(l);
			}

			sw.Close();
		}


		public void endEpoch()
		{
			sw = new StreamWriter(Path.Combine(getEpochDir(), "errors.txt"));

			lines.Sort();
			foreach(string l in lines)
			{
				sw.WriteLine(l);
			}
			sw.Close();

			big = new Bitmap(N*29,N*29, PixelFormat.Format24bppRgb);
			indexes.Sort();

			// Sorted indexes fill a 20x20 grid of 29-pixel tiles, row by row, and errors past the
			// 400th are left out. Each tile writes 255 minus the raw byte into all three channels
			// of a 24-bit pixel.
			for(int i = 0; i < indexes.Count; i++)
			{
				int x = i % N;
				int y = i/N;
				
				if (y >= N) break;

				unsafe
				{
					BitmapData bData =big.LockBits(new Rectangle(x*29,y*29,29,29), ImageLockMode.WriteOnly, big.PixelFormat);
					int bitsPerPixel = 3;
					

					for(int j = 0; j < bData.Height ; j++)
					{
						byte* line = (byte*)bData.Scan0 + j * bData.Stride;

						for(int t = 0; t < bData.Width ; t++)
						{
							byte intensity = dataset.samples[indexes[i]].image[t + 29*j];

							line[t*bitsPerPixel] = (byte)(255-intensity);
							line[t*bitsPerPixel+1] = (byte)(255-intensity);
							line[t*bitsPerPixel+2] = (byte)(255-intensity);
						}
					}

					big.UnlockBits(bData);
				}
			}

			big.Save(Path.Combine(getEpochDir(), "errors.png"));
			big.Dispose();
		}
	}
}
