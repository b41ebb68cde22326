/*
 * Carries a client's rating of a discount, with the location and provider. The subclass adds
 * actualizar and id_calificacion so the same data can update a rating the client made before.
 */
namespace Obverio.App.Banca.Models.Entities;

public class CalificacionDescuento
{
    public int idCategoria { get; set; }
    public long IdDescuento { get; set; }
    public long Calificacion { get; set; }
    public long IdCliente { get; set; }
    public decimal Latitud { get; set; }
    public decimal Longitud { get; set; }
    public string NombreProveedor { get; set; }
}

/// <summary>
/// Changes the user's earlier rating id_calificacion.
/// </summary>
public class UpdateCalificacionDescuento : CalificacionDescuento
{
    public int actualizar { get; set; }
    public long id_calificacion { get; set; }
}
