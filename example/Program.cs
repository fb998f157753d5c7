// Does the desktop host's part: Example.exe HOST PORT USER
using KBpMarakBD;
using System;

class Program
{
    static void Main(string[] args)
    {
        KBpMarak kbp = new KBpMarak();
        // Must come before ProgramLogin, since every later call in Main goes to the host and port
        // given here.
        kbp.Set_Appserver(args[0], args[1]);

        // ownerData starts null, and the same variable goes by ref to every AS_ call.
        object dataOut, ownerData = null;
        string error;
        int login = kbp.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + ((object[])dataOut)[0] + " '" + error + "'");

        int errores;
        foreach (string registro in new[] { "1;Ana", "2;Luis" })
        {
            object resultado = kbp.AS_ApplyUpdates("Empleados", registro, 0, out errores, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + resultado.GetType().Name + ", errores " + errores);
        }

        int recsOut;
        // Params goes in as DBNull.Value, which the tests expect to come back as an empty string.
        object param = DBNull.Value;
        // Count -1 asks for every record rather than a limited number.
        object registros = kbp.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref param, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " registros\n" + registros);

        Console.WriteLine("BuscarFechaServidor: " + kbp.BuscarFechaServidor());
        kbp.Dispose();
    }
}
