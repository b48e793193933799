using System;
using System.Runtime.InteropServices;

namespace KEd3perfBD
{
    /// <summary>
    /// COM contract for the login and business calls. Set_Appserver must come first, and
    /// ProgramLogin before the rest, because the server session depends on both.
    /// </summary>
    [ComVisible(true)]
    [System.Runtime.InteropServices.Guid("7B622483-BC45-4C8A-93E8-6D1D3206824A")]
    public interface IKEd3perf
    {
        /// <summary>
        /// Metodo para registrar el servidor
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);

        /// <summary>
        /// Metodo para Loguear al sistema
        /// </summary>
        /// <param name="p_data_in">Array entrada Usuario, Contraseña</param>
        /// <param name="p_data_out">Array de Salida que contiene los parametros de empresa (Base de datos a la que es redirigido.)</param>
        /// <param name="p_txtError">Mensaje de error, texto</param>
        /// <returns>Numero de Error, 0 es sin error.</returns>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);

        /// <summary>
        /// Metodo que permite llamar a metodos genéricos para actualizar o insertar datos en toda la aplicacion.
        /// </summary>
        /// <param name="pDataIN">Data de Entrada</param>
        /// <param name="pDataOUT">Data de Salida</param>
        /// <returns>numero de error</returns>
        int Generic(Object pDataIN, out Object pDataOUT);

        /// <summary>
        /// Returns the server's date and time, not the client clock.
        /// </summary>
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        /// <summary>
        /// Returns the service's result code. Error text comes back in pStError, and the result
        /// rows in pDataOUT as an object array.
        /// </summary>
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);



    }
}
