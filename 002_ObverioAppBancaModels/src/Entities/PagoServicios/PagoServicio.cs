/*
 * Describes bill payments. PagoServicio is one payment being entered, identified by its account
 * number. PagoFrecuente stores a recurring payment by account id and adds a provider-fee amount.
 * PagoFrecuenteResponse returns only the Error and Message envelope. ComprobanteServicio is the
 * receipt, which carries its own lower-case error and message. Only MontoCobro raises change
 * events, so a label bound to it follows the amount as the user types.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Obverio.App.Banca.Models.Entities.PagoServicios;

/// <summary>
/// A bill payment from the account CuentaAhorro (its number). The amount notifies the label that shows it as it is typed.
/// </summary>
public class PagoServicio : ObservableObject
{
    /// <summary>
    /// This is the only backing field; every other member is an auto-property.
    /// </summary>
    private decimal _montoCobro;

    public long IdCliente { get; set; }
    /// <summary>
    /// The account is given here by its number as a string, while PagoFrecuente uses the int
    /// IdCuentaAhorro.
    /// </summary>
    public string CuentaAhorro { get; set; }
    public int IdServicio { get; set; }
    public string Servicio { get; set; }
    public int IdProducto { get; set; }
    public string Producto { get; set; }
    public string TipoFront { get; set; }
    public string TipoReferencia { get; set; }
    public string Referencia { get; set; }
    public string Telefono { get; set; }
    public string Concepto { get; set; }
    public string CodigoSeguridad { get; set; }
    /// <summary>
    /// ComisionProveedor and MontoComision are separate decimals, and nothing in this type computes
    /// one from the other.
    /// </summary>
    public decimal ComisionProveedor { get; set; }
    public decimal MontoComision { get; set; }
    /// <summary>
    /// SetProperty raises PropertyChanged only when the value changes. Edits to the other members
    /// leave bindings as they are.
    /// </summary>
    public decimal MontoCobro { get => _montoCobro; set => SetProperty(ref _montoCobro, value); }
}

/// <summary>
/// A payment saved as recurring.
/// </summary>
public class PagoFrecuente
{
    public long IdCliente { get; set; }
    public int IdCuentaAhorro { get; set; }
    public int IdServicio { get; set; }
    public string Servicio { get; set; }
    public int IdProducto { get; set; }
    public string Producto { get; set; }
    public string TipoFront { get; set; }
    public string TipoReferencia { get; set; }
    public string Referencia { get; set; }
    public string Telefono { get; set; }
    public string CodigoSeguridad { get; set; }
    public decimal MontoCobro { get; set; }
    public decimal MontoComision { get; set; }
    public decimal ComisionProveedor { get; set; }
    /// <summary>
    /// MontoComisionProveedor exists only on the recurring payment.
    /// </summary>
    public decimal MontoComisionProveedor { get; set; }
}

/// <summary>
/// This class adds nothing to ResponseGeneric, so a caller reads success only from Error and
/// Message.
/// </summary>
public class PagoFrecuenteResponse : ResponseGeneric
{
}

/// <summary>
/// Receipt of a bill payment.
/// </summary>
public class ComprobanteServicio
{
    /// <summary>
    /// The receipt does not inherit ResponseGeneric; its own lower-case error and message carry the
    /// outcome.
    /// </summary>
    public bool error { get; set; }
    public string message { get; set; }
    public DateTime Fecha { get; set; }
    public string Servicio { get; set; }
    public string Producto { get; set; }
    public string Concepto { get; set; }
    public string ClaveRastreo { get; set; }
    public string Referencia { get; set; }
    public string Folio { get; set; }
    public string Telefono { get; set; }
    public decimal MontoTotal { get; set; }
}
