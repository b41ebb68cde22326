/*
 * One term option of a Convenio, with its agreement link, promotion label, term data, rate and
 * minimum and maximum amounts.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class Plazo
{
    public int IdConvenioPlazo { get; set; }

    public int IdConvenioEmpresa { get; set; }

    public string Promocion { get; set; }

    public int PlazoPlazo { get; set; }

    public int NumeroPlazo { get; set; }

    public double Tasa { get; set; }

    public double Minimo { get; set; }

    public int Maximo { get; set; }
}
