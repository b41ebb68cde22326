/*
 * Holds a saved recipient exactly as the service returns it. The dates stay strings, and IsDefault
 * and Status are ints, so callers must compare them as numbers, not booleans.
 */
namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A saved transfer recipient.
/// </summary>
public class DestinatarioResponse
{
    public int IdDestinatario { get; set; }
    public int IdCliente { get; set; }
    public string Alias { get; set; }
    public string Clabe { get; set; }
    public string NBanco { get; set; }
    public string NumeroTarjeta { get; set; }
    public string NombreBeneficiario { get; set; }
    public string RfcBeneficiario { get; set; }
    public string EmailBeneficiario { get; set; }
    /// <summary>
    /// Tipo is an int whose codes are not named in this type.
    /// </summary>
    public int Tipo { get; set; }
    public int IsDefault { get; set; }
    public int Status { get; set; }
    public string FechaAlta { get; set; }
    public string FechaActualizacion { get; set; }
}
