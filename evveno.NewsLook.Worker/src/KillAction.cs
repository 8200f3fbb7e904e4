/*
 * Both enums give every member an explicit number, so stored values map back to the same members.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

namespace evveno.NewsLook.Worker
{
	public enum KillAction
	{
		TreatAsNormal = 0,
		MarkAsRead = 1,
		DoNotSave = 2,
		SetImportanceLow = 3,
		SetImportanceHigh = 4,
		/// <summary>
		/// Values 5 to 10 each pick one flag colour.
		/// </summary>
		FlagRed=5,
		FlagBlue=6,
		FlagYellow=7,
		FlagGreen=8,
		FlagOrange=9,
		FlagPurple=10
	}
	public enum KillType
	{
		Poster = 0 ,
		Conversation = 1 ,
		RepliesToMessage = 2
	}

}
