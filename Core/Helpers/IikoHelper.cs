/*
 * Reports whether the name of any running process contains iikoFront.Net, using a case-sensitive
 * substring match.
 */
namespace Core.Helpers
{
	using System;
	using System.Diagnostics;
	using System.Linq;

	public class IikoHelper    
	{
		private const string IIKO_FRONT_PROCESS_NAME = @"iikoFront.Net";

		public static bool IsFrontRun
		{
			get
			{
				return Process.GetProcesses().Any(i => i.ProcessName.Contains(IIKO_FRONT_PROCESS_NAME));
			}
		}
	}
}
