/*
 * Plain data holders for one operation: a request with client, account, amount, beneficiary and
 * scheduling fields, and a response whose result carries only strings.
 */
namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A self-service cash withdrawal.
/// </summary>
public class SpeiDappRequest
{
    public long IdCliente { get; set; }
    public long IdCuentaAhorro { get; set; }
    public decimal Importe { get; set; }
    /// <summary>
    /// Held as an int, unlike the long IdCliente and IdCuentaAhorro above.
    /// </summary>
    public int CuentaOrigen { get; set; }
    public int IdClienteSession { get; set; }
    public int TipoPersona { get; set; }
    /// <summary>
    /// An int rather than a bool, so the type itself does not limit it to two values.
    /// </summary>
    public int EsMovil { get; set; }
    public bool EnvioInmediato { get; set; }
    public string Email { get; set; }
    public string Telefono { get; set; }
    public string CodigoSeguridad { get; set; }
    public string SoftToken { get; set; }
    public string Concepto { get; set; }
    public string ConceptoOtro { get; set; }
    public string Clabe { get; set; }
    public string NombreBeneficiario { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    public string Rfc { get; set; }
    public string Curp { get; set; }
    public string Genero { get; set; }
    public string FechaNacimiento { get; set; }
    public string Estado { get; set; }
    /// <summary>
    /// Date and time are kept as separate strings, so this type enforces no format on either.
    /// </summary>
    public string FechaProgramada { get; set; }
    public string HoraProgramada { get; set; }
}

/// <summary>
/// Adds no members; its shape comes entirely from ResponseGeneric with SpeiDappResult.
/// </summary>
public class SpeiDappResponse : ResponseGeneric<SpeiDappResult>
{
}

/// <summary>
/// The withdrawal to collect: the code to show at the business (UrlNegocio is its logo), the
/// amount and the fee notice.
/// </summary>
public class SpeiDappResult
{
    public string Codigo { get; set; }
    public string UrlNegocio { get; set; }
    public string InfoCashout { get; set; }
    /// <summary>
    /// Held as text, unlike the decimal Importe of the request.
    /// </summary>
    public string Monto { get; set; }
    public string ComisionMsj { get; set; }
}
