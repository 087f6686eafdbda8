/*
 * Holds a user read from the Facebook Graph API. Property names are lowercase so they match the
 * JSON keys directly. Fields joins the same key names for the request, and ImageUrl is built from
 * the id.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obravel.API.Base.Helpers
{
    public class FacebookUserViewModel
    {
        private const string IdPropertyName = "id";
        private const string FirstNamePropertyName = "first_name";
        private const string LastNamePropertyName = "last_name";
        private const string NamePropertyName = "name";
        private const string EmailPropertyName = "email";

        [SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "Json required this")]
        public string id { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "Json required this")]
        public string first_name { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "Json required this")]
        public string last_name { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "Json required this")]
        public string name { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "Json required this")]
        public string email { get; set; }

        public string ImageUrl => $"https://graph.facebook.com/{id}/picture?type=large";

        /// <summary>
        /// Yields "id,first_name,last_name,name,email", kept in line with the constants above.
        /// </summary>
        public static readonly string Fields = $"{IdPropertyName},{FirstNamePropertyName},{LastNamePropertyName},{NamePropertyName},{EmailPropertyName}";

        public override string ToString()
        {
            // The name property is labelled UserName in this output.
            return "Id=" + id + ", FirstName=" + first_name + ", LastName=" + last_name + ", UserName=" + name + ", Email=" + email;
        }
    }
}
