/*
 * A country paired with a nationality, bound from snake_case JSON keys through Newtonsoft
 * attributes.
 */
using Newtonsoft.Json;

namespace Obverio.App.Banca.Models.Entities.Catalogs;

public class PaisNacionalidadResponse
{
    [JsonProperty("pais")] public string Pais { get; set; }

    [JsonProperty("id_pais")] public int idPais { get; set; }

    /// <summary>
    /// Nullable, so this id can hold null instead of falling back to zero.
    /// </summary>
    [JsonProperty("id_nacionalidad")] public int? IdNacionalidad { get; set; }
    [JsonProperty("nacionalidad")] public string Nacionalidad { get; set; }
}
