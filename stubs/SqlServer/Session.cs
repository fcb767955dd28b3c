// Part of the ACT7 stand-in (see Program.cs): one client connection, speaking TDS 7.4 as far as Mono's
// System.Data.SqlClient needs it: PRELOGIN without encryption, LOGIN7, SQL batches, RPC calls of
// sp_executesql with their parameters, and the reply tokens (result sets, row counts, ENVCHANGE,
// ERROR, DONE). Each batch received is written to the console, one line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
	class Session
	{
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
		static int lastId = 50;
		readonly TcpClient client;
		readonly NetworkStream net;
		readonly Engine engine;
		readonly int id = Interlocked.Increment(ref lastId);
		readonly MemoryStream reply = new MemoryStream();
		readonly BinaryWriter w;
		int packetSize = 4096;
		string loginDatabase = "master";
		internal string Database = "master";

		internal Session(TcpClient client, Engine engine)
		{
			this.client = client;
			this.engine = engine;
			net = client.GetStream();
			w = new BinaryWriter(reply);
		}

		internal void Run()
		{
			try
			{
				byte type, status;
				for (byte[] m; (m = Read(out type, out status)) != null; Send())
				{
					if ((status & 0x08) != 0)
					{
						Database = loginDatabase; // sp_reset_connection of a pooled connection
						Token(0xE3, b => b.Write(new byte[] { 18, 0, 0 }));
					}
					try
					{
						switch (type)
						{
							case 0x12: PreLogin(); break;
							case 0x10: Login(m); break;
							case 0x01: Execute(Encoding.Unicode.GetString(m, BitConverter.ToInt32(m, 0), m.Length - BitConverter.ToInt32(m, 0)), null); break;
							case 0x03: Rpc(m); break;
							case 0x06: Done(0x20, 0); break;
							default: throw new SqlError(50000, "The stand-in does not take TDS requests of type " + type + ".");
						}
					}
					catch (SqlError e)
					{
						Fail(e);
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				client.Close();
			}
		}

		void PreLogin()
		{
			// Options (token, offset, length) up to FF, then their data: version 11.0.2100, encryption
			// not supported, instance name accepted, no thread id, no MARS.
			w.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
				11, 0, 0x08, 0x34, 0, 0, 2, 0, 0 });
		}

		void Login(byte[] m)
		{
			packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(m, 8)));
			string user = Field(m, 40), application = Field(m, 48), database = Field(m, 68);
			if (database == "") database = "master";
			Console.WriteLine("{0} login {1} ({2}), database {3}", id, user, application, database);
			if (!engine.Exists(database))
				throw new SqlError(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
			loginDatabase = Database = database;
			EnvChange(1, database, "master");
			Token(0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(Collation); b.Write((byte)0); });
			Token(0xAD, b =>
			{
				b.Write((byte)1);
				b.Write(new byte[] { 0x74, 0, 0, 4 });
				BVarchar(b, "Microsoft SQL Server");
				b.Write(new byte[] { 11, 0, 0x08, 0x34 });
			});
			EnvChange(4, packetSize.ToString(), "4096");
			Done(0, 0);
		}

		static string Field(byte[] m, int at)
		{
			return Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
		}

		/// <summary>An RPC request: sp_executesql (procedure id 10) with the statement, its declarations and the parameters.</summary>
		void Rpc(byte[] m)
		{
			int at = BitConverter.ToInt32(m, 0);
			int nameLength = BitConverter.ToUInt16(m, at);
			if (nameLength != 0xFFFF || BitConverter.ToUInt16(m, at + 2) != 10)
				throw new SqlError(50000, "The stand-in takes no RPC requests but sp_executesql.");
			at += 6;
			List<object> values = new List<object>();
			Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			while (at < m.Length && m[at] != 0xFF && m[at] != 0x80)
			{
				string name = Encoding.Unicode.GetString(m, at + 1, m[at] * 2);
				at += m[at] * 2 + 2;
				object value = Value(m, ref at);
				if (values.Count < 2) values.Add(value);
				else args[name] = value;
			}
			Execute((string)values[0], args);
		}

		static object Value(byte[] m, ref int at)
		{
			byte type = m[at++];
			if (type == 0xE7 || type == 0xEF) // nvarchar, nchar
			{
				int max = BitConverter.ToUInt16(m, at);
				at += 7;
				MemoryStream data = new MemoryStream();
				if (max == 0xFFFF) // nvarchar(max): total length, then chunks up to an empty one
				{
					bool none = BitConverter.ToInt64(m, at) == -1;
					at += 8;
					for (int n; !none && (n = BitConverter.ToInt32(m, at)) > 0; at += n) data.Write(m, at += 4, n);
					if (none) return null;
					at += 4;
				}
				else
				{
					int n = BitConverter.ToUInt16(m, at);
					at += 2;
					if (n == 0xFFFF) return null;
					data.Write(m, at, n);
					at += n;
				}
				return Encoding.Unicode.GetString(data.ToArray());
			}
			if (type == 0x26 || type == 0x68 || type == 0x6D) // intn, bitn, floatn
			{
				int length = m[at + 1];
				at += 2 + length;
				int from = at - length;
				switch (type == 0x6D ? -length : length)
				{
					case 0: return null;
					case 1: return (long)m[from];
					case 2: return (long)BitConverter.ToInt16(m, from);
					case 4: return (long)BitConverter.ToInt32(m, from);
					case 8: return BitConverter.ToInt64(m, from);
					case -4: return (double)BitConverter.ToSingle(m, from);
					default: return BitConverter.ToDouble(m, from);
				}
			}
			throw new SqlError(50000, "The stand-in takes no parameters of TDS type " + type + ".");
		}

		void Execute(string sql, Dictionary<string, object> args)
		{
			StringBuilder line = new StringBuilder(Regex.Replace(sql, @"\s+", " ").Trim());
			args = args ?? new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (KeyValuePair<string, object> a in args)
			{
				string value = Convert.ToString(a.Value);
				line.Append(" [").Append(a.Key).Append('=').Append(value.Length > 80 ? value.Substring(0, 80) + "..." : value).Append(']');
			}
			Console.WriteLine("{0} {1}: {2}", id, Database, line);
			try
			{
				lock (engine) engine.Run(this, sql, args);
				Done(0, 0);
			}
			catch (SqlError e)
			{
				Fail(e);
			}
		}

		void Fail(SqlError e)
		{
			Console.WriteLine("{0} error {1}: {2}", id, e.Number, e.Message);
			Token(0xAA, b =>
			{
				b.Write(e.Number);
				b.Write((byte)1);
				b.Write((byte)16);
				b.Write((ushort)e.Message.Length);
				b.Write(Encoding.Unicode.GetBytes(e.Message));
				BVarchar(b, Environment.MachineName + "\\" + Program.Instance);
				BVarchar(b, "");
				b.Write(1);
			});
			Done(2, 0);
		}

		internal void Use(string database)
		{
			if (!engine.Exists(database))
				throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
			EnvChange(1, database, Database);
			Database = database;
		}

		internal void Count(long rows)
		{
			Done(0x11, rows);
		}

		/// <summary>A result set: integers as bigint, other numbers as float, everything else as nvarchar.</summary>
		internal void Rows(string[] names, List<object[]> rows)
		{
			char[] kinds = new char[names.Length];
			w.Write((byte)0x81);
			w.Write((ushort)names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				foreach (object[] row in rows)
				{
					object v = row[i];
					char kind = v is long || v is int || v is short ? 'i' : v is double || v is float || v is decimal ? 'f' : v is DBNull || v == null ? kinds[i] : 's';
					kinds[i] = kinds[i] == '\0' || kinds[i] == kind ? kind : kind == 's' || kinds[i] == 's' ? 's' : 'f';
				}
				w.Write(0);
				w.Write((ushort)1);
				if (kinds[i] == 'i' || kinds[i] == 'f') w.Write(new byte[] { (byte)(kinds[i] == 'i' ? 0x26 : 0x6D), 8 });
				else
				{
					w.Write((byte)0xE7);
					w.Write((ushort)8000);
					w.Write(Collation);
				}
				BVarchar(w, names[i]);
			}
			foreach (object[] row in rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < names.Length; i++)
				{
					bool none = row[i] is DBNull || row[i] == null;
					if (kinds[i] == 'i' || kinds[i] == 'f') w.Write((byte)(none ? 0 : 8));
					if (none && kinds[i] != 'i' && kinds[i] != 'f') w.Write((ushort)0xFFFF);
					else if (none) continue;
					else if (kinds[i] == 'i') w.Write(Convert.ToInt64(row[i]));
					else if (kinds[i] == 'f') w.Write(Convert.ToDouble(row[i]));
					else
					{
						byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
						w.Write((ushort)text.Length);
						w.Write(text);
					}
				}
			}
			Done(0x11, rows.Count);
		}

		void Done(ushort status, long rows)
		{
			w.Write((byte)0xFD);
			w.Write(status);
			w.Write((ushort)0);
			w.Write(rows);
		}

		void EnvChange(byte kind, string now, string was)
		{
			Token(0xE3, b => { b.Write(kind); BVarchar(b, now); BVarchar(b, was); });
		}

		void Token(byte type, Action<BinaryWriter> body)
		{
			MemoryStream data = new MemoryStream();
			body(new BinaryWriter(data));
			w.Write(type);
			w.Write((ushort)data.Length);
			w.Write(data.ToArray());
		}

		static void BVarchar(BinaryWriter b, string text)
		{
			b.Write((byte)text.Length);
			b.Write(Encoding.Unicode.GetBytes(text));
		}

		byte[] Read(out byte type, out byte status)
		{
			MemoryStream message = new MemoryStream();
			byte[] head = new byte[8];
			type = status = 0;
			for (bool first = true; Fill(head); first = false)
			{
				if (first)
				{
					type = head[0];
					status = head[1];
				}
				byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
				if (!Fill(body)) break;
				message.Write(body, 0, body.Length);
				if ((head[1] & 1) != 0) return message.ToArray();
			}
			return null;
		}

		bool Fill(byte[] buffer)
		{
			for (int at = 0, n; at < buffer.Length; at += n)
				if ((n = net.Read(buffer, at, buffer.Length - at)) <= 0) return false;
			return true;
		}

		/// <summary>Sends the reply gathered so far as tabular-result packets of the negotiated size.</summary>
		void Send()
		{
			byte[] data = reply.ToArray();
			reply.SetLength(0);
			int at = 0, number = 1;
			do
			{
				int n = Math.Min(packetSize - 8, data.Length - at);
				byte[] packet = new byte[n + 8];
				packet[0] = 4;
				packet[1] = (byte)(at + n == data.Length ? 1 : 0);
				packet[2] = (byte)((n + 8) >> 8);
				packet[3] = (byte)(n + 8);
				packet[4] = (byte)(id >> 8);
				packet[5] = (byte)id;
				packet[6] = (byte)number++;
				Buffer.BlockCopy(data, at, packet, 8, n);
				net.Write(packet, 0, n + 8);
				at += n;
			}
			while (at < data.Length);
		}
	}
}
