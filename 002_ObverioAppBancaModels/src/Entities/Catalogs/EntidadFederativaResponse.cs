/*
 * State catalog entry whose Newtonsoft attributes bind the snake_case keys d_estado and
 * clave_estado to these properties.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Obverio.App.Banca.Models.Entities.Catalogs;

public class EntidadFederativaResponse
{
    [JsonProperty("d_estado")] public string Destado { get; set; }

    [JsonProperty("clave_estado")] public string ClaveEstado { get; set; }
}
