/*
 * Puts a named service into the Event Log load-order group by writing the Group string under that
 * service's key in the Services registry tree, creating the key if it is absent. Errors are logged
 * with their message and never rethrown, so a failed write goes unnoticed by the caller.
 */
namespace Core.Helpers
{
	using System;

	using Microsoft.Win32;

	using LogManager;

	public static class PriorityRunHelper
	{
		private const string SERVICES_FOLDER_REGISTRY_PATH = @"SYSTEM\CurrentControlSet\Services";

		private const string GROUP_REGISTRY_KEY = @"Group";

		private const string EVENT_LOG_REGISTRY_VALUE = @"Event Log";

		public static void SetPriority(string serviceName, ILogger logger = null)
		{
			try
			{
				using (var localMachine = Registry.LocalMachine)
				{
					using (var serviceKey = localMachine.CreateSubKey($@"{SERVICES_FOLDER_REGISTRY_PATH}\" + serviceName))
					{
						serviceKey.SetValue(GROUP_REGISTRY_KEY, EVENT_LOG_REGISTRY_VALUE, RegistryValueKind.String);
						serviceKey.Flush();
					}

					localMachine.Flush();
				}
			}
			catch (Exception exception)
			{
				logger?.Error(exception, exception.Message);
			}
		}
	}
}
