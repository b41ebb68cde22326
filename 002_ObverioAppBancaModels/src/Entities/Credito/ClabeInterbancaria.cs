/*
 * Saved interbank account entry listed by GetClabes, with bank name, card number, alias,
 * beneficiary details and status. Dates are held as strings and IsDefault as an int, so callers
 * must parse or compare them themselves.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class ClabeInterbancaria
{
    public int IdDestinatario { get; set; }

    public int IdCliente { get; set; }

    public string Clabe { get; set; }

    public string Nbanco { get; set; }

    public int Tipo { get; set; }

    public int IsDefault { get; set; }

    public string FechaAlta { get; set; }

    public string FechaActualizacion { get; set; }

    public int Status { get; set; }

    public string NumeroTarjeta { get; set; }

    public string Alias { get; set; }

    public string NombreBeneficiario { get; set; }

    public string RfcBeneficiario { get; set; }

    public string EmailBeneficiario { get; set; }
}
