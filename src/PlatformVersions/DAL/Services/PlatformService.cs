/*
 * Looks up a platform id by name with one parameterised Npgsql query, opening the context's
 * connection first when needed.
 */
using System.Data;
using Npgsql;

namespace Obravel.PlatformVersions.DAL.Services
{
    public static class PlatformService
    {
        /// <summary>The platform of that name, null when there is none</summary>
        public static Platform Find(PlatformVersionContext ctx, string name)
        {
            if (ctx.Connection.State != ConnectionState.Open)
            {
                ctx.Connection.Open();
            }
            using (var command = new NpgsqlCommand("SELECT id FROM platforms WHERE name = @name", ctx.Connection))
            {
                command.Parameters.AddWithValue("name", name);
                var id = command.ExecuteScalar();
                // ExecuteScalar gives null when no row matches; otherwise the boxed value is
                // unboxed as short, then narrowed to byte.
                return id == null ? null : new Platform { Id = (byte) (short) id };
            }
        }
    }
}
