using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Views.Models;

/// <summary>
/// Which receipt ComprobantePage shows: the account and the movement, as "Comprobante".
/// </summary>
public class ComprobanteModel
{
    public long IdCuenta { get; set; }
    public long IdTransaccion { get; set; }
    public CuentaAhorro CuentaAhorro { get; set; }
    public bool EsTransferencia { get; set; }
}
