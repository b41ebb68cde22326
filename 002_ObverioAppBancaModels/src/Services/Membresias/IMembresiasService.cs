/*
 * Membership content by membership id: insurance, assistance and special benefits, plus coupon
 * redemption, whose result comes wrapped in ResponseGeneric.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Membresias;

namespace Obverio.App.Banca.Models.Services.Membresias;

public interface IMembresiasService
{
    Task<List<Seguro>> GetSeguros(long idMembresia);
    Task<List<Asistencia>> GetAsistencias(long idMembresia);
    Task<ListBeneficios> GetBeneficiosEspeciales(long idMembresia);
    Task<ResponseGeneric<RedimirCuponResponse>> RedimirCuponPost(long idMembresia, RedimirCuponRequest request);
}
