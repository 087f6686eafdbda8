namespace Authorization.Web.Logic
{
    /// <summary>The application's user manager, which the host puts into each request's OWIN context</summary>
    public class ApplicationUserManager
    {
    }
}
