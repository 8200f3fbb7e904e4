/*
 * Declares a callback signature taking a sender and GroupCollectionEventArgs.
 */
namespace evveno.NewsLook.Worker
{
	public delegate void GroupCollectionCompleteEventHandler (object sender , 
												GroupCollectionEventArgs e);
}
