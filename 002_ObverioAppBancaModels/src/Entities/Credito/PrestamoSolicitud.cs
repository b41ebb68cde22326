/*
 * Full loan request sent by SolicitarCredito, carrying the chosen agreement and term, amount, NIP,
 * guarantor list and yes/no answers.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class PrestamoSolicitud
{
    public long IdUsuario { get; set; }

    public string Clabe { get; set; }

    public int IdConvenioEmpresa { get; set; }

    public int IdConvenioPlazo { get; set; }

    public string Plazo { get; set; }

    public int NumeroPlazo { get; set; }

    public double TasaDiaria { get; set; }

    public double Cantidad { get; set; }

    public string Nip { get; set; }

    /// <summary>
    /// A string here, while Convenio and InfoPrestamo hold TipoDispersion as an int.
    /// </summary>
    public string TipoDispersion { get; set; }

    public List<string> Avales { get; set; }

    public List<Respuestas> Respuestas { get; set; }
}
