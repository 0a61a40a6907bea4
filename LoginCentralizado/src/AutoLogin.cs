using System;
using System.Web;
using System.Web.Security;

namespace LoginCentralizado
{
    public class AutoLogin
    {
        /// <summary>
        /// Built lazily on first use from the six settings. Redirigir and Loguear both use it, so a
        /// token is only readable where the same settings were passed in.
        /// </summary>
        private Seguridad.Encriptación.Encriptador _encriptador;

        private string _passPhrase;
        private string _saltValue;
        private string _hashAlgorithm;
        private int _iterations;
        private string _initVector;
        private int _keySize;

        private Seguridad.Encriptación.Encriptador Encriptador
        {
            get
            {
                if (_encriptador == null)//Forma lazy
                {
                    _encriptador = new Seguridad.Encriptación.Encriptador(_passPhrase, _saltValue, _hashAlgorithm, _iterations, _initVector, _keySize);
                }
                return _encriptador;
            }
        }

        /// <summary>
        /// AutoLogin
        /// </summary>
        /// <param name="passPhrase">Clave de la aplicación</param>
        /// <param name="saltValue">Valor</param>
        /// <param name="hashAlgorithm">Algoritmo de Hash para la encriptación.</param>
        /// <param name="iterations">Número de iteraciones</param>
        /// <param name="initVector">Vector de inicialización</param>
        /// <param name="keySize">Tamaño de clave</param>
        public AutoLogin(string passPhrase, string saltValue, string hashAlgorithm, int iterations, string initVector, int keySize)
        {
            _passPhrase = passPhrase;
            _saltValue = saltValue;
            _hashAlgorithm = hashAlgorithm;
            _iterations = iterations;
            _initVector = initVector;
            _keySize = keySize;
        }

        /// <summary>
        /// El método permite redireccionar a una URL específica logueando previamente al usuario de la aplicación actual.
        /// </summary>
        /// <param name="url">Aplicación destino</param>
        public void Redirigir(string url)
        {
            try
            {
                // The token carries the encrypted user name and, separately, the encrypted current
                // local time as "hour|minute|year|month|day". Loguear reads these fields back in
                // that order.
                string usuario = Encriptador.Encriptar(HttpContext.Current.User.Identity.Name);
                string hora = Encriptador.Encriptar(string.Format("{0}|{1}|{2}|{3}|{4}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
                // Joined as name;time. Loguear splits on ';' to separate the two encrypted parts.
                string query = "?token=" + HttpUtility.HtmlEncode(usuario + ";" + hora);
                
                // Passing false does not end the response, so the rest of the current request
                // keeps running.
                HttpContext.Current.Response.Redirect(url + query, false);

            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception, with the original kept as its
                // inner exception.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Query-string decoding turns '+' characters into spaces. This puts them back in every
        /// part before decryption.
        /// </summary>
        private void CorregirValoresQuery(string[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = array[i].Replace(" ", "+");
            }
        }

        /// <summary>
        /// El método loguea un usuario a una aplicación.
        /// </summary>
        public void Loguear()
        {
            // Requests without a token are left untouched, so calling this on every request is
            // harmless.
            if (HttpContext.Current.Request.QueryString["token"] == null)
            {
                return;
            }
            string query = HttpUtility.HtmlDecode(HttpContext.Current.Request.QueryString["token"]);
            // A token with fewer than two parts makes valores[1] throw IndexOutOfRangeException.
            string[] valores = query.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            CorregirValoresQuery(valores);

            string nameUsuario = Encriptador.Desencriptar(valores[0]);
            string hora = Encriptador.Desencriptar(valores[1]);
            string[] partesHora = hora.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            // Year, month and day come from indices 2-4, and hour and minute from 0-1. Seconds are
            // taken from the current clock because the token has none. A non-numeric field throws
            // FormatException.
            DateTime fechaHora = new DateTime(int.Parse(partesHora[2]), int.Parse(partesHora[3]), int.Parse(partesHora[4]), int.Parse(partesHora[0]), int.Parse(partesHora[1]), DateTime.Now.Second);

            TimeSpan dif = DateTime.Now - fechaHora;

            // For example, a token made at 10:00 and read at 10:04 gives about 4 minutes and is
            // accepted. Read at 10:06, it is rejected.
            if (dif.TotalMinutes <= 5)
            {
                FormsAuthentication.Initialize();

                // A non-persistent version-1 ticket with no user data, valid for 30 minutes from
                // now.
                FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, nameUsuario, DateTime.Now, DateTime.Now.AddMinutes(30), false, "", FormsAuthentication.FormsCookiePath);

                // Only the response cookie is set, so the user appears authenticated from the next
                // request onward.
                HttpContext.Current.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(ticket)));
            }
            else
            {
                throw new Exception("Token vencido");
            }
        }
    }
}
