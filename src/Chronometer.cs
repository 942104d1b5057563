using System.Diagnostics;

namespace tests_gui
{
	public class Chronometer
	{
		Stopwatch sw = new Stopwatch();

		public void Start()
		{
			sw.Restart();
		}

		public void Stop()
		{
			sw.Stop();
		}

		// seconds from the last Start to the last Stop
		public double Duration
		{
			get { return sw.Elapsed.TotalSeconds; }
		}
	}
}
