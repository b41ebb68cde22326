/*
 * Body of RedimirCuponPost: the user and the benefit to redeem.
 */
namespace Obverio.App.Banca.Models.Entities.Membresias;

public class RedimirCuponRequest
{
    public long IdUsuario { get; set; }
    public long IdBeneficio { get; set; }
}
