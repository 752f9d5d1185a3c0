// Sustituto de ClickOnce (System.Deployment.Application): fuera de Windows la aplicación nunca
// está instalada por red, así que UpdateManager responde "La aplicación no se actualiza".

namespace System.Deployment.Application
{
    /// <summary>La instalación ClickOnce actual; aquí nunca la hay.</summary>
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment() { }

        public static bool IsNetworkDeployed { get { return false; } }

        /// <summary>Como ClickOnce cuando la aplicación no se instaló por red.</summary>
        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidDeploymentException("La aplicación no se instaló por red (ClickOnce)."); }
        }

        public UpdateCheckInfo CheckForDetailedUpdate() { return new UpdateCheckInfo(); }

        public bool Update() { return false; }
    }

    /// <summary>Resultado de buscar actualizaciones: nunca hay una.</summary>
    public class UpdateCheckInfo
    {
        internal UpdateCheckInfo() { }
        public bool UpdateAvailable { get { return false; } }
        public bool IsUpdateRequired { get { return false; } }
        public Version MinimumRequiredVersion { get { return null; } }
    }

    public class DeploymentDownloadException : SystemException
    {
        public DeploymentDownloadException(string mensaje) : base(mensaje) { }
    }

    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string mensaje) : base(mensaje) { }
    }
}
