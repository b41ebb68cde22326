namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// The published app version and the switches of the send, receive and bill-payment functions.
/// </summary>
public class VersionAppResponse
{
    public string AppVersion { get; set; }
    public FuncionHabilitada enviar { get; set; }
    public FuncionHabilitada recibir { get; set; }
    public FuncionHabilitada pagoServicio { get; set; }
}

/// <summary>
/// Whether a function is on; mensaje is shown when it is off.
/// </summary>
public class FuncionHabilitada
{
    public bool habilitado { get; set; }
    public string mensaje { get; set; }
}
