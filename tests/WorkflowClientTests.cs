/*
 * Runs xUnit tests of WorkflowClient against the AppServer host in the same process. Every test
 * first calls Conectar or Entrar, which start the host on a free loopback port with the single
 * provider Empleados and point the client at it, and Dispose aborts the host after each test. The
 * fields salida and error take the out values of each call.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Kactus.WorkflowBridge;
using Xunit;

public class WorkflowClientTests : IDisposable
{
    ServiceHost host;
    int puerto;
    WorkflowClient kwf = new WorkflowClient();
    object salida;
    string error;

    /// <summary>Starts the stand-in server on a free port and connects the client to it.</summary>
    void Conectar(int segundosInactividad = 60)
    {
        // Binding to port 0 makes the system choose a free port, and the listener is stopped at
        // once so the host can bind that port.
        TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        host = AppServer.Program.Iniciar(puerto, segundosInactividad, new[] { "Empleados" });
        kwf.Set_Appserver("localhost", puerto.ToString());
    }

    void Entrar(int segundosInactividad = 60)
    {
        Conectar(segundosInactividad);
        Assert.Equal(0, kwf.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
    }

    public void Dispose()
    {
        host.Abort();
    }

    [Fact]
    public void ProgramLogin_devuelve_usuario_y_sesion_o_el_error_del_servidor()
    {
        Entrar();
        Assert.Equal("ana", ((object[])salida)[0]);
        Assert.StartsWith("urn:uuid:", (string)((object[])salida)[1]);

        Assert.NotEqual(0, kwf.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
        Assert.Equal("Falta la contraseña", error);

        // A second Set_Appserver leaves open only the connection of the channel it builds.
        kwf.Set_Appserver("localhost", puerto.ToString());
        // Filtering on the remote port counts only the client's ends of connections to the host,
        // because the host's own ends have the client's port as their remote port.
        Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
            .Count(c => c.RemoteEndPoint.Port == puerto && c.State == TcpState.Established));
    }

    [Fact]
    public void Llamadas_MIDAS_por_IAppServer()
    {
        Entrar();
        Midas.IAppServer app = kwf;
        object parametros = 5, owner = "o";
        int cuenta;

        Assert.Equal("Empleados", app.AS_GetProviderNames());
        // A null CommandText adds nothing to the server's CommandText + "|" + joined Params, so
        // "|5" shows that the single value 5 reached the server as a one-element array; RecsOut is
        // that array's length, 1.
        Assert.Equal("|5", Encoding.UTF8.GetString((byte[])app.AS_GetRecords("Empleados", -1, out cuenta, 0, null, ref parametros, ref owner)));
        Assert.Equal(1, cuenta);
        Assert.Equal("", parametros);
        Assert.Equal("''", app.AS_DataRequest("Empleados", DBNull.Value));
        Assert.Equal("Empleados", app.AS_GetParams("Empleados", ref owner));
        Assert.Equal("fila", app.AS_RowRequest("Empleados", "fila", 1, ref owner));
        app.AS_Execute("Empleados", "UPDATE", ref parametros, ref owner);
        Assert.Equal("UPDATE", parametros);
        // The server returns null and sets OwnerData to the delta's length, 3; the test expects
        // the null to come back as DBNull.Value.
        Assert.Equal(DBNull.Value, app.AS_ApplyUpdates("Empleados", new byte[3], 0, out cuenta, ref owner));
        Assert.Equal(0, cuenta);
        Assert.Equal(3, owner);
    }

    [Fact]
    public void Llamadas_del_workflow()
    {
        Entrar();
        // DBNull is expected to reach the server as one element; Generic returns the element count
        // and echoes the elements reversed.
        Assert.Equal(1, kwf.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
        Assert.InRange(kwf.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        kwf.AsignaEmpresa(new object[] { "EMP01" });
        kwf.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ana", out salida);
        Assert.Equal(new object[] { "EMP01\\A\\NOM001" }, salida);
        kwf.ActualizarSalidas("NOM001");
        Assert.Equal(2, kwf.GenerarRMT(new object[] { "R1", "R2" }));
        Assert.Equal(0, kwf.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        Assert.Equal(new object[] { "SELECT 1" }, salida);
        Assert.Equal(1, kwf.EjecutarSQL(new object[] { "" }, out salida, out error));
        Assert.Equal("Sentencia SQL vacía", error);
    }

    [Fact]
    public void Un_fallo_del_servidor_es_COMException_con_su_texto_sin_reconectar()
    {
        Conectar();
        Assert.Contains("iniciar sesión", Assert.Throws<COMException>(() => kwf.BuscarFechaServidor()).Message);

        Assert.Equal(0, kwf.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        kwf.AsignaEmpresa(new object[] { "EMP01" });
        object owner = null;
        Assert.Contains("Proveedor desconocido: Cargos", Assert.Throws<COMException>(() => ((Midas.IAppServer)kwf).AS_GetParams("Cargos", ref owner)).Message);
        kwf.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ana", out salida);
        // The company set before the fault is still there, so the fault did not make the client
        // open a new session.
        Assert.Equal(new object[] { "EMP01\\A\\NOM001" }, salida);
    }

    [Fact]
    public void Una_sesion_expirada_se_reconstruye_y_repite_la_llamada()
    {
        Entrar(1);
        kwf.AsignaEmpresa(new object[] { "EMP01" });
        // Sleeping 1.5 s passes the 1-second inactivity limit, so the next call gets the
        // expired-session fault.
        Thread.Sleep(1500);
        // The call only succeeds if the client opened a new session and logged in again, because
        // the server rejects calls made without a login.
        Assert.Equal(2, kwf.Generic(new object[] { "a", "b" }, out salida));
        Assert.Equal(new object[] { "b", "a" }, salida);
        kwf.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ana", out salida);
        // The new session has no company, so the path starts with an empty company: the earlier
        // AsignaEmpresa is not repeated.
        Assert.Equal(new object[] { "\\A\\NOM001" }, salida);
    }

    [Fact]
    public void Sin_servidor_la_llamada_da_la_sesion_expirada()
    {
        Entrar();
        host.Close();
        Assert.Contains("Su Sesión ha expirado", Assert.Throws<COMException>(() => kwf.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void Tipos_de_argumento()
    {
        Entrar();
        Assert.Throws<COMException>(() => kwf.GenerarRMT("R1"));
        Assert.Throws<InvalidCastException>(() => ((Midas.IAppServer)kwf).AS_DataRequest("Empleados", "dato"));
    }

    [Fact]
    public void Dispose_cierra_el_canal()
    {
        Entrar();
        kwf.Dispose();
        Assert.Throws<COMException>(() => kwf.GenerarRMT(new object[0]));
    }
}
