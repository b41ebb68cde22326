/*
 * One of the user's loans as listed by MisPrestamosAsync. Status arrives both as a number and as
 * display text. Paid and pending amounts are decimals, while the requested amount, rate and
 * next-payment fields arrive as preformatted strings.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class PrestamoDetalle
{
    public int IdCredito { get; set; }

    public int Estatus { get; set; }

    public string EstatusString { get; set; }

    public DateTime FechaAlta { get; set; }

    public string MontoSolicitado { get; set; }

    public string Tasa { get; set; }

    public int NumeroPlazos { get; set; }

    public string NumeroCredito { get; set; }

    public decimal TotalPagado { get; set; }

    public decimal FaltaPagar { get; set; }

    public string Periodicidad { get; set; }

    public string PeriodicidadEtiqueta { get; set; }

    public bool SolicitaAval { get; set; }

    public string FechaProximoPago { get; set; }

    public string MontoMaximoProximoCredito { get; set; }
}
