/*
 * Shows collection progress as a tree under the first root node, with one child per server, group
 * children below each server, and nodes for errors. OnShowProgress finds the server child whose
 * text starts with the server name. It then rewrites either the server line or the matching group
 * line, and creates any server or group node it has not seen yet. Nodes[0] must exist before
 * calling AddNodeToProgress with topLevel false, and before any OnShowProgress call.
 */
using System;
using System.Windows.Forms;
using evveno.NewsLook.Worker;
using Microsoft.Win32;

namespace NewsLook
{
	/// <summary>
	/// Summary description for TreeViewProgress.
	/// </summary>
	internal class TreeViewProgress : TreeView
	{
		public TreeViewProgress()
		{
		}

		/// <summary>
		/// New nodes get image index -1 for both states; with topLevel false the node goes under
		/// the first root node.
		/// </summary>
		public void AddNodeToProgress(string text, bool topLevel)
		{
			TreeNode newNode = new TreeNode(text,-1,-1);
			if (topLevel) {
				this.Nodes.Add(newNode);
			}
			else {
				this.Nodes[0].Nodes.Add(newNode);
			} 
		}

		public void OnShowProgress(object sender, CollectionProgressEventArgs e)
		{
			bool serverFound = false;
			TreeNode scroller = null;
			// Matching is by prefix: the first child whose text starts with the server name wins.
			// This works because every text written for a server node begins with that name.
			foreach (TreeNode node in this.Nodes[0].Nodes) {
				
				bool found = false;
				if (node.Text.IndexOf(e.server.ServerName) == 0) {
					serverFound = true;

					// found a NNTP server
					if (e.group == null) {
						/******
						 * These are server messages, all fairly uniquely bound to a host
						 * since a host is identified - although if we're switching, maybe
						 * we should check other Nodes?
						 */
						node.Text = e.server.ServerName + ": " 
							+ e.State.ToString() 
							+ " at " + e.TimeStamp.ToString("dd MMM yyyy HH:mm:ss")
							;
						
						if (e.exc != null) {
							string message = e.server.ServerName
								+ ": " + e.State.ToString()
								+ ": Error: " + e.exc.Message;
							TreeNode exceptionNode =  
								new TreeNode(message, 4,4);
							node.Nodes.Add(exceptionNode);
						}
						// This break leaves the server loop with scroller still null, so an
						// exception here also adds a root-level Exception node further down.
						break;
					}
					else {
						foreach (TreeNode groupNode in node.Nodes) {
							if (groupNode.Text.IndexOf(e.group.Name) == 0) {
								string nodeText = null;
								int imageIndex = 1;
								// The image index chooses the state icon: Threading uses 2 and
								// Done uses 3, while Aborted keeps the default 1.
								switch (e.State) {
									case CollectionState.Threading :
									{
										nodeText = e.group.Name + " Threading " 
											+ e.MessagesCollected + " messages " + 
											e.TimeStamp.ToString("HH:mm:ss");
										imageIndex = 2;
										break;
									}
									case CollectionState.Done :
									{
										nodeText = e.group.Name + " Posted " 
											+ e.MessagesCollected + " messages " + 
											e.TimeStamp.ToString("HH:mm:ss");
										imageIndex = 3;
										break;
									}
									case CollectionState.Aborted :
									{
										nodeText = e.group.Name +
											" Aborted at " + e.TimeStamp.ToString("HH:mm:ss");
										
										break;
									}
								}
								groupNode.Text = nodeText;
								groupNode.ImageIndex = imageIndex;
								groupNode.SelectedImageIndex = imageIndex;

								scroller = groupNode;
								found = true;
								break;
							}
						}
						// Example: group alt.test first reported as Done gets the text "alt.test:
						// Done HH:mm:ss" with image 1 under the existing server node.
						if (!found) {
							// group was not in top-level TreeView (update form was not open when collection started)
							// add new node
							TreeNode newGroupNode = new TreeNode(e.group.Name + ": " + e.State.ToString() + " "
								+ e.TimeStamp.ToString("HH:mm:ss"));
							newGroupNode.ImageIndex = 1;
							newGroupNode.SelectedImageIndex = 1;
							node.Nodes.Add(newGroupNode);
							scroller = newGroupNode;
						}
					}
					break;
				}
			}
			// An unknown server gets a new child whose text also carries the collected count. Its
			// error node and, if the event names a group, its first group node are added beneath
			// it, and scroller ends on the deepest new node.
			if (!serverFound) {
				// didn't find a NNTP server
				// add new NNTP server node
				string nodeText = e.server.ServerName + ": " + e.State.ToString() + ": " + e.MessagesCollected.ToString()
					+ " at " + e.TimeStamp.ToString("dd MMM yyyy HH:mm:ss");
				TreeNode parentNode = new TreeNode(nodeText);
				this.Nodes[0].Nodes.Add(parentNode);
				if (e.exc != null) {
					string message = e.server.ServerName
						+ ": " + e.State.ToString()
						+ ": Error: " + e.exc.Message;
					TreeNode exceptionNode =  
						new TreeNode(message, 4,4);
					parentNode.Nodes.Add(exceptionNode);
				}
				scroller = parentNode;

				if (e.group != null) {
					TreeNode groupNode = new TreeNode(e.group.Name + ": " + e.State.ToString() + " "
						+ e.TimeStamp.ToString("HH:mm:ss"));
										
					groupNode.ImageIndex = -1;
					groupNode.ImageIndex = 1;
					groupNode.SelectedImageIndex = 1;
										
					parentNode.Nodes.Add(groupNode);
					scroller = groupNode;
				}
			}
			
			// Each error also adds an Exception node beside the last touched node. When no node
			// was touched, or that node is itself a root, the Exception node goes to the root
			// instead, and scroller moves to it.
			if (e.exc != null) {
				TreeNode excNode = new TreeNode("Exception: " + e.exc.Message);
				if (scroller == null) {
					this.Nodes.Add(excNode);
					scroller = excNode;
				}
				else if (scroller.Parent == null) {
					this.Nodes.Add(excNode);
					scroller = excNode;
				}
				else {
					scroller.Parent.Nodes.Add(excNode);
					scroller = excNode;
				}
			}
			this.ExpandAll();
			// ExpandAll runs on every event, but selecting the node and refreshing happen only
			// when the ShowCollector setting is true.
			if (evveno.NewsLook.Worker.Bootstrap.NewsLookSystem().ShowCollector) {
				if (scroller != null) {
					this.SelectedNode = scroller;
				}
				this.Refresh();
			}
		}
	}
}
