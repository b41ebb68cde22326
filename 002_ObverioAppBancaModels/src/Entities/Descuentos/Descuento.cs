/*
 * Holds one discount of the network with its merchant, coupon image and coordinates. IdCategoria
 * and IdProveedor are nullable, so a missing value stays null instead of becoming 0.
 */
namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A merchant discount of the discount network.
/// </summary>
public class Descuento
{
    public long Id { get; set; }
    public int? IdCategoria { get; set; }
    public int? IdProveedor { get; set; }
    public string NombreComercio { get; set; }
    public string NombreProveedor { get; set; }
    public string DireccionComercio { get; set; }
    public string ImageCupon { get; set; }
    public decimal Latitud { get; set; }
    public decimal Longitud { get; set; }
    /// <summary>
    /// Distancia is a double, while the coordinates are decimals.
    /// </summary>
    public double Distancia { get; set; }
    public string TextoFavorito { get; set; }
}
