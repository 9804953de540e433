/*
 * Runs KNmCvCon against an AppServer host inside the test process over net.tcp and checks each
 * member's result against what that server sends back. The constructor finds a free loopback port,
 * routes Console output into a DroppingWriter so the server's one line per call can be asserted,
 * opens the host with the single provider "Empleados" and points the client at it. Dispose aborts
 * the host. Each test logs in first because the server faults any other call on a session that has
 * not logged in. DroppingWriter can also abort the session right after the server prints a chosen
 * call, so the client loses that reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmCvConBD;
using Xunit;

// Each test hosts the stand-in application server on a free loopback port and uses KNmCvCon as a
// COM client does: Set_Appserver, ProgramLogin, then the call.
public class KNmCvConTests : IDisposable
{
    readonly int port;
    readonly DroppingWriter printed = new DroppingWriter();
    ServiceHost host;
    readonly KNmCvCon con = new KNmCvCon();
    object dataOut, ownerData;
    string error;

    public KNmCvConTests()
    {
        // Port 0 makes the OS pick a free loopback port; the listener is stopped again so the host
        // can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // SetOut is process-wide, so the lines that AppServer's Called writes on its service
        // threads land in printed.
        Console.SetOut(printed);
        // Open clears the server's static data and params dictionaries, so each test starts with
        // nothing stored.
        host = AppServer.AppServer.Open(port, "Empleados");
        con.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        host.Abort();
    }

    // Takes what the server prints; after it prints the line DropAfter, the server runs that call
    // but its session is dropped, so the client gets no reply.
    class DroppingWriter : StringWriter
    {
        /// <summary>
        /// Must equal the whole printed line, for example "EjecutarSQL [INSERT 1]" for pDataIN {
        /// "INSERT 1" }, since the server prints arrays in brackets.
        /// </summary>
        public string DropAfter;

        public override void WriteLine(string value)
        {
            base.WriteLine(value);
            // Called prints before it checks login and before the operation body runs, so the
            // server still carries out the call and only the reply is lost.
            // OperationContext.Current belongs to that call because WriteLine runs on its service
            // thread.
            if (value == DropAfter)
                OperationContext.Current.Channel.Abort();
        }

        public int Count(string line)
        {
            // Counts exact whole-line matches across everything printed so far.
            return ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None).Count(printedLine => printedLine == line);
        }
    }

    int Login(string user)
    {
        return con.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    [Fact]
    public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
    {
        Assert.Equal(0, Login("ana"));
        Assert.Equal(new object[] { "ana", "clave" }, (object[])dataOut);
        // A second login with an empty user on the same session returns 1 and the refusal text.
        Assert.Equal(1, Login(""));
        Assert.Equal("Usuario vacío: ingreso rechazado", error);
    }

    [Fact]
    public void Generic_ReturnsTheServersAnswer()
    {
        Login("ana");
        Assert.Equal(2, con.Generic(new object[] { "uno", "dos" }, out dataOut));
        Assert.Equal(new object[] { "uno", "dos" }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServersClock()
    {
        Login("ana");
        // A one-minute margin on each side covers the call time, because client and server read
        // the same machine clock.
        Assert.InRange(con.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_ReachesTheServer()
    {
        Login("ana");
        con.ActualizarSalidas("NM001");
        Assert.Contains("ActualizarSalidas NM001", printed.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsAPathForEachProgram()
    {
        Login("ana");
        con.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMEMPLEA" }, "/p", "A", "ADMIN", out dataOut);
        Assert.Equal(new object[] { "NMNOMINA /p", "NMEMPLEA /p" }, (object[])dataOut);
    }

    [Fact]
    public void GenerarRMT_ReturnsTheServersCount()
    {
        Login("ana");
        // The server returns pDataIN.Length, so three items give 3.
        Assert.Equal(3, con.GenerarRMT(new object[] { "2026", "12", "01" }));
    }

    [Fact]
    public void AsignaEmpresa_ReachesTheServer()
    {
        Login("ana");
        con.AsignaEmpresa(new object[] { "420" });
        // The server prints the array as "[420]", which proves the call arrived with its item.
        Assert.Contains("AsignaEmpresa [420]", printed.ToString());
    }

    [Fact]
    public void EjecutarSQL_ReturnsTheServersAnswerAndError()
    {
        Login("ana");
        Assert.Equal(0, con.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
        Assert.Equal(1, con.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Instrucción SQL vacía", error);
    }

    [Fact]
    public void AS_GetProviderNames_ListsTheProviders()
    {
        Login("ana");
        Assert.Equal("Empleados", con.AS_GetProviderNames());
    }

    [Fact]
    public void AS_ApplyUpdates_ThenAS_GetRecords_ReturnsTheDataPacket()
    {
        Login("ana");
        int count;
        object parameters = DBNull.Value;
        // Before any AS_ApplyUpdates the server has nothing stored for the provider, so it returns
        // null with RecsOut 0.
        Assert.Null(con.AS_GetRecords("Empleados", -1, out count, 0, null, ref parameters, ref ownerData));
        Assert.Equal(0, count);
        // The server returns null here, and the test expects the client to hand that back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, con.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out count, ref ownerData));
        Assert.Equal(0, count);
        // The server returns the stored delta as-is and reports any stored value as one record.
        Assert.Equal(new byte[] { 1, 2, 3 }, con.AS_GetRecords("Empleados", -1, out count, 0, null, ref parameters, ref ownerData));
        Assert.Equal(1, count);
        // The printed line shows DBNull.Value reaching the server as an empty array "[]". The two
        // spaces come from the null CommandText. The test expects the ref value to come back as
        // "".
        Assert.Equal("", parameters);
        Assert.Contains("AS_GetRecords Empleados -1 0  []", printed.ToString());
    }

    [Fact]
    public void AS_Execute_ThenAS_GetParams_ReturnsTheParams()
    {
        Login("ana");
        object parameters = "activo";
        con.AS_Execute("Empleados", "ACTUALIZAR", ref parameters, ref ownerData);
        Assert.Equal("activo", con.AS_GetParams("Empleados", ref ownerData));
    }

    [Fact]
    public void AS_DataRequest_SendsTheArrayOrAnEmptyItemForDBNull()
    {
        Login("ana");
        Assert.Equal("a,b", con.AS_DataRequest("Empleados", new object[] { "a", "b" }));
        // DBNull.Value reaches the server as an empty array, and string.Join turns that into "".
        Assert.Equal("", con.AS_DataRequest("Empleados", DBNull.Value));
    }

    [Fact]
    public void AS_RowRequest_ReturnsTheRow()
    {
        Login("ana");
        Assert.Equal("fila", con.AS_RowRequest("Empleados", "fila", 0, ref ownerData));
    }

    [Fact]
    public void LostReply_EjecutarSQLAndAS_ApplyUpdatesLogInAgainWithoutResending_AS_ExecuteDoesNot()
    {
        Login("ana");
        // The server runs this INSERT, but the client gets no reply and is expected to throw
        // COMException.
        printed.DropAfter = "EjecutarSQL [INSERT 1]";
        Assert.Throws<COMException>(() => con.EjecutarSQL(new object[] { "INSERT 1" }, out dataOut, out error));
        printed.DropAfter = "AS_ApplyUpdates Empleados [1] 0";
        int count;
        Assert.Throws<COMException>(() => con.AS_ApplyUpdates("Empleados", new byte[] { 1 }, 0, out count, ref ownerData));
        // Each dropped call was printed only once, so the client did not send it again after
        // losing the reply.
        Assert.Equal(1, printed.Count("EjecutarSQL [INSERT 1]"));
        Assert.Equal(1, printed.Count("AS_ApplyUpdates Empleados [1] 0"));
        // Three logins: the first one, then one after each lost reply.
        Assert.Equal(3, printed.Count("ProgramLogin [ana,clave]"));
        // A later call succeeds on the session the client logged in again.
        Assert.Equal(0, con.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));

        host.Abort();
        host = AppServer.AppServer.Open(port, "Empleados");
        // Clearing printed limits the next check to what the restarted host receives.
        printed.GetStringBuilder().Clear();
        object parameters = "activo";
        // After the host restart the call throws, and no AS_Execute line reaches the new host.
        Assert.Throws<COMException>(() => con.AS_Execute("Empleados", "ACTUALIZAR", ref parameters, ref ownerData));
        Assert.DoesNotContain("AS_Execute", printed.ToString());
    }

    [Fact]
    public void ServerFault_BecomesACOMExceptionWithTheServersText()
    {
        Login("ana");
        // "Otro" is not among the host's providers, so Provider faults, and the test expects the
        // fault text as the COMException message.
        COMException ex = Assert.Throws<COMException>(() => con.AS_GetParams("Otro", ref ownerData));
        Assert.Equal("Proveedor desconocido: Otro", ex.Message);
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        Login("ana");
        con.Dispose();
        COMException ex = Assert.Throws<COMException>(() => con.Generic(new object[] { "uno" }, out dataOut));
        // After Dispose, a call fails with a COMException whose message starts with
        // ObjectDisposedException's full type name.
        Assert.StartsWith(typeof(ObjectDisposedException).FullName, ex.Message);
    }
}
