/*
 * Event handlers for a settings form covering five areas: publishing an Outlook form template,
 * keeping a list of disabled profiles, editing code page entries held in an XML document, grouping
 * newsgroup members into collection sets with timed collection, and editing time zone offsets.
 * List and tree items carry their model object in Tag, and later handlers read that object back
 * rather than parsing display text. Each edit changes the shared model first, then persists it
 * through the matching save call (Bootstrap.SaveSystem, CodePage.SaveData, SaveCollectionSets or
 * TimeConverter.Save). Afterwards it reloads the view, passing the item that should be selected
 * again.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;

using System.Xml;

using evveno.NewsLook;
using evveno.NewsLook.Worker;

namespace NewsLook
{
	internal partial class Configuration : System.Windows.Forms.Form
	{
		private void cmdPublishForProfile_Click(object sender, System.EventArgs e)
		{
			//get the form
			string sPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
			if (sPath.IndexOf("file:///") == 0) sPath = new Uri(sPath).LocalPath;

			System.IO.FileInfo fi = new System.IO.FileInfo(sPath);
			// The template is expected in the same directory as the running assembly.
			string formPath = System.IO.Path.Combine(fi.Directory.FullName, "evveno.Usenet.oft");

			if (!System.IO.File.Exists(formPath))
			{
				// Answering No ends the handler. Answering Yes lets the user browse for the
				// template, and an empty file name from the dialog also ends it.
				if (System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show("NewsLook expected to find the form at\r\n" + formPath + "\r\nUnfortunately, it wasn't there. Do you want to search for it?","NewsLook", System.Windows.Forms.MessageBoxButtons.YesNo))
				{
					formPath = "";
					this.openFileDialog1.InitialDirectory = fi.Directory.FullName;
					this.openFileDialog1.Filter = "Form Files (*.oft)|*.oft|All Files (*.*)|*.*";
					this.openFileDialog1.ShowDialog(this);
					formPath = openFileDialog1.FileName;
					if (formPath == "") return;
				}
				else return;
			}
			System.Windows.Forms.MessageBox.Show("This will create a template of the form in your inbox.\r\nIt can safely be deleted.","NewsLook");

			//import the form
			try
			{
				// The item is created from the template in the default Inbox, which is why the
				// message above warns that a template item will appear there.
				MAPIFolder inbox = ComUtil.outlookApplication.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderInbox);
				object item = ComUtil.outlookApplication.CreateItemFromTemplate(formPath,inbox);
				PostItem post = item as PostItem;

				if (post != null)
				{
					FormDescription fd = null;

					fd = post.FormDescription;
					// Publishes to the personal forms registry. Missing.Value leaves the optional
					// display-name argument unset.
					fd.PublishForm(OlFormRegistry.olPersonalRegistry,System.Reflection.Missing.Value);
					System.Windows.Forms.MessageBox.Show("Form sucessfully published!","NewsLook");
				}
				else System.Windows.Forms.MessageBox.Show("The form could not be published.\r\nNewsLook attempted to create an Item from it, and then\r\nand then failed to convert it to a PostItem.\r\n","NewsLook");

			}
			catch (System.Exception oEx)
			{
				// Any COM or file failure while creating or publishing lands here: it is logged,
				// reported with the exception message, and the handler stops.
				Logger.Log("Publishing form",oEx,LoggerType.Exceptions);
				
				System.Windows.Forms.MessageBox.Show("The form ccould not be published!\r\nThe specific problem was in creating a Template post item from the imported form,\r\nwhich did not manage to create a PostItem in the Inbox.\r\n\r\nThe error message returned was: " + oEx.Message + "\r\n\r\nIt is possible that the form template (the oft file) has been corrupted.\r\nTry re-installation of NewsLook.","NewsLook");
				return;
			}
		}

		private void txtProfileToDisable_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps the disable button usable only while a profile name has been typed.
			this.cmdDisableProfile.Enabled = (this.txtProfileToDisable.Text != "");
		}

		private void cmdDisableProfile_Click(object sender, System.EventArgs e)
		{
			if (txtProfileToDisable.Text != "")
			{
				// Names are compared in lower case, so "Work" and "WORK" count as the same profile
				// and a second entry is silently refused.
				foreach (ListViewItem item in lvDisabledProfiles.Items)
				{
					DisabledProfile dp = item.Tag as DisabledProfile;
					if (dp != null)
					{
						if (dp.ProfileName.ToLower() == txtProfileToDisable.Text.ToLower())
							return;
					}
				}

				DisabledProfile newDp = new DisabledProfile(txtProfileToDisable.Text,DateTime.Now);
				ListViewItem newItem = new ListViewItem(new String[] {newDp.ProfileName,newDp.DateDisabled.ToString("dd MMM yyyy HH:mm:ss")});
				newItem.Tag = newDp;
				lvDisabledProfiles.Items.Add(newItem);
				// The new entry goes into both the list view and the system's disabled list before
				// the system is saved, so the two stay in step.
				Bootstrap.NewsLookSystem().DisabledProfiles.Add(newDp);
				// Assigning the property to itself runs its setter again after the disabled list
				// has changed.
				Bootstrap.CurrentProfile = Bootstrap.CurrentProfile;
				Bootstrap.SaveSystem();
			}
		}

		private void lvDisabledProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Hidden first, so the button appears only while the selected row carries a
			// DisabledProfile.
			this.cmdRemoveDisable.Visible = false;
			if (lvDisabledProfiles.SelectedItems.Count > 0)
			{
				DisabledProfile dp = lvDisabledProfiles.SelectedItems[0].Tag as DisabledProfile;
				if (dp != null)
				{
					this.cmdRemoveDisable.Text = "Enable profile " + dp.ProfileName;
					this.cmdRemoveDisable.Visible = true;
				}
			}
		}

		private void cmdRemoveDisable_Click(object sender, System.EventArgs e)
		{
			if (lvDisabledProfiles.SelectedItems.Count > 0)
			{
				ListViewItem li = lvDisabledProfiles.SelectedItems[0];
				DisabledProfile dp = li.Tag as DisabledProfile;
				if (dp != null)
				{
					Bootstrap.NewsLookSystem().DisabledProfiles.Remove(dp);
					Bootstrap.CurrentProfile = Bootstrap.CurrentProfile; 
					Bootstrap.SaveSystem();
				}
				// The row is removed from the view whether or not its Tag held a DisabledProfile.
				lvDisabledProfiles.Items.Remove(li);
			}
		}

		/// <summary>
		/// Each child of the code page document's root is one entry: the element name is the
		/// character set, and the codepage and name attributes hold the number and description.
		/// position, when not null, names the entry to select and scroll to after loading.
		/// </summary>
		private void LoadCodePages(XmlNode position)
		{
			XmlDocument doc = CodePage.BaseData();

			this.lvCp.SuspendLayout();
			this.lvCp.Items.Clear();
			ListViewItem posLi = null;
				
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				// An entry with a missing attribute or a non-numeric codepage throws, and the
				// empty catch drops just that entry.
				try
				{
					string cs   = node.Name;
					XmlAttribute xa = node.Attributes["codepage"];
					int cp		= Convert.ToInt32(xa.Value);
					string desc = node.Attributes["name"].Value;
				
					ListViewItem li = new ListViewItem(new string[] {cs,cp.ToString(),desc});
					// The XmlNode is kept in Tag so the selection handler can fill the edit fields
					// straight from it.
					li.Tag = node;
					this.lvCp.Items.Add(li);
					if (position != null)
						if (position.Name == node.Name) posLi = li;
				}
				catch 
				{
				}
			}
			this.lvCp.ResumeLayout();
			// Selection happens after ResumeLayout, so EnsureVisible scrolls against the finished
			// layout.
			if (posLi != null)
			{
				posLi.Selected = true;
				posLi.EnsureVisible();
			}
		}

		private void lvCp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Fields are cleared first, so deselecting every row leaves the editor empty.
			this.txtCpCharSet.Text = "";
			this.txtCpDescription.Text = "";
			this.udCodePage.Value = 0;
			
			if (lvCp.SelectedItems.Count > 0)
			{
				ListViewItem li = lvCp.SelectedItems[0];
				XmlNode node = li.Tag as XmlNode;
				if(node != null)
				{
					this.txtCpCharSet.Text = node.Name;
					XmlAttribute xa = node.Attributes["codepage"];
					decimal i = Convert.ToDecimal(xa.Value);
					this.udCodePage.Value = i;
					this.txtCpDescription.Text = node.Attributes["name"].Value;
					this.txtCpCharSet.Tag = node;
				}
			}
		}

		private void cmdCpDelete_Click(object sender, System.EventArgs e)
		{
			string theCs = this.txtCpCharSet.Text;
			if (theCs != "")
			{
				// The character set text is used as an element name in an XPath step, so it must
				// be a valid XML name for the lookup to succeed.
				XmlNode theNode = CodePage.BaseData().SelectSingleNode("descendant::" + theCs);
				if (theNode != null)
				{
					CodePage.BaseData().DocumentElement.RemoveChild(theNode);
					CodePage.SaveData();
					// Reloads with nothing selected, because the deleted entry no longer exists.
					LoadCodePages(null);
				}
			}
		}

		private void cmdCpSave_Click(object sender, System.EventArgs e)
		{
			string theCs = this.txtCpCharSet.Text;
			if (theCs != "")
			{
				// The save goes ahead only if the code page maps to a .NET encoding or the user
				// confirms saving it anyway.
				if (EncodingOK())
				{
					XmlNode theNode = CodePage.BaseData().SelectSingleNode("descendant::" + theCs);
					// No element with that name means a new entry. The element name, codepage
					// attribute and name attribute are built the same way LoadCodePages reads them
					// back.
					if (theNode == null)
					{
						XmlNode aNode = CodePage.BaseData().CreateElement(theCs);
						XmlAttribute xa = CodePage.BaseData().CreateAttribute("codepage");
						int val = Convert.ToInt32(this.udCodePage.Value);
						xa.Value = val.ToString();
						aNode.Attributes.Append(xa);
						xa = CodePage.BaseData().CreateAttribute("name");
						xa.Value = this.txtCpDescription.Text;
						aNode.Attributes.Append(xa);
						CodePage.BaseData().DocumentElement.AppendChild(aNode);
						CodePage.SaveData();
						LoadCodePages(aNode);
					}
					else
					{
						// An existing entry keeps its element and only its two attributes are
						// overwritten.
						XmlAttribute xa = theNode.Attributes["codepage"];
						xa.Value = Convert.ToInt32(this.udCodePage.Value).ToString();
						theNode.Attributes["name"].Value = this.txtCpDescription.Text;
						CodePage.SaveData();
						LoadCodePages(theNode);
					}
				}
			}
		}

		private bool EncodingOK()
		{
			int cp = Convert.ToInt32(this.udCodePage.Value);
			System.Text.Encoding enc = null;

			try
			{
				// GetEncoding throws for a code page it cannot supply, and the catch leaves enc
				// null. For example, 1252 yields an encoding and returns true without asking.
				enc = System.Text.Encoding.GetEncoding(cp);
			}
			catch {}
			
			if (enc == null)
				if (System.Windows.Forms.DialogResult.No == System.Windows.Forms.MessageBox.Show("An Encoding for that CodePage could not be created!\r\n\r\nDo you want to save it anyway?","NewsLook",System.Windows.Forms.MessageBoxButtons.YesNo))
					return false;
			return true;
		}

		/// <summary>
		/// Rebuilds a three-level tree of set, server and group from all collection sets, and
		/// refills the set combo. It also returns the form from name-entry mode, so the text box is
		/// hidden and the combo and tree are shown again. A null toSelect selects the first set in
		/// the combo.
		/// </summary>
		private void LoadTimings(evveno.NewsLook.Worker.CollectionSet toSelect)
		{
			this.txtGroupDefinition.Visible = false;
			tvTimings.Nodes.Clear();
			tvTimings.Visible = true;
			this.txtGroupDefinition.Visible = false;
			this.cboCollectionGroup.Visible = true;
			this.cmdAddTiming.Text = "Add Group Definition";
			cboCollectionGroup.Items.Clear();
			
			foreach (evveno.NewsLook.Worker.CollectionSet set in Bootstrap.NewsLookSystem().CollectionSets.Groups().Values)
			{
				cboCollectionGroup.Items.Add(set);
				TreeNode tnSet = new TreeNode(set.Name,6,6);
				this.tvTimings.Nodes.Add(tnSet);

				foreach (evveno.NewsLook.Worker.CollectMember member in set.Members.Values)
				{
					// Server nodes are shared within a set: a member's server node is reused when
					// one with the same text already exists, so several groups on one server sit
					// under a single node.
					TreeNode tnSrv = null;
					foreach (TreeNode tn1 in tnSet.Nodes)
						if (tn1.Text == member.ServerName)
						{
							tnSrv = tn1;
							break;
						}

					if (tnSrv == null)
					{
						tnSrv = new TreeNode(member.ServerName,1,1);
						tnSet.Nodes.Add(tnSrv);
					}

					TreeNode tnMem = new TreeNode(member.GroupName,0,0);
					tnSrv.Nodes.Add(tnMem);
					// Only group nodes carry the CollectMember in Tag.
					tnMem.Tag = member;
				}
			}

			tvTimings.ExpandAll();
			if (toSelect == null)
				cboCollectionGroup.SelectedIndex = 0;
			else
				cboCollectionGroup.SelectedItem = toSelect;
		}

		private void cboCollectionGroup_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.cmdDeleteSet.Visible = false;
			evveno.NewsLook.Worker.CollectionSet theItem = cboCollectionGroup.SelectedItem as evveno.NewsLook.Worker.CollectionSet;
			if (theItem != null)
			{
				// Setting Checked raises chkTimed_CheckedChanged when the value changes. That
				// handler sets the interval's Enabled state and writes the same flag back to the
				// newly selected set and saves.
				this.chkTimed.Checked = theItem.CollectTimed;
				decimal val = theItem.Interval;
				// The stored interval is clamped to the up-down's range before assignment, so an
				// interval below Minimum shows as Minimum instead of failing.
				if (val < udGroupInterval.Minimum) val = udGroupInterval.Minimum;
				if (val > udGroupInterval.Maximum) val = udGroupInterval.Maximum;
				this.udGroupInterval.Value = val;
				if (!theItem.CollectTimed) this.udGroupInterval.Enabled = false;
				if (tvTimings.SelectedNode != null)
					SetAddTimingText(tvTimings.SelectedNode);
				// The set named "default", in any letter case, gets no delete button.
				if (theItem.Name.ToLower() != "default")
					this.cmdDeleteSet.Visible = true;
			}
		}

		private void chkTimed_CheckedChanged(object sender, System.EventArgs e)
		{
			this.udGroupInterval.Enabled = this.chkTimed.Checked;
			evveno.NewsLook.Worker.CollectionSet theGroup = CurrentGroup();
			if (theGroup != null)
			{
				theGroup.CollectTimed = this.chkTimed.Checked;
				Bootstrap.NewsLookSystem().SaveCollectionSets();
			}
		}

		/// <summary>
		/// The interval is written and saved when focus leaves the up-down, not on every change of
		/// its value.
		/// </summary>
		private void udGroupInterval_Leave(object sender, System.EventArgs e)
		{
			evveno.NewsLook.Worker.CollectionSet theGroup = CurrentGroup();
			if (theGroup != null)
			{
				theGroup.Interval = Convert.ToInt32(udGroupInterval.Value);
				Bootstrap.NewsLookSystem().SaveCollectionSets();
			}
		}

		private evveno.NewsLook.Worker.CollectionSet CurrentGroup()
		{
			// While the combo is hidden during name entry there is no current set, so checkbox and
			// interval edits in that mode change no set.
			if (this.cboCollectionGroup.Visible)
			{
				evveno.NewsLook.Worker.CollectionSet r = cboCollectionGroup.SelectedItem as evveno.NewsLook.Worker.CollectionSet;
				return r;
			}
			else
				return null;
		}

		private void cmdAddTiming_Click(object sender, System.EventArgs e)
		{
			// One button serves two modes, told apart by its text. The first click opens name
			// entry, and the click labelled "Save" creates the set.
			if (cmdAddTiming.Text != "Save")
			{
				this.txtGroupDefinition.Text = "";
				this.txtGroupDefinition.Visible = true;
				this.cboCollectionGroup.Visible = false;
				this.tvTimings.Visible = false;
				this.cmdAddTiming.Text = "Save";
				this.txtGroupDefinition.Focus();
			}
			else
			{
				evveno.NewsLook.Worker.CollectionSet theSet = null;
				// An empty name creates nothing. LoadTimings(null) then just restores the normal
				// view with the first set selected.
				if (txtGroupDefinition.Text != "")
				{
					// The uniqueness check is case-sensitive, unlike the delete-button test for
					// "default".
					foreach (evveno.NewsLook.Worker.CollectionSet cs in Bootstrap.NewsLookSystem().CollectionSets.Groups().Values)
						if (cs.Name == txtGroupDefinition.Text)
						{
							MessageBox.Show("The name is not unique.","NewsLook");
							return;
						}

					theSet = new evveno.NewsLook.Worker.CollectionSet();
					theSet.Name = txtGroupDefinition.Text;
					// A new set takes the checkbox and interval currently shown, with the interval
					// clamped to the up-down's range.
					theSet.CollectTimed = this.chkTimed.Checked;
					decimal val = this.udGroupInterval.Value;
					if (val < udGroupInterval.Minimum) val = udGroupInterval.Minimum;
					if (val > udGroupInterval.Maximum) val = udGroupInterval.Maximum;
					theSet.Interval =  Convert.ToInt32(val);
					Bootstrap.NewsLookSystem().CollectionSets.Add(theSet);
					Bootstrap.NewsLookSystem().SaveCollectionSets();
				}
				LoadTimings(theSet);
			}
		}

		private void tvTimings_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			SetAddTimingText(e.Node);
		}

		private void SetAddTimingText(TreeNode node)
		{
			this.cmdAddTimingToGroup.Visible = false;
			// Only a group node, two levels below a set node, qualifies. The offer appears when
			// that group's set differs from the set chosen in the combo, and the node goes into
			// Tag for the click handler.
			if (node != null)
				if (node.Parent != null)
					if (node.Parent.Parent != null)
					{
						string groupName = node.Text;
						string setName = node.Parent.Parent.Text;
						evveno.NewsLook.Worker.CollectionSet theGroup = CurrentGroup();
						if (theGroup != null)
							if (theGroup.Name != setName)
							{
								this.cmdAddTimingToGroup.Text = "Add " + groupName +  " to " + theGroup.Name;
								this.cmdAddTimingToGroup.Visible = true;
								this.cmdAddTimingToGroup.Tag = node;
							}
					}
		}

		private void cmdAddTimingToGroup_Click(object sender, System.EventArgs e)
		{
			TreeNode theNode = this.cmdAddTimingToGroup.Tag as TreeNode;
			if (theNode != null)
				if (theNode.Parent != null)
					if (theNode.Parent.Parent != null)
					{
						string groupName = theNode.Text;
						string serverName = theNode.Parent.Text;
						string setName = theNode.Parent.Parent.Text;
						evveno.NewsLook.Worker.CollectionSet theGroup = CurrentGroup();

						if (theGroup != null)
							if (theGroup.Name != setName)
							{
								// A fresh member is built from the node's texts: group name from
								// the node, server name from its parent.
								evveno.NewsLook.Worker.CollectMember member = new CollectMember();
								member.GroupName = groupName;
								member.ServerName = serverName;
								theGroup.Add(member);
								evveno.NewsLook.Worker.CollectionSet oldSet = Bootstrap.NewsLookSystem().CollectionSets[setName];
								if (oldSet != null)
									oldSet.Remove(member);
								Bootstrap.NewsLookSystem().SaveCollectionSets();
								// The tree is patched in place rather than reloaded. The node
								// leaves its old server, and a new node is added under the target
								// set's server node, which is created if that server is not there
								// yet.
								theNode.Parent.Nodes.Remove(theNode);

								foreach (TreeNode tnSet in tvTimings.Nodes)
									if (tnSet.Text == theGroup.Name)
									{
										TreeNode tnServer = null;
										foreach (TreeNode tn1 in tnSet.Nodes)
											if (tn1.Text == serverName)
											{
												tnServer = tn1;
												break;
											}
										if (tnServer == null)
										{
											tnServer = new TreeNode(serverName,1,1);
											tnSet.Nodes.Add(tnServer);
										}
										TreeNode tnMember = new TreeNode(groupName,0,0);
										tnServer.Nodes.Add(tnMember);
									}
							}

					}
		}

		private void cmdDeleteSet_Click(object sender, System.EventArgs e)
		{
			evveno.NewsLook.Worker.CollectionSet theGroup = cboCollectionGroup.SelectedItem as evveno.NewsLook.Worker.CollectionSet;
			if (theGroup != null)
			{
				// After removal and saving, the view is rebuilt with the first remaining set
				// selected.
				Bootstrap.NewsLookSystem().CollectionSets.Remove(theGroup);
				Bootstrap.NewsLookSystem().SaveCollectionSets();
				LoadTimings(null);
			}
		}

		/// <summary>
		/// Lists every time zone with its offset shown as four digits, so 130 shows as "0130" and
		/// -500 as "-0500". With a null or empty toSelect the first row is chosen, and continue
		/// skips the name test for it. Otherwise the row whose name matches toSelect is selected.
		/// </summary>
		private void LoadTZ(string toSelect)
		{
			ListViewItem selItem = null;

			lvTZ.Items.Clear();
			foreach (TimeZoneOffset tz in evveno.NewsLook.Worker.TimeConverter.TimeZones().Values)
			{
				ListViewItem li = new ListViewItem(new string[] {tz.tzName,tz.tzOffset.ToString("0000")});
				lvTZ.Items.Add(li);
				li.Tag = tz;
				if (selItem == null)
					if ((toSelect == null) || (toSelect == ""))
					{
						selItem = li;
						continue;
					}

				if (tz.tzName == toSelect) 
					selItem = li;
			}
			if (selItem != null)
				selItem.Selected = true;
		}

		private void lvTZ_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lvTZ.SelectedItems.Count > 0)
			{
				ListViewItem li = lvTZ.SelectedItems[0];
				TimeZoneOffset tz = li.Tag as TimeZoneOffset;
				if (tz != null)
					SetMainTZ(tz);
			}
		}

		/// <summary>
		/// Offsets are stored as signed hhmm. Integer division truncates toward zero, so -530 gives
		/// hours -5 and minutes 30.
		/// </summary>
		private void SetMainTZ(TimeZoneOffset tz)
		{
			this.txtTZName.Text = tz.tzName;
			this.udTZHours.Value = tz.tzOffset/100;
			this.udTZMins.Value = Math.Abs(tz.tzOffset % 100);
		}

		private void cmdTZDelete_Click(object sender, System.EventArgs e)
		{
			if (this.txtTZName.Text != "")
			{
				DialogResult dr = MessageBox.Show("Really delete time zone " + txtTZName.Text + "?","NewsLook",MessageBoxButtons.YesNo);
				if (dr == DialogResult.Yes)
				{
					evveno.NewsLook.Worker.TimeConverter.Delete(txtTZName.Text);
					// Reloads with the first row selected, because the deleted zone cannot be
					// reselected.
					LoadTZ(null);
				}
			}
		}

		private void cmdTZSave_Click(object sender, System.EventArgs e)
		{
			string key = this.txtTZName.Text;
			// This reverses SetMainTZ: minutes take the sign of the hours. For example, hours -5
			// and minutes 30 give -500 - 30 = -530.
			int val = Convert.ToInt32(100m*udTZHours.Value + this.udTZMins.Value*(this.udTZHours.Value < 0 ? -1 : 1));
			TimeZoneOffset tzo = null;
			// An existing name updates its offset in place. A new name adds an entry under that
			// name before saving.
			if (evveno.NewsLook.Worker.TimeConverter.TimeZones().Contains(key))
			{
				tzo = evveno.NewsLook.Worker.TimeConverter.TimeZones()[key] as TimeZoneOffset;
				tzo.tzOffset = val;
			}
			else
			{
				tzo = new TimeZoneOffset(key,val);
				evveno.NewsLook.Worker.TimeConverter.TimeZones().Add(key,tzo);
			}

			evveno.NewsLook.Worker.TimeConverter.Save();
			LoadTZ(key);
		}

		private void Configuration_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			try
			{
				Console.WriteLine(sender == null ? "" : sender.GetType().FullName);
				string sPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
				if (sPath.IndexOf("file:///") == 0) sPath = new Uri(sPath).LocalPath;
				System.IO.FileInfo fi = new System.IO.FileInfo(sPath);
				string helpFilePath = System.IO.Path.Combine(fi.Directory.FullName, "NewsLook.chm"); 
				// Opens the help file beside the assembly through the shell's file association.
				System.Diagnostics.Process.Start(helpFilePath);
			}
			catch (System.Exception ex)
			{
				MessageBox.Show("The help file could not be found:\r\n" + ex.Message,"NewsLook");
			}
			finally
			{
				// The request is marked handled in finally, so it counts as handled even when
				// opening the file fails.
				if (hlpevent != null)
					hlpevent.Handled = true;
			}
		}
	}
}
