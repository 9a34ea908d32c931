// Stand-in for the public NTP server that GvGMenu.SyncDate asks for the time: a real NTP (RFC 5905) server over UDP
// on loopback port 123, answering each request with this machine's clock.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ntp
{
	public static class NtpServer
	{
		/// <summary>Listens on loopback port 123 on a background thread (the port is shared with other hosts here).</summary>
		public static void Start()
		{
			UdpClient sock = new UdpClient();
			sock.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			sock.Client.Bind(new IPEndPoint(IPAddress.Loopback, 123));
			new Thread(() => {
				while (true) {
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					byte[] req = sock.Receive(ref from);
					if (req.Length < 48) continue;
					byte[] rep = new byte[48];
					rep[0] = (byte)((req[0] & 0x38) | 4);	// LI 0, the client's version, mode 4 (server)
					rep[1] = 1;								// stratum 1: its own clock
					rep[2] = req[2];
					rep[3] = 0xEC;							// precision 2^-20 s
					rep[12] = (byte)'L'; rep[13] = (byte)'O'; rep[14] = (byte)'C'; rep[15] = (byte)'L';
					Array.Copy(req, 40, rep, 24, 8);		// originate = the client's transmit
					DateTime now = DateTime.UtcNow;
					Stamp(rep, 16, now);
					Stamp(rep, 32, now);
					Stamp(rep, 40, DateTime.UtcNow);
					sock.Send(rep, rep.Length, from);
				}
			}) { IsBackground = true, Name = "NtpServer" }.Start();
		}

		// NTP timestamp: big-endian seconds since 1900-01-01 (32 bit), then the fraction (32 bit)
		private static void Stamp(byte[] b, int at, DateTime utc)
		{
			double s = (utc - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			uint sec = (uint)Math.Floor(s), frac = (uint)((s - Math.Floor(s)) * 4294967296.0);
			for (int i = 0; i < 4; i++) {
				b[at + i] = (byte)(sec >> (24 - 8 * i));
				b[at + 4 + i] = (byte)(frac >> (24 - 8 * i));
			}
		}
	}
}
