/*
 * Runs both examples end to end: one test runs the BLL program and checks its console output,
 * while the others call the web example through nginx and the Mono FastCGI server, which a class
 * fixture starts, polls until ready and kills afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EjemploLogin;
using Seguridad.Encriptación;
using Xunit;

namespace Pruebas
{
    public class PruebaBLLPadre
    {
        [Fact]
        public void GuardarCambiosGuardaLoDeDosComponentes()
        {
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            EjemploBLL.Programa.Main(new[] { Path.GetTempFileName(), "ana", "luis" });
            // Console.WriteLine ends each line with Environment.NewLine, so this expectation holds
            // where that is a single line feed.
            Assert.Equal("ana\nluis\n", salida.ToString());
        }
    }

    /// <summary>
    /// Servidores del ejemplo web, iniciados una vez para la clase.
    /// </summary>
    public class Servidores : IDisposable
    {
        private Process _fastcgi = Iniciar("fastcgi-mono-server4", "--applications=/:. --socket=tcp:127.0.0.1:9000"), _nginx = Iniciar("nginx", "-p . -c nginx.conf");

        private static Process Iniciar(string programa, string argumentos)
        {
            return Process.Start(new ProcessStartInfo(programa, argumentos) { WorkingDirectory = "../../../../ejemplos/LoginCentralizado", UseShellExecute = false });
        }

        public Servidores()
        {
            // Field initializers have already started both processes; a failed request counts as
            // not ready, and polling repeats every 500 ms until a success status arrives.
            while (!new HttpClient().GetAsync(PruebaAutoLogin.Direccion).ContinueWith(t => !t.IsFaulted && t.Result.IsSuccessStatusCode).Result)
            {
                Thread.Sleep(500);
            }
        }

        public void Dispose()
        {
            _nginx.Kill();
            _fastcgi.Kill();
        }
    }

    public class PruebaAutoLogin : IClassFixture<Servidores>
    {
        public const string Direccion = "http://127.0.0.1:8080/Ejemplo.ashx";

        [Fact]
        public async Task RedirigirYLoguearDejanAlUsuarioConSesion()
        {
            // Redirects are not followed so the 302 and its Location can be checked; the handler's
            // cookies carry the session between requests.
            HttpClient cliente = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            Assert.Equal("", await cliente.GetStringAsync(Direccion));
            HttpResponseMessage respuesta = await cliente.GetAsync(Direccion + "?usuario=ana&destino=/Ejemplo.ashx");
            Assert.Equal(HttpStatusCode.Found, respuesta.StatusCode);
            Assert.Contains("?token=", respuesta.Headers.Location.OriginalString);
            // Location may be relative, so it is resolved against the handler address.
            await cliente.GetAsync(new Uri(new Uri(Direccion), respuesta.Headers.Location));
            Assert.Equal("ana", await cliente.GetStringAsync(Direccion));
        }

        [Fact]
        public async Task LoguearRechazaUnTokenDeMasDeCincoMinutos()
        {
            Encriptador encriptador = new Encriptador(Ejemplo.PassPhrase, Ejemplo.SaltValue, Ejemplo.HashAlgorithm, Ejemplo.Iterations, Ejemplo.InitVector, Ejemplo.KeySize);
            foreach (DateTime hora in new[] { DateTime.Now.AddMinutes(-6), DateTime.Now.AddDays(-1).AddMinutes(1) })
            {
                // Base64 can contain plus, slash and equals, so the token is escaped for the query
                // string. The second time is a day old but only one minute ahead in hour and
                // minute, so rejecting it needs the date compared too.
                HttpResponseMessage respuesta = await new HttpClient().GetAsync(Direccion + "?token=" + Uri.EscapeDataString(encriptador.Encriptar("ana") + ";" + encriptador.Encriptar(hora.ToString("H|m|yyyy|M|d"))));
                Assert.Equal(HttpStatusCode.InternalServerError, respuesta.StatusCode);
                Assert.Contains("Token vencido", await respuesta.Content.ReadAsStringAsync());
            }
        }
    }
}
