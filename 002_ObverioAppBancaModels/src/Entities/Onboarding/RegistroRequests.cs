/*
 * Defines the enrolment payloads: the client record, the address, one document image and a
 * membership sign-up. Each step sends its own request. The response classes have no members, so a
 * caller learns whether a step succeeded only from the envelope around them.
 */
namespace Obverio.App.Banca.Models.Entities.Onboarding;

/// <summary>
/// The client's enrolment record, sent at each enrolment step with the screen left pending.
/// </summary>
public class RegistroClienteRequest
{
    public long IdCliente { get; set; }
    /// <summary>
    /// This flag is an int rather than a bool, so the service expects a number.
    /// </summary>
    public int OnboardingCompleto { get; set; }
    public int OnboardingPantallaPendiente { get; set; }
    public int SinPassword { get; set; }
    public string Nombre { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    public string Curp { get; set; }
    public string Email { get; set; }
    public string Sexo { get; set; }
    /// <summary>
    /// A DateTime that is never set is sent as DateTime.MinValue, not as null.
    /// </summary>
    public DateTime FechaNacimiento { get; set; }
    public string EntidadNacimiento { get; set; }
    public string PaisNacimiento { get; set; }
    public string Nacionalidad { get; set; }
    /// <summary>
    /// idNacionalidad can be null, but idPais is a long and is sent as 0 when it is unset.
    /// </summary>
    public int? idNacionalidad { get; set; }
    public long idPais { get; set; }
    public string Rfc { get; set; }
    public string Actividad { get; set; }
    public string CoincidenciaFacial { get; set; }
    /// <summary>
    /// The password and its confirmation are both sent, so the service receives the two values.
    /// </summary>
    public string Password { get; set; }
    public string PasswordConfirm { get; set; }
    public string IdDispositivo { get; set; }
    public string DeviceModel { get; set; }
}

/// <summary>
/// Deserializing this empty class gives an object with nothing in it, whatever the body holds.
/// </summary>
public class RegistroClienteResponse
{
}

public class RegistroDireccionRequest
{
    public long IdCliente { get; set; }
    public string Calle { get; set; }
    public string CalleNumero { get; set; }
    public string Colonia { get; set; }
    public string CodigoPostal { get; set; }
    public string DelegacionMunicipio { get; set; }
    public string CiudadEstado { get; set; }
    public string TipoVivienda { get; set; }
}

public class RegistroDireccionResponse
{
}

/// <summary>
/// A document image: TipoDocumento 1 front of the identification, 2 its back, 3-5 selfies,
/// 6 signature.
/// </summary>
public class RegistroDocumentoRequest
{
    public long IdCliente { get; set; }
    public byte[] Documento { get; set; }
    /// <summary>
    /// The document code is text, so type 1 is sent as "1".
    /// </summary>
    public string TipoDocumento { get; set; }
}

public class RegistroDocumentoResponse
{
}

public class RegistroMembresiaRequest
{
    public long IdCliente { get; set; }
    public string Nombre { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    public DateTime FechaNacimiento { get; set; }
    public string Genero { get; set; }
    public string Email { get; set; }
    public string Telefono { get; set; }
    public string Calle { get; set; }
    public string NumeroExterior { get; set; }
    public string DelegacionMunicipio { get; set; }
    public string CiudadEstado { get; set; }
    /// <summary>
    /// The membership request carries its own two password fields instead of Password and
    /// PasswordConfirm.
    /// </summary>
    public string PasswordUno { get; set; }
    public string PasswordDos { get; set; }
    public string IdAppTienda { get; set; }
    public string VersionApp { get; set; }
}
