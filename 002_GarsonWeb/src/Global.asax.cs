using System.Web.Mvc;
using System.Web.Routing;

namespace GarsonWeb
{
    /// <summary>
    /// The web app's start: maps the default route to the Login controller's Index action.
    /// </summary>
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Login", action = "Index", id = UrlParameter.Optional });
        }
    }
}
