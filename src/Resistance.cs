/*
 * Models one resistor fed by either a constant-voltage or a constant-current source, and shows it
 * in a small Windows Forms window. Each text box is checked as a number in its Validating handler.
 * Its Validated handler then passes the typed value to a Resistor setter, which derives the other
 * quantity by Ohm's law and updates the power, and GetData redraws all five boxes from the
 * Resistor. When the power crosses MaxPower, the Resistor raises OverloadChanged and the form
 * swaps the indicator picture.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Resistance
{
	//
	// Class to describe requested event response for overload.
	//
	public class OverloadEventArgs : EventArgs {
		/// <summary>
		/// Carries the new state: true when power has just gone above the maximum, false when it
		/// has dropped back to or below it.
		/// </summary>
		public OverloadEventArgs(bool overload) {
			this.overload = overload;
		}

		public bool Overload {
			get { return overload; }
		}

		private bool overload;
	}


	//
	// Delegate to describe overload events.
	//
	public delegate void OverloadEventHandler(object sender, OverloadEventArgs e);


	/// <summary>
	/// Selects which quantity the source holds fixed; the other one is derived from it and the
	/// resistance.
	/// </summary>
	public enum SourceType {
		ConstantVoltage,
		ConstantCurrent
	};


	//
	// Resistor class containing the resistance
	//
	public class Resistor
	{
		/// <summary>
		/// Backing delegate for OverloadChanged; null while nothing is subscribed, which
		/// UpdatePower checks before invoking it.
		/// </summary>
		private OverloadEventHandler overloadEventHandler;
		/// <summary>
		/// The defaults form a consistent circuit: 1 ohm at 1 V gives 1 A and 1 W, below the 2 W
		/// limit, so the resistor starts out not overloaded.
		/// </summary>
		private double resistance = 1.0;
		private double voltage = 1.0;
		private double current = 1.0;
		private double power = 1.0;
		private double maxPower = 2.0;
		private bool overload = false;
		private SourceType source = SourceType.ConstantVoltage;

		public event OverloadEventHandler OverloadChanged
		{
			// Synchronized instance accessors lock on the Resistor, so concurrent subscribe and
			// unsubscribe calls do not lose a handler from the combined delegate.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { overloadEventHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { overloadEventHandler -= value; }
		}

		public double Resistance
		{
			get { return resistance; }
			// Zero or negative values are dropped without error, which keeps resistance positive
			// for the division in ApplyNewResistance and ApplyNewVoltage.
			set
			{
				if (value > 0.0) {
					resistance = value;
					ApplyNewResistance();
				}
			}
		}

		public double Voltage
		{
			get { return voltage; }
			// Accepted only in constant-voltage mode; in constant-current mode the voltage is
			// derived, so the assignment is ignored.
			set
			{
				if (source == SourceType.ConstantVoltage) {
					voltage = value;
					ApplyNewVoltage();
				}
			}
		}


		public double Current
		{
			get { return current; }
			// Accepted only in constant-current mode, mirroring the Voltage setter.
			set
			{
				if (source == SourceType.ConstantCurrent) {
					current = value;
					ApplyNewCurrent();
				}
			}
		}

		public double MaxPower
		{
			get { return maxPower; }
			set
			{
				if (value > 0.0) {
					maxPower = value;
					UpdatePower();
				}
			}
		}

		public SourceType Source
		{
			get { return source; }
			// Only stores the mode; nothing is recomputed until the next change to resistance,
			// voltage, current or maximum power.
			set	{ source = value; }
		}


		public double Power
		{
			// Computed on each read from voltage and current rather than taken from the power
			// field.
			get { return (voltage * current); }
		}

		public bool Overload
		{
			get { return overload; }
		}


		/// <summary>
		/// Keeps the held quantity and derives the other. Example: at a constant 1 V, setting
		/// resistance to 0.25 gives 4 A and 4 W, which exceeds the default 2 W limit and raises
		/// OverloadChanged(true).
		/// </summary>
		private void ApplyNewResistance()
		{
			switch (source) {
				case SourceType.ConstantCurrent:
					voltage = resistance * current;
					break;
				case SourceType.ConstantVoltage:
					current = voltage / resistance;
					break;
			}
			UpdatePower();
		}

		private void ApplyNewVoltage()
		{
			switch (source) {
				case SourceType.ConstantCurrent:
					break;
				case SourceType.ConstantVoltage:
					current = voltage / resistance;
					UpdatePower();
					break;
			}
		}

		private void ApplyNewCurrent()
		{
			switch (source) {
				case SourceType.ConstantCurrent:
					voltage = resistance * current;
					UpdatePower();
					break;
				case SourceType.ConstantVoltage:
					break;
			}
		}

		/// <summary>
		/// Notifies only on a transition, so repeated values on the same side of the limit raise
		/// nothing; power exactly equal to maxPower counts as not overloaded.
		/// </summary>
		private void UpdatePower()
		{
			power = voltage * current;
			bool overloadNow = power > maxPower;
			if (overloadNow != overload) {
				overload = overloadNow;
				if (overloadEventHandler != null) {
					overloadEventHandler(this, new OverloadEventArgs(overloadNow));
				}
			}
			overload = power > maxPower;
		}
	}


	public class FormMain : System.Windows.Forms.Form
	{
		private System.Globalization.CultureInfo cultureInfo;
		private Resistor r;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox editResistance;
		private System.Windows.Forms.TextBox editVoltage;
		private System.Windows.Forms.Label lblVoltage;
		private System.Windows.Forms.TextBox editCurrent;
		private System.Windows.Forms.Label lblCurrent;
		private System.Windows.Forms.Label lblMaxPower;
		private System.Windows.Forms.TextBox editMaxPower;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioBtnVoltage;
		private System.Windows.Forms.RadioButton radioBtnCurrent;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label lblPower;
		private System.Windows.Forms.TextBox editPower;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.ComponentModel.IContainer components;

		public FormMain()
		{
			InitializeComponent();

			// The same current culture is used by ValidateDouble, so the text written back by
			// GetData parses in the same format.
			cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;

			r = new Resistor();
			// Setting radioBtnVoltage.Checked here fires radioBtnVoltage_CheckedChanged, which
			// runs GetData again. The overload handler is attached only afterwards, so the start
			// image is set directly: 1 W is under 2 W, hence image 0.
			GetData();
			pictureBox.Image = imageList.Images[0];
			r.OverloadChanged += new OverloadEventHandler(OnOverloadChanged);
		}

		private void GetData()
		{
			if (r.Source == SourceType.ConstantVoltage) {
				editVoltage.Enabled = true;
				editCurrent.Enabled = false;
				radioBtnVoltage.Checked = true;
			} else {
				editVoltage.Enabled = false;
				editCurrent.Enabled = true;
				radioBtnCurrent.Checked = true;
			}
			// Every value is rewritten with two decimals, so derived values are refreshed after
			// each input. The boxes then count as unmodified, so only text the user typed is parsed
			// back, never a rounded value.
			editResistance.Text = r.Resistance.ToString("0.00", cultureInfo);
			editVoltage.Text = r.Voltage.ToString("0.00", cultureInfo);
			editCurrent.Text = r.Current.ToString("0.00", cultureInfo);
			editPower.Text = r.Power.ToString("0.00", cultureInfo);
			editMaxPower.Text = r.MaxPower.ToString("0.00", cultureInfo);
			editResistance.Modified = false;
			editVoltage.Modified = false;
			editCurrent.Modified = false;
			editMaxPower.Modified = false;
		}

		/// <summary>
		/// Only tests whether the text parses; the value is discarded and parsed again in the
		/// Validated handlers.
		/// </summary>
		private bool ValidateDouble(string text)
		{
			double result;
			return Double.TryParse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowDecimalPoint, System.Threading.Thread.CurrentThread.CurrentCulture, out result);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.label1 = new System.Windows.Forms.Label();
			this.editResistance = new System.Windows.Forms.TextBox();
			this.editVoltage = new System.Windows.Forms.TextBox();
			this.lblVoltage = new System.Windows.Forms.Label();
			this.editCurrent = new System.Windows.Forms.TextBox();
			this.lblCurrent = new System.Windows.Forms.Label();
			this.lblMaxPower = new System.Windows.Forms.Label();
			this.editMaxPower = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioBtnVoltage = new System.Windows.Forms.RadioButton();
			this.radioBtnCurrent = new System.Windows.Forms.RadioButton();
			this.btnClose = new System.Windows.Forms.Button();
			this.lblPower = new System.Windows.Forms.Label();
			this.editPower = new System.Windows.Forms.TextBox();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 18);
			this.label1.TabIndex = 0;
			this.label1.Text = "Resistance:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// editResistance
			// 
			this.editResistance.Location = new System.Drawing.Point(128, 17);
			this.editResistance.Name = "editResistance";
			this.editResistance.Size = new System.Drawing.Size(84, 20);
			this.editResistance.TabIndex = 1;
			this.editResistance.Text = "";
			this.editResistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.editResistance.Validating += new System.ComponentModel.CancelEventHandler(this.editResistance_Validating);
			this.editResistance.Validated += new System.EventHandler(this.editResistance_Validated);
			// 
			// editVoltage
			// 
			this.editVoltage.Location = new System.Drawing.Point(128, 56);
			this.editVoltage.Name = "editVoltage";
			this.editVoltage.Size = new System.Drawing.Size(84, 20);
			this.editVoltage.TabIndex = 1;
			this.editVoltage.Text = "";
			this.editVoltage.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.editVoltage.Validating += new System.ComponentModel.CancelEventHandler(this.editVoltage_Validating);
			this.editVoltage.Validated += new System.EventHandler(this.editVoltage_Validated);
			// 
			// lblVoltage
			// 
			this.lblVoltage.Location = new System.Drawing.Point(8, 58);
			this.lblVoltage.Name = "lblVoltage";
			this.lblVoltage.Size = new System.Drawing.Size(104, 18);
			this.lblVoltage.TabIndex = 0;
			this.lblVoltage.Text = "Voltage:";
			this.lblVoltage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// editCurrent
			// 
			this.editCurrent.Location = new System.Drawing.Point(128, 92);
			this.editCurrent.Name = "editCurrent";
			this.editCurrent.Size = new System.Drawing.Size(84, 20);
			this.editCurrent.TabIndex = 1;
			this.editCurrent.Text = "";
			this.editCurrent.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.editCurrent.Validating += new System.ComponentModel.CancelEventHandler(this.editCurrent_Validating);
			this.editCurrent.Validated += new System.EventHandler(this.editCurrent_Validated);
			// 
			// lblCurrent
			// 
			this.lblCurrent.Location = new System.Drawing.Point(8, 94);
			this.lblCurrent.Name = "lblCurrent";
			this.lblCurrent.Size = new System.Drawing.Size(104, 18);
			this.lblCurrent.TabIndex = 0;
			this.lblCurrent.Text = "Current:";
			this.lblCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblMaxPower
			// 
			this.lblMaxPower.Location = new System.Drawing.Point(8, 134);
			this.lblMaxPower.Name = "lblMaxPower";
			this.lblMaxPower.Size = new System.Drawing.Size(104, 18);
			this.lblMaxPower.TabIndex = 0;
			this.lblMaxPower.Text = "Maximum power:";
			this.lblMaxPower.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// editMaxPower
			// 
			this.editMaxPower.Location = new System.Drawing.Point(128, 132);
			this.editMaxPower.Name = "editMaxPower";
			this.editMaxPower.Size = new System.Drawing.Size(84, 20);
			this.editMaxPower.TabIndex = 1;
			this.editMaxPower.Text = "";
			this.editMaxPower.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.editMaxPower.Validating += new System.ComponentModel.CancelEventHandler(this.editMaxPower_Validating);
			this.editMaxPower.Validated += new System.EventHandler(this.editMaxPower_Validated);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioBtnVoltage);
			this.groupBox1.Controls.Add(this.radioBtnCurrent);
			this.groupBox1.Location = new System.Drawing.Point(8, 216);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(208, 84);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Source";
			// 
			// radioBtnVoltage
			// 
			this.radioBtnVoltage.Location = new System.Drawing.Point(12, 20);
			this.radioBtnVoltage.Name = "radioBtnVoltage";
			this.radioBtnVoltage.Size = new System.Drawing.Size(180, 24);
			this.radioBtnVoltage.TabIndex = 0;
			this.radioBtnVoltage.Text = "Constant voltage";
			this.radioBtnVoltage.CheckedChanged += new System.EventHandler(this.radioBtnVoltage_CheckedChanged);
			// 
			// radioBtnCurrent
			// 
			this.radioBtnCurrent.Location = new System.Drawing.Point(12, 52);
			this.radioBtnCurrent.Name = "radioBtnCurrent";
			this.radioBtnCurrent.Size = new System.Drawing.Size(180, 24);
			this.radioBtnCurrent.TabIndex = 0;
			this.radioBtnCurrent.Text = "Constant current";
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(231, 276);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(88, 24);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// lblPower
			// 
			this.lblPower.Location = new System.Drawing.Point(8, 168);
			this.lblPower.Name = "lblPower";
			this.lblPower.Size = new System.Drawing.Size(104, 18);
			this.lblPower.TabIndex = 0;
			this.lblPower.Text = "Power:";
			this.lblPower.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// editPower
			// 
			this.editPower.Location = new System.Drawing.Point(128, 168);
			this.editPower.Name = "editPower";
			this.editPower.ReadOnly = true;
			this.editPower.Size = new System.Drawing.Size(84, 20);
			this.editPower.TabIndex = 1;
			this.editPower.Text = "";
			this.editPower.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(224, 168);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(20, 20);
			this.pictureBox.TabIndex = 5;
			this.pictureBox.TabStop = false;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(20, 20);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(326, 311);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.editResistance);
			this.Controls.Add(this.editVoltage);
			this.Controls.Add(this.editCurrent);
			this.Controls.Add(this.editMaxPower);
			this.Controls.Add(this.editPower);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblVoltage);
			this.Controls.Add(this.lblCurrent);
			this.Controls.Add(this.lblMaxPower);
			this.Controls.Add(this.lblPower);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "FormMain";
			this.Text = "Resistance";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		[STAThread]
		static void Main()
		{
			Application.Run(new FormMain());
		}

		/// <summary>
		/// Cancelling keeps focus in the box, and its Validated handler does not run while the text
		/// fails this check.
		/// </summary>
		private void editResistance_Validating(object sender, CancelEventArgs e)
		{
			if (!ValidateDouble(editResistance.Text)) {
				MessageBox.Show(this, "Please enter a number!", "Input error!");
				e.Cancel = true;
			}
		}

		private void editResistance_Validated(object sender, EventArgs e)
		{
			// A value the Resistor rejects, such as -5, is replaced in the box by the kept value
			// when GetData runs.
			if (editResistance.Modified)
				r.Resistance = Double.Parse(editResistance.Text);
			GetData();
		}

		private void editVoltage_Validating(object sender, CancelEventArgs e)
		{
			if (!ValidateDouble(editVoltage.Text)) {
				MessageBox.Show(this, "Please enter a number!", "Input error!");
				e.Cancel = true;
			}
		}

		private void editVoltage_Validated(object sender, EventArgs e)
		{
			// In constant-current mode this box is disabled, and the Voltage setter would ignore
			// the value anyway.
			if (editVoltage.Modified)
				r.Voltage = Double.Parse(editVoltage.Text);
			GetData();
		}

		private void editCurrent_Validating(object sender, CancelEventArgs e)
		{
			if (!ValidateDouble(editCurrent.Text)) {
				MessageBox.Show(this, "Please enter a number!", "Input error!");
				e.Cancel = true;
			}
		}

		private void editCurrent_Validated(object sender, EventArgs e)
		{
			if (editCurrent.Modified)
				r.Current = Double.Parse(editCurrent.Text);
			GetData();
		}

		private void editMaxPower_Validating(object sender, CancelEventArgs e)
		{
			if (!ValidateDouble(editMaxPower.Text)) {
				MessageBox.Show(this, "Please enter a number!", "Input error!");
				e.Cancel = true;
			}
		}

		private void editMaxPower_Validated(object sender, EventArgs e)
		{
			if (editMaxPower.Modified)
				r.MaxPower = Double.Parse(editMaxPower.Text);
			GetData();
		}

		/// <summary>
		/// Choosing Constant current unchecks this button and fires this event too, so this one
		/// handler covers both buttons.
		/// </summary>
		private void radioBtnVoltage_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioBtnVoltage.Checked)
				r.Source = SourceType.ConstantVoltage;
			else
				r.Source = SourceType.ConstantCurrent;
			GetData();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Image 1 marks overload and image 0 the normal state, the same index the constructor
		/// starts with.
		/// </summary>
		private void OnOverloadChanged(object sender, OverloadEventArgs e)
		{
			if (e.Overload)
				pictureBox.Image = imageList.Images[1];
			else
				pictureBox.Image = imageList.Images[0];
		}
	}
}
