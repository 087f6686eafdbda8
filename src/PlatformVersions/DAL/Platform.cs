/*
 * Holds a platform row's id, which is narrowed to a byte.
 */
namespace Obravel.PlatformVersions.DAL
{
    public class Platform
    {
        public byte Id { get; set; }
    }
}
