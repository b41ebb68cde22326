/*
 * Fetches a membership's insurance, assistance and special-benefit lists and redeems coupons
 * against it. Each call builds its path from the membership id under one base route and sends the
 * stored token. The three reads turn a null reply into an empty object, so their callers receive
 * an instance instead of null. The redeem call returns null both on a null reply and on any
 * exception.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Membresias;

public class MembresiasService : IMembresiasService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;

    private const string ApiUrlBase = "api/v1/membresia";

    public MembresiasService (IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    /// <summary>
    /// GET {base}/{idMembresia}/seguros. For example, id 7 gives api/v1/membresia/7/seguros after
    /// the default endpoint.
    /// </summary>
    public async Task<List<Seguro>> GetSeguros(long idMembresia)
    {

        var uri = UriHelper.CombineUri (_settingsService.DefaultEndpoint, $"{ApiUrlBase}/{idMembresia}/seguros");

        List<Seguro>? seguros = await _requestProvider.GetAsync<List<Seguro>>(uri, _settingsService.Token).ConfigureAwait(false);
        
        if (seguros == null)
        {
            return new List<Seguro>();
        }
        
        return seguros;
    }
    
    public async Task<List<Asistencia>> GetAsistencias(long idMembresia)
    {

        var uri = UriHelper.CombineUri (_settingsService.DefaultEndpoint, $"{ApiUrlBase}/{idMembresia}/asistencias");

        List<Asistencia>? asistencias = await _requestProvider.GetAsync<List<Asistencia>>(uri, _settingsService.Token).ConfigureAwait(false);
        
        if (asistencias == null)
        {
            return new List<Asistencia>();
        }
        
        return asistencias;
    }
    
    /// <summary>
    /// Unlike the two list calls above, this one also passes the current user id from settings as
    /// id_usuario. The local named asistencias holds the benefits result.
    /// </summary>
    public async Task<ListBeneficios> GetBeneficiosEspeciales(long idMembresia)
    {

        var uri = UriHelper.CombineUri (_settingsService.DefaultEndpoint, $"{ApiUrlBase}/{idMembresia}/beneficios?id_usuario={_settingsService.IdUser}");

        ListBeneficios? asistencias = await _requestProvider.GetAsync<ListBeneficios>(uri, _settingsService.Token).ConfigureAwait(false);
        
        if (asistencias == null)
        {
            return new ListBeneficios();
        }
        
        return asistencias;
    }
    
    /// <summary>
    /// Posts the request body to {base}/{idMembresia}/redimir. Because of the catch, any exception
    /// from building the URI or from the request provider shows up only as null, the same result as
    /// a null reply.
    /// </summary>
    public async Task<ResponseGeneric<RedimirCuponResponse>?> RedimirCuponPost(long idMembresia, RedimirCuponRequest request)
    {
        try
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/{idMembresia}/redimir");
        
            ResponseGeneric<RedimirCuponResponse>? redimirCuponResponse = await _requestProvider.PostAsync<ResponseGeneric<RedimirCuponResponse>>(
                uri, request, _settingsService.Token).ConfigureAwait(false);
        
            return redimirCuponResponse;
        }
        catch (System.Exception)
        {
            return null;
        }
    }
}
