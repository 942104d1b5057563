/*
 * Checks that the network learns three bar patterns and that a Hessian-scaled step moves the
 * output biases by the expected amount. Also checks that the float and double row convolutions
 * write only the first columns, and that a distorted sample keeps its label and range and writes
 * debug bitmaps.
 */
using System.IO;
using Xunit;

namespace tests_gui.tests
{
	public class NetworkTests
	{
		[Fact]
		public void learnsToRecognizeEachPattern()
		{
			Dataset set = Mnist.read8(new byte[] { 0, 1, 2 }, Mnist.bar(8, true), Mnist.bar(8, false), Mnist.bar(20, true));

			Trainer trainer = new Trainer(new CNN(0, 50, 100, 3), set, set);
			// Training and testing use the same undistorted set, so recognition can reach zero
			// errors.
			trainer.distort = false;
			trainer.over = false;
			trainer.epoch_size = 30;
			trainer.hessian_recalculate = 30;
			TrainerDebug td = new TrainerDebug(trainer, set);

			double first = -1;
			// The loop runs at least one epoch, then stops once there are no test errors, or after
			// 20 epochs.
			for (int epoch = 0; epoch < 20 && (epoch == 0 || trainer.test_errors > 0); epoch++)
			{
				td.startEpoch(epoch);
				trainer.one_epoch();
				td.endEpoch();
				if (first < 0) first = trainer.test_mse;
			}

			Assert.Equal(0, trainer.test_errors);
			Assert.True(trainer.test_mse < first);
		}

		// each output bias moves by eta / (miu + h / divisor) times its gradient (o - t) f'(a),
		// h being f'(a)^2 for the one sample that backHessian saw
		[Fact]
		public void learnsWithHessianSteps()
		{
			CNN cnn = new CNN(0, 50, 100, 3);
			double[] image = Mnist.read8(new byte[] { 0 }, Mnist.bar(8, true)).getSample(0).image;
			float[] before = cnn.getParameters();

			cnn.initHessian();
			double[] o = cnn.feedForward(image);
			cnn.backHessian();
			cnn.prepareHessian(0.002, 0.25, 2);
			cnn.learnSample(image, 1);

			float[] after = cnn.getParameters();
			for (int i = 0; i < 3; i++)
			{
				// f'(a) is rebuilt from the output alone. The last three parameters are taken as
				// the output biases, and the target is 1 for class 1 and -1 otherwise.
				double t = o[i] / 1.7159, d = 1.7159 * 2 / 3 * (1 - t * t);
				double step = 0.002 / (0.25 + d * d / 2);
				Assert.Equal(-step * (o[i] - (i == 1 ? 1 : -1)) * d, after[after.Length - 3 + i] - before[before.Length - 3 + i], 6);
			}
		}

		[Fact]
		public void convolvesRowsUpToMcalc()
		{
			float[,] fm = new float[4, 4];
			double[,] dm = new double[4, 4];
			float[,] fcm = new float[4, 4];
			double[,] dcm = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					fm[i, j] = (float)(dm[i, j] = i * 4 + j);
					// The -7 fill marks cells the convolution must leave alone.
					fcm[i, j] = (float)(dcm[i, j] = -7);
				}

			CPPCNN.fconvolve(fm, fcm, 4, 2, new float[] { 1, 10, 100 }, 3);
			CPPCNN.convolve(dm, dcm, 4, 2, new double[] { 1, 10, 100 }, 3);

			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					// At [0,0] this is 0 + 10·1 + 100·2 = 210. Columns 2 and 3 keep -7.
					double v = j < 2 ? dm[i, j] + 10 * dm[i, j + 1] + 100 * dm[i, j + 2] : -7;
					Assert.Equal(v, fcm[i, j]);
					Assert.Equal(v, dcm[i, j]);
				}
		}

		[Fact]
		public void distortsWithinRangeAndPaintsDebugImages()
		{
			// Deleting the files first means their existence afterwards proves this run wrote
			// them.
			foreach (string f in new[] { "final_dist.bmp", "img_initial.bmp", "img_distorted.bmp" })
				File.Delete(f);
			Sample.initializeDistortions(2.6, 6.0, 0.15, 1.5);
			Sample s = Mnist.read8(new byte[] { 4 }, Mnist.bar(14, false)).getSample(0);
			s.debug = true;

			Sample d = s.distort(2.6, 6.0, 0.15, 1.5);

			Assert.Equal(s.label, d.label);
			Assert.All(d.image, v => Assert.InRange(v, -1.0, 1.0));
			Assert.NotEqual(s.image, d.image);
			foreach (string f in new[] { "final_dist.bmp", "img_initial.bmp", "img_distorted.bmp" })
				Assert.True(File.Exists(f), f);
		}
	}
}
