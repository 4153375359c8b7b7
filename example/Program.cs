// The library's start: does the COM caller's part, which this machine lacks.
// Example.exe HOST PORT USER PASSWORD
using System;
using System.Linq;
using Kactus.WorkflowBridge;
using Microsoft.VisualBasic;

public static class Program
{
    /// <summary>
    /// Renders any call result as text for the console: DBNull by name, a byte array by its length,
    /// an object array as its elements rendered the same way inside braces, and anything else
    /// through Convert.ToString, which gives an empty string for null.
    /// </summary>
    static string Texto(object valor)
    {
        if (valor is DBNull) return "DBNull";
        if (valor is byte[]) return "paquete de " + ((byte[])valor).Length + " bytes";
        if (valor is object[]) return "{" + string.Join(", ", ((object[])valor).Select(Texto)) + "}";
        return Convert.ToString(valor);
    }

    public static void Main(string[] args)
    {
        // The client is created from its COM ProgID through late binding, and the same object is
        // then used through its Midas IAppServer interface.
        IKWfNtdoc kwf = (IKWfNtdoc)Interaction.CreateObject("KWfNtdocBD.KWfNtdoc");
        Midas.IAppServer app = (Midas.IAppServer)kwf;
        // parametros and owner are passed by ref to several calls below, so each call sees
        // whatever the previous one wrote into them.
        object salida, owner = "propietario", parametros = 5;
        string error;
        int recs;

        kwf.Set_Appserver(args[0], args[1]);
        // A nonzero result means the login failed and error holds the reason; the program stops
        // there, because the later calls run on the logged-in session.
        if (kwf.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error) != 0)
        {
            Console.WriteLine("ProgramLogin: " + error);
            return;
        }
        Console.WriteLine("ProgramLogin: " + Texto(salida));
        Console.WriteLine("Generic: " + kwf.Generic(new object[] { "a", 2 }, out salida) + " " + Texto(salida));
        Console.WriteLine("BuscarFechaServidor: " + kwf.BuscarFechaServidor());
        kwf.ActualizarSalidas("NOM001");
        kwf.AsignaEmpresa(new object[] { "EMP01" });
        kwf.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "A", args[2], out salida);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
        Console.WriteLine("GenerarRMT: " + kwf.GenerarRMT(new object[] { "R1", "R2" }));
        Console.WriteLine("EjecutarSQL: " + kwf.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error) + " " + Texto(salida) + " " + error);

        // Provider names arrive as one string joined with ';', and the first name is used for
        // every MIDAS call below.
        string proveedores = Texto(app.AS_GetProviderNames()), proveedor = proveedores.Split(';')[0];
        Console.WriteLine("AS_GetProviderNames: " + proveedores);
        Console.WriteLine("AS_GetRecords: " + Texto(app.AS_GetRecords(proveedor, -1, out recs, 0, "SELECT *", ref parametros, ref owner)) + ", " + recs + " parámetros");
        Console.WriteLine("AS_DataRequest: " + Texto(app.AS_DataRequest(proveedor, DBNull.Value)));
        Console.WriteLine("AS_GetParams: " + Texto(app.AS_GetParams(proveedor, ref owner)));
        Console.WriteLine("AS_RowRequest: " + Texto(app.AS_RowRequest(proveedor, "fila", 1, ref owner)));
        app.AS_Execute(proveedor, "UPDATE", ref parametros, ref owner);
        Console.WriteLine("AS_Execute: " + Texto(parametros));
        Console.WriteLine("AS_ApplyUpdates: " + Texto(app.AS_ApplyUpdates(proveedor, new byte[] { 1, 2, 3 }, 0, out recs, ref owner)) + ", " + recs + " errores, " + Texto(owner));
        ((IDisposable)kwf).Dispose();
    }
}
