// Stand-in for the NuGet package Serilog.Sinks.Http, which is not served here: only the member that
// LogManager's Logger calls. Posts the log events, in batches, as a JSON array to requestUri.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Json;

namespace Serilog
{
    public static class HttpSinkExtensions
    {
        public static LoggerConfiguration Http(this LoggerSinkConfiguration sinkConfiguration, string requestUri, int batchPostingLimit)
        {
            return sinkConfiguration.Sink(new HttpSink(new Uri(requestUri)), new BatchingOptions { BatchSizeLimit = batchPostingLimit });
        }
    }

    internal class HttpSink : IBatchedLogEventSink, IDisposable
    {
        private static readonly JsonFormatter Formatter = new JsonFormatter(closingDelimiter: ",", renderMessage: true);
        private readonly HttpClient Client = new HttpClient();
        private readonly Uri RequestUri;

        public HttpSink(Uri requestUri)
        {
            RequestUri = requestUri;
        }

        public async Task EmitBatchAsync(IReadOnlyCollection<LogEvent> batch)
        {
            var events = new StringWriter();
            foreach (var logEvent in batch)
            {
                Formatter.Format(logEvent, events);
            }

            var content = new StringContent("[" + events.ToString().TrimEnd(',') + "]", Encoding.UTF8, "application/json");
            using (var response = await Client.PostAsync(RequestUri, content))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public Task OnEmptyBatchAsync() => Task.CompletedTask;

        public void Dispose() => Client.Dispose();
    }
}
