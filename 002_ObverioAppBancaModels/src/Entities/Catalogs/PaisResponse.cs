/*
 * Country catalog entry with two- and three-letter codes and Spanish name and nationality, read
 * through Newtonsoft JsonProperty keys.
 */
using Newtonsoft.Json;

namespace Obverio.App.Banca.Models.Entities.Catalogs;

public class PaisResponse
{
    [JsonProperty("alfa_dos")] public string AlfaDos { get; set; }
    [JsonProperty("alfa_tres")] public string AlfaTres { get; set; }
    [JsonProperty("nombre_es")] public string NombreEs { get; set; }
    [JsonProperty("nacionalidad_es")] public string NacionalidadEs { get; set; }
}
