// Hace la parte del cliente COM: crea KEd3perf (lo que el cliente obtiene de su ProgId) y lo llama.
// Uso: mono Cliente.exe SERVIDOR PUERTO USUARIO CLAVE
using System;
using System.Text;
using KEd3perfBD;

/// <summary>
/// Server and port both go to Set_Appserver as strings, and the tests likewise call it before any
/// other call on a new object.
/// </summary>
class Cliente
{
    static void Main(string[] args)
    {
        using (KEd3perf kd = new KEd3perf())
        {
            kd.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A nonzero code means the login was refused, and the reason comes back in error
            // rather than as an exception.
            if (kd.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
            {
                Console.WriteLine("Login rechazado: " + error);
                return;
            }
            Console.WriteLine("Empresa: " + string.Join(", ", (object[])datos));
            kd.AsignaEmpresa(new object[] { "EMPRESA01" });
            Console.WriteLine("Fecha del servidor: " + kd.BuscarFechaServidor());

            int errores, leidos;
            // These are the same starting values the tests pass: a null owner, and DBNull for the
            // parameters, which come back by reference.
            object dueno = null, parametros = DBNull.Value;
            kd.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("1;Ana\n2;Luis"), -1, out errores, ref dueno);
            // As in the tests, a null command text reads every record of the provider, so here
            // both records written just above come back.
            object registros = kd.AS_GetRecords("EMPLEADOS", -1, out leidos, 0, null, ref parametros, ref dueno);
            Console.WriteLine("Registros leidos (" + leidos + "): " + Encoding.UTF8.GetString((byte[])registros).Replace("\n", " | "));

            int resultado = kd.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out datos, out error);
            // string.Join throws on a null array, so an empty array takes the place of datos when
            // the call leaves it null.
            Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(", ", (object[])datos ?? new object[0]) + error);
        }
    }
}
