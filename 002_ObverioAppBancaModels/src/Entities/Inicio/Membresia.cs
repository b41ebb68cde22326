/*
 * Membership attached to the home response, with its number, image and assistance contact. Each
 * boolean marks whether one section applies to it: special benefits, assistance, insurance, loans,
 * work, discounts or card.
 */
namespace Obverio.App.Banca.Models.Entities.Inicio;

public class Membresia
{
    public long Id { get; set; }

    public string Numero { get; set; }

    public string Nombre { get; set; }

    public string Imagen { get; set; }

    public string NumeroAsistenciaWhatsapp { get; set; }

    public bool BeneficiosEspeciales { get; set; }

    public bool Asistencias { get; set; }

    public bool Seguros { get; set; }

    public bool Prestamos { get; set; }

    public bool Trabajo { get; set; }

    public bool RedDescuentos { get; set; }

    public bool Tarjeta { get; set; }
}
