namespace Obverio.App.Banca.Models.Entities.RelojChecador;

/// <summary>
/// A clock-in (OperacionChecador "1") or clock-out ("2") with a selfie and the place.
/// </summary>
public class RelojChecadorRequest
{
    public byte[] Selfie { get; set; }
    public long EmpresaId { get; set; }
    public string Dispositivo { get; set; }
    public string App { get; set; }
    public string Latitud { get; set; }
    public string Longitud { get; set; }
    public string Ubicacion { get; set; }
    public string SistemaOperativo { get; set; }
    public string OperacionChecador { get; set; }
}

public class RelojChecadorResponse
{
    public string Horas { get; set; }
}

/// <summary>
/// The reference selfie that enrols the user in the time clock.
/// </summary>
public class CompletaEnrolamientoRequest
{
    public long IdUser { get; set; }
    public byte[] Selfie { get; set; }
    public string IdDispositivo { get; set; }
}
