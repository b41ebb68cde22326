using Xunit;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Tests.Models;

public class ReglasModelsTests
{
    [Theory]
    [InlineData("4111111111111111", true)]
    [InlineData("5555555555554444", true)]
    [InlineData("4111111111111112", false)]
    [InlineData("41111111111a1111", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void LuhnValidator_acepta_solo_numeros_de_tarjeta_validos(string numero, bool valido)
    {
        Assert.Equal(valido, LuhnValidator.ValidateLuhn(numero));
    }

    [Theory]
    [InlineData("ABC", "ÌABC!Î")]
    [InlineData("123456", "Í,BXLÎ")]
    [InlineData("12345", "Í,BÈ5VÎ")]
    public void Folio_del_cupon_se_codifica_en_Code128_para_la_fuente(string folio, string codificado)
    {
        Assert.Equal(codificado, new UltimoFolio { Folio_actual = folio }.barCode);
    }
}

[Collection(Sesion.Nombre)]
public class SessionExpiredManagerTests
{
    [Fact]
    public async Task La_sesion_expira_tras_la_inactividad_y_cada_toque_la_extiende()
    {
        var antes = SessionExpiredManager.TiempoInactividad;
        SessionExpiredManager.TiempoInactividad = TimeSpan.FromMilliseconds(600);
        try
        {
            GlobalSetting.Logeado = true;
            SessionExpiredManager.StartSessionExpire();
            await Task.Delay(350);
            SessionExpiredManager.RestartSessionExpire();
            await Task.Delay(400);
            Assert.True(GlobalSetting.Logeado);
            await Task.Delay(600);
            Assert.False(GlobalSetting.Logeado);

            GlobalSetting.Logeado = true;
            SessionExpiredManager.StartSessionExpire();
            SessionExpiredManager.StopSessionExpire();
            await Task.Delay(900);
            Assert.True(GlobalSetting.Logeado);
        }
        finally
        {
            SessionExpiredManager.StopSessionExpire();
            GlobalSetting.Logeado = false;
            SessionExpiredManager.TiempoInactividad = antes;
        }
    }
}

/// <summary>The session timer and GlobalSetting.Logeado are process-wide: this test runs alone.</summary>
[CollectionDefinition(Nombre, DisableParallelization = true)]
public class Sesion
{
    public const string Nombre = "Sesión";
}
