// Stands in for the phone's user: starts the app in the host and reads typed commands (see BancaPhone.Help).
//   dotnet run --project stubs/Host -- --endpoint http://127.0.0.1:5080/ [--data DIR] [--gps LAT,LON] [--version X.Y.Z]
using Obverio.App.Banca.Host;

string Arg(string name, string fallback)
{
    var i = Array.IndexOf(args, name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

var endpoint = Arg("--endpoint", "http://127.0.0.1:5080/");
var data = Arg("--data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".obverio-host"));
var gps = Arg("--gps", null)?.Split(',');
var version = Arg("--version", null);

var phone = BancaPhone.Start(endpoint, data, p =>
{
    p.Output = Console.WriteLine;
    if (gps != null) p.Position = BancaPhone.Lugar(gps[0], gps[1]);
    if (version != null) p.AppVersion = version;
});
Console.WriteLine(phone.Show());
Console.WriteLine("(escriba  help  para ver las órdenes)");
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() is "quit" or "exit") break;
    if (line.Trim() == "") continue;
    try
    {
        Console.WriteLine(line.Trim() == "help" ? BancaPhone.Help : phone.Run(line));
    }
    // a command the host can't carry out is said, and the host goes on
    catch (Exception e)
    {
        Console.WriteLine("? " + e.Message);
    }
}
phone.Dispose();
