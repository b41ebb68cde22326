/*
 * Contract for registering a client, an address, a document and a membership; only RegistroCliente
 * wraps its result in a typed ResponseGeneric.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;

namespace Obverio.App.Banca.Models.Services.Onboarding;

public interface IRegistroService
{
    Task<ResponseGeneric<RegistroClienteResponse>> RegistroCliente(RegistroClienteRequest request);
    Task<RegistroDireccionResponse> RegistroDireccion(RegistroDireccionRequest request);
    Task<RegistroDocumentoResponse> RegistroDocumento(RegistroDocumentoRequest request);
    Task<ResponseGeneric> RegistroMembresia(RegistroMembresiaRequest request);
}
