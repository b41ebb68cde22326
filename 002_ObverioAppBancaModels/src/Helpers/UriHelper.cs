namespace Obverio.App.Banca.Models.Helpers;

/// <summary>
/// Joins the endpoint, the service base and the path with single slashes.
/// </summary>
public static class UriHelper
{
    public static string CombineUri(params string[] uriParts)
    {
        return string.Join("/", uriParts.Where(p => !string.IsNullOrEmpty(p))
            .Select((p, i) => i == 0 ? p.TrimEnd('/') : p.Trim('/')));
    }
}
