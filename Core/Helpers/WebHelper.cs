/*
 * Builds download addresses on an update server and fetches version text and files from it over
 * HTTP with RestSharp. Each address is the given server with its path replaced by a fixed folder
 * plus a file name. Version files are read through ReadWebFile, and the service binaries and zip
 * archives are meant for DownloadWebFile.
 */
namespace Core.Helpers
{
	using System;
	using System.IO;
	using System.Text.RegularExpressions;

	using RestSharp;

	using global::Core.Extensions;

	public static class WebHelper
	{
		public static string ReadWebFile(Uri uri)
		{
			if (uri == null) throw new ArgumentNullException(nameof(uri));

			// The request is split into a client for the server root and a resource for the path,
			// so the query string and fragment of uri are not sent.
			var client = new RestClient(uri.GetBaseUri());
			var request = new RestRequest(uri.AbsolutePath, Method.GET);

			var response = client.Execute(request);
			// Transport errors are rethrown unchanged, before the status is checked.
			if (response.ErrorException != null) throw response.ErrorException;
			
			// Removes every whitespace character and brace, so a body such as "{ 1.4.2 }\r\n"
			// becomes "1.4.2". A body made only of these characters counts as empty and is
			// rejected.
			var result = Regex.Replace(response.Content, @"(([\s{}])*)", string.Empty);
			if (!response.IsSuccessful || string.IsNullOrWhiteSpace(result))
			{
				throw new Exception($"Неудалось прочитать файл по пути: `{uri?.AbsoluteUri}`");
			}

			return result;
		}

		public static void DownloadWebFile(string url, string savePath)
		{
			DownloadWebFile(new Uri(url), savePath);
		}

		public static void DownloadWebFile(Uri url, string savePath)
		{
			// The file is created or truncated before the request is sent, so a failed download
			// leaves an empty or partial file at savePath.
			using (var writer = File.Create(savePath))
			{
				var client = new RestClient(url.GetBaseUri());
				var request = new RestRequest(url.AbsolutePath)
				{
					ResponseWriter = (responseStream) =>
					{
						using (responseStream)
						{
							responseStream.CopyTo(writer);
						}
					}
				};

				var response = client.Execute(request);
				if (response.ErrorException != null) throw response.ErrorException;
				if (!response.IsSuccessful) throw new Exception($"Не удалось скачать файл по пути: `{url.AbsoluteUri}`");
			}
		}

		private static readonly string UpdaterServerPath = @"iiko-etiquette/version_control/dev";

		private static readonly string PluginServerPath = @"iiko-etiquette/plugin/dev";


		public static string GetUrlPluginReleaseZip(string server, string pluginVersion)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			if (pluginVersion == null) throw new ArgumentNullException(nameof(pluginVersion));
			return new UriBuilder(server)
			{
				Path = $"{PluginServerPath}/{pluginVersion}.zip"
			}.Uri.AbsoluteUri;
		}

		public static string GetLastPluginVersion(string server)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			var uri = new UriBuilder(server)
			 {
				 Path = $"{PluginServerPath}/version"
			 }.Uri;

			return ReadWebFile(uri);
		}

		public static string GetLastServiceVersion(string server)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			var uri = new UriBuilder(server)
			{
				Path = $"{UpdaterServerPath}/version"
			}.Uri;

			return ReadWebFile(uri);
		}

		public static string GetPluginUpdaterServiceLoadUrl(string server)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			return new UriBuilder(server)
			{
				Path = $"{UpdaterServerPath}/PluginUpdaterService.exe"
			}.Uri.AbsoluteUri;
		}

		public static string GetPackagesPluginUpdaterServiceLoadUrl(string server)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			return new UriBuilder(server)
			{
				Path = $"{UpdaterServerPath}/PluginUpdaterServicePackages.zip"
			}.Uri.AbsoluteUri;
		}

		public static string GetUpdaterServiceLoadUrl(string server)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			return new UriBuilder(server)
			{
				Path = $"{UpdaterServerPath}/UpdaterService.exe"
			}.Uri.AbsoluteUri;
		}

		public static string GetPackagesUpdaterServiceLoadUrl(string server)
		{
			if (server == null) throw new ArgumentNullException(nameof(server));
			return new UriBuilder(server)
			{
				Path = $"{UpdaterServerPath}/UpdaterServicePackages.zip"
			}.Uri.AbsoluteUri;
		}
	}

}
