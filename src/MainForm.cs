/*
 * Loads a training and a test pair of label and image files, builds a network and trainer over
 * them, and trains on a background thread until Stop. Load must run first, since the other buttons
 * use the objects it creates. The worker and the UI share the trainer: the over flag ends the
 * loop, the timer reads its step, and each epoch's line goes to the list and the log on the UI
 * thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace tests_gui
{
	public partial class MainForm : Form
	{
		public Dataset dataset;
		public Dataset testset;
		public CNN cnn;
		public Trainer trainer;
		public TrainerDebug td;
		public Thread thread;

		public MainForm()
		{
			InitializeComponent();
		}

		private void load_Click(object sender, EventArgs e)
		{
			dataset = new Dataset();
			dataset.read_files(train_labels.Text, train_images.Text);

			// both sets share the labels list, so a label has the same index in each
			testset = new Dataset();
			testset.labels = dataset.labels;
			testset.read_files(test_labels.Text, test_images.Text);

			cnn = new CNN(0, 50, 100, dataset.labels.Count);
			trainer = new Trainer(cnn, dataset, testset);
			// One epoch covers as many steps as there are training samples, and the Hessian is
			// recomputed at that same interval.
			trainer.epoch_size = dataset.samples.Count;
			trainer.hessian_recalculate = dataset.samples.Count;
			td = new TrainerDebug(trainer, testset);

			Sample.initializeDistortions(trainer.sigma, trainer.alpha, trainer.resize, trainer.translation);
		}

		private void train_Click(object sender, EventArgs e)
		{
			// The flag is cleared so that Train works again after a Stop.
			trainer.over = false;
			thread = new Thread(run);
			// A background thread does not keep the process alive once the window closes.
			thread.IsBackground = true;
			thread.Start();
		}

		// epoch after epoch until Stop, each one's results shown and logged
		void run()
		{
			// The flag is checked only between epochs, so Stop takes effect when the current epoch
			// ends.
			for (int epoch = 0; !trainer.over; epoch++)
			{
				td.startEpoch(epoch);
				trainer.one_epoch();
				td.endEpoch();
				// This shrinks eta geometrically: with rate 0.5, eta 0.002 becomes 0.0005 after
				// two epochs.
				trainer.eta *= trainer.rate;

				string line = string.Format("epoch {0}: train errors {1}/{2}, mse {3:F4}; test errors {4}/{5}, mse {6:F4}; {7:F0} s, {8:F0} s",
					epoch, trainer.train_errors, trainer.epoch_size, trainer.train_mse / trainer.epoch_size,
					trainer.test_errors, trainer.test_size, trainer.test_mse / trainer.test_size, trainer.training_time, trainer.test_time);

				// Invoke blocks the worker until the UI thread has added the line, and the whole
				// list is logged again each time.
				Invoke((MethodInvoker)delegate
				{
					results.Items.Add(line);
					string[] lines = new string[results.Items.Count];
					results.Items.CopyTo(lines, 0);
					td.log(lines);
				});
			}
		}

		private void stop_Click(object sender, EventArgs e)
		{
			trainer.over = true;
		}

		private void save_net_Click(object sender, EventArgs e)
		{
			BinaryWriter w = new BinaryWriter(File.Create(net_file.Text));
			foreach (float f in cnn.getParameters())
				w.Write(f);
			w.Close();
		}

		private void load_net_Click(object sender, EventArgs e)
		{
			BinaryReader r = new BinaryReader(File.OpenRead(net_file.Text));
			// The file holds raw 4-byte floats with no header, so their count comes from the
			// length and any leftover bytes are ignored.
			float[] p = new float[r.BaseStream.Length / sizeof(float)];
			for (int i = 0; i < p.Length; i++)
				p[i] = r.ReadSingle();
			r.Close();
			cnn.setParameters(p);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// The timer runs from startup, before Load has made a trainer.
			if (trainer != null && !trainer.over)
				status.Text = trainer.step + " of " + trainer.epoch_size;
		}
	}
}
