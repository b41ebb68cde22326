using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Obverio.App.Banca.Views.Services.Network;

public class NetworkService : INetworkService
{
    /// <summary>
    /// The device's IPv4 address on its first active network interface other than loopback, or
    /// "0.0.0.0" when it has none.
    /// </summary>
    public string GetIpAddress()
    {
        var address = NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);

        return address?.ToString() ?? "0.0.0.0";
    }
}
