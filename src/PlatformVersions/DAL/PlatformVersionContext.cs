/*
 * Builds a closed Npgsql connection from the config's connection string at construction, exposes
 * it to callers, and disposes it with the context.
 */
using System;
using System.Configuration;
using Npgsql;

namespace Obravel.PlatformVersions.DAL
{
    /// <summary>Connection to the platform-versions database named PlatformVersionContext in the program's config</summary>
    public class PlatformVersionContext : IDisposable
    {
        public NpgsqlConnection Connection { get; }

        public PlatformVersionContext()
        {
            Connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PlatformVersionContext"].ConnectionString);
        }

        public void Dispose()
        {
            // Callers share this one connection, so it cannot be used after the context is
            // disposed.
            Connection.Dispose();
        }
    }
}
