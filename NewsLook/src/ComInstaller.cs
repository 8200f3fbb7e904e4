/*
 * Installer picked up by the install tools that registers this assembly for COM on install and
 * unregisters it on uninstall, throwing InstallException when either call reports failure.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.Collections;

using evveno.NewsLook.Worker;

namespace NewsLook
{
	[ RunInstaller( true ) ]
		public class ComInstaller : Installer
	{
		public	ComInstaller()
		{ 
		}
 
		public override void Install (IDictionary stateSaver) 
		{
			base.Install (stateSaver);
 
			RegistrationServices rs = new RegistrationServices();
			// SetCodeBase stores the assembly's file location in the registration, so COM clients
			// can load it from where it was installed.
			if (rs.RegisterAssembly(this.GetType().Assembly, AssemblyRegistrationFlags.SetCodeBase ) == false )
				throw new InstallException("Failed To Register NewsLook for COM");
		}
 
		public override void Uninstall (IDictionary savedState) 
		{
			base.Uninstall (savedState);
 
			RegistrationServices rs = new RegistrationServices();
			if( rs.UnregisterAssembly(this.GetType().Assembly) == false )
				throw new InstallException("Failed To Unregister NewsLook for COM");
		}
	}
}
