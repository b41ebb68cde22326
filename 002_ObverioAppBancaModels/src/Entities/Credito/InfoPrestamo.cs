/*
 * Chosen loan setup combining agreement and term ids, amount, rate, guarantor needs, dispersal
 * type and destination CLABE in one object.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class InfoPrestamo
{
    public int IdConvenioEmpresa { get; set; }

    public int IdConvenioPlazo { get; set; }

    public double Monto { get; set; }

    public int PlazoPlazo { get; set; }

    public int NumeroPlazo { get; set; }

    public double Tasa { get; set; }

    public bool SolicitaAval { get; set; }

    public int CantidadAvalesSolicitados { get; set; }

    public int TipoDispersion { get; set; }

    public string Clabe { get; set; }
}
