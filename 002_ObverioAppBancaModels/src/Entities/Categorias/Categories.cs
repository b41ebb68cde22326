/*
 * Discount category record, as listed by GetCategoriasAsync, whose lowercase property names match
 * its incoming keys directly.
 */
namespace Obverio.App.Banca.Models.Entities.Categorias;

public class Categories
{
    public int id { get; set; }
    public string nombre { get; set; }
    public string descripcion { get; set; }
    public int imagen { get; set; }
    public int bwigo { get; set; }
    public int masBeneficios { get; set; }
    public int tecnocen { get; set; }
    public int tdu { get; set; }
    public string desclub { get; set; }

    public int tipo { get; set; }

    /// <summary>
    /// Non-nullable DateTime, so it holds default(DateTime) when never assigned.
    /// </summary>
    public DateTime fechaAlta { get; set; }
    public DateTime fechaActualizacion { get; set; }
}
