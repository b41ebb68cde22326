/*
 * Contract for the enrolment calls: registration, OCR of the Ine front and back, the migration
 * form and the passport, face comparison, phone and e-mail codes, and a client data lookup by id.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Entities.Perfil;

namespace Obverio.App.Banca.Models.Services.Onboarding;

/// <summary>
/// Enrolment: registration, document OCR, face match and the phone/e-mail codes.
/// </summary>
public interface IOnBoardingService
{
    Task<ResponseGenericOb<RegisterResponse>> NuevoRegistro(RegisterRequest request);
    Task<OcrIneFrontResponse> OcrIneFront(OcrIneFrontRequest request);
    Task<OcrIneBackResponse> OcrIneBack(OcrIneBackRequest request);
    Task<OcrFormaMigratoriaResponse> OcrFormaMigratoria(OcrFormaMigratoriaRequest request);
    Task<ComparacionFacialResponse> ComparacionFacial(ComparacionFacialRequest request);
    /// <summary>
    /// The phone code takes the client id as well as the number, while the e-mail code takes only
    /// the address.
    /// </summary>
    Task<ResponseGeneric> EnviaCodigoCelular(string telefono, long idCliente);
    Task<ResponseGeneric> EnviarCodigoEmail(string email);
    Task<ResponseGeneric> ValidaCodigoCelular(string telefono, string codigo);
    Task<OcrPasaporteResponse> OcrPasaporte(OcrPasaporteRequest request);
    Task<DatosPersonalesResponse> InfoCliente(long idCliente);
}
