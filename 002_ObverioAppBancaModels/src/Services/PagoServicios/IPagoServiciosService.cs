/*
 * Contract for bill payment: recurring services for a savings account, the service catalog,
 * payment help per service and product, posting a payment for its receipt, and saving a frequent
 * payment.
 */
using Obverio.App.Banca.Models.Entities.PagoServicios;

namespace Obverio.App.Banca.Models.Services.PagoServicios;

/// <summary>
/// Bill payments.
/// </summary>
public interface IPagoServiciosService
{
    Task<List<ServicioRecurrente>> GetServiciosRecurrentes(int idCuentaAhorro);
    Task<List<Servicio>> GetServicios();
    Task<ComprobanteServicio> PostComprobanteServicio(PagoServicio pagoServicio);
    Task<List<AyudaPagoServicio>> GetAyudaPagoServicios(string servicio, string producto);
    Task<PagoFrecuenteResponse> PostPagoFrecuenteServicio(PagoFrecuente pagoFrecuente);
}
