/*
 * One coverage of a Seguro, with contact phone, status and an optional link.
 */
namespace Obverio.App.Banca.Models.Entities.Membresias;

public class SeguroCobertura
{
    public long Id { get; set; }

    public string Nombre { get; set; }

    public string Descripcion { get; set; }

    public string Imagen { get; set; }

    public string Telefono { get; set; }

    public int Status { get; set; }

    public string Url { get; set; }

    /// <summary>
    /// False for both a null and an empty Url, and worked out again on each read.
    /// </summary>
    public bool HasUrl => !string.IsNullOrEmpty(Url);
}
