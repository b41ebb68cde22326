/*
 * Loan contract: fetch agreements from payment capacity, compute amounts, list and add CLABE
 * accounts, fetch terms and agreement questions, validate guarantors, submit a request and list
 * existing loans.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Credito;

namespace Obverio.App.Banca.Models.Services.Credito;

public interface ICreditoService
{
    Task<List<Convenio>> PostMontosServicio(Montos montos);
    /// <summary>
    /// Takes an amount with the agreement and term ids taken from a Convenio and its Plazos.
    /// </summary>
    Task<Calculadora> CalculadoraServicio(double monto, int idConvenioEmpresa, int idConvenioPlazo);
    Task<List<ClabeInterbancaria>> GetClabes();
    Task<ResponseGeneric> SendClabe(NewClabe newClabe);
    Task<TerminosCondicionesPrestamo> GetTerminos(SendInfoPrestamo sendInfoPrestamo);
    Task<List<PreguntasConvenio>> GetPreguntasConvenio();
    Task<ResponseGeneric> ValidarAvales(Avales avales);
    Task<ResponseGeneric> SolicitarCredito(PrestamoSolicitud prestamo);
    Task<List<PrestamoDetalle>> MisPrestamosAsync();
}
