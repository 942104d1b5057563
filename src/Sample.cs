/*
 * Holds one character image as 841 values in [-1, 1] with its label, and makes distorted copies of
 * it. initializeDistortions must run first, because it fills static pools with 200
 * displacement-field pairs. Each pair is uniform noise convolved with a Gaussian kernel, scaled by
 * alpha, plus a random resize and shift. distort picks one pair at random and resamples the image
 * through it with bilinear interpolation. The paint methods write debug bitmaps when debug is set.
 */
using System;
using System.Drawing;

namespace tests_gui
{
	public class Sample
	{
		public bool debug;
		public int label;
		public double[] image;
		public CharSample data;

		static System.Collections.Generic.List<float[,]> distortions_x;
		static System.Collections.Generic.List<float[,]> distortions_y;

		private Sample()
		{
		}

		/// <summary>
		/// Bytes 0..255 map to (b-128)/128, giving -1 up to 127/128. Writing to i + j*29 while
		/// reading from i*29 + j swaps rows and columns.
		/// </summary>
		public Sample(CharSample ms)
		{
			this.data = ms;
			this.image = new double[29*29];
			this.label = ms.label;

			for(int i = 0; i < image.Length; i++ )
				image[i] = -1.0;

			// convert it from normalised to < 1  and > -1, swapping rows and columns
			for(int i = 0; i < 29; i++ )
				for (int j = 0; j < 29; j++)
					image[i + j*29] = (ms.image[i*29 + j] - 128.0) / 128.0;
		}

		static Random r = new Random();

		public void paintDistorsion(int N, float[,] dx, float[,] dy , string name)
		{
			Bitmap b = new Bitmap(300,300);
			Graphics g = Graphics.FromImage(b);
			int i,j;
			Pen p = new Pen(Brushes.Red);

			for(i = 0; i < 29; i++)
				for (j = 0; j < 29; j++)
					g.DrawLine(p,i*10+10,j*10+10,(int)(i*10+10+dx[i,j]*10),(int)(j*10+10+dy[i,j]*10));

			b.Save(name);
			g.Dispose();
			b.Dispose();
			p.Dispose();
		}


		public void paintImage(double[] image, string name)
		{
			Bitmap b = new Bitmap(290,290);
			Graphics g = Graphics.FromImage(b);

			for(int i = 0; i < 29; i++)
				for (int j = 0; j < 29; j++)
				{
					// Values -1..1 become 0..254 and are then inverted, so -1 paints white and 1
					// paints near black, in 5-pixel cells.
					int c = (int)((image[i*29+j]+1)*127);
					c = 255-c;
					using (SolidBrush sb = new SolidBrush(Color.FromArgb(c,c,c)))
						g.FillRectangle( sb,i*5 + 5,j*5 +5, 5,5);
				}
			b.Save(name);
			g.Dispose();
			b.Dispose();
		}

		public static void fconvolution(float[,] m, float[,] cm, int N, float[] kernel, int K)
		{
			// The native array size is N+K+1. calculateDistorsion passes N = 30 and K = 11, which
			// gives 42, its own array size.
			CPPCNN.fconvolve(m,cm,N+K+1, 29, kernel, K);
		}

		static void calculateDistorsion(ref float [,] dx, ref float[,] dy, double sigma, double alpha, double resize, double translation)
		{
			int largo = 11;

			int N = 29 + largo +2;
			dx = new float[N,N];
			dy = new float[N,N];

			float[,] cdx = new float[N,N];
			float[,] cdy = new float[N,N];
			
			float[] kernel = new float[largo];

			int i, j;

			// Only the top-left 30x30 of each 42x42 field gets noise, uniform in [-1, 1); the rest
			// starts at zero.
			for(i = 0; i < N - largo - 1 ; i++)
				for (j = 0; j < N - largo - 1 ; j++)
					dx[i,j] = (float)( r.NextDouble()*2.0 - 1.0);

			for(i = 0; i < N - largo - 1 ; i++)
				for (j = 0; j < N - largo - 1 ; j++)
					dy[i,j] = (float)( r.NextDouble()*2.0 - 1.0);

			// This builds an 11-tap Gaussian kernel centred at index 5, using the given sigma.
			int k = largo/2;
			for(i = 0; i < largo ; i++)
				kernel[i] = (float) ( Math.Exp(-(i-k) * (i-k)/(2* sigma * sigma))/ (sigma * Math.Sqrt(2*Math.PI)) );

			// Each field is convolved, transposed over the full 42x42, and convolved again. The
			// second result is copied back below.
			fconvolution(dx,cdx,N - largo - 1, kernel, largo);

			for(i = 0; i < N; i++)
				for (j = 0; j < N ; j++)
					dx[i,j] = cdx[j,i];

			fconvolution(dx,cdx,N - largo - 1, kernel, largo);
			fconvolution(dy,cdy,N - largo - 1, kernel, largo);

			for(i = 0; i < N; i++)
				for (j = 0; j < N ; j++)
					dy[i,j] = cdy[j,i];

			fconvolution(dy,cdy,N - largo - 1, kernel, largo);

			float mdx = 0, mdy = 0;
			
			for(i = 0; i < N - largo -1; i++)
				for (j = 0; j < N - largo -1 ; j++)
				{
					dx[i,j] = cdx[i,j];
					dy[i,j] = cdy[i,j];
					mdx += dx[i,j]*dx[i,j];
					mdy += dy[i,j]*dy[i,j];
				}

			mdx += mdy;

			float a = (float)alpha;

			float sx = (float) ( 1 + (r.NextDouble()-0.5) * 2.0 * resize);
			float sy = (float) ( 1 + (r.NextDouble()-0.5) * 2.0 * resize);

			float xd = (float) ((r.NextDouble()-0.5) * 2.0 * translation);
			float yd = (float) ((r.NextDouble()-0.5) * 2.0 * translation);

			// Only the 29x29 block that distort reads is finished here. Alpha scales the smoothed
			// field, then a scale about centre 14 and a shift are added. For example, sx = 1.1 at
			// i = 24 gives 10*1.1 - 10 = 1 pixel outward, plus xd.
			for(i = 0; i < 29; i++)
				for (j = 0; j < 29 ; j++)
				{
					float c = dx[i,j] * a;
					dx[i,j] = c + ( (i-14) * sx - (  i - 14) ) + xd;
					c = dy[i,j] * a;
					dy[i,j] = c + ( (j-14) * sy - (  j - 14) ) + yd;
				}
		}

