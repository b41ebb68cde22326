// Stand-in for the bank's API gateway ("Obverio.ApiGateway", the DefaultEndpoint of the app's services): a small working
// replacement, an ASP.NET Core minimal API over in-memory state seeded from datos.json. The codes it "sends" by SMS or
// e-mail are written to its log. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server;

public static class ServidorApi
{
    public static void Main(string[] args) => Iniciar(args).WaitForShutdown();

    /// <summary>Builds and starts a server with its own state; args as on the command line ("--urls", "http://127.0.0.1:0").
    /// The bound address is in Urls; the state (with the messages it sent) is the Estado service.</summary>
    public static WebApplication Iniciar(params string[] args)
    {
        var b = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        if (string.IsNullOrEmpty(b.Configuration["urls"])) b.WebHost.UseUrls("http://127.0.0.1:5080");
        b.Logging.AddFilter("Microsoft", LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        b.Services.AddSingleton(sp => new Estado(Path.Combine(AppContext.BaseDirectory, "datos.json"), sp.GetRequiredService<ILoggerFactory>().CreateLogger("Obverio.ApiGateway")));
        var app = b.Build();
        // Some callers join the endpoint and the path with a doubled "/".
        app.Use((h, next) => { h.Request.Path = new PathString(Regex.Replace(h.Request.Path.Value ?? "", "/{2,}", "/")); return next(h); });
        app.UseRouting();
        new Rutas(app, app.Services.GetRequiredService<Estado>()).Todas();
        app.Start();
        return app;
    }
}

/// <summary>The endpoints; each handler runs under the state's lock and returns the body (or an IResult).</summary>
public sealed partial class Rutas(WebApplication app, Estado e)
{
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    const int Libre = 0, Token = 1, OtroDispositivo = 2;

    public void Todas()
    {
        Acceso();
        Cuentas();
        Beneficios();
        Credito();
    }

    static object Ok(object result = null, string mensaje = "") => new { Error = false, Message = mensaje, Result = result };

    void M(string verbo, string ruta, int acceso, Func<Peticion, object> f) =>
        app.MapMethods(ruta, [verbo], async (HttpContext h) =>
        {
            var cuerpo = await new StreamReader(h.Request.Body).ReadToEndAsync();
            object r;
            int st = 200;
            try
            {
                var x = new Peticion(h, e, cuerpo);
                // The answer is written out under the lock too: it may be a live view of the state.
                lock (e.Candado) { x.Autenticar(acceso); r = f(x); if (r is not IResult) r = JsonSerializer.Serialize(r, Json); }
            }
            catch (Falla ex) { st = ex.Estado; r = new { Error = true, Message = st == 200 ? ex.Message : "[Obverio.ApiGateway] " + ex.Message }; }
            catch (JsonException) { st = 400; r = new { Error = true, Message = "[Obverio.ApiGateway] La solicitud no tiene un formato válido." }; }
            catch (Exception ex)
            {
                app.Logger.LogError(ex, "{Ruta}", ruta);
                st = 500; r = new { Error = true, Message = "[Obverio.ApiGateway] Error interno: " + ex.Message };
            }
            if (r is IResult ir) return ir;
            var n = JsonNode.Parse(r as string ?? JsonSerializer.Serialize(r, Json));
            Estado.Publicar(n, $"{h.Request.Scheme}://{h.Request.Host}");
            return Results.Text(n?.ToJsonString(Json) ?? "null", "application/json", null, st);
        });
}

public sealed class Peticion(HttpContext h, Estado e, string cuerpo)
{
    public readonly HttpContext H = h;
    public readonly Estado E = e;
    public readonly JsonNode B = string.IsNullOrWhiteSpace(cuerpo) ? new JsonObject() : JsonNode.Parse(cuerpo, Estado.Opc);
    public Sesion S;
    public JsonObject C;
    public string Q(string k) => H.Request.Query[k].ToString();
    public long QL(string k) => (long)J.Num(Q(k));
    public decimal QD(string k) => J.Num(Q(k));
    public long P(string k) => (long)J.Num(H.GetRouteValue(k)?.ToString());
    public long Id => C.L("IdCliente");

    /// <summary>Finds the Bearer session; required unless Libre; only the device bound to the customer may act,
    /// except where the app asks whether it is still the same device.</summary>
    public void Autenticar(int acceso)
    {
        var a = H.Request.Headers.Authorization.ToString();
        var t = a.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? a[7..].Trim() : "";
        if (E.Sesiones.TryGetValue(t, out var s) && s.Expira > DateTime.Now) (S, C) = (s, E.Cliente(s.IdCliente));
        if (acceso == 0) return;
        if (S == null) throw new Falla(t == "" ? "Se requiere iniciar sesión." : "La sesión no es válida o ha expirado.", 401);
        if (acceso == 1 && S.Dispositivo != C.S("Dispositivo")) throw new Falla("La sesión es de un dispositivo no autorizado.", 401);
    }

    public void Propio(long id)
    {
        if (id != Id) throw new Falla("Acceso denegado a los datos de otro cliente.", 403);
    }
    public JsonObject Cuenta(long id) => C.Por("Cuentas", "IdCuentaAhorro", id) ?? throw new Falla("La cuenta no existe.", 404);
    public byte[] Bytes(string k)
    {
        try { return Convert.FromBase64String(B.S(k) ?? ""); }
        catch (FormatException) { throw new Falla("La imagen no es válida.", 400); }
    }
}
