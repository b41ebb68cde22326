/*
 * Terms text returned by GetTerminos, with links to the terms and contract documents.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class TerminosCondicionesPrestamo
{
    public string TerminosCondiciones { get; set; }

    public string UrlTerminosCondiciones { get; set; }

    public string UrlDocumentoContrato { get; set; }
}
