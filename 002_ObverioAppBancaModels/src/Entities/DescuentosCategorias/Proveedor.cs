/*
 * Discount provider returned by GetProveeedores for a client, with a type code.
 */
namespace Obverio.App.Banca.Models.Entities.DescuentosCategorias;

public class Proveedor
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public string Descripcion { get; set; }
    public int Tipo { get; set; }
}
