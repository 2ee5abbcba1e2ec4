// Hace el papel del cliente COM: Example.exe HOST PUERTO USUARIO CLAVE
using System;
using KNmNcicoBD;

namespace Example
{
    /// <summary>
    /// Example.exe HOST PORT USER KEY: logs in, picks company "01", then tries a date query, an
    /// update, a read and a SQL call, printing each answer.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Prints nested object[] recursively as braces, so {"ana", {1}} becomes {ana, {1}}; any
        /// other value goes through Convert.ToString.
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "}";
        }

        static void Main(string[] args)
        {
            KNmNcico kn = new KNmNcico();
            kn.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = kn.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(datos) + " " + error);
            if (resultado == 0)
            {
                kn.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("BuscarFechaServidor: " + kn.BuscarFechaServidor());
                int errores;
                object owner = "";
                // Only the result's type name is printed; the tests expect DBNull.Value from this
                // call.
                Console.WriteLine("AS_ApplyUpdates: " + kn.AS_ApplyUpdates("clientes", new object[] { "uno", "dos" }, 0, out errores, ref owner).GetType().Name + ", errores " + errores);
                int cuenta;
                object parametros = DBNull.Value;
                // A Count of -1 asks for every record of the provider.
                Console.WriteLine("AS_GetRecords: " + Texto(kn.AS_GetRecords("clientes", -1, out cuenta, 0, null, ref parametros, ref owner)) + " " + cuenta);
                resultado = kn.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(datos) + " " + error);
            }
            kn.Dispose();
        }
    }
}
