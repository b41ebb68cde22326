/*
 * Returns the device's IPv4 address as text.
 */
namespace Obverio.App.Banca.Views.Services.Network;

public interface INetworkService
{
    string GetIpAddress();
}
