namespace Obverio.App.Banca.Models.Entities.PagoServicios;

/// <summary>
/// A biller (service provider) and the products it can be paid for.
/// </summary>
public class Servicio
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public int IdProveedor { get; set; }
    public List<Producto> Productos { get; set; }
}

/// <summary>
/// A payable product of a biller.
/// </summary>
public class Producto
{
    public int Id { get; set; }
    public string Nombre { get; set; }
    public decimal Monto { get; set; }
    public decimal ComisionProveedor { get; set; }
    public string IdTipoFront { get; set; }
    public string TipoReferencia { get; set; }
}

/// <summary>
/// A biller the user paid before, with the saved packages.
/// </summary>
public class ServicioRecurrente
{
    public string Servicio { get; set; }
    public string Nombre { get; set; }
    public List<Paquetes> Paquetes { get; set; }
}

public class Paquetes
{
    public int IdServicio { get; set; }
    public string Servicio { get; set; }
    public int IdProducto { get; set; }
    public string Producto { get; set; }
    public string TipoFront { get; set; }
    public string TipoReferencia { get; set; }
    public decimal ComisionProveedor { get; set; }
    public decimal MontoComision { get; set; }
    public decimal MontoCobro { get; set; }
}

public class AyudaPagoServicio
{
    public string Imagen { get; set; }
}
