/*
 * Stores and reads values under the EtiquettePluginVersionControl key of the local machine
 * registry. Current is a public static field holding one shared instance, so callers reach the
 * same store through it and can replace it.
 */
namespace Core.Registry
{
	using System;
	using global::Core.Extensions;

	// ReSharper disable once InconsistentNaming
	using Win32Registry = Microsoft.Win32.Registry;

	public class Registry : IRegistry
	{
		public static IRegistry Current = new Registry();

		private const String REGISTRY_VERSION_CONTROL_PATH = @"SOFTWARE\EtiquettePluginVersionControl";
		
		public string ReadRegistryValue(string key, string value)
		{
			// The as cast returns null instead of throwing when the stored value is not a string,
			// such as a DWORD.
			return ReadRegistryValue(key, (object)value) as string;
		}

		public object ReadRegistryValue(string key, object value)
		{
			object result;
			using (var localMachineRegistry = Win32Registry.LocalMachine)
			{
				// CreateSubKey opens the key or creates it, so even a read makes the key exist. A
				// missing value name returns value as the fallback.
				using (var versionRegistry = localMachineRegistry.CreateSubKey(REGISTRY_VERSION_CONTROL_PATH))
				{
					result = versionRegistry.GetValue(key, value);
					versionRegistry.Flush();
				}

				localMachineRegistry.Flush();
			}

			return result;
		}

		public void WriteRegistryValue(string key, string value)
		{
			WriteRegistryValue(key, (object)value, Microsoft.Win32.RegistryValueKind.String);
		}

		public void WriteRegistryValue(string key, object value, Microsoft.Win32.RegistryValueKind kind)
		{
			using (var localMachineRegistry = Win32Registry.LocalMachine)
			{
				using (var versionRegistry = localMachineRegistry.CreateSubKey(REGISTRY_VERSION_CONTROL_PATH))
				{
					versionRegistry.SetValue(key, value, kind);
					versionRegistry.Flush();
				}

				localMachineRegistry.Flush();
			}
		}
	}
}
