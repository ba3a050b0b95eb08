// Stands in for the licensing server: serves http://localhost:8085/ and refuses every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicensingServer
{
    /// <summary>
    /// Answers every request (token, user info, sessions, refresh, analytics, anything else) with
    /// 401 and a JSON body holding "error" and "message"; it grants nothing.
    /// </summary>
    public class RefusingLicensingServer : IDisposable
    {
        public const string Url = "http://localhost:8085/";
        public const string RefusalMessage = "The licensing server refused the request.";

        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> requests = new List<string>();
        private Thread thread;

        public RefusingLicensingServer()
        {
            listener.Prefixes.Add(Url);
        }

        /// <summary>
        /// Each request received so far, as "METHOD /path", e.g. "POST /api/v2/auth/token".
        /// </summary>
        public string[] Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            thread?.Join();
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Refuse(context);
            }
        }

        private void Refuse(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                reader.ReadToEnd();
            }
            lock (requests)
            {
                requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
            }

            var body = Encoding.UTF8.GetBytes("{\"error\":\"unauthorized\",\"message\":\"" + RefusalMessage + "\"}");
            var response = context.Response;
            response.StatusCode = (int)HttpStatusCode.Unauthorized;
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
