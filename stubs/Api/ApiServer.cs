// Stand-in for the outside system that WebClient calls: JSON documents kept in memory by URL path,
// behind an api-key header, with error replies shaped {"errors":{"title":..,"details":..}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Api
{
    /// <summary>
    /// Keeps JSON documents in memory by URL path and serves them on a background thread from Start
    /// until Stop closes the listener. A wrong api-key header gives 401, POST and PUT store and
    /// echo a body that parses as JSON, GET returns a document and DELETE removes and returns it,
    /// while failures reply with a JSON title and details.
    /// </summary>
    public class ApiServer
    {
        public ApiServer(string prefix, string apiKey)
        {
            _listener.Prefixes.Add(prefix);
            _apiKey = apiKey;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, string> _documents = new Dictionary<string, string>();
        readonly string _apiKey;

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    // Stop closed the listener.
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                var (status, reply) = Answer(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.Headers["api-key"], body);
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        (int, string) Answer(string method, string path, string apiKey, string body)
        {
            if (apiKey != _apiKey)
                return Error(401, "Unauthorized", "The api-key header is missing or wrong");
            switch (method)
            {
                case "POST":
                case "PUT":
                    try
                    {
                        JsonDocument.Parse(body).Dispose();
                    }
                    catch (JsonException ex)
                    {
                        return Error(400, "Bad Request", ex.Message);
                    }
                    _documents[path] = body;
                    return (200, body);
                case "GET":
                    return _documents.TryGetValue(path, out var document) ? (200, document) : NotFound(path);
                case "DELETE":
                    return _documents.Remove(path, out var removed) ? (200, removed) : NotFound(path);
                default:
                    return Error(405, "Method Not Allowed", method);
            }
        }

        static (int, string) NotFound(string path) => Error(404, "Not Found", $"No document at {path}");

        static (int, string) Error(int status, string title, string details)
        {
            return (status, JsonSerializer.Serialize(new { errors = new { title, details } }));
        }
    }
}
