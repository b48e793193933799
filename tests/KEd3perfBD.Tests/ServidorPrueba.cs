/*
 * Starts and stops the AppServer process that the tests talk to, always on the port chosen once in
 * the constructor. Because of that, Reiniciar brings the server back at the same address the
 * client already uses. Iniciar blocks until the process prints its Escuchando line.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KEd3perfBD.Tests
{
    /// <summary>
    /// Proceso del servidor de stubs/AppServer (mono AppServer.exe PUERTO) en un puerto libre de esta maquina.
    /// </summary>
    public sealed class ServidorPrueba : IDisposable
    {
        /// <summary>
        /// Kept as text because both Set_Appserver and the server's command line take the port as a
        /// string.
        /// </summary>
        public readonly string Puerto;
        Process proceso;

        public ServidorPrueba()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped right
            // away so the server process can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            proceso = new Process();
            proceso.StartInfo = new ProcessStartInfo("mono", "AppServer.exe " + Puerto)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            ManualResetEventSlim escuchando = new ManualResetEventSlim();
            // The server prints this line only after host.Open, so once it appears, clients can
            // connect.
            proceso.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("Escuchando")) escuchando.Set(); };
            proceso.Start();
            proceso.BeginOutputReadLine();
            // A server that is not listening within 30 seconds fails here rather than at the first
            // call.
            if (!escuchando.Wait(30000))
                throw new InvalidOperationException("El servidor no escucha en el puerto " + Puerto);
        }

        public void Detener()
        {
            // WaitForExit makes sure the process is gone before Iniciar or a HasExited check
            // follows.
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Reiniciar()
        {
            Detener();
            Iniciar();
        }

        public void Dispose()
        {
            // Skips the kill when a test has already stopped the process with Detener.
            if (!proceso.HasExited)
                Detener();
        }
    }
}
