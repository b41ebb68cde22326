/*
 * Plain data holders with no behaviour. OnBoardingModel groups an enrolment's parts into separate
 * nested objects, and no setter here validates, copies or converts what it is given.
 */
namespace Obverio.App.Banca.Views.Models;

/// <summary>
/// What the enrolment screens gather, passed from page to page as "OnBoardingModel".
/// </summary>
public class OnBoardingModel
{
    public long IdCliente { get; set; }
    public int PantallaOb { get; set; }
    public bool AceptoTerminosCondiciones { get; set; }
    public bool AceptoContratoServiciosFinancieros { get; set; }
    /// <summary>
    /// None of the nested objects has an initializer, so each stays null until a caller assigns
    /// one, and that must happen before any of its fields are written.
    /// </summary>
    public DatosPersonalesOnBoarding DatosPersonales { get; set; }
    public DatosDomicilioOnBoarding DatosDomicilio { get; set; }
    public DatosMembresiaOnBoarding DatosMembresia { get; set; }
    public DatosMonederoOnBoarding DatosMonedero { get; set; }
    public DocumentosOnBoarding Documentos { get; set; }
    public TerminosOnBoarding TerminosCondiciones { get; set; }
}

public class DatosPersonalesOnBoarding
{
    public string Nombre { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    /// <summary>
    /// This is not nullable, so an unset date reads as DateTime.MinValue rather than null.
    /// </summary>
    public DateTime FechaNacimiento { get; set; }
    public string Genero { get; set; }
    public string Curp { get; set; }
    public string NumIdentidicacion { get; set; }
    public string Nacionalidad { get; set; }
    /// <summary>
    /// Only IdNacionalidad can tell "unset" apart from a value; an unset IdPais reads as 0.
    /// </summary>
    public int? IdNacionalidad { get; set; }
    public int IdPais { get; set; }
    public string LugarNacimiento { get; set; }
    public string Entidad { get; set; }
    public string ActividadEconomica { get; set; }
    public string CorreoElectronico { get; set; }
    public string Telefono { get; set; }
    public string Contrasenia { get; set; }
    /// <summary>
    /// Nothing in this class compares this value with Contrasenia.
    /// </summary>
    public string ConfirmarContrasenia { get; set; }
    public string SimilitudFacial { get; set; }
}

public class DatosDomicilioOnBoarding
{
    public string Calle { get; set; }
    public string NumExterior { get; set; }
    public string NumInterior { get; set; }
    public string Colonia { get; set; }
    public string CodigoPostal { get; set; }
    public string Municipio { get; set; }
    public string Estado { get; set; }
    public string Pais { get; set; }
}

public class DatosMembresiaOnBoarding
{
    public string Folio { get; set; }
    public string Numero { get; set; }
}

public class DatosMonederoOnBoarding
{
    public string Numero { get; set; }
    public string CodigoActivacion { get; set; }
}

public class DocumentosOnBoarding
{
    /// <summary>
    /// Each image is held as raw bytes in memory and stays null until it is stored.
    /// </summary>
    public byte[] IneFrontBytes { get; set; }
    public byte[] IneBackBytes { get; set; }
    public byte[] PasaporteBytes { get; set; }
    public byte[] FormaMiggratoriaBytes { get; set; }
    public byte[] SelfieBytes { get; set; }
    public byte[] SelfieReto2 { get; set; }
    public byte[] SelfieReto3 { get; set; }
    public byte[] FirmaBytes { get; set; }
}

public class TerminosOnBoarding
{
}
