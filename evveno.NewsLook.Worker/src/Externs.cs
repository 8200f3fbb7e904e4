/*
 * Declares native imports: _controlfp sets the floating-point control-word bits selected by the
 * mask, and GetShortPathName writes a path's short form into a caller-sized buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace evveno.NewsLook.Worker
{
	public class Externs
	{
		public static int _CW_DEFAULT = 0x0008001F;

		/// <summary>
		/// Only static members; the private constructor blocks instances.
		/// </summary>
		private Externs()
		{
		}	
		[DllImport("msvcr70.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int _controlfp(int n, int mask);

		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern int GetShortPathName(
			[MarshalAs(UnmanagedType.LPTStr)] string path,
			[MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath,
			int
			shortPathLength
			);
	}

}
