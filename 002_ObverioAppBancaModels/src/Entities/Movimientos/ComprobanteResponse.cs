/*
 * Describes a transfer receipt as classes nested inside ComprobanteResponse, which has no members
 * of its own, so code names them as ComprobanteResponse.Resumen and so on. Comprobante holds one
 * instance of each section class. Most section properties carry System.Text.Json attributes that
 * map camelCase keys, so the JSON key can differ from the C# name. Cuenta4D on Ordenante and
 * Beneficiario is derived from account strings and kept out of JSON by JsonIgnore.
 */
using System.Text.Json.Serialization;

namespace Obverio.App.Banca.Models.Entities.Movimientos;

public class ComprobanteResponse
{
    /// <summary>
    /// These properties have no JsonPropertyName, so their binding depends on the C# names and the
    /// serializer options in use.
    /// </summary>
    public class Comprobante
    {
        public Resumen Resumen { get; set; }
        public Zensarix Zensarix { get; set; }
        public Ordenante Ordenante { get; set; }
        public Beneficiario Beneficiario { get; set; }
        public Operador Operador { get; set; }
        public Autorizador Autorizador { get; set; }
        public TituloComprobante TituloComprobante { get; set; }
        public Adicionales Adicionales { get; set; }
    }

    public class Resumen
    {
        [JsonPropertyName("descripcion")]
        public string Descripcion { get; set; }
        /// <summary>
        /// decimal keeps the amount exact; default System.Text.Json settings read it only from a
        /// JSON number, not from a quoted string.
        /// </summary>
        [JsonPropertyName("monto")]
        public decimal Monto { get; set; }
        [JsonPropertyName("tipo")]
        public string Tipo { get; set; }
        /// <summary>
        /// Non-nullable DateTime: the default converter expects ISO 8601 text and throws
        /// JsonException on other formats, and a missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonPropertyName("fecha")]
        public DateTime Fecha { get; set; }
        [JsonPropertyName("estatus")]
        public string Estatus { get; set; }
        [JsonPropertyName("concepto")]
        public string Concepto { get; set; }
        [JsonPropertyName("claveRastreo")]
        public string ClaveRastreo { get; set; }
        [JsonPropertyName("noReferencia")]
        public string NoReferencia { get; set; }
        [JsonPropertyName("validarTransferencia")]
        public string ValidarTransferencia { get; set; }
        [JsonPropertyName("folioAutorizacion")]
        public string FolioAutorizacion { get; set; }
        [JsonPropertyName("password")]
        public string Password { get; set; }
        [JsonPropertyName("vigencia")]
        public string Vigencia { get; set; }
    }

    public class Zensarix
    {
        [JsonPropertyName("nombre")]
        public string Nombre { get; set; }
        /// <summary>
        /// The attribute, not the C# name CalleNunmero, decides the JSON key, so renaming the
        /// property does not change the wire format; Cp works the same way with codigoPostal.
        /// </summary>
        [JsonPropertyName("calleNumero")]
        public string CalleNunmero { get; set; }
        [JsonPropertyName("colonia")]
        public string Colonia { get; set; }
        [JsonPropertyName("codigoPostal")]
        public string Cp { get; set; }
        [JsonPropertyName("delegacion")]
        public string Delegacion { get; set; }
        [JsonPropertyName("estado")]
        public string Estado { get; set; }
        [JsonPropertyName("web")]
        public string Web { get; set; }
    }

