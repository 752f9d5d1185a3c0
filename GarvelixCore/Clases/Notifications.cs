using System;

namespace GarvelixCore.Clases
{
    /// <summary>
    /// Tipo de notificación; el valor es el índice de la imagen en las listas de notificaciones
    /// (ok, alert, info, cross, file-send, file-recive, server_error).
    /// </summary>
    public enum NotificationType
    {
        Success = 0,
        Alert = 1,
        Info = 2,
        Error = 3,
        FileSend = 4,
        FileRecive = 5,
        Problem = 6,
        Asterisk = 1,
        Debug = 2,
        Danger = 3
    }

    public class NotificationEventArgs : EventArgs
    {
        public NotificationType Type { get; private set; }
        public string Message { get; private set; }

        public NotificationEventArgs(NotificationType type, string msg)
        {
            Type = type;
            Message = msg;
        }
    }

    /// <summary>
    /// Avisos para el usuario. El evento se lanza en el hilo de quien llama (a menudo un hilo de
    /// trabajo), así que las pantallas deben usar Invoke.
    /// </summary>
    public static class Notifications
    {
        public static event EventHandler<NotificationEventArgs> AddNotification;

        public static void Add(NotificationType tipo, string mensaje)
        {
            EventHandler<NotificationEventArgs> h = AddNotification;
            if (h != null)
                h(null, new NotificationEventArgs(tipo, mensaje));
        }
    }
}
