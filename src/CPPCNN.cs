using System;
using System.Runtime.InteropServices;

namespace tests_gui
{
	/// <summary>
	/// Static wrappers over the native fastcnn.dll; every call except CreateCNNClass, convolve and
	/// fconvolve takes the handle it returned as the first argument.
	/// </summary>
	public class CPPCNN
	{
		// returns a pointer to the CNN class
		[DllImport("fastcnn.dll")]
		public static extern IntPtr CreateCNNClass(int type, int M2size, int N3size, int labels);

		// calculates the feed forward pass of a sample and fills the [output] array with labels results
		[DllImport("fastcnn.dll", EntryPoint = "feedForward")]
		public static extern void feedForward(IntPtr pc,[In] float[] image, [Out] float[] output);

		// initializes the hessian matrix
		[DllImport("fastcnn.dll", EntryPoint = "initHessian")]
		public static extern void initHessian(IntPtr pc);

		// calculates the backward pass in order to calculate the hessian matrix
		[DllImport("fastcnn.dll", EntryPoint = "backHessian")]
		public static extern void backHessian(IntPtr pc);

		// prepares the hessian matrix
		[DllImport("fastcnn.dll", EntryPoint = "prepareHessian")]
		public static extern void prepareHessian(IntPtr pc, float eta, float miu, int divisor);

		// makes the learning of a sample, calculates the backward pass updating the weights and returning the output of the net for this sample in the [output] parameter
		[DllImport("fastcnn.dll", EntryPoint = "learnSample")]
		public static extern void learnSample(IntPtr pc,[In] float[] image, int label, [Out] [In] float[] output);

		// gets the MSE error of the actual pass of the net. label in the index of the desired output in the output array
		[DllImport("fastcnn.dll", EntryPoint = "getMse")]
		public static extern float getMse(IntPtr pc, int label, [In] float[] output);

		// exports the internal parameters of the net in the [parameters] array
		[DllImport("fastcnn.dll", EntryPoint = "getParameters")]
		public static extern void getParameters(IntPtr pc,[Out] float[] parameters);

		// exports the internal parameters of the net in the [parameters] array
		[DllImport("fastcnn.dll", EntryPoint = "getInternalParameters")]
		public static extern void getInternalParameters(IntPtr pc, [Out] float[] parameters);

		// imports the internal parameters of the net from the [parameters] array
		[DllImport("fastcnn.dll",EntryPoint = "setParameters")]
		public static extern void setParameters(IntPtr pc,[In] float[] parameters);

		// convolution of double type
		[DllImport("fastcnn.dll")]
		public static extern void convolve([In] double[,] m,[Out] double[,] cm, int msize, int mcalc, [In] double[] kernel, int ksize);

		// convolution of float type
		[DllImport("fastcnn.dll")]
		public static extern void fconvolve([In] float[,] m, [Out] float[,] cm, int msize, int mcalc, [In] float[] kernel, int ksize);
		
	}
}
