/*
 * Drives MainForm through its controls as a user would. pump keeps the message loop running while
 * the worker thread trains, because each epoch's Invoke waits for the UI thread. The tests check
 * the default file names, that epochs continue until Stop along with their eta and debug files,
 * and that a saved net restores the same outputs.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace tests_gui.tests
{
	// the main window, driven by its buttons as a user would
	public class StartTests
	{
		static T control<T>(Form f, string name) where T : Control
		{
			// Find searches child controls as well. The cast and the index throw if the name is
			// absent.
			return (T)f.Controls.Find(name, true)[0];
		}

		static void pump(Func<bool> until)
		{
			// The two-minute limit stops a hung wait, and the assert below then fails the test.
			for (DateTime end = DateTime.Now.AddMinutes(2); !until() && DateTime.Now < end; )
				Application.DoEvents();
			Assert.True(until());
		}

		// a shown form, loaded with four training images of two labels and a test set of one image
		// under two labels, so that one of them is always misrecognized
		static MainForm loaded(string d)
		{
			Mnist.write8(Path.Combine(d, "l"), Path.Combine(d, "i"), new byte[] { 0, 1, 0, 1 },
				new[] { Mnist.bar(6, true), Mnist.bar(6, false), Mnist.bar(20, true), Mnist.bar(20, false) });
			Mnist.write8(Path.Combine(d, "tl"), Path.Combine(d, "ti"), new byte[] { 1, 0 }, new[] { Mnist.bar(9, true), Mnist.bar(9, true) });

			MainForm f = new MainForm();
			f.Show();
			control<TextBox>(f, "train_labels").Text = Path.Combine(d, "l");
			control<TextBox>(f, "train_images").Text = Path.Combine(d, "i");
			control<TextBox>(f, "test_labels").Text = Path.Combine(d, "tl");
			control<TextBox>(f, "test_images").Text = Path.Combine(d, "ti");
			control<TextBox>(f, "net_file").Text = Path.Combine(d, "net.bin");
			control<Button>(f, "load").PerformClick();
			return f;
		}

		[Fact]
		public void opensTheMainWindow()
		{
			using (MainForm f = new MainForm())
			{
				f.Show();
				Application.DoEvents();

				Assert.True(f.Visible);
				Assert.Equal("train-images.idx3-ubyte", control<TextBox>(f, "train_images").Text);
				Assert.Equal("net.bin", control<TextBox>(f, "net_file").Text);
			}
		}

		[Fact]
		public void trainsEpochsUntilStopAndWritesTheirDebugFiles()
		{
			using (MainForm f = loaded(Mnist.dir()))
			{
				ListBox results = control<ListBox>(f, "results");
				control<Button>(f, "train").PerformClick();
				pump(() => results.Items.Count >= 2);
				control<Button>(f, "stop").PerformClick();
				// Stop ends the loop only after the current epoch, so this waits until the thread
				// has actually finished.
				pump(() => !f.thread.IsAlive);

				int epochs = results.Items.Count;
				// Each epoch adds one result line and halves eta, so three epochs give
				// 0.002·0.125.
				Assert.Equal(0.002 * Math.Pow(0.5, epochs), f.trainer.eta, 12);
				Assert.StartsWith("epoch 1: train ", (string)results.Items[1]);
				// The log is rewritten each epoch with every line so far.
				Assert.Equal(epochs, File.ReadAllLines(Path.Combine(f.td.getDir(), "log.txt")).Length);

				string epoch = Path.Combine(f.td.getDir(), (epochs - 1).ToString());
				// errors.txt holds one line per test error.
				Assert.Equal(f.trainer.test_errors, File.ReadAllLines(Path.Combine(epoch, "errors.txt")).Length);
				// The test image appears under both labels, so one of them is misrecognized in one
				// direction or the other.
				Assert.Contains(File.ReadAllLines(Path.Combine(epoch, "errors.txt")), l => l.StartsWith("1->0") || l.StartsWith("0->1"));
				using (Bitmap b = new Bitmap(Path.Combine(epoch, "errors.png")))
				{
					// the misrecognized image, ink dark on white, at the mosaic's top left
					Assert.Equal(0, b.GetPixel(3, 9).R);
					// Row 8 lies just above the bar drawn by bar(9, true), so it stays white.
					Assert.Equal(255, b.GetPixel(3, 8).R);
				}
			}
		}

		[Fact]
		public void savesTheNetAndLoadsItBack()
		{
			string d = Mnist.dir();
			using (MainForm f = loaded(d))
			{
				double[] image = f.testset.getSample(0).image;
				f.cnn.learnSample(image, 1);
				double[] learned = f.cnn.feedForward(image);
				control<Button>(f, "save_net").PerformClick();

				// Load builds a new network, so the learned outputs are gone until Load net.
				control<Button>(f, "load").PerformClick();
				Assert.NotEqual(learned, f.cnn.feedForward(image));
				control<Button>(f, "load_net").PerformClick();

				Assert.Equal(learned, f.cnn.feedForward(image));
				float[] p = f.cnn.getParameters();
				// The file holds 4 bytes per parameter.
				Assert.Equal(p.Length * 4, new FileInfo(Path.Combine(d, "net.bin")).Length);
				Assert.Equal(1 + 5 * 25 + 5 * 169 + 50 * 5 * 25 + 50 * 25 + 100 * 50 * 25 + 100 + 2 * 100 + 2, p[0]);
			}
		}
	}
}
