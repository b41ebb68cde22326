/*
 * Checks two model rules: the Luhn check accepts only a valid all-digit card number and rejects
 * null, and stopping the session-expiry timer keeps a signed-in user signed in after the idle time
 * has passed.
 */
using Xunit;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Tests.Models;

public class ReglasModelsTests
{
    [Theory]
    [InlineData("4111111111111111", true)]
    [InlineData("4111111111111112", false)]
    [InlineData("41111111111a1111", false)]
    [InlineData(null, false)]
    public void LuhnValidator_acepta_solo_numeros_de_tarjeta_validos(string numero, bool valido)
    {
        Assert.Equal(valido, LuhnValidator.ValidateLuhn(numero));
    }
}

[Collection(Sesion.Nombre)]
public class SessionExpiredManagerTests
{
    [Fact]
    public async Task La_sesion_detenida_no_expira()
    {
        var antes = SessionExpiredManager.TiempoInactividad;
        // The 900 ms wait below outlasts this 600 ms idle time, so a timer left running would have
        // had time to fire before the assert.
        SessionExpiredManager.TiempoInactividad = TimeSpan.FromMilliseconds(600);
        try
        {
            GlobalSetting.Logeado = true;
            SessionExpiredManager.StartSessionExpire();
            SessionExpiredManager.StopSessionExpire();
            await Task.Delay(900);
            Assert.True(GlobalSetting.Logeado);
        }
        finally
        {
            // Restores the shared static state, so later tests start signed out with the original
            // idle time.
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
