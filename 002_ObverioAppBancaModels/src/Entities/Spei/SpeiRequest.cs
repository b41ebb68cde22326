namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// An interbank (SPEI) transfer from one of the user's accounts.
/// </summary>
public class SpeiRequest
{
    public long IdUsuario { get; set; }
    public long IdCuentaOrigen { get; set; }
    public int IdMedioPago { get; set; }
    public decimal Importe { get; set; }
    public string CuentaDestino { get; set; }
    public string CodigoBanco { get; set; }
    public string Concepto { get; set; }
    public string NumeroReferencia { get; set; }
    public string CodigoSeguridad { get; set; }
    public string OtpToken { get; set; }
    public string NombreBeneficiario { get; set; }
    public string RfcBeneficiario { get; set; }
    public string EmailBeneficiario { get; set; }
    public bool GuardarCuentaDestino { get; set; }
}

public class SpeiResponse
{
    public long IdTransaccion { get; set; }
}

/// <summary>
/// Authorization of a charge by its code, read from a QR (Tipo 0) or a push notification (Tipo 1).
/// </summary>
public class SpeiQrRequest
{
    public string Codigo { get; set; }
    public int IdUser { get; set; }
    public int Tipo { get; set; }
    public string Latitud { get; set; }
    public string Longitud { get; set; }
    public string DeviceIp { get; set; }
}

public class SpeiPushRequest : SpeiQrRequest
{
}