		void getDistortion(ref float[,] dx, ref float [,] dy)
		{
			// The returned arrays are the pool instances themselves, not copies, so writing to
			// them changes later distortions.
			int rnd = r.Next()%distortions_x.Count;

			dx = distortions_x[rnd];
			dy = distortions_y[rnd];
		}

		public static void initializeDistortions(double sigma, double alpha, double resize, double translation)
		{
			int i;
			System.Collections.Generic.List<float[,]> ddx = new System.Collections.Generic.List<float[,]>();
			System.Collections.Generic.List<float[,]> ddy = new System.Collections.Generic.List<float[,]>();

			int largo = 11;
			int N = 29 + largo +2;

			for(i = 0; i < 200; i++)
			{
				float[,] dx = new float[N,N];
				float[,] dy = new float[N,N];
				calculateDistorsion(ref dx,ref dy, sigma, alpha, resize, translation);

				ddx.Add(dx);
				ddy.Add(dy);
			}

			// Both pools are replaced only after all 200 pairs are built.
			distortions_x = ddx;
			distortions_y = ddy;
		}

		public Sample distort(double sigma,double alpha, double resize, double translation)
		{
			int largo = 11;
			int N = 29 + largo +2;

			float[,] dx, dy;

			int i,j;
			double[] res = new double[29*29];

			dx = new float[N,N];
			dy = new float[N,N];
			getDistortion(ref dx,ref dy);

			if (debug) paintDistorsion(N,dx,dy,"final_dist.bmp");
			
			for(i = 0; i < 29*29; i++)
				res[i] = 0;

			for(i = 0; i < 29; i++)
				for (j = 0; j < 29 ; j++)
				{
					// The source point (i+dx, j+dy) is truncated to xr, yr. Keeping both below 28
					// keeps the +1 neighbours inside the grid. For example, i = 5 and dx = 1.25
					// give xr = 6 and t = 0.25, so img[k] weighs (1-t)(1-s). A pixel whose source
					// falls outside stays 0, which later becomes -1.
					int xr = (int) ( i + dx[i,j]);
					int yr = (int) ( j + dy[i,j]);

					if (xr < 28 && yr < 28 && xr >= 0 && yr >= 0)
					{
						double t = (i + dx[i,j]) - xr;
						double s = (j + dy[i,j]) - yr;
						int k;

						double[] img = (double[])image.Clone();
						// Pixel values are mapped to 0..1 for interpolation and brought back with
						// 2r-1 below.
						for(k = 0; k < 29*29; k++) img[k] = (img[k] + 1)/2;

						k = (xr * 29 + yr);

						res[i*29+j] += img[k+0]*(1-t)*(1-s) + img[k+29]*(t)*(1-s)
							+ img[k+0+1]*(1-t)*s + img[k+29 +1]*s*t;
					}
				}

			for(i = 0; i < 29*29; i ++)
			{
				res[i] = 2 * res[i] - 1;
				if (res[i] > 1) res[i] = 1;
				if (res[i] < -1) res[i] = -1;
			}

			if (debug) paintImage(image,"img_initial.bmp");
			if (debug) paintImage(res,"img_distorted.bmp");

			// The returned sample carries only image and label; data stays null.
			Sample s_ret = new Sample();

			s_ret.image = res;
			s_ret.label = label;

			return s_ret;
		}
	}
}
