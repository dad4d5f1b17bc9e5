// Stand-in for ServiceStack.Web's IRequest/IResponse and their HttpListener implementations (ServiceStack.Host).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using ServiceStack.Text;
using ServiceStack.Web;

namespace ServiceStack.Web
{
    public interface IRequest
    {
        string Verb { get; }
        string PathInfo { get; }
        string AbsoluteUri { get; }
        NameValueCollection Headers { get; }
        NameValueCollection QueryString { get; }
        NameValueCollection FormData { get; }
        string GetHeader(string name);
        /// <summary>The request body as text; still readable after the DTO was bound from it.</summary>
        string GetRawBody();
        Dictionary<string, object> Items { get; }
        string RemoteIp { get; }
        string OperationName { get; }
        object Dto { get; }
        IResponse Response { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        void AddHeader(string name, string value);
        Stream OutputStream { get; }
        void Write(string text);
        bool IsClosed { get; }
        void Close();
        void End();
        Dictionary<string, object> Items { get; }
        /// <summary>The DTO last written as the response body (for the request log).</summary>
        object Dto { get; set; }
    }
}

namespace ServiceStack.Host
{
    public class ListenerRequest : IRequest
    {
        readonly HttpListenerRequest req;
        string body;
        NameValueCollection form;

        public ListenerRequest(HttpListenerContext context, IResponse response)
        {
            req = context.Request;
            Response = response;
            RemoteIp = req.RemoteEndPoint?.Address.ToString(); // Mono drops it once an error answer closes the connection
        }

        public string Verb => req.HttpMethod.ToUpperInvariant();
        /// <summary>
        /// The whole unescaped URL path is used here, with no handler path prefix removed as
        /// ServiceStack does.
        /// </summary>
        public string PathInfo => System.Uri.UnescapeDataString(req.Url.AbsolutePath);
        public string AbsoluteUri => req.Url.AbsoluteUri;
        public NameValueCollection Headers => req.Headers;
        public NameValueCollection QueryString => req.QueryString;
        /// <summary>
        /// Only url-encoded bodies are parsed in this stub, so a multipart body gives an empty
        /// collection; ServiceStack's listener request also reads multipart forms.
        /// </summary>
        public NameValueCollection FormData => form ?? (form = (req.ContentType ?? "").Contains("application/x-www-form-urlencoded")
            ? HttpUtility.ParseQueryString(GetRawBody()) : new NameValueCollection());
        public string GetHeader(string name) => req.Headers[name];
        public string GetRawBody()
        {
            if (body == null) using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            return body;
        }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public string RemoteIp { get; }
        public string OperationName { get; set; }
        public object Dto { get; set; }
        [IgnoreDataMember] public IResponse Response { get; }
    }

    /// <summary>Buffers the body; status, headers and body go out on Close.</summary>
    public class ListenerResponse : IResponse
    {
        readonly HttpListenerResponse res;
        readonly MemoryStream buffer = new MemoryStream();
        int statusCode = 200;
        internal IRequest Request;

        public ListenerResponse(HttpListenerResponse response) { res = response; }

        public int StatusCode { get => statusCode; set { statusCode = value; StatusDescription = HttpStatus.GetStatusDescription(value); } }
        public string StatusDescription { get; set; } = "OK";
        public string ContentType { get => res.ContentType; set => res.ContentType = value; }
        public void AddHeader(string name, string value) => res.AddHeader(name, value);
        [IgnoreDataMember] public Stream OutputStream => buffer;
        public void Write(string text) { var bytes = Encoding.UTF8.GetBytes(text); buffer.Write(bytes, 0, bytes.Length); }
        public bool IsClosed { get; private set; }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public object Dto { get; set; }

        public void Close()
        {
            if (IsClosed) return;
            IsClosed = true;
            try
            {
                res.StatusCode = statusCode;
                res.StatusDescription = StatusDescription;
                res.ContentLength64 = buffer.Length;
                buffer.WriteTo(res.OutputStream);
                res.Close();
            }
            catch (System.Exception) { } // the client has gone
        }

        public void End() => Close();
    }
}
