/*
 * Abstracts reading and writing named values; the read overloads pass a fallback value and the
 * write overloads a value kind.
 */
using System;
using Microsoft.Win32;

namespace Core.Registry
{
	public interface IRegistry
	{
		Object ReadRegistryValue(string key, object value);
		String ReadRegistryValue(string key, string value);

		void WriteRegistryValue(string key, object value, RegistryValueKind kind);
		void WriteRegistryValue(string key, string value);
	}
}
