/*
 * Calls the credit endpoints under api/credito to get agreement amounts and loan calculations,
 * list and register interbank CLABE accounts, fetch loan terms and questionnaire questions,
 * validate guarantors, submit a loan request and list the user's loans. Each method builds its URI
 * from ISettingsService.DefaultEndpoint and sends the current Token through IRequestProvider, so
 * settings must be filled in first. Most methods replace a null reply with an empty object or list
 * and let exceptions reach the caller. GetTerminos and MisPrestamosAsync instead catch exceptions
 * and return null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Credito
{
    public class CreditoService : ICreditoService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Only CalculadoraServicio and MisPrestamosAsync build on this constant; the other methods
        /// write out the full path.
        /// </summary>
        private const string ApiUrlBase = "api/credito";

        public CreditoService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        public async Task<List<Convenio>> PostMontosServicio(Montos montos)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/montos");
            // The montos object is sent as the request body along with the token. A null reply
            // becomes an empty list of agreements.
            var results = await _requestProvider.PostAsync<List<Convenio>>(uri, montos, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }
            return new List<Convenio>();
        }

        public async Task<List<ClabeInterbancaria>> GetClabes()
        {
            // GetClabes and SendClabe share the api/credito/clabe path; GET lists the accounts and
            // POST sends a new one.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/clabe");
            var results = await _requestProvider.GetAsync<List<ClabeInterbancaria>>(uri, _settingsService.Token);
            if (results == null)
            {
                return new List<ClabeInterbancaria>();
            }

            return results;
        }

        public async Task<ResponseGeneric> SendClabe(NewClabe newClabe)
        {

            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/clabe");
            var results = await _requestProvider.PostAsync<ResponseGeneric>(uri, newClabe, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }
            return new ResponseGeneric();

        }

        public async Task<Calculadora> CalculadoraServicio(double monto, int idConvenioEmpresa, int idConvenioPlazo)
        {
            // All three values go into the query string. For example, monto 5000,
            // idConvenioEmpresa 3 and idConvenioPlazo 12 give
            // calculadora?monto=5000&idConvenioEmpresa=3&idConvenioPlazo=12.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + $"/calculadora?monto={monto}&idConvenioEmpresa={idConvenioEmpresa}&idConvenioPlazo={idConvenioPlazo}");

            var results = await _requestProvider.GetAsync<Calculadora>(uri, _settingsService.Token);

            if (results == null)
            {
                return new Calculadora();
            }

            return results;
        }

        public async Task<TerminosCondicionesPrestamo> GetTerminos(SendInfoPrestamo sendInfoPrestamo)
        {
            try
            {

                var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/terminosconvenio");
                var results = await  _requestProvider.PostAsync<TerminosCondicionesPrestamo>(uri, sendInfoPrestamo, _settingsService.Token, "");
                if (results != null)
                {
                    // Writes the response object's ToString text to the console as a debug trace
                    // before returning it.
                    Console.WriteLine("DBG: terminosCondiciones " + results);
                    return results;
                }
                return new TerminosCondicionesPrestamo();
            }
            catch(Exception e){
                Console.WriteLine("DBG: TerminosCondicionesPrestamo error " + e.Message);
                // A null reply yields an empty object, but a thrown exception yields null, so
                // callers must check for both outcomes.
                return null;
            }
        }

        public async Task<List<PreguntasConvenio>> GetPreguntasConvenio()
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/preguntaspldconvenio");
            // Fetches the questionnaire questions tied to the agreement; a null reply becomes an
            // empty list.
            var results = await _requestProvider.GetAsync<List<PreguntasConvenio>>(uri, _settingsService.Token);
            if (results == null)
            {
                return new List<PreguntasConvenio>();
            }

            return results;
        }

        public async Task<ResponseGeneric> ValidarAvales(Avales avales)
        {

            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/validaaval");
            // The guarantors object is posted as the body. A null reply becomes a ResponseGeneric
            // with default field values.
            var results = await _requestProvider.PostAsync<ResponseGeneric>(uri, avales, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }

            return new ResponseGeneric();
        }

        public async Task<ResponseGeneric> SolicitarCredito(PrestamoSolicitud prestamo)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/credito/solicitarcredito");
            // There is no exception handling here, so request failures reach the caller, as in
            // ValidarAvales.
            var results = await _requestProvider.PostAsync<ResponseGeneric>(uri, prestamo, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }

            return new ResponseGeneric();
        }

        public async Task<List<PrestamoDetalle>> MisPrestamosAsync()
        {
            try
            {
                // The user id is read from settings at call time; for example, IdUser 42 gives
                // api/credito/listacreditos?id_usuario=42.
                var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + $"/listacreditos?id_usuario={_settingsService.IdUser}");
                var results = await _requestProvider.GetAsync<List<PrestamoDetalle>>(uri, _settingsService.Token);
                // The reply is returned unchanged, so both a null reply and a caught exception
                // surface as null.
                return results;

            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
