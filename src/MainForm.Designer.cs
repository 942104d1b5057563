namespace tests_gui
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.train_labels = new System.Windows.Forms.TextBox();
			this.train_images = new System.Windows.Forms.TextBox();
			this.test_labels = new System.Windows.Forms.TextBox();
			this.test_images = new System.Windows.Forms.TextBox();
			this.net_file = new System.Windows.Forms.TextBox();
			this.load = new System.Windows.Forms.Button();
			this.train = new System.Windows.Forms.Button();
			this.stop = new System.Windows.Forms.Button();
			this.save_net = new System.Windows.Forms.Button();
			this.load_net = new System.Windows.Forms.Button();
			this.status = new System.Windows.Forms.Label();
			this.results = new System.Windows.Forms.ListBox();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// train_labels
			// 
			this.train_labels.Location = new System.Drawing.Point(12, 12);
			this.train_labels.Name = "train_labels";
			this.train_labels.Size = new System.Drawing.Size(200, 20);
			this.train_labels.Text = "train-labels.idx1-ubyte";
			// 
			// train_images
			// 
			this.train_images.Location = new System.Drawing.Point(218, 12);
			this.train_images.Name = "train_images";
			this.train_images.Size = new System.Drawing.Size(200, 20);
			this.train_images.Text = "train-images.idx3-ubyte";
			// 
			// test_labels
			// 
			this.test_labels.Location = new System.Drawing.Point(12, 38);
			this.test_labels.Name = "test_labels";
			this.test_labels.Size = new System.Drawing.Size(200, 20);
			this.test_labels.Text = "t10k-labels.idx1-ubyte";
			// 
			// test_images
			// 
			this.test_images.Location = new System.Drawing.Point(218, 38);
			this.test_images.Name = "test_images";
			this.test_images.Size = new System.Drawing.Size(200, 20);
			this.test_images.Text = "t10k-images.idx3-ubyte";
			// 
			// net_file
			// 
			this.net_file.Location = new System.Drawing.Point(12, 64);
			this.net_file.Name = "net_file";
			this.net_file.Size = new System.Drawing.Size(200, 20);
			this.net_file.Text = "net.bin";
			// 
			// load
			// 
			this.load.Location = new System.Drawing.Point(424, 10);
			this.load.Name = "load";
			this.load.Size = new System.Drawing.Size(75, 23);
			this.load.Text = "Load";
			this.load.Click += new System.EventHandler(this.load_Click);
			// 
			// train
			// 
			this.train.Location = new System.Drawing.Point(424, 36);
			this.train.Name = "train";
			this.train.Size = new System.Drawing.Size(75, 23);
			this.train.Text = "Train";
			this.train.Click += new System.EventHandler(this.train_Click);
			// 
			// stop
			// 
			this.stop.Location = new System.Drawing.Point(505, 36);
			this.stop.Name = "stop";
			this.stop.Size = new System.Drawing.Size(75, 23);
			this.stop.Text = "Stop";
			this.stop.Click += new System.EventHandler(this.stop_Click);
			// 
			// save_net
			// 
			this.save_net.Location = new System.Drawing.Point(218, 62);
			this.save_net.Name = "save_net";
			this.save_net.Size = new System.Drawing.Size(75, 23);
			this.save_net.Text = "Save net";
			this.save_net.Click += new System.EventHandler(this.save_net_Click);
			// 
			// load_net
			// 
			this.load_net.Location = new System.Drawing.Point(299, 62);
			this.load_net.Name = "load_net";
			this.load_net.Size = new System.Drawing.Size(75, 23);
			this.load_net.Text = "Load net";
			this.load_net.Click += new System.EventHandler(this.load_net_Click);
			// 
			// status
			// 
			this.status.Location = new System.Drawing.Point(424, 67);
			this.status.Name = "status";
			this.status.Size = new System.Drawing.Size(156, 18);
			// 
			// results
			// 
			this.results.Location = new System.Drawing.Point(12, 91);
			this.results.Name = "results";
			this.results.Size = new System.Drawing.Size(568, 264);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(592, 367);
			this.Controls.Add(this.train_labels);
			this.Controls.Add(this.train_images);
			this.Controls.Add(this.test_labels);
			this.Controls.Add(this.test_images);
			this.Controls.Add(this.net_file);
			this.Controls.Add(this.load);
			this.Controls.Add(this.train);
			this.Controls.Add(this.stop);
			this.Controls.Add(this.save_net);
			this.Controls.Add(this.load_net);
			this.Controls.Add(this.status);
			this.Controls.Add(this.results);
			this.Name = "MainForm";
			this.Text = "tests_gui";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TextBox train_labels;
		private System.Windows.Forms.TextBox train_images;
		private System.Windows.Forms.TextBox test_labels;
		private System.Windows.Forms.TextBox test_images;
		private System.Windows.Forms.TextBox net_file;
		private System.Windows.Forms.Button load;
		private System.Windows.Forms.Button train;
		private System.Windows.Forms.Button stop;
		private System.Windows.Forms.Button save_net;
		private System.Windows.Forms.Button load_net;
		private System.Windows.Forms.Label status;
		private System.Windows.Forms.ListBox results;
		private System.Windows.Forms.Timer timer;
	}
}
