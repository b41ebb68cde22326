namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A user's report about a discount, with an optional photo.
/// </summary>
public class ReporteDescuento
{
    public int IdCategoria { get; set; }
    public long IdDescuento { get; set; }
    public int? IdProveedor { get; set; }
    public long IdCliente { get; set; }
    public string ComercioDescuento { get; set; }
    public decimal Latitud { get; set; }
    public decimal Longitud { get; set; }
    public string ComentarioReporte { get; set; }
    public string TipoReporte { get; set; }
    public byte[] Image { get; set; }
}

/// <summary>
/// Like (favourite) of a discount.
/// </summary>
public class AccionDescuentoRequest
{
    public long IdCliente { get; set; }
    public string ComercioDescuento { get; set; }
    public int IdCategoria { get; set; }
    public long IdDescuento { get; set; }
    public int? IdProveedor { get; set; }
    public bool Like { get; set; }
}
