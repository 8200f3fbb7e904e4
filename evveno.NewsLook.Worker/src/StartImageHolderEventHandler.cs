/*
 * Declares a callback that receives a single CollectionSet.
 */
using System.Windows.Forms;
using System.Xml.Serialization; 

namespace evveno.NewsLook.Worker
{
	public delegate void StartImageHolderEventHandler(CollectionSet group);
}
