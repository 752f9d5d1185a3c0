namespace GarvelixCore.Clases
{
    public static class App
    {
        /// <summary>Cuando es true termina el ciclo de inicio de sesión (Salir).</summary>
        public static bool Exit { get; set; }
    }
}
