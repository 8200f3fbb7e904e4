using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using evveno.NewsLook.Worker;
using Outlook = Microsoft.Office.Interop.Outlook;
using Xunit;

namespace NewsLook.Tests
{
	public class CollectionTests
	{
		private static ImageHolder Holder(Host host)
		{
			return (ImageHolder)typeof(Connect).GetField("imageHolder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Connect);
		}

		private static string Progress(ImageHolder holder)
		{
			TreeView tree = (TreeView)typeof(ImageHolder).GetField("tvProgress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(holder);
			return string.Join("\n", Nodes(tree.Nodes));
		}

		private static System.Collections.Generic.IEnumerable<string> Nodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node.Text;
				foreach (string child in Nodes(node.Nodes))
					yield return "  " + child;
			}
		}

		[Fact]
		public void CollectAllMakesThreadedPostsInTheGroupFolders()
		{
			string root = News.Post("test.alpha", "Threaded topic", "The first line\nof the root");
			string reply = News.Post("test.alpha", "Re: Threaded topic", "A reply", "References: " + root + "\r\n");
			NNTPServer server = News.Server("collectall");
			server.Groups.Add(new NewsGroup("test.alpha") { IsSubscribed = true });
			Bootstrap.Servers["collectall"] = server;
			Bootstrap.NewsLookSystem().MaxMessagesOnFirstRead = 0;
			using (Host host = Host.Start())
			{
				host.Folder(server.FolderName);
				host.Control<Microsoft.Office.Core.CommandBarComboBox>("Set").Choose("All");
				ImageHolder holder = Holder(host);
				Assert.True(Host.Pump(() => Progress(holder).Contains("Finished at")), Progress(holder));
				Outlook.MAPIFolder folder = host.Folder(server.FolderName + "\\test.alpha");
				Outlook.PostItem[] posts = folder.Items.Cast<Outlook.PostItem>().ToArray();
				Outlook.PostItem first = posts.Single(p => p.Subject == "Threaded topic");
				Outlook.PostItem second = posts.Single(p => p.Subject == "Re: Threaded topic");
				Assert.Equal("Poster", first.SenderName);
				Assert.Contains("of the root", first.Body);
				Assert.Equal(root, first.UserProperties["ReferenceId"].Value);
				Assert.Equal("Threaded topic", second.ConversationTopic);
				Assert.StartsWith(BitConverter.ToString(first.ConversationIndexBytes), BitConverter.ToString(second.ConversationIndexBytes));
				Assert.Contains("collectall", Progress(holder));
			}
			Bootstrap.Servers.Remove("collectall");
		}
	}
}
