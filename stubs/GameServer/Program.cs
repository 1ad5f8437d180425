// Stand-in for the game's server: starts it on 127.0.0.1 at the port given on the command line.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer PORT");
				return 1;
			}
			Server server = new Server();
			server.Start(port);
			Console.WriteLine("game server on " + server.BaseUrl);
			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e)
			{
				e.Cancel = true;
				quit.Set();
			};
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
