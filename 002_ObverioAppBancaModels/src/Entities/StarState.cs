/*
 * Marks one rating star as Empty or Star.
 */
namespace Obverio.App.Banca.Models.Entities;

public enum StarState
{
    Empty,
    Star
}
