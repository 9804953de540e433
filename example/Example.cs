// Plays the COM client's part: creates KNmCvCon as COM would, connects, logs in, calls each member
// of IAppServerGateway and IAppServer once and prints what it returns.
// Start: mono Example.exe <host> <port> <user> <password> <provider>
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmCvConBD;

static class Example
{
    /// <summary>
    /// Handles nested arrays by recursion, so { "a", new[] { 1, 2 } } prints as "[a,[1,2]]".
    /// </summary>
    static string Text(object value)
    {
        Array items = value as Array;
        return items == null ? Convert.ToString(value) : "[" + string.Join(",", items.Cast<object>().Select(Text)) + "]";
    }

    /// <summary>
    /// Only COMException is caught, so one failing member doesn't stop the run. Any other exception
    /// ends Main before Dispose.
    /// </summary>
    static void Call(string name, Func<string> call)
    {
        try
        {
            Console.WriteLine(name + ": " + call());
        }
        catch (COMException ex)
        {
            Console.WriteLine(name + ": COMException " + ex.Message);
        }
    }

    static void Main(string[] args)
    {
        // Fewer than five arguments throws IndexOutOfRangeException before any connection is made.
        string provider = args[4];
        KNmCvCon con = new KNmCvCon();
        con.Set_Appserver(args[0], args[1]);
        // ownerData is passed by ref to each AS_ call, so a value one call sets carries into the
        // next one.
        object dataOut, ownerData = null;
        string error;
        int count;
        // The operands are evaluated left to right, so ProgramLogin assigns dataOut and error
        // before Text reads them.
        Call("ProgramLogin", () => con.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) + " " + Text(dataOut) + " " + error);
        Call("Generic", () => con.Generic(new object[] { "uno", 2 }, out dataOut) + " " + Text(dataOut));
        Call("BuscarFechaServidor", () => con.BuscarFechaServidor().ToString());
        Call("ActualizarSalidas", () => { con.ActualizarSalidas("NM001"); return "hecho"; });
        Call("BuscarPathProgramaArreglo", () => { con.BuscarPathProgramaArreglo(new object[] { "NMNOMINA", "NMEMPLEA" }, "/p", "A", "ADMIN", out dataOut); return Text(dataOut); });
        Call("GenerarRMT", () => con.GenerarRMT(new object[] { "2026", "12" }).ToString());
        Call("AsignaEmpresa", () => { con.AsignaEmpresa(new object[] { "420" }); return "hecho"; });
        Call("EjecutarSQL", () => con.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM EMPLEADOS" }, out dataOut, out error) + " " + Text(dataOut) + " " + error);
        Call("AS_GetProviderNames", () => Text(con.AS_GetProviderNames()));
        // Concatenation runs AS_ApplyUpdates before it reads count, so the printed error count is
        // the one this call set.
        Call("AS_ApplyUpdates", () => Text(con.AS_ApplyUpdates(provider, new byte[] { 1, 2, 3 }, 0, out count, ref ownerData)) + " errores " + count);
        // A ref argument needs a variable, so each lambda declares its own parameters.
        Call("AS_GetRecords", () => { object parameters = DBNull.Value; return Text(con.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref ownerData)) + " registros " + count; });
        Call("AS_Execute", () => { object parameters = "activo"; con.AS_Execute(provider, "ACTUALIZAR", ref parameters, ref ownerData); return "hecho"; });
        Call("AS_GetParams", () => Text(con.AS_GetParams(provider, ref ownerData)));
        Call("AS_DataRequest", () => Text(con.AS_DataRequest(provider, new object[] { "a", "b" })));
        Call("AS_RowRequest", () => Text(con.AS_RowRequest(provider, "fila", 0, ref ownerData)));
        con.Dispose();
    }
}
