/*
 * Sends every call through one shared HttpClient. Each public method builds a request message with
 * CreateRequest; SendAsync or GetImageAsStreamAsync sends it. HandleResponse turns a non-success
 * status into an exception before any body is read as a result. Successful JSON bodies are
 * deserialized with the same settings used to serialize posted data.
 */
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obverio.App.Banca.Models.Services.RequestProvider;

/// <summary>
/// HttpClient with Newtonsoft.Json. A gateway error answer is turned into HttpRequestExceptionEx
/// whose message is the answer's Message (or the whole answer when it has none).
/// </summary>
public class RequestProvider : IRequestProvider
{
    /// <summary>
    /// Static, so every instance shares one client. Per-call headers go on each request message,
    /// not on the client, so calls with different tokens do not affect each other.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();

    /// <summary>
    /// Null properties are left out of posted JSON, and JSON nulls are skipped when reading.
    /// </summary>
    private readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
    {
        NullValueHandling = NullValueHandling.Ignore
    };

    public Task<TResult> GetAsync<TResult>(string uri, string token = "")
    {
        return SendAsync<TResult>(HttpMethod.Get, uri, null, token, "");
    }

    public Task<TResult> PostAsync<TResult>(string uri, string token = "")
    {
        return SendAsync<TResult>(HttpMethod.Post, uri, null, token, "");
    }

    public Task<TResult> PostAsync<TResult>(string uri, object data, string token = "", string header = "")
    {
        var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings), Encoding.UTF8, "application/json");
        return SendAsync<TResult>(HttpMethod.Post, uri, content, token, header);
    }

    public Task<TResult> DeleteAsync<TResult>(string uri, string token = "")
    {
        return SendAsync<TResult>(HttpMethod.Delete, uri, null, token, "");
    }

    public async Task<Stream> GetImageAsStreamAsync(string uri, string token)
    {
        // The response is not disposed here because the returned stream reads from its content;
        // the caller owns the stream.
        var response = await _httpClient.SendAsync(CreateRequest(HttpMethod.Get, uri, null, token, "")).ConfigureAwait(false);
        await HandleResponse(response).ConfigureAwait(false);
        return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
    }

    private async Task<TResult> SendAsync<TResult>(HttpMethod method, string uri, HttpContent content, string token, string header)
    {
        using var response = await _httpClient.SendAsync(CreateRequest(method, uri, content, token, header)).ConfigureAwait(false);
        await HandleResponse(response).ConfigureAwait(false);
        var serialized = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // A JSON null body yields default(TResult), which the catalog services replace with an
        // empty list.
        return JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
    }

    private static HttpRequestMessage CreateRequest(HttpMethod method, string uri, HttpContent content, string token, string header)
    {
        var request = new HttpRequestMessage(method, uri) { Content = content };
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        // The header argument names a header that gets a new GUID value on each request; for
        // example header "X-Id" sends X-Id with a fresh GUID on every call.
        if (!string.IsNullOrEmpty(header))
            request.Headers.Add(header, Guid.NewGuid().ToString());
        return request;
    }

    private static async Task HandleResponse(HttpResponseMessage response)
    {
        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // With an empty body the message falls back to the status code and reason, for example
            // "404 Not Found".
            var mensaje = string.IsNullOrEmpty(content) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : content;
            try
            {
                // A body of {"message":"Invalid code"} gives "Invalid code", because the name
                // match ignores case. A body that is not a JSON object throws JsonReaderException,
                // which is caught so the raw body or the status text stays the message.
                mensaje = JObject.Parse(content).GetValue("Message", StringComparison.OrdinalIgnoreCase)?.ToString() ?? mensaje;
            }
            catch (JsonReaderException)
            {
            }
            throw new HttpRequestExceptionEx(response.StatusCode, mensaje);
        }
    }
}
