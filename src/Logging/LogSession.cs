namespace Fenrario.Trinity.Common.Logging
{
    /// <summary>
    /// Returned by ILogClient.NewSession.
    /// </summary>
    public class LogSession
    {
    }
}
