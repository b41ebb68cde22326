namespace Obverio.App.Banca.Models.Entities.Onboarding;

/// <summary>
/// Start (or resume) of an enrolment: OnBoardingType "NuevoRegistro" (e-mail and phone),
/// "Membresia" (membership number and folio) or "Monedero" (wallet card and activation code).
/// </summary>
public class RegisterRequest
{
    public string Email { get; set; }
    public string Telefono { get; set; }
    public string Membresia { get; set; }
    public string Codigo { get; set; }
    public string Tipo { get; set; }
    public string OnBoardingType { get; set; }
    public string Latitud { get; set; }
    public string Longitud { get; set; }
    public string IdDispositivo { get; set; }
}

/// <summary>
/// The client being enrolled and the enrolment screen to continue at (0 = new).
/// </summary>
public class RegisterResponse
{
    public long IdCliente { get; set; }
    public int PantallaOb { get; set; }
}
