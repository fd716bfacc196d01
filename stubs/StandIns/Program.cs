// Entry point of the local stand-ins for the outside servers (TSA, update web service) and the GOST token maker.
using System;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length >= 2 && args[0] == "tsa")
        {
            TsaServer.Run(int.Parse(args[1]), args.Length > 2 ? args[2] : null);
        }
        else if (args.Length == 4 && args[0] == "update")
        {
            UpdateServer.Run(int.Parse(args[1]), new Version(args[2]), args[3]);
        }
        else if (args.Length == 4 && args[0] == "gost-token")
        {
            GostToken.Make(args[1], args[2], args[3]);
        }
        else
        {
            Console.Error.WriteLine("usage: StandIns.exe tsa PORT [USER:PASSWORD]");
            Console.Error.WriteLine("       StandIns.exe update PORT VERSION FILE");
            Console.Error.WriteLine("       StandIns.exe gost-token DIR PIN SERIAL");
            return 2;
        }
        return 0;
    }
}
