using Obverio.App.Banca.Models.Entities.Types;

namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A savings account with its card. The Estatus/Bloquo/Mostrar/Switch members are set by the
/// app for display.
/// </summary>
public class CuentaAhorro
{
    public int IdCuentaAhorro { get; set; }
    public long IdCliente { get; set; }
    public long IdProductoAhorroEmpresa { get; set; }
    public string NoCuenta { get; set; }
    public string NoCuentaOculto { get; set; }
    public string NoCuenta4D { get; set; }
    public string NombreCliente { get; set; }
    public decimal SaldoAhorro { get; set; }
    public string TipoAhorro { get; set; }
    public int EstatusTarjeta { get; set; }
    public string EstatusTarjetaBloqueo { get; set; }
    public string BloquoImageTarjeta { get; set; }
    public bool MostrarTarjetaBloqueoLabel { get; set; }
    public bool SwitchTarjetaBloqueo { get; set; }
    public DateTime FechaActualizacion { get; set; }
    public string Etiqueta { get; set; }
    public string Imagen { get; set; }
    public string Logo { get; set; }
    public Color FondoColor { get; set; }
    public Color TextoColor { get; set; }
    public Color FontoPlecaColor { get; set; }
    public Color TextoPlecaColor { get; set; }
    public ProveedorTarjeta Proveedor { get; set; }
}
