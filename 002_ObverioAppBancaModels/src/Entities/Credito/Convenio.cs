/*
 * Company credit agreement returned by PostMontosServicio, with its dispersal settings, guarantor
 * rules and the term options needed to build a loan request.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class Convenio
{
    public int IdConvenioEmpresa { get; set; }

    public int MultiploSolicitud { get; set; }

    public string NombreConvenio { get; set; }

    public int TipoDispersion { get; set; }

    public bool DispersionAutomatica { get; set; }

    public string TipoProducto { get; set; }

    public bool SolicitaAval { get; set; }

    public int CantidadAvalesSolicitados { get; set; }

    public int CantidadAvalesValidar { get; set; }

    public int CreditosActivosAval { get; set; }

    /// <summary>
    /// Each Plazo carries its own IdConvenioEmpresa, rate and minimum and maximum amount.
    /// </summary>
    public List<Plazo> Plazos { get; set; }

    public string MensajeErrorPlazos { get; set; }

    public int LineaCredito { get; set; }
}
