/*
 * Enums for manual or automatic transmission and four kinds of task.
 */
namespace FendaLia
{
    public enum TipoTransmision {
        Manual,
        Automatico
    }

    public enum Tarea {
        ListarArchivosATransmitir,
        Transmitir,
        Recibir,
        WebServiceStatus
    }
}
