/*
 * Coupon redemption result, wrapped in ResponseGeneric, with folio, benefit, client, end date and
 * a last-folio flag.
 */
namespace Obverio.App.Banca.Models.Entities.Membresias;

public class RedimirCuponResponse
{
    public bool Error { get; set; }

    public string Folio { get; set; }

    public int IdBeneficio { get; set; }

    public long IdCliente { get; set; }

    public bool UltimoFolio { get; set; }

    public string FechaFin { get; set; }
}
