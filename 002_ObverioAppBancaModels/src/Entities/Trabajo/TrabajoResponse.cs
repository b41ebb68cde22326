namespace Obverio.App.Banca.Models.Entities.Trabajo;

/// <summary>
/// The HR document categories of the user's employer, and the time-clock state.
/// </summary>
public class TrabajoResponse
{
    public List<CategoriasRh> CategoriasRh { get; set; } = new List<CategoriasRh>();
    public bool Entrada { get; set; }
    public bool RelojChecador { get; set; }
}

public class CategoriasRh
{
    public long Id { get; set; }
    public string Nombre { get; set; }
}

public class DocumentoRh
{
    public string Nombre { get; set; }
    public List<DocumentoRhUrl> Urls { get; set; }
}

public class DocumentoRhUrl
{
    public string UrlUrl { get; set; }
}
