// Stand-in for the outside library Hydra (HTTP request building and response reading), which no registry serves.
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using Hydra.Http.Body;
using Hydra.Http.Header;

namespace Hydra.Http
{
    public class RequestBuilder
    {
        private System.Uri? _url;
        private HttpMethod _method = HttpMethod.Get;
        private IBody? _body;
        private string _query = "";
        private readonly List<HttpHeader> _headers = [];

        public static RequestBuilder Create() => new();

        public RequestBuilder SetUrl(System.Uri url) { _url = url; return this; }

        public RequestBuilder SetMethod(HttpMethod method) { _method = method; return this; }

        public RequestBuilder SetBody(IBody body) { _body = body; return this; }

        public RequestBuilder SetUrlParameters(IDictionary<string, object?> parameters)
        {
            _query = string.Join("&", parameters.Select(p =>
                $"{System.Uri.EscapeDataString(p.Key)}={System.Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture) ?? "")}"));
            return this;
        }

        public RequestBuilder SetHeaders(IEnumerable<HttpHeader> headers) { _headers.AddRange(headers); return this; }

        public HttpRequestMessage Build()
        {
            var request = new HttpRequestMessage(_method, new UriBuilder(_url!) { Query = _query }.Uri)
            {
                Content = _body?.GetContent()
            };
            foreach (var header in _headers)
            {
                request.Headers.Add(header.Name, header.Value);
            }
            return request;
        }
    }

    namespace Body
    {
        public interface IBody
        {
            HttpContent GetContent();
        }

        public class JsonBody : IBody
        {
            public object? Data { get; set; }

            public HttpContent GetContent() => JsonContent.Create(Data);
        }
    }

    namespace Header
    {
        public record HttpHeader(string Name, string Value);
    }

    namespace Extents
    {
        public static class HttpExtents
        {
            /// <summary>
            /// Reads the body as a string first, so one response can be read again after a failed read.
            /// </summary>
            public static async Task<T> ReadJsonContent<T>(this HttpResponseMessage response)
                => JsonSerializer.Deserialize<T>(await response.ReadContentAsString(), JsonSerializerOptions.Web)!;

            public static Task<string> ReadContentAsString(this HttpResponseMessage response)
                => response.Content.ReadAsStringAsync();
        }
    }
}

namespace Hydra.Uri.Extents
{
    public static class UriExtents
    {
        /// <summary>
        /// Appends path segments with single slashes, keeping the base path.
        /// </summary>
        public static System.Uri Combine(this System.Uri uri, params string[] segments)
            => new(string.Join("/", segments.Select(s => s.Trim('/')).Prepend(uri.AbsoluteUri.TrimEnd('/'))));
    }
}

namespace Hydra.Enum.Extents
{
    using System.ComponentModel;
    using System.Reflection;

    public static class EnumExtents
    {
        public static string GetDescription(this System.Enum value)
            => value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description
               ?? value.ToString();
    }
}
