using System;

namespace tests_gui
{
	public class CNN
	{
		/// <summary>
		/// Native handle from CreateCNNClass, kept for the object's lifetime and passed to every
		/// native call.
		/// </summary>
		IntPtr cpp;

		public int labels;
		public int type;
		public int m2;
		public int n3;

		// Constructor
		public CNN(int type, int m2, int n3, int labels)
		{
			cpp = CPPCNN.CreateCNNClass(type, m2, n3, labels);
			this.labels = labels;
			
			this.m2 = m2;
			this.n3 = n3;
			this.type = type;
		}

		// C++ functions wrapper


		// Learn sample
		// it receives a 29 x 29 image from -1 up to 1, and the label that represents the character (normally the ASCII code).
		public double[] learnSample(double[] image, int label, double eta)
		{
			// The native side works in float, so each call copies the image to float and the
			// output back to double; output arrays always have labels entries.
			double[] result = new double[labels];
			float[] img = new float[image.Length];
			float[] output = new float[result.Length];

			for (int i = 0; i < image.Length ; i++ )
			{
				img[i] = (float)image[i];
			}

			// The output array must already hold labels floats because the native call fills it in
			// place.
			CPPCNN.learnSample(cpp,img,label,output);

			for (int i = 0; i < result.Length ; i++ )
			{
				result[i] = output[i];
			}

			return result;
		}


		// Calculates the feed forward pass
		// it receives the same image, 1 - (-1) px image, but only returns the result of the wroking output.
		// output has a size of [labels]. if it is 10, then the system can recognize just 10 characters (0-9), and the 10 values in the result represents the neurons of the last layer
		// Normally, look for the MAX(result) and the index of the max is the detected character.
		public double[] feedForward(double[] image)
		{
			double[] result = new double[labels];
			float[] img = new float[image.Length];
			float[] output = new float[result.Length];

			for (int i = 0; i < image.Length ; i++ )
			{
				img[i] = (float)image[i];
			}

			CPPCNN.feedForward(cpp,img,output);

			for (int i = 0; i < result.Length ; i++ )
			{
				result[i] = output[i];
			}

			return result;
		}

		// get the actual MSE
		public double getMse(int label, double[] output)
		{
			float[] o = new float[output.Length];

			for (int i = 0; i < output.Length ; i++ )
			{
				o[i] = (float)output[i];
			}

			return CPPCNN.getMse(cpp,label,o);
		}

		// Hessian regulation
		// call initHessian before starting the calculations of Hessian matrix
		public void initHessian()
		{
			CPPCNN.initHessian(cpp);
		}

	
		// this calculates the hessian matrix for the actual sample (initHessian and feedForward were called before)
		public void backHessian()
		{
			CPPCNN.backHessian(cpp);
		}

		// prepares the variables for next Hessian matrix
		// eta is the learning rate, miu is the momentum factor. 500 is the number of appearances of samples.
		public void prepareHessian(double eta, double miu, int divisor)
		{
			CPPCNN.prepareHessian(cpp,(float)eta,(float)miu,divisor);
		}

		// Learn sample
		// same as the other one, without the eta parameter.
		public double[] learnSample(double[] image, int label)
		{
			double[] result = new double[labels];
			float[] img = new float[image.Length];
			float[] output = new float[result.Length];

			for (int i = 0; i < image.Length ; i++ )
			{
				img[i] = (float)image[i];
			}

			CPPCNN.learnSample(cpp,img,label,output);

			for (int i = 0; i < result.Length ; i++ )
			{
				result[i] = output[i];
			}

			return result;
		}

	// these are for the GUI to read and write the internal parameters of the network. Normally not used for training.
		public float[] getParameters()
		{
			// Fixed buffer of one million floats; the native side writes the parameter count into
			// element 0, which is then used to trim the array, so that count includes itself.
			float[] output = new float[1000000];
			CPPCNN.getParameters(cpp,output);
			
			Array.Resize<float>(ref output, (int) output[0]);
			
			return output;
		}

		public void setParameters(float[] parameters)
		{
			CPPCNN.setParameters(cpp,parameters);
		}

	}
}
