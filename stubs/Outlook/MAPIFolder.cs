// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): not Outlook.
namespace Microsoft.Office.Interop.Outlook
{
	public interface MAPIFolder
	{
	}
}
