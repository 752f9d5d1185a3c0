/*
 * Covers the support e-mail, news messages, the main window's notification list, ClickOnce updates
 * and memory trimming. The class has no constructor; each test first calls the Entorno setup it
 * needs, such as a session for the user's address or the services for the news.
 */
using System.IO;
using System.Windows.Forms;
using GarvelixCore.Clases;
using System.Linq;
using FendaLia.Clases;
using Xunit;

namespace FendaLia.Tests
{
    /// <summary>Correo de soporte, noticias, actualizaciones y memoria, contra los sustitutos.</summary>
    public class TrabajosTests
    {
        [Fact]
        public void El_correo_de_soporte_llega_al_servidor_SMTP_con_el_correo_del_usuario()
        {
            Entorno.Sesion();
            // Settings is read by reflection from the assembly that contains frmVisorArchivos, to
            // get SoporteSMTP.
            var tipo = typeof(frmVisorArchivos).Assembly.GetType("FendaLia.Properties.Settings");
            object configuracion = tipo.GetProperty("Default").GetValue(null);
            var mail = new Mail { To = "soporte@soporte.example", Subject = "Problemas con respuesta de archivo m3070001",
                SmtpClient = (string)tipo.GetProperty("SoporteSMTP").GetValue(configuracion) };
            mail.Body += "<p>Archivo m3070001</p>";
            Assert.True(mail.SendMessage());
            // The last file in the correo folder is taken as the message just sent; it must carry
            // both the session user's address and the support address.
            string correo = File.ReadAllText(Directory.GetFiles(Path.Combine(Entorno.DatosServicios, "correo")).Last());
            Assert.Contains("prueba@garvelix.example", correo);
            Assert.Contains("soporte@soporte.example", correo);

            // Un destino mal formado se avisa (el aviso se contesta con Aceptar) y el envío da false.
            bool enviado = true;
            Entorno.Contestando(DialogResult.OK, () => enviado = new Mail { To = "soporte sin arroba", Subject = "Otro", SmtpClient = mail.SmtpClient }.SendMessage());
            Assert.False(enviado);
        }

        [Fact]
        public void Las_noticias_llegan_por_el_proxy_con_sus_enlaces()
        {
            Entorno.Servicios();
            // The count argument limits the result, so asking for 2 returns exactly 2 messages.
            Assert.Equal(2, new TwitterReader().GetLatestMessages("Garvelix", 2, false).Count);
            var mensajes = new TwitterReader().GetLatestMessages("Garvelix", 10, true);
            Assert.All(mensajes, m => Assert.Equal("Garvelix", m.User.ScreenName));
            // With true as the last argument, the message text carries anchor tags for its links.
            Assert.Contains(mensajes, m => m.Message.Contains("<a href=\"http"));

            // Una cuenta sin sitio ni imagen de fondo; su texto trae marcas y el mismo enlace dos veces.
            TwitterStatus aviso = new TwitterReader().GetLatestMessages("GarvelixSoporte", 10, true).Single();
            Assert.Null(aviso.User.Url);
            // Markup in the text is HTML-encoded before the link is wrapped, and each occurrence
            // of the same URL gets its own anchor, so there are two in all.
            Assert.StartsWith("Horario &lt;b&gt;nuevo&lt;/b&gt; de soporte &amp; guardias: <a href=\"http://www.garvelix.example/soporte\">", aviso.Message);
            Assert.Equal(2, aviso.Message.Split(new[] { "<a href=" }, System.StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void La_ventana_principal_muestra_el_error_del_servidor_solo_con_ShowServerErrors()
        {
            Entorno.BaseNueva();
            Entorno.Sesion();
            AppConfig.ModoManual = true;
            var principal = new frmPrincipal();
            principal.Show();
            var lista = (ListView)Entorno.Privado(principal, "lstNotificaciones");
            foreach (bool mostrar in new[] { false, true })
            {
                AppConfig.ShowServerErrors = mostrar;
                // Esperar polls until the first item has image index 6. SubItems[2] shows the raw
                // message only when ShowServerErrors is true; otherwise it shows a generic text.
                Notifications.Add(NotificationType.Problem, "Falla SOAP " + mostrar);
                Entorno.Esperar(() => lista.Items.Count > 0 && lista.Items[0].ImageIndex == 6);
                Assert.Equal(mostrar ? "Falla SOAP True" : "Ocurrió un problema con el servidor, intente más tarde.", lista.Items[0].SubItems[2].Text);
                // Clearing the list makes the next iteration wait for its own new item instead of
                // matching the old one.
                lista.Items.Clear();
            }
            principal.Close();
        }

        [Fact]
        public void Sin_ClickOnce_la_aplicacion_no_se_actualiza_y_la_memoria_se_recorta()
        {
            // Outside a ClickOnce deployment, the update call returns this message instead of
            // updating; FlushMemory only has to run without throwing.
            Assert.Equal("La aplicación no se actualiza", UpdateManager.InstallUpdateSyncWithInfo());
            MemoryManager.FlushMemory();
        }
    }
}
