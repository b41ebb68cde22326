/*
 * Result of CalculadoraServicio: projection, discount, commission, deposit and interest amounts,
 * all as doubles.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class Calculadora
{
    public double Proyeccion { get; set; }

    public double Descuento { get; set; }

    public double Comision { get; set; }

    public double Deposito { get; set; }

    public double Interes { get; set; }
}
