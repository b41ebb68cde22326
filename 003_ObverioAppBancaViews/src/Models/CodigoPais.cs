namespace Obverio.App.Banca.Views.Models;

/// <summary>
/// A phone country code with its flag image.
/// </summary>
public class CodigoPais
{
    public string Icon { get; set; }
    public string Codigo { get; set; }
}
