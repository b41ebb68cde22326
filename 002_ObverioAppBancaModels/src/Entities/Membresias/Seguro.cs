/*
 * Insurance entry from GetSeguros, with display order, images, link, coverages and the owning
 * membership's name and number.
 */
namespace Obverio.App.Banca.Models.Entities.Membresias;

public class Seguro
{
    public long Id { get; set; }

    public int Origen { get; set; }

    public int Orden { get; set; }
    public string Nombre { get; set; }

    public string Imagen { get; set; }

    public string Url { get; set; }

    public string ImagenTarjeta { get; set; }

    public List<SeguroCobertura> Coberturas { get; set; }

    public string NombreMembresia { get; set; }
    public string NumeroMembresia { get; set; }
}
