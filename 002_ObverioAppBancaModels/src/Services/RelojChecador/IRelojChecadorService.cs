using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.RelojChecador;

namespace Obverio.App.Banca.Models.Services.RelojChecador;

/// <summary>
/// Time clock: enrolment with a selfie, then clock-in and clock-out.
/// </summary>
public interface IRelojChecadorService
{
    Task<ResponseGeneric<RelojChecadorResponse>> PostAsync(RelojChecadorRequest request);
    Task<ResponseGeneric> RevisaEnrolamiento();
    Task<ResponseGeneric> CompletaEnrolamiento(CompletaEnrolamientoRequest request);
}
