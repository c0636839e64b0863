using System;
using System.IO;

/// <summary>
/// The program's log: one line per call, appended to Logs\LANDETRO.log in the data folder.
/// </summary>
public static class LANDETROLog
{
    private static readonly object sync = new object();

    public static void LogInfo(string format, params object[] args)
    {
        Write("INFO", format, args);
    }

    public static void LogWarning(string format, params object[] args)
    {
        Write("WARNING", format, args);
    }

    public static void LogError(string format, params object[] args)
    {
        Write("ERROR", format, args);
    }

    public static void LogException(Exception ex)
    {
        Write("EXCEPTION", "{0}", new object[] { ex });
    }

    private static void Write(string level, string format, object[] args)
    {
        try
        {
            // Text without arguments is written as it is, so braces in it are kept.
            string text = (args == null || args.Length == 0) ? format : String.Format(format, args);
            string folder = Path.Combine(new selmcrmi.GlobalConfig().DataFolder, "Logs");
            lock (sync)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "LANDETRO.log"),
                    String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, text, Environment.NewLine));
            }
        }
        catch (Exception)
        {
            // Logging never breaks the caller.
        }
    }
}
