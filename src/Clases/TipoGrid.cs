/*
 * Two-value choice between a transmitted-files grid and a history grid.
 */
namespace FendaLia.Clases
{
    public enum TipoGrid { ArchivosTransmitidos, Historial }
}
