/*
 * Describes one sharing permission on a file: who it targets by Email, plus its type and roles as
 * plain strings.
 */
namespace BrireBex.Core.Entity
{
    public class FilePermissionEntity
    {

        /// <summary>
        /// The library's access levels; the trailing comments give the matching role names on the
        /// DRIVE side.
        /// </summary>
        public static readonly string ACCESS_READ = "read"; //DRIVE: "reader"
        public static readonly string ACCESS_WRITE = "write"; //DRIVE: "writer"
        public static readonly string ACCESS_NONE = "none"; //DRIVE: "none"

        protected string id;

        protected string? type;

        protected string? roles;

        protected string kind;

        protected string email;

        public string Id { get => id; set => id = value; }
        public string? Type { get => type; set => type = value; }
        public string? Roles { get => roles; set => roles = value; }
        public string? Kind { get => kind; set => kind = value; }
        public string Email { get => email; set => email = value; }
    }
}
