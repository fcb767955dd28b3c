// Stand-in for the SQL Server instance ACT7 that ActDiag manages (no database engine): it writes the
// instance's registry values as its installer would, answers the instance lookup on UDP 1434, speaks
// TDS 7.4 on the instance's TCP port (Session.cs) and runs the statement forms that ActDiag sends
// against one SQLite file per database (Engine.cs), made from seed.sql when the data folder is empty.
// Usage: mono SqlServer.exe [data folder]; the folder defaults to Data beside SqlServer.exe.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace SqlServer
{
	static class Program
	{
		internal const string Instance = "ACT7";
		internal const string Version = "11.0.2100.60";
		const string InstanceKey = @"SOFTWARE\Microsoft\Microsoft SQL Server\ACT7";

		static void Main(string[] args)
		{
			string home = AppDomain.CurrentDomain.BaseDirectory;
			Engine engine = new Engine(Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(home, "Data")));
			engine.Seed(Path.Combine(home, "seed.sql"));
			int port;
			using (RegistryKey tcp = Register(home))
				int.TryParse(Convert.ToString(tcp.GetValue("TcpPort")), out port);
			TcpListener listener = new TcpListener(IPAddress.Any, port);
			listener.Start();
			int listening = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(() => Browse(listening)) { IsBackground = true }.Start();
			Console.WriteLine("{0} ready: tcp port {1}, udp port 1434, data in {2}", Instance, listening, engine.Folder);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(new Session(client, engine).Run) { IsBackground = true }.Start();
			}
		}

		/// <summary>Writes the values the installer writes, keeping those already there, and returns the Tcp key.</summary>
		static RegistryKey Register(string home)
		{
			RegistryKey machine = Registry.LocalMachine;
			using (RegistryKey net = machine.CreateSubKey(InstanceKey + @"\MSSQLServer\SuperSocketNetLib"))
			using (RegistryKey setup = machine.CreateSubKey(InstanceKey + @"\Setup"))
			using (RegistryKey service = machine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MSSQL$" + Instance))
			{
				Keep(net, "ProtocolList", new string[] { "tcp", "np" }, RegistryValueKind.MultiString);
				Keep(setup, "SQLPath", home.TrimEnd('/', '\\'), RegistryValueKind.String);
				Keep(service, "ObjectName", "LocalSystem", RegistryValueKind.String);
				RegistryKey tcp = net.CreateSubKey("Tcp");
				Keep(tcp, "TcpPort", "1433", RegistryValueKind.String);
				Keep(tcp, "TcpDynamicPorts", "", RegistryValueKind.String);
				Keep(tcp, "TcpHideFlag", 0, RegistryValueKind.DWord);
				return tcp;
			}
		}

		static void Keep(RegistryKey key, string name, object value, RegistryValueKind kind)
		{
			if (key.GetValue(name) == null) key.SetValue(name, value, kind);
		}

		/// <summary>The SQL Server Browser's answer: 04 + instance name asks for one instance, 02/03 for all.</summary>
		static void Browse(int port)
		{
			UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 1434));
			byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Environment.MachineName + ";InstanceName;" + Instance +
				";IsClustered;No;Version;" + Version + ";tcp;" + port + ";;");
			byte[] reply = new byte[text.Length + 3];
			reply[0] = 5;
			reply[1] = (byte)text.Length;
			reply[2] = (byte)(text.Length >> 8);
			text.CopyTo(reply, 3);
			while (true)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] ask = udp.Receive(ref from);
				if (ask.Length == 0) continue;
				string name = Encoding.ASCII.GetString(ask, 1, ask.Length - 1).TrimEnd('\0');
				Console.WriteLine("udp {0}: instance lookup {1:x2} {2}", from, ask[0], name);
				if (ask[0] == 2 || ask[0] == 3 || ask[0] == 4 && string.Equals(name, Instance, StringComparison.OrdinalIgnoreCase))
					udp.Send(reply, reply.Length, from);
			}
		}
	}
}
