namespace Obverio.App.Banca.Models.Helpers;

/// <summary>
/// Id of this installation, made once and kept in Preferences under the key SettingsService.DeviceId reads.
/// </summary>
public class GetDeviceInfo
{
    public string GetDeviceId()
    {
        var id = Preferences.Get("DeviceId", "");
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString();
            Preferences.Set("DeviceId", id);
        }
        return id;
    }
}
