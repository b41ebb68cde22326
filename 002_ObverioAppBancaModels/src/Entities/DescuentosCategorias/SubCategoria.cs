/*
 * Subcategory of a discount category, linked to its parent through IdCategoria and listed by
 * GetSubCategorias.
 */
namespace Obverio.App.Banca.Models.Entities.DescuentosCategorias;

public class SubCategoria
{
    public int Id { get; set; }

    public int IdCategoria { get; set; }

    public string Nombre { get; set; }

    public string Descripcion { get; set; }

    public int Tipo { get; set; }
}
