/*
 * Ensures the TLS 1.2 client entry under SCHANNEL in the local machine registry has
 * DisabledByDefault set to 0, and grants everyone read access to that key and what it contains.
 * Any failure, including missing rights, is logged and swallowed, so callers cannot tell whether
 * the change was made.
 */
namespace Core.Helpers
{
	using System;
	using System.Security.AccessControl;
	using System.Security.Principal;

	using Microsoft.Win32;

	using LogManager;

	public static class OldTlcHelper
	{
		private const string TLS_CLIENT_REGISTRY_FOLDER = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client";

		private const string DISABLED_BY_DEFAULT_REGISTRY_KEY = @"DisabledByDefault";

		private const Int32 DISABLED_BY_DEFAULT_VALUE = 0;

		public static void SetOldTlc(ILogger logger = null)
		{
			try
			{
				logger?.Info("TLS 1.2 Add");

				using (var localMachineRegistry = Registry.LocalMachine)
				{
					using (var tls12Registry = localMachineRegistry.CreateSubKey(TLS_CLIENT_REGISTRY_FOLDER))
					{
						tls12Registry.SetValue(DISABLED_BY_DEFAULT_REGISTRY_KEY, DISABLED_BY_DEFAULT_VALUE, RegistryValueKind.DWord);

						var security = tls12Registry.GetAccessControl();
						// The world SID is translated to its local account name because the access
						// rule below is built from a name string.
						var identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
						security.AddAccessRule(
							new RegistryAccessRule(
								identity.ToString(),
								RegistryRights.ReadKey,
								InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
								PropagationFlags.None,
								AccessControlType.Allow));

						tls12Registry.SetAccessControl(security);

						tls12Registry.Flush();
					}

					localMachineRegistry.Flush();
				}
			}
			catch (Exception exception)
			{
				logger?.Error(exception, "TLS 1.2 Add");
			}
		}
	}

}
