namespace Obverio.App.Banca.Models.Services.RequestProvider;

/// <summary>
/// JSON calls to the API gateway. A token, when given, goes as the Bearer authorization; a
/// non-success answer throws HttpRequestExceptionEx with the gateway's answer as its message.
/// </summary>
public interface IRequestProvider
{
    Task<TResult> GetAsync<TResult>(string uri, string token = "");
    Task<TResult> PostAsync<TResult>(string uri, string token = "");
    Task<TResult> PostAsync<TResult>(string uri, object data, string token = "", string header = "");
    Task<TResult> DeleteAsync<TResult>(string uri, string token = "");
    Task<Stream> GetImageAsStreamAsync(string uri, string token);
}
