/*
 * Bank catalog entry whose Newtonsoft JsonProperty attributes bind the lowercase JSON keys id,
 * nombre and codigo.
 */
using System.Text.Json;
using Newtonsoft.Json;

namespace Obverio.App.Banca.Models.Entities.Catalogs;

public class BancoResponse
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("nombre")]
    public string Nombre { get; set; }

    [JsonProperty("codigo")]
    public string Codigo { get; set; }
}
