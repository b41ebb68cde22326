namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A month with an account statement; Fecha is the value the statement download asks for.
/// </summary>
public class EstadoCuentaMes
{
    public string Etiqueta { get; set; }
    public string Fecha { get; set; }
}
