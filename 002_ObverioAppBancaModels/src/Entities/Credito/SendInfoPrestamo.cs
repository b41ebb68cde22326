/*
 * Loan summary that GetTerminos sends to fetch the terms and contract links for it.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class SendInfoPrestamo
{
    public int IdConvenioEmpresa { get; set; }

    public long IdCliente { get; set; }

    public double Cantidad { get; set; }

    public string CuentaDispersion { get; set; }

    public int NumeroPlazo { get; set; }
}
