namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// An account movement; a negative Monto is a charge.
/// </summary>
public class Movimiento
{
    public long IdTransaccion { get; set; }
    public DateTime FechaAlta { get; set; }
    public string Concepto { get; set; }
    public string Estatus { get; set; }
    public int IdEstatus { get; set; }
    public decimal Monto { get; set; }
    public string ClaveRastreo { get; set; }
    public string Establecimiento { get; set; }
}
