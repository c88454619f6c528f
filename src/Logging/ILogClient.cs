/*
 * Logging contract with format-string methods per severity, exception overloads for Error and
 * Fatal, a per-severity enabled check, and a factory for log sessions with a log4net threshold
 * level.
 */
using System;
using log4net.Core;

namespace Fenrario.Trinity.Common.Logging
{
    public interface ILogClient
    {
        bool IsEnabled(LogClass logClass);

        void Debug(string format, params object[] args);

        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(string format, params object[] args);

        void Error(Exception e);

        void Error(Exception e, string format, params object[] args);

        void Fatal(string format, params object[] args);

        void Fatal(Exception e);

        void Fatal(Exception e, string format, params object[] args);

        LogSession NewSession(string logsDirPath, Level thresholdLevel);
    }

    /// <summary>
    /// Severities in ascending order, Debug through Fatal.
    /// </summary>
    public enum LogClass
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
