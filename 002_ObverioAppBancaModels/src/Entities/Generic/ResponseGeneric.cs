namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// The gateway's answer envelope: Error tells whether the operation failed, Message says why.
/// </summary>
public class ResponseGeneric
{
    public ResponseGeneric()
    {
    }

    public ResponseGeneric(bool error, string message)
    {
        Error = error;
        Message = message;
    }

    public bool Error { get; set; }
    public string Message { get; set; }
}

/// <summary>
/// The envelope with the operation's result.
/// </summary>
public class ResponseGeneric<T> : ResponseGeneric
{
    public ResponseGeneric()
    {
    }

    public ResponseGeneric(bool error, string message) : base(error, message)
    {
    }

    public T Result { get; set; }
}

/// <summary>
/// Onboarding envelope; on the "card already assigned" error it names the client and screen to
/// resume.
/// </summary>
public class ResponseGenericOb<T> : ResponseGeneric<T>
{
    public ResponseGenericOb()
    {
    }

    public ResponseGenericOb(bool error, string message, long idClienteMonedero, int pantallaObMonedero) : base(error, message)
    {
        IdClienteMonedero = idClienteMonedero;
        PantallaObMonedero = pantallaObMonedero;
    }

    public long IdClienteMonedero { get; set; }
    public int PantallaObMonedero { get; set; }
}
