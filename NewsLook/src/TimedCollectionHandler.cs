/*
 * Declares a delegate type that takes a start flag and a CollectionSet and returns a bool.
 */
using evveno.NewsLook.Worker;
using System.Windows.Forms;

namespace NewsLook
{
	public delegate bool TimedCollectionHandler(bool start, CollectionSet collectionSet);
}
