/*
 * Gives names to the integer loan-status codes. The codes are fixed and leave gaps, so casting an
 * int that is not listed, such as -6 or 3, gives a value with no name, and Enum.IsDefined returns
 * false for it.
 */
namespace Obverio.App.Banca.Models.Entities;

/// <summary>
/// Loan status, the value of PrestamoDetalle.Estatus. The numbers are the codes of the status
/// table in MisPrestamosViewModel.
/// </summary>
public enum EstatusPrestamos
{
    ALTA_TARJETA_PRIME = -500,
    CONGELADO_PARA_LIQUIDACION = -31,
    APR_ESPECIAL_RECHAZADA = -30,
    PENDIENTE_APROB_ESPECIAL = -29,
    PEND_AVALES = -26,
    RECHAZADA_DOC_LEGALES = -25,
    PEND_REV_DOCS_LEGALES = -24,
    PEND_DOC_LEGALES = -23,
    PEND_INGRESO_DOC = -21,
    RECHAZADO_X_DOCUMENTACION = -20,
    CAPTURA_PENDIENTE = -19,
    ESPERANDO_DEFINIR_ESTATUS = -18,
    SOLICITUD_CADUCADA = -17,
    MORROSO = -16,
    ERROR_DIPERCION = -15,
    RECHAZO_BANCO = -13,
    DISPERSION_PENDIENTE = -12,
    DOC_A_REVISAR = -11,
    CONGELADO_DEFINITIVO = -10,
    POR_ENTREGAR = -5,
    CANCELADO = -4,
    ESTADO_RECHAZADO = -3,
    SIN_ABONO = -2,
    PENDIENTE_X_APROBAR = -1,
    /// <summary>
    /// Zero is the default of any enum, so an Estatus that was never set reads as ACTIVO.
    /// </summary>
    ACTIVO = 0,
    TERMINADO = 1,
    SIN_USAR_2 = 2,
    CONGELADO_PARA_SUSTITUCION = 6,
    PROYECCION_A_PAGAR_EXCENDENTE = 10,
    PENDIENTE_RESP_BANCO = 15,
    PORT_VALIDAR_LLAMADAS = 17
}
