/*
 * Contract for fetching app version information from the service.
 */
using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Models.Services.VersionesApp;

public interface INewAppVersionService
{
    Task<VersionAppResponse> GetVersionAppAsync();
}
