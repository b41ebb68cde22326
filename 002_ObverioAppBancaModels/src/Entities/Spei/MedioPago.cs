namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A way to move money in or out of an account; TipoComision 1 is a fixed fee, 2 a percentage.
/// </summary>
public class MedioPago
{
    public int IdMedioPago { get; set; }
    public string Nombre { get; set; }
    public string Numero { get; set; }
    public int TipoComision { get; set; }
    public string ValorComision { get; set; }
}

public class MedioPagoAgrupado
{
    public long IdMedioPagoGroup { get; set; }
    public string NombreMedioPago { get; set; }
    public List<MedioPago> MediosPago { get; set; }
}
