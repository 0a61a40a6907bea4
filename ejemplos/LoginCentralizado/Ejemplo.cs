using System.Security.Principal;
using System.Web;
using LoginCentralizado;

namespace EjemploLogin
{
    /// <summary>
    /// Con usuario y destino es la aplicación de origen; si no, la de destino.
    /// </summary>
    public class Ejemplo : IHttpHandler
    {
        public const string PassPhrase = "Fr4se", SaltValue = "S4l", HashAlgorithm = "SHA1", InitVector = "V3ctor de 16 car";
        public const int Iterations = 2, KeySize = 256;

        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            AutoLogin autoLogin = new AutoLogin(PassPhrase, SaltValue, HashAlgorithm, Iterations, InitVector, KeySize);
            string usuario = context.Request.QueryString["usuario"], destino = context.Request.QueryString["destino"];
            if (usuario != null && destino != null)
            {
                // Sustituto del inicio de sesión de la aplicación de origen.
                context.User = new GenericPrincipal(new GenericIdentity(usuario), null);
                autoLogin.Redirigir(destino);
            }
            else
            {
                autoLogin.Loguear();
                context.Response.Write(context.User.Identity.Name);
            }
        }
    }
}
