/*
 * Serializes any object to JSON with Json.NET, indented by default, and returns an empty string
 * for null.
 */
namespace Core.Extensions
{
	using System;

	using Newtonsoft.Json;

	public static class ObjectExtensions
	{
		public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
		{
			if (source == null)
			{
				return String.Empty;
			}

			return JsonConvert.SerializeObject(source, formatting);
		}
	}
}
