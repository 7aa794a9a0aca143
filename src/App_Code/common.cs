using System.Configuration;

public class common
{
    // The connection string of the medicine database, kept in web.config's appSettings.
    public static string connect()
    {
        return ConfigurationManager.AppSettings["strconnection"];
    }
}