    public class Ordenante
    {
        [JsonPropertyName("comercio")]
        public string Comercio { get; set; }
        [JsonPropertyName("categoria")]
        public string Categoria { get; set; }
        [JsonPropertyName("nombre")]
        public string Nombre { get; set; }
        [JsonPropertyName("rfc")]
        public string Rfc { get; set; }
        [JsonPropertyName("cuentaEje")]
        public string CuentaEje { get; set; }
        [JsonPropertyName("tipoPersona")]
        public string TipoPersona { get; set; }
        [JsonPropertyName("medioPago")]
        public string MedioPago { get; set; }
        [JsonPropertyName("clabe")]
        public string Clabe { get; set; }
        [JsonPropertyName("referenciaOrdenante")]
        public string ReferenciaOrdenante { get; set; }
        [JsonPropertyName("noTarjeta")]
        public string NoTarjeta { get; set; }
        [JsonPropertyName("institucion")]
        public string Institucion { get; set; }
        /// <summary>
        /// Takes the last four characters of CuentaEje, so CuentaEje must be non-null when this is
        /// read. "0123456789" gives "6789", while "1234" gives "" because the test is strictly
        /// greater than four.
        /// </summary>
        [JsonIgnore]
        public string Cuenta4D =>
            CuentaEje.Length > 4
                ? CuentaEje.Substring(CuentaEje.Length - 4)
                : string.Empty;
    }

    public class Beneficiario
    {
        [JsonPropertyName("comercio")]
        public string Comercio { get; set; }
        [JsonPropertyName("categoria")]
        public string Categoria { get; set; }
        [JsonPropertyName("nombre")]
        public string Nombre { get; set; }
        [JsonPropertyName("tipoPersona")]
        public string TipoPersona { get; set; }
        [JsonPropertyName("rfc")]
        public string Rfc { get; set; }
        [JsonPropertyName("curp")]
        public string Curp { get; set; }
        [JsonPropertyName("cuentaEje")]
        public string CuentaEje { get; set; }
        [JsonPropertyName("medioPago")]
        public string MedioPago { get; set; }
        [JsonPropertyName("noTarjeta")]
        public string NoTarjeta { get; set; }
        [JsonPropertyName("institucion")]
        public string Institucion { get; set; }
        [JsonPropertyName("cuentaDestino")]
        public string CuentaDestino{ get; set; }

        /// <summary>
        /// Prefers CuentaDestino and falls back to CuentaEje. A null CuentaDestino goes straight to
        /// the fallback.
        /// </summary>
        [JsonIgnore]
        public string Cuenta4D
        {
            get
            {
                // With a null CuentaDestino the lifted comparison null > 4 is false, so control
                // falls through to the CuentaEje check. "012345678901234567" returns "4567".
                if (this.CuentaDestino?.Length > 4)
                    return this.CuentaDestino.Substring(this.CuentaDestino.Length - 4);

                // This is reached only when CuentaDestino is null or at most four characters long,
                // and CuentaEje must then be non-null.
                if (CuentaEje.Length > 4)
                    return CuentaEje.Substring(CuentaEje.Length - 4);

                // For example, CuentaDestino "123" and CuentaEje "4567" both fail the strict
                // length test, so the result is empty.
                return string.Empty;
            }
        }
    }

    public class Operador
    {
        /// <summary>
        /// Unlike most sections, this has no JsonPropertyName, so the key must match Nombre under
        /// the serializer's naming and case options.
        /// </summary>
        public string Nombre { get; set; }
    }

    public class Autorizador
    {
        public string Nombre { get; set; }
    }

    public class TituloComprobante
    {
        /// <summary>
        /// The three title properties are read from tituloUno, tituloDos and tituloTres, in that
        /// order.
        /// </summary>
        [JsonPropertyName("tituloUno")]
        public string TituloComprobante1 { get; set; }
        [JsonPropertyName("tituloDos")]
        public string TituloComprobante2 { get; set; }
        [JsonPropertyName("tituloTres")]
        public string TituloComprobante3 { get; set; }
    }

    public class Adicionales
    {
        /// <summary>
        /// IdMedioPago is bound from idPago and MonederoPadre from monedero; the int fields need
        /// JSON numbers under default System.Text.Json settings.
        /// </summary>
        [JsonPropertyName("idPago")]
        public int IdMedioPago { get; set; }
        [JsonPropertyName("tipoMovimiento")]
        public int TipoMovimiento { get; set; }
        [JsonPropertyName("monedero")]
        public string MonederoPadre { get; set; }
        [JsonPropertyName("reversaMovimiento")]
        public string ReversaMovimiento { get; set; }
    }
}
