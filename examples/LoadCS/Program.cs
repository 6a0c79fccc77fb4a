/*
 * Command-line entry that runs one card-scheme load or shows one function's stored-procedure setup
 * through EJCSLoader. Fewer than three arguments print usage and exit 1. Exactly three arguments
 * run Load_CS and exit 0 only when it returns 0. A fourth argument switches to
 * LoadSPConfiguration.
 */
using System;
using BelvoNia;

// The batch host's part: LoadCS <location> <procDate> <CS> [function]
// runs Load_CS for the card scheme and date, or prints LoadSPConfiguration's procedure and parameters for the function.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("Usage: LoadCS <location> <procDate> <CS> [function]");
            return 1;
        }
        EJCSLoader objLoader = new EJCSLoader();
        if (args.Length == 3)
        {
            string strResMsg;
            int iResult = objLoader.Load_CS(args[0], args[1], args[2], out strResMsg);
            Console.WriteLine(iResult + " " + strResMsg);
            return iResult == 0 ? 0 : 1;
        }
        string strProcName;
        string[,] strInParameters, strOutParameters;
        // Only location, card scheme and function are passed here, with a null content object, so
        // each parameter keeps its configured value.
        if (!objLoader.LoadSPConfiguration(args[0], args[2], null, args[3], out strProcName, out strInParameters, out strOutParameters))
        {
            Console.WriteLine("The configuration of <" + args[3] + "> was not loaded!");
            return 1;
        }
        Console.WriteLine("Procedure " + strProcName);
        // A null parameter array prints no lines. Each IN row holds name, type and value; each OUT
        // row holds name and type.
        for (int iIdx = 0; strInParameters != null && iIdx < strInParameters.GetLength(0); iIdx++)
            Console.WriteLine("IN  " + strInParameters[iIdx, 0] + " " + strInParameters[iIdx, 1] + " = " + strInParameters[iIdx, 2]);
        for (int iIdx = 0; strOutParameters != null && iIdx < strOutParameters.GetLength(0); iIdx++)
            Console.WriteLine("OUT " + strOutParameters[iIdx, 0] + " " + strOutParameters[iIdx, 1]);
        return 0;
    }
}
