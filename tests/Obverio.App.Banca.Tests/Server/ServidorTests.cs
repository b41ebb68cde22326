using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Server;
using Xunit;

namespace Obverio.App.Banca.Tests.Server;

/// <summary>The gateway stand-in, started in-process on a free loopback port, with the seed customers of its data file.</summary>
public sealed class ServidorTests : IAsyncLifetime
{
    WebApplication app;
    readonly HttpClient http = new();

    public Task InitializeAsync()
    {
        app = ServidorApi.Iniciar("--urls", "http://127.0.0.1:0");
        http.BaseAddress = new Uri(app.Urls.First() + "/");
        return Task.CompletedTask;
    }

    public async Task DisposeAsync()
    {
        http.Dispose();
        await app.DisposeAsync();
    }

    async Task<HttpResponseMessage> Login(string usuario, string password, string dispositivo) =>
        await http.PostAsJsonAsync("api/v1/authenticate/login", new { Usuario = usuario, Password = password, IdDispositivo = dispositivo });

    async Task<JsonNode> Pedir(HttpMethod verbo, string ruta, string token, object cuerpo = null)
    {
        var m = new HttpRequestMessage(verbo, ruta) { Content = cuerpo == null ? null : JsonContent.Create(cuerpo) };
        m.Headers.Authorization = new("Bearer", token);
        return JsonNode.Parse(await (await http.SendAsync(m)).Content.ReadAsStringAsync());
    }

    async Task<string> Token(string usuario, string password, string dispositivo) =>
        JsonNode.Parse(await (await Login(usuario, password, dispositivo)).Content.ReadAsStringAsync())!["Result"]!["Token"]!.GetValue<string>();

    object Spei(string nip, decimal importe) => new
    {
        IdUsuario = 1001, IdCuentaOrigen = 2001, IdMedioPago = 2, Importe = importe, CuentaDestino = "646180000205577120", Concepto = "Renta",
        CodigoSeguridad = nip, CodigoBanco = "646", NombreBeneficiario = "Bruno", NumeroReferencia = "123"
    };

    [Fact]
    public async Task Una_transferencia_baja_el_saldo_y_aparece_en_los_movimientos_de_ambos()
    {
        var ana = await Token("ana.lopez@correo.mx", "Obverio2024", "disp-ana-0001");
        var saldo = (decimal)(await Pedir(HttpMethod.Get, "api/v1/cuenta/detallecuenta?idCuenta=2001", ana))!["Saldo"]!;

        var r = await Pedir(HttpMethod.Post, "api/v1/spei", ana, Spei("1234", 1000m));

        Assert.False((bool)r!["Error"]!, r.ToJsonString());
        var id = (long)r["Result"]!["IdTransaccion"]!;
        Assert.Equal(saldo - 1005m, (decimal)(await Pedir(HttpMethod.Get, "api/v1/cuenta/detallecuenta?idCuenta=2001", ana))!["Saldo"]!); // 0.5 % fee
        var movs = (await Pedir(HttpMethod.Get, "api/v1/Movimiento?id=2001&registros=20&pagina=1&busqueda=renta", ana))!.AsArray();
        Assert.Contains(movs, m => (long)m!["IdTransaccion"]! == id && (decimal)m["Monto"]! == -1000m);
        var comprobante = await Pedir(HttpMethod.Post, $"api/v1/Movimiento/comprobante?id_cuenta_ahorro=2001&id_transaccion={id}", ana);
        Assert.Equal("646180000205577120", (string)comprobante!["Beneficiario"]!["CuentaDestino"]!);

        var bruno = await Token("5598765432", "Bruno2024", "disp-bruno-0001");
        var recibidos = (await Pedir(HttpMethod.Get, "api/v1/cuenta/detallecuenta?idCuenta=2003", bruno))!;
        Assert.Equal(8250m, (decimal)recibidos["Saldo"]!);
        Assert.Contains(recibidos["Movimientos"]!.AsArray(), m => (string)m!["Concepto"]! == "SPEI recibido - Renta");
    }

    [Fact]
    public async Task Rechaza_contrasena_nip_y_sesion_incorrectos()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await Login("ana.lopez@correo.mx", "otra", "disp-ana-0001")).StatusCode);
        var sinSesion = await http.GetAsync("api/v1/cuenta/detallecuenta?idCuenta=2001");
        Assert.Equal(HttpStatusCode.Unauthorized, sinSesion.StatusCode);
        Assert.Contains("Obverio.ApiGateway", await sinSesion.Content.ReadAsStringAsync());

        var ana = await Token("ana.lopez@correo.mx", "Obverio2024", "disp-ana-0001");
        Assert.True((bool)(await Pedir(HttpMethod.Post, "api/v1/codigoseguridad/verificarnip?nip=0000", ana))!["Error"]!);
        var r = await Pedir(HttpMethod.Post, "api/v1/spei", ana, Spei("9999", 100m));
        Assert.True((bool)r!["Error"]!);
        Assert.Equal(18500.75m, (decimal)(await Pedir(HttpMethod.Get, "api/v1/cuenta/detallecuenta?idCuenta=2001", ana))!["Saldo"]!);
    }
}
