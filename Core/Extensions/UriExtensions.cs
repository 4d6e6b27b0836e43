namespace Core.Extensions
{
	using System;

	public static class UriExtensions
	{
		public static Uri GetBaseUri(this Uri uri)
		{
			// Keeps only scheme, host and port; path, query and fragment are dropped.
			return new UriBuilder()
			{
				Host = uri.Host,
				Scheme = uri.Scheme,
				Port = uri.Port,
			}.Uri;
		}
	}
}
