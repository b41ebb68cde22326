/*
 * Home-screen payload from GetInicioAsync: client identity and phone, company, last login, savings
 * accounts, discounts, membership and two display flags.
 */
namespace Obverio.App.Banca.Models.Entities.Inicio;

public class InicioResponse
{
    public long IdCliente { get; set; }
    public string NombreCliente { get; set; }
    public string ApellidoPaternoCliente { get; set; }
    public string ApellidoMaternoCliente { get; set; }
    public string NombreCompletoCliente { get; set; }

    public string TelefonoCliente { get; set; }

    public long IdEmpresa { get; set; }

    public DateTime FechaUltimoInicioSesion { get; set; }

    /// <summary>
    /// Not initialized here, so it stays null until assigned.
    /// </summary>
    public List<CuentaAhorro> CuentasAhorro { get; set; }

    public List<Descuento> Descuentos { get; set; }

    public Membresia Membresia { get; set; }

    public bool mostrarTarjetaLabel { get; set; }

    public bool isSameDevice { get; set; }
}
