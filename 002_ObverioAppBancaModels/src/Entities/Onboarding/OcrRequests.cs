/*
 * Pairs each identity-document image with the text read from it: both sides of the voter card, a
 * passport, a migration form, and a selfie-to-ID face comparison. Each request carries raw image
 * bytes. Only the voter-card and face requests carry a client id. Each response holds the read
 * fields as strings that the caller must parse, for example the birth date before it fills the
 * DateTime of RegistroClienteRequest.
 */
namespace Obverio.App.Banca.Models.Entities.Onboarding;

public class OcrIneFrontRequest
{
    public byte[] CredencialElectorFront { get; set; }
    /// <summary>
    /// IdCliente is an int here, while RegisterResponse returns a long, so the caller needs a
    /// narrowing cast.
    /// </summary>
    public int IdCliente { get; set; }
}

/// <summary>
/// Data read from the front of a voter card; FechaNacimiento is "dd/MM/yyyy", Sexo "H" or "M".
/// </summary>
public class OcrIneFrontResponse
{
    public string Nombre { get; set; }
    public string ApellidoPaterno { get; set; }
    public string ApellidoMaterno { get; set; }
    public string Curp { get; set; }
    public string ClaveElector { get; set; }
    public string FechaNacimiento { get; set; }
    public string Sexo { get; set; }
    public string Pais { get; set; }
    public string Calle { get; set; }
    public string Colonia { get; set; }
    public string AlcaldiaMunicipio { get; set; }
    public string Cp { get; set; }
    public string Estado { get; set; }
}

public class OcrIneBackRequest
{
    public byte[] CredencialElectorBack { get; set; }
    public int IdCliente { get; set; }
}

public class OcrIneBackResponse
{
    public string ClaveIdentificadorOcr { get; set; }
}

public class OcrPasaporteRequest
{
    /// <summary>
    /// The passport request carries only the image bytes and no client id.
    /// </summary>
    public byte[] Passport { get; set; }
}

public class OcrPasaporteResponse
{
    public string Surname { get; set; }
    public string FirstSurname { get; set; }
    public string SecondSurname { get; set; }
    /// <summary>
    /// DateBirth is a string whose format is not fixed by this type.
    /// </summary>
    public string DateBirth { get; set; }
    public string Sex { get; set; }
    public string PassportNumber { get; set; }
    public string Nationality { get; set; }
    public string Country { get; set; }
}

public class OcrFormaMigratoriaRequest
{
    public byte[] FormaMigratoria { get; set; }
}

public class OcrFormaMigratoriaResponse
{
    public string Name { get; set; }
    public string FirstSurname { get; set; }
    public string SecondSurname { get; set; }
    public string Curp { get; set; }
    public string Country { get; set; }
    public string DateBirth { get; set; }
    public string Sex { get; set; }
    public string Nue { get; set; }
}

/// <summary>
/// A selfie to compare with the face on the client's identification.
/// </summary>
public class ComparacionFacialRequest
{
    public int IdCliente { get; set; }
    public byte[] Destino { get; set; }
}

/// <summary>
/// The response inherits Error and Message. Porcentaje is text, so it must be parsed before any
/// numeric comparison.
/// </summary>
public class ComparacionFacialResponse : ResponseGeneric
{
    public string Porcentaje { get; set; }
}
