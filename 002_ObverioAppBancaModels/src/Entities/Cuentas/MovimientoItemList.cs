namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// A movement as the movement lists show it.
/// </summary>
public class MovimientoItemList
{
    public long IdTransaccion { get; init; }
    public string Nombre { get; init; }
    public string Fecha { get; init; }
    public string Mes { get; init; }
    public string Monto { get; init; }
    public Color MontoColor { get; init; }
    public string Estatus { get; init; }
    public string Icono { get; init; }
    public Color ColorIcono { get; init; }
    public string ImagenEstablecimiento { get; init; }
    public string ClaveRastreo { get; init; }
}

/// <summary>
/// The movements of one month.
/// </summary>
public class MovimientoGroup : List<MovimientoItemList>
{
}
