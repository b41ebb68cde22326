/*
 * Holds one savings account and the data its card needs on screen. Only the balance and the four
 * lock-display members raise change events, through ObservableObject.SetProperty. A bound card
 * view therefore refreshes when the balance or the lock display changes. The other members are
 * plain properties that are read once when the view binds.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Obverio.App.Banca.Models.Entities.Types;

namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A savings account with its card. The Estatus/Bloquo/Mostrar/Switch members are set by the
/// app for display; they and the balance notify the card shown, which follows a lock or a reload.
/// </summary>
public class CuentaAhorro : ObservableObject
{
    /// <summary>
    /// These backing fields exist only for the members that notify; every other member is an
    /// auto-property.
    /// </summary>
    private decimal _saldoAhorro;
    private string _estatusTarjetaBloqueo;
    private string _bloquoImageTarjeta;
    private bool _mostrarTarjetaBloqueoLabel;
    private bool _switchTarjetaBloqueo;

    public int IdCuentaAhorro { get; set; }
    public long IdCliente { get; set; }
    public long IdProductoAhorroEmpresa { get; set; }
    public string NoCuenta { get; set; }
    public string NoCuentaOculto { get; set; }
    public string NoCuenta4D { get; set; }
    public string NombreCliente { get; set; }
    /// <summary>
    /// SetProperty raises PropertyChanged only when the new value differs, so assigning the same
    /// balance again does not refresh anything.
    /// </summary>
    public decimal SaldoAhorro { get => _saldoAhorro; set => SetProperty(ref _saldoAhorro, value); }
    public string TipoAhorro { get; set; }
    /// <summary>
    /// EstatusTarjeta is a plain int that raises no event, so changing it does not update a binding
    /// by itself. The text, image, label and switch members below must be set as well.
    /// </summary>
    public int EstatusTarjeta { get; set; }
    public string EstatusTarjetaBloqueo { get => _estatusTarjetaBloqueo; set => SetProperty(ref _estatusTarjetaBloqueo, value); }
    public string BloquoImageTarjeta { get => _bloquoImageTarjeta; set => SetProperty(ref _bloquoImageTarjeta, value); }
    public bool MostrarTarjetaBloqueoLabel { get => _mostrarTarjetaBloqueoLabel; set => SetProperty(ref _mostrarTarjetaBloqueoLabel, value); }
    public bool SwitchTarjetaBloqueo { get => _switchTarjetaBloqueo; set => SetProperty(ref _switchTarjetaBloqueo, value); }
    public DateTime FechaActualizacion { get; set; }
    public string Etiqueta { get; set; }
    public string Imagen { get; set; }
    public string Logo { get; set; }
    /// <summary>
    /// These are MAUI Color values that the view applies directly to the card's background, text
    /// and band.
    /// </summary>
    public Color FondoColor { get; set; }
    public Color TextoColor { get; set; }
    public Color FontoPlecaColor { get; set; }
    public Color TextoPlecaColor { get; set; }
    public ProveedorTarjeta Proveedor { get; set; }
}
