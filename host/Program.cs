// dotnet run --project host [commands-file]: starts the game headless and reads typed commands
// from the file, or from standard input.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Session session = Session.Start();
			using (TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In)
				Commands.Run(session, input, Console.Out);
			session.Stop();
			return 0;
		}
	}
}
