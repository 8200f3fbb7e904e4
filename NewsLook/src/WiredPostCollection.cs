/*
 * Keeps live WiredPost wrappers in a Hashtable keyed by Name. Add disposes a wrapper whose Name is
 * already present instead of storing it; otherwise it subscribes to that wrapper's RemoveMe, whose
 * handler drops the entry and disposes the post. Dispose disposes every stored post and sets the
 * table to null, after which the collection cannot be used.
 */
using System;
using System.Collections;

namespace NewsLook
{
	/// <summary>
	/// Wrapper for a item collection
	/// </summary>
	internal class WiredPostCollection
	{
		private Hashtable list;
		
		public WiredPostCollection()
		{
			list = new Hashtable();
		}

		public void Add(WiredPost wpost)
		{
			if (list.Contains(wpost.Name)) {
				wpost.Dispose();
			}
			else {
				wpost.RemoveMe += new RemovePostFromCollectionEvent(RemovePostFromCollectionEventHandler);
				list.Add(wpost.Name,wpost);
				
			}
		}

		public int Count
		{
			get	{ return list.Count;}
		}

		public WiredPost GetPost(string name)
		{
			WiredPost post = null;
			if (list.Contains(name)) {
				post = list[name] as WiredPost;
			}
			
			return post;
		}

		private void RemovePostFromCollectionEventHandler(WiredPost post)
		{
			if (list.Contains(post.Name)) {
				list.Remove(post.Name);
			}
			post.Dispose();
		}

		public void Dispose()
		{
			foreach (string key in list.Keys) {
				WiredPost post = list[key] as WiredPost;
				if (post != null) {
					post.Dispose();
				}
			}
			list = null;
		}
		
	}//class

}//nmsp
