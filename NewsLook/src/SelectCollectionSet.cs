/*
 * A dialog listing the collection sets. The caller hands it a CollectionSetHolder through
 * CollectionSetToCollect before showing it. Collect, or a double-click, stores the selected set in
 * the holder and closes with OK. Cancel closes with Cancel and leaves the holder untouched.
 */
using System;
using System.Windows.Forms;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	/// <summary>
	/// Asks which collection set to collect; Cancel collects nothing.
	/// </summary>
	internal class SelectCollectionSet : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstSets;
		private System.Windows.Forms.Button cmdCollect;
		private System.Windows.Forms.Button cmdCancel;
		private CollectionSetHolder holder;

		public SelectCollectionSet()
		{
			InitializeComponent();
			foreach (CollectionSet cs in Bootstrap.NewsLookSystem().CollectionSets.Groups().Values)
				lstSets.Items.Add(cs);
			// The first set is preselected so that Collect has a choice to store.
			if (lstSets.Items.Count > 0)
				lstSets.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lstSets = new System.Windows.Forms.ListBox();
			this.cmdCollect = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstSets
			// 
			this.lstSets.Location = new System.Drawing.Point(8, 8);
			this.lstSets.Name = "lstSets";
			this.lstSets.Size = new System.Drawing.Size(264, 160);
			this.lstSets.TabIndex = 0;
			this.lstSets.DoubleClick += new System.EventHandler(this.cmdCollect_Click);
			// 
			// cmdCollect
			// 
			this.cmdCollect.Location = new System.Drawing.Point(196, 176);
			this.cmdCollect.Name = "cmdCollect";
			this.cmdCollect.Size = new System.Drawing.Size(76, 23);
			this.cmdCollect.TabIndex = 1;
			this.cmdCollect.Text = "Collect";
			this.cmdCollect.Click += new System.EventHandler(this.cmdCollect_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(8, 176);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(76, 23);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "Cancel";
			// 
			// SelectCollectionSet
			// 
			this.AcceptButton = this.cmdCollect;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(280, 208);
			this.Controls.Add(this.lstSets);
			this.Controls.Add(this.cmdCollect);
			this.Controls.Add(this.cmdCancel);
			this.Name = "SelectCollectionSet";
			this.Text = "Select the collection set";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The holder receives the chosen set when the dialog closes with Collect
		/// </summary>
		public void CollectionSetToCollect(CollectionSetHolder holder)
		{
			this.holder = holder;
		}

		private void cmdCollect_Click(object sender, System.EventArgs e)
		{
			// SetHeld receives null when nothing is selected, for example when there are no sets.
			if (holder != null)
				holder.SetHeld = lstSets.SelectedItem as CollectionSet;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
