using System.Windows.Forms;
using MS.RecordPlaybackFramework.Extensions;

namespace MS.RecordPlaybackFramework.RpfNativeCodeGenerator
{
	#region BuildDatabaseForm

	/// <summary>
	/// Displays a prorgess bar and says "Optimizing Database ..."
	/// </summary>
	class BuildDatabaseForm : HiddenForm
	{

        #region Constructor

		internal BuildDatabaseForm()
		{
			//
			// Necessary for Windows Form Designer support
			//
			InitializeComponent();
		}

        #endregion // Constructor

        #region Internal Methods

		/// <summary>
		/// Initializes the progress bar
		/// </summary>
        /// <param name="MaxValue"></param>
		internal void InitProgressBar(int MaxValue)
		{
			progressBarOptimizeDatabase.Maximum = MaxValue;
			progressBarOptimizeDatabase.Minimum = 0;
			progressBarOptimizeDatabase.Step = 1;
			progressBarOptimizeDatabase.Value = 0;
		}

        #endregion // Internal Methods

        #region Public Methods

		/// <summary>
		/// Allows performing the step
		/// </summary>
		internal void PerfromProgressBarStep()
		{
            progressBarOptimizeDatabase.PerformStep();
		}

		/// <summary>
		/// Ends the progress dialog by its result: Mono refuses Form.Close while another thread's modal dialog is active
		/// </summary>
		internal new void Close()
		{
			DialogResult = DialogResult.Cancel;
		}

        #endregion // Public Methods

        #region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #endregion // Dispose

        #region Private Methods

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.progressBarOptimizeDatabase = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBarOptimizeDatabase
            // 
            this.progressBarOptimizeDatabase.Location = new System.Drawing.Point(13, 13);
            this.progressBarOptimizeDatabase.Name = "progressBarOptimizeDatabase";
            this.progressBarOptimizeDatabase.Size = new System.Drawing.Size(407, 23);
            this.progressBarOptimizeDatabase.TabIndex = 0;
            // 
            // BuildDatabaseForm
            // 
            this.ClientSize = new System.Drawing.Size(432, 53);
            this.ControlBox = false;
            this.Controls.Add(this.progressBarOptimizeDatabase);
            this.MaximumSize = new System.Drawing.Size(440, 80);
            this.MinimumSize = new System.Drawing.Size(440, 80);
            this.Name = "BuildDatabaseForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Optimizing Database ...";
            this.ResumeLayout(false);

        }
		#endregion // Windows Form Designer generated code

        #endregion // Private Methods

        #region Data Members

		#region Private

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ProgressBar progressBarOptimizeDatabase;

        #endregion // Private

        #endregion // Data Members
    }

	#endregion // BuildDatabaseForm
}
