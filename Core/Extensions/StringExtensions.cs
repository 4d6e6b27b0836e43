/*
 * Deserializes a JSON string into T through Json.NET's JsonConvert.
 */
namespace Core.Extensions
{
	using Newtonsoft.Json;

	public static class StringExtensions
	{
		public static T JsonDeserialize<T>(this string source)
		{
			return JsonConvert.DeserializeObject<T>(source);
		}
	}
}
