/*
 * Holds client profile data read with Newtonsoft.Json, whose JsonProperty attributes map each
 * snake_case key to the property of the same name; System.Text.Json ignores these attributes.
 * Dates such as fecha_nacimiento stay strings, so no date parsing happens here.
 */
using Newtonsoft.Json;

namespace Obverio.App.Banca.Models.Entities.Onboarding
{
    public class ResponseInfoClient
    {
        /// <summary>
        /// For int properties such as id_cliente, empresa_membresia and the two onboarding fields,
        /// Newtonsoft throws JsonSerializationException on a JSON null, and a missing key leaves
        /// them 0.
        /// </summary>
        [JsonProperty("id_cliente")]
        public int id_cliente { get; set; }

        [JsonProperty("nombre")]
        public string nombre { get; set; }

        [JsonProperty("apellido_paterno")]
        public string apellido_paterno { get; set; }

        [JsonProperty("apellido_materno")]
        public string apellido_materno { get; set; }

        [JsonProperty("nombre_completo")]
        public string nombre_completo { get; set; }

        [JsonProperty("rfc")]
        public string rfc { get; set; }

        [JsonProperty("curp")]
        public string curp { get; set; }

        [JsonProperty("sexo")]
        public string sexo { get; set; }

        /// <summary>
        /// Fields typed object, such as ine, keep whatever Newtonsoft produces: JObject or JArray
        /// for JSON objects and arrays, and a primitive value such as long, double or string
        /// otherwise. Readers must check the type before use.
        /// </summary>
        [JsonProperty("ine")]
        public object ine { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("movil")]
        public string movil { get; set; }

        /// <summary>
        /// id_membresia is a string while empresa_membresia is an int, so the two ids can't be
        /// compared or swapped without conversion.
        /// </summary>
        [JsonProperty("id_membresia")]
        public string id_membresia { get; set; }

        [JsonProperty("numero_membresia")]
        public string numero_membresia { get; set; }

        [JsonProperty("empresa_membresia")]
        public int empresa_membresia { get; set; }

        [JsonProperty("nombre_empresa")]
        public string nombre_empresa { get; set; }

        [JsonProperty("pais_nacimiento")]
        public string pais_nacimiento { get; set; }

        [JsonProperty("fecha_nacimiento")]
        public string fecha_nacimiento { get; set; }

        [JsonProperty("onboarding_completo")]
        public int onboarding_completo { get; set; }

        [JsonProperty("onboarding_pantalla_pendiente")]
        public int onboarding_pantalla_pendiente { get; set; }

        [JsonProperty("observaciones")]
        public object observaciones { get; set; }

        [JsonProperty("entidad_nacimiento")]
        public string entidad_nacimiento { get; set; }

        [JsonProperty("id_ocupacion")]
        public object id_ocupacion { get; set; }

        [JsonProperty("id_nacionalidad")]
        public object id_nacionalidad { get; set; }

        [JsonProperty("nacionalidad")]
        public object nacionalidad { get; set; }

        [JsonProperty("ocupacion_actividad")]
        public string ocupacion_actividad { get; set; }

        [JsonProperty("id_pais")]
        public object id_pais { get; set; }

        [JsonProperty("clabe_banco")]
        public string clabe_banco { get; set; }

        [JsonProperty("coincidencia_facial")]
        public object coincidencia_facial { get; set; }

        [JsonProperty("nombre_membresia")]
        public string nombre_membresia { get; set; }

        [JsonProperty("tipo_persona")]
        public string tipo_persona { get; set; }

        /// <summary>
        /// numero_tarjeta is kept exactly as received; nothing in this class masks or trims it.
        /// </summary>
        [JsonProperty("numero_tarjeta")]
        public string numero_tarjeta { get; set; }
    }
}
