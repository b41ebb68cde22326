/*
 * Paged, searchable account movements and one transaction receipt; Comprobante is a type nested in
 * ComprobanteResponse.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Movimientos;

namespace Obverio.App.Banca.Models.Services.Movimientos;

public interface IMovimientoService
{
    Task<List<Movimiento>> GetMovimientosAsync(int id, int registros, int page, string busqueda);
    Task<ComprobanteResponse.Comprobante> ComprobanteAsync(long idCuenta, long idTransaccion);
}
