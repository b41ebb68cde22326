/*
 * Contract for transfers, payment methods (per savings account, per company savings product, and
 * grouped), and the QR, push and Dapp requests. SpeiQr and SpeiPush return a plain
 * ResponseGeneric, while SpeiDapp returns SpeiDappResponse.
 */
using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Models.Services.Spei;

/// <summary>
/// Transfers, payment methods, QR/push charge authorization and cash withdrawal.
/// </summary>
public interface ISpeiService
{
    Task<ResponseGeneric<SpeiResponse>> PostAsync(SpeiRequest request);
    Task<List<MedioPago>> RecibirGetAsync(long idCuentaAhorro);
    Task<List<MedioPago>> MediosPago(long idProductoAhorroEmpresa);
    Task<List<MedioPagoAgrupado>> GetMedioPagoAgrupado(long idProductoAhorroEmpresa);
    Task<ResponseGeneric> SpeiQr(SpeiQrRequest request);
    Task<ResponseGeneric> SpeiPush(SpeiPushRequest request);
    Task<SpeiDappResponse> SpeiDapp(SpeiDappRequest request);
}
