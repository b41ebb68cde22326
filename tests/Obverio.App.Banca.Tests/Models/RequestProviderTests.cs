/*
 * Starts a one-shot HTTP listener on loopback with a chosen status and body, then checks that
 * RequestProvider.GetAsync turns a non-success answer into HttpRequestExceptionEx with that status
 * and the gateway's message, whether the body is JSON with a message field or plain text.
 */
using Xunit;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Services.RequestProvider;

namespace Obverio.App.Banca.Tests.Models;

public class RequestProviderTests
{
    /// <summary>Answers one request on a loopback port with the given status and body; returns the URL and what was received.</summary>
    static (string url, Task<(string autorizacion, string cuerpo)> recibido) Servidor(HttpStatusCode estatus, string respuesta)
    {
        // Binding to port 0 lets the OS pick a free port, which is then released so HttpListener
        // can take it, since its prefix needs a concrete port.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        var url = $"http://127.0.0.1:{puerto}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        var recibido = Task.Run(async () =>
        {
            var ctx = await listener.GetContextAsync();
            var cuerpo = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
            ctx.Response.StatusCode = (int)estatus;
            var bytes = Encoding.UTF8.GetBytes(respuesta);
            await ctx.Response.OutputStream.WriteAsync(bytes);
            ctx.Response.Close();
            // Stopping here means each Servidor call serves exactly one request.
            listener.Stop();
            return (ctx.Request.Headers["Authorization"], cuerpo);
        });
        return (url, recibido);
    }

    [Theory]
    [InlineData("{\"error\":true,\"message\":\"[Obverio.ApiGateway] Servicio no disponible\"}", "[Obverio.ApiGateway] Servicio no disponible")]
    [InlineData("Error en Obverio.ApiGateway: servicio no disponible", "Error en Obverio.ApiGateway: servicio no disponible")]
    public async Task Respuesta_sin_exito_lanza_HttpRequestExceptionEx_con_el_mensaje_del_gateway(string respuesta, string mensaje)
    {
        var (url, _) = Servidor(HttpStatusCode.BadGateway, respuesta);

        var ex = await Assert.ThrowsAsync<HttpRequestExceptionEx>(() => new RequestProvider().GetAsync<List<Movimiento>>(url + "api/v1/Movimiento?id=1", "tk"));

        Assert.Equal(HttpStatusCode.BadGateway, ex.HttpCode);
        Assert.Equal(mensaje, ex.Message);
        // IndexOf > 0 requires the gateway name after the start of the message, true in both
        // cases: after "[" in the JSON case and after "Error en " in plain text.
        Assert.True(ex.Message.IndexOf("Obverio.ApiGateway") > 0);
    }
}
