/*
 * Checks for and installs ClickOnce updates, talking to the user through message boxes. Each check
 * or download failure is reported and returns "". An optional update needs the user's OK, while a
 * required one is announced and installed. After installing, the application restarts, and the
 * returned string describes the outcome.
 */
using System;
using System.Deployment.Application;
using System.Windows.Forms;
using System.Deployment.Internal;

namespace FendaLia.Clases
{
    public static class UpdateManager
    {
        public static string InstallUpdateSyncWithInfo()
        {
            UpdateCheckInfo info = null;

            // Apps not installed through ClickOnce skip the check and get "La aplicación no se
            // actualiza".
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;

                try
                {
                    // info is only read after this call succeeds, because each catch returns
                    // early.
                    info = ad.CheckForDetailedUpdate();
                }
                catch (DeploymentDownloadException dde)
                {
                    MessageBox.Show("La nueva versión de la aplicación no se pudo descargar en este momento. \n\nPor favor verifica tu conexión a internet o intenta de nuevo después. Error: " + dde.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return "";                    
                }
                catch (InvalidDeploymentException ide)
                {
                    MessageBox.Show("No se pudo verificar la nueva versión. El paquete de instalación está corrupto. Por favor contacta al servicio de soporte. Error: " + ide.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return "";                    
                }
                catch (InvalidOperationException ioe)
                {
                    MessageBox.Show("Esta aplicación no se puede actualizar. Error: " + ioe.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return "";
                }

                if (info.UpdateAvailable)
                {
                    Boolean doUpdate = true;

                    // An optional update runs only if the user presses OK; a required update is
                    // announced and installed without asking.
                    if (!info.IsUpdateRequired)
                    {
                        DialogResult dr = MessageBox.Show("Una actualización está disponible. ¿Deseas actualizar la aplicación ahora?",
                            "Actualización disponible", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (!(DialogResult.OK == dr))
                        {
                            doUpdate = false;
                        }
                    }
                    else
                    {
                        // Display a message that the app MUST reboot. Display the minimum required version.
                        MessageBox.Show("La aplicación ha detectado una actualización obligatoria" +
                            "version to version " + info.MinimumRequiredVersion.ToString() +
                            ". La aplicación instalará la actualización y a continuación se reiniciará.",
                            "Actualización disponible", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    if (doUpdate)
                    {
                        try
                        {
                            // Update downloads and installs the new version; Restart then starts a
                            // fresh instance so it takes effect.
                            ad.Update();
                            MessageBox.Show("La aplicación se ha actualizado y a continuación se reiniciará.", "Actualización exitosa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            Application.Restart();
                        }
                        catch (DeploymentDownloadException dde)
                        {
                            MessageBox.Show("No se pudo instalar la actualización. \n\n Por favor verifica tu conexión a internet o intenta de nuevo después. Error: " + dde,
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return "";
                        }

                        // The update message is returned once Restart returns; declining an
                        // optional update falls through to "EvriRia está actualizado".
                        return "EvriRia se ha actualizado";
                    }
                }
                return "EvriRia está actualizado";
            }
            else
                return "La aplicación no se actualiza";
        }
    }   

}
