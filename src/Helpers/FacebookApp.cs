/*
 * Holds an app object read from the Facebook Graph API; Fields names the properties to request,
 * here only id.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obravel.API.Base.Helpers
{
    public class FacebookApp
    {
        private const string IdPropertyName = "id";

        /// <summary>
        /// The lowercase property name matches the JSON key.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2223:MembersShouldDifferByMoreThanReturnType", Justification = "Json requires this")]
        public string id { get; set; }

        public static readonly string Fields = IdPropertyName;

        public override string ToString()
        {
            return "Id=" + id;
        }
    }
}
