namespace FendaLia.Finkok
{
    /// <summary>Espacios de nombres XML de los servicios SOAP de Finkok.</summary>
    internal static class Espacios
    {
        public const string Timbrado = "http://facturacion.finkok.com/stamp";
        public const string Cancelacion = "http://facturacion.finkok.com/cancel";
    }
}
