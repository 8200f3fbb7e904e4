/*
 * Declares delegate signatures for collection errors, progress text and tree node additions, along
 * with the CollectionState stages.
 */
using System;
using System.Windows.Forms;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace evveno.NewsLook.Worker
{
	public delegate void CollectionErrorHandler(
		string serverName, 
		string newsgroupName, 
		Exception exc) ;


	public delegate void AddProgressEventHandler (string text , bool topLevel);

	public delegate void AddNodeToTreeViewEventHandler(TreeNode newNode);

	public delegate void AddNodeToParentEventHandler(TreeNode parent ,
													TreeNode newNode);

	public delegate void CollectionProgressEventHandler(object sender ,
													CollectionProgressEventArgs e);

	/// <summary>
	/// These members have no explicit values, so they number from 0 in declared order, and
	/// reordering them changes every stored value.
	/// </summary>
	public enum CollectionState 
	{
			ExistingMessagesCollected , 
			Collecting , 
			Threading,
			Done ,
			Aborted
	}
	
}
