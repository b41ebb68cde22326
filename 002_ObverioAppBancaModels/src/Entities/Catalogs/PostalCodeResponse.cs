/*
 * Lookup result for one postal code: its neighborhoods, municipality and state.
 */
namespace Obverio.App.Banca.Models.Entities.Catalogs;

public class PostalCodeResponse
{
    public List<string> Colonias { get; set; }

    public string Municipio { get; set; }

    public string Estado { get; set; }
}
