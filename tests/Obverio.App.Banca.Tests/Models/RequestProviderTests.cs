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
            listener.Stop();
            return (ctx.Request.Headers["Authorization"], cuerpo);
        });
        return (url, recibido);
    }

    [Fact]
    public async Task Envia_token_Bearer_y_cuerpo_JSON_y_lee_la_respuesta()
    {
        var (url, recibido) = Servidor(HttpStatusCode.OK, "{\"error\":false,\"message\":\"ok\",\"result\":{\"idTransaccion\":77}}");

        var respuesta = await new RequestProvider().PostAsync<ResponseGeneric<SpeiResponse>>(url + "api/v1/spei", new SpeiRequest { Importe = 12.5m }, "tk1", "");

        Assert.Equal(77, respuesta.Result.IdTransaccion);
        var (autorizacion, cuerpo) = await recibido;
        Assert.Equal("Bearer tk1", autorizacion);
        Assert.Contains("\"Importe\":12.5", cuerpo);
    }

    [Fact]
    public async Task Post_sin_cuerpo_manda_el_token_como_encabezado()
    {
        var (url, recibido) = Servidor(HttpStatusCode.OK, "{\"error\":true,\"message\":\"NIP incorrecto\"}");

        var respuesta = await new RequestProvider().PostAsync<ResponseGeneric>(url + "api/v1/codigoseguridad/verificarnip?nip=1", "tk2");

        Assert.True(respuesta.Error);
        Assert.Equal("NIP incorrecto", respuesta.Message);
        var (autorizacion, cuerpo) = await recibido;
        Assert.Equal("Bearer tk2", autorizacion);
        Assert.Equal("", cuerpo);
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
        Assert.True(ex.Message.IndexOf("Obverio.ApiGateway") > 0);
    }
}
