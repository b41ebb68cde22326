namespace Obverio.App.Banca.Models.Entities.TerminosCondiciones;

/// <summary>
/// The app's terms and conditions text.
/// </summary>
public class TerminosModel
{
    public bool Error { get; set; }
    public string TerminosCondiciones { get; set; }
}
