/*
 * Holds the client's profile data with a nested address. Direccion is a reference, so it is null
 * when the response leaves it out, and callers must check it before reading the street or postal
 * code.
 */
namespace Obverio.App.Banca.Models.Entities.Perfil;

/// <summary>
/// The client's personal data and address; FechaNacimiento is "yyyyMMdd".
/// </summary>
public class DatosPersonalesResponse
{
    public string Nombre { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    public string Email { get; set; }
    public string Movil { get; set; }
    public string Sexo { get; set; }
    public string FechaNacimiento { get; set; }
    public string Curp { get; set; }
    public string Rfc { get; set; }
    public string PaisNacimiento { get; set; }
    /// <summary>
    /// IdNacionalidad can be null, while IdPais is a plain int that reads as 0 when absent.
    /// </summary>
    public int? IdNacionalidad { get; set; }
    public int IdPais { get; set; }
    public string OcupacionActividad { get; set; }
    public string CoincidenciaFacial { get; set; }
    public Direccion Direccion { get; set; }
}

public class Direccion
{
    public string Calle { get; set; }
    public string CalleNumero { get; set; }
    /// <summary>
    /// NumeroInterior appears here but has no field in RegistroDireccionRequest.
    /// </summary>
    public string NumeroInterior { get; set; }
    public string CodigoPostal { get; set; }
    public string Colonia { get; set; }
    public string DelegacionMunicipio { get; set; }
    public string CiudadEstado { get; set; }
}
