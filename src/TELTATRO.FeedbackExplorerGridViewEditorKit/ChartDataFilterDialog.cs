/*
 * A small modal dialog that asks how many top items to chart. It has a numeric field preset to 10,
 * with OK and Cancel set as the form's accept and cancel buttons. Callers set and read NumItems
 * around showing it; the other overrides simply defer to the base dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;

namespace TELTATRO.FeedbackExplorerGridViewEditorKit
{
	public class ChartDataFilterDialog : Dialog
	{
		private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Button mCancel;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.NumericUpDown mNumItemsControl;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		#region properties
		/// <summary>
		/// The getter truncates the control's decimal Value to an int. Setting a value outside the
		/// control's Minimum and Maximum makes NumericUpDown throw ArgumentOutOfRangeException;
		/// neither bound is set in InitializeComponent.
		/// </summary>
		public int NumItems
		{
			get
			{
				return (int) mNumItemsControl.Value;
			}
			set
			{
				mNumItemsControl.Value = value;
			}
		}
		#endregion
		#region constructor/destructor/loading

		public ChartDataFilterDialog()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			HelpSystemCSHID = "CSHIDXXX";
		}
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
		}
		#endregion
		#region event handlers


		protected override bool OnControlClicked(Control c)
		{
			return base.OnControlClicked(c);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}

		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput (e);
		}

		protected override void OnUpdateUI(Control c)
		{
			base.OnUpdateUI (c);
		}
		#endregion

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The designer container is disposed only on an explicit Dispose, not during
				// finalization.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mNumItemsControl = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mNumItemsControl)).BeginInit();
			this.SuspendLayout();
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.mOK.AutoEllipsis = true;
			this.mOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOK.Location = new System.Drawing.Point(101, 63);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 100;
			this.mOK.Text = "OK";
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.mCancel.AutoEllipsis = true;
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(182, 63);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 101;
			this.mCancel.Text = "Cancel";
			// 
			// mNumItemsControl
			// 
			this.mNumItemsControl.Location = new System.Drawing.Point(70, 12);
			this.mNumItemsControl.Name = "mNumItemsControl";
			this.mNumItemsControl.Size = new System.Drawing.Size(42, 20);
			this.mNumItemsControl.TabIndex = 102;
			this.mNumItemsControl.Value = new System.Decimal(new int[] {
			10,
			0,
			0,
			0});
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 13);
			this.label1.TabIndex = 103;
			this.label1.Text = "Show top";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(118, 14);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(31, 13);
			this.label2.TabIndex = 104;
			this.label2.Text = "items";
			// 
			// ChartDataFilterDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(269, 98);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.mNumItemsControl);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(285, 136);
			this.Name = "ChartDataFilterDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Custom Data Filter";
			((System.ComponentModel.ISupportInitialize)(this.mNumItemsControl)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
