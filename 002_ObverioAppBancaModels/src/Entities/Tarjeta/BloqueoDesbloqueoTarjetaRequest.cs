namespace Obverio.App.Banca.Models.Entities.Tarjeta;

/// <summary>
/// Lock or unlock of a card, confirmed with the NIP.
/// </summary>
public class BloqueoDesbloqueoTarjetaRequest
{
    public string NumeroTarjeta { get; set; }
    public string Estatus { get; set; }
    public string Nip { get; set; }
    public string SoftToken { get; set; }
    public string ValidaToken { get; set; }
}

public class BloqueoDesbloqueoTarjetaResponse : ResponseGeneric
{
}
