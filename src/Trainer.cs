using System;

namespace tests_gui
{
	public class Trainer
	{
		Random r = new Random();
		Chronometer c = new Chronometer();

		public CNN cnn;
		public Dataset dataset;
		public Dataset testset;
		
		public double eta; // learning rate
		public double rate; // forgetting factor

		public double miu; // momentum factor

		public double sigma;
		public double alpha;
		public double resize;
		public double translation;

		public bool distort; // apply distortions or not.
		public bool over = true;
		
		public int test_errors;
		public int test_size;

		public int train_errors;
		public int train_size;
		public int step;
		public int labels;

		public double train_mse;
		public double test_mse;
		public double training_time;
		public double test_time;

		public double old_train_mse;
		public double old_test_mse;

		/// <summary>
		/// Both epoch_size and hessian_recalculate must be set before one_epoch; they start at zero
		/// and hessian_recalculate is used with %.
		/// </summary>
		public int epoch_size; // number of sample appearances in each epoch = this.step value at the end of each epoch

		public int hessian_recalculate; // hessian recalulation period
		int[] sh;
		
		// GUI hook to debug
		public TrainerDebug td;



		// constructor
		public Trainer(CNN cnn, Dataset dataset, Dataset testset)
		{
			this.dataset = dataset;
			this.cnn = cnn;
			this.testset = testset;

			this.test_size = this.testset.samples.Count;
			this.train_size = this.dataset.samples.Count;
			this.labels = dataset.labels.Count;

			this.eta = 0.002;	// initial learning rate
			this.rate = 0.5; // learning rate drop is at each epoch
			this.miu = 0.25; // momentum factor, to be tested

			this.sigma = 2.6; // excursion parameterr calculation of the random image distortion according with Simard paper
			this.alpha = 6.0;// alpha factor, excursion scaling of random image distortion
			this.resize = 0.15; // max resize factor of the image distortion +- 15% of the image size
			this.translation = 1.5; // max movement of the image center point

			this.distort = true;
		}

		// tests if the recognition has been good or bad
		public int test_result(int label, double[] output) // raw result of the net, int[] label = RAW from net, label = desired output. result in error = 1, ok = 0
		{
			int i;
			int m = 0;

			for(i = 0; i < labels; i++)
			{
				// Argmax over the outputs, ties going to the lowest index.
				if (output[i] > output[m]) m = i;
			}

			if (m != label)
				return 1;
		
			return 0;
		}

		public int debug_test_result(int idx, int label, double[] output) // for debugging
		{
			int i;
			int m = 0;

			for(i = 0; i < labels; i++)
			{
				if (output[i] > output[m]) m = i;
			}

			if (m != label)
			{
				this.td.addError(idx, (char)label, (char)m);
				return 1;
			}
		
			return 0;
		}

		// Shuffling

		void shuffle(int[] v)
		{
			int N = v.Length;
			// Reseeding from the clock gives a new shuffle order each time.
			r = new Random((int)System.DateTime.Now.Ticks);
			
			for(int i = N-1; i > 0; i--)
			{
				// r.Next(i + 1) returns 0..i, so every order is as likely.
				int j = r.Next(i + 1);
				int temp = v[j];
				v[j] = v[i];
				v[i] = temp;
			}	
		}

		// Calculate pseudo-hessian matrix with 2nd derivative

		private Sample getRandomSample()
		{
			int index = r.Next() % dataset.samples.Count;
			Sample ret = dataset.getSample(index);

			if (this.distort)
			{
				ret = ret.distort(sigma, alpha, resize, translation);
			}

			return ret;
		}

		Sample getShuffledSample(int k)
		{
			k = k % sh.Length;
			// Reshuffles at the start of each pass through the training set.
			if (k == 0)
				shuffle(sh);

			Sample ret = dataset.getSample(sh[k]);

			if (this.distort)
			{
				ret = ret.distort(sigma, alpha, resize, translation);
			}

			return ret;
		}

		public void calculateHessian()
		{
			int i;

			// initialize Hessian
			cnn.initHessian();

			// run the net 500 times
			for(i = 0; i < 500; i++)
			{
				cnn.feedForward(this.getRandomSample().image);
				cnn.backHessian();
			}

			// calculate Hessian
			this.cnn.prepareHessian(eta, miu, 500);
		}


		// Run forever
		public void run()
		{
			over = false;

			while (!this.over)
			{
				one_epoch();
				// Learning rate decays geometrically, halving each epoch with the default rate
				// 0.5.
				this.eta*=rate;
			}
		}

		public void one_epoch()
		{
			this.train_mse = 0;
			this.train_errors = 0;
			this.training_time = 0;
			this.test_time = 0;

			// A new sample order starts at identity; getShuffledSample shuffles it at step 0.
			r = new Random((int)System.DateTime.Now.Ticks);
			sh = new int[dataset.samples.Count];
			for(int i = 0; i < sh.Length; i++) sh[i] = i;

			// Learn in each sample
			c.Start();

			// One epoch is epoch_size sample appearances, and may repeat or skip training samples.
			step = 0;
			while (this.step < this.epoch_size)
			{
				// recalculate hessian matrix
				if (this.step % this.hessian_recalculate == 0) 
					this.calculateHessian();

				// getSample (with distortions or not)
				Sample s = getShuffledSample(step);
				
				// learn sample				
				double[] output = cnn.learnSample(s.image, s.label);
			
				// test results and mse
				train_errors += test_result(s.label, output);
				train_mse += cnn.getMse(s.label, output);

				// see if break
				if (over) break;

				step++;
			}

			c.Stop();
			training_time = c.Duration;

			// Validation
			test_errors = 0; test_mse = 0;

			c.Start();			

			int j;
			// Test in each sample
			for(j = 0; j < testset.samples.Count; j++)
			{	
				Sample s = testset.getSample(j);

				double[] output = cnn.feedForward(s.image);

				// test results and mse
				test_errors += debug_test_result(j, s.label, output);
				test_mse += cnn.getMse(s.label, output);

				if (over) break;
			}

			c.Stop();
			test_time = c.Duration;
		}
	}
}
