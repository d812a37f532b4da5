namespace Soltavex.Ape.UI
{
    /// <summary>
    /// The kind of reminder a user signs up for with SoltavexServer.RegisterApeUser (sent as its licence type).
    /// </summary>
    public enum ReminderDialogsType
    {
        GENERAL,
        BETA
    }
}
