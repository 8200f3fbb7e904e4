// Stand-in for the way to the evveno relay (see Program.cs): NewsLook calls the relay over HTTPS through its proxy, so this
// server, as that proxy, answers a CONNECT request and joins the tunnel to the relay's HTTPS endpoint of this server
// (setting RelayEndpoint, host:port), whatever host the request names. Other requests go on to the SOAP endpoints.
using System.Buffers;
using System.IO.Pipelines;
using System.Net.Sockets;
using System.Text;
using Microsoft.AspNetCore.Connections;

namespace SoapServer
{
	public static class Tunnel
	{
		public static async Task Run(ConnectionContext context, ConnectionDelegate next, string relayEndpoint)
		{
			PipeReader input = context.Transport.Input;
			ReadResult read = await input.ReadAsync();
			while (read.Buffer.Length < 8 && !read.IsCompleted)
			{
				input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
				read = await input.ReadAsync();
			}
			if (Encoding.ASCII.GetString(read.Buffer.Slice(0, Math.Min(read.Buffer.Length, 8)).ToArray()) != "CONNECT ")
			{
				input.AdvanceTo(read.Buffer.Start);
				await next(context);
				return;
			}
			SequencePosition? end;
			while ((end = HeadEnd(read.Buffer)) == null && !read.IsCompleted)
			{
				input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
				read = await input.ReadAsync();
			}
			if (end == null)
				return;
			input.AdvanceTo(end.Value);
			string[] hostPort = relayEndpoint.Split(':');
			using TcpClient relay = new TcpClient();
			await relay.ConnectAsync(hostPort[0], int.Parse(hostPort[1]));
			NetworkStream tunnel = relay.GetStream();
			await context.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
			await Task.WhenAny(input.CopyToAsync(tunnel), tunnel.CopyToAsync(context.Transport.Output));
		}

		/// <summary>The position after the blank line that ends the request's head, or null when it has not come yet</summary>
		private static SequencePosition? HeadEnd(ReadOnlySequence<byte> buffer)
		{
			SequenceReader<byte> reader = new SequenceReader<byte>(buffer);
			if (!reader.TryReadTo(out ReadOnlySequence<byte> _, Encoding.ASCII.GetBytes("\r\n\r\n")))
				return null;
			return reader.Position;
		}
	}
}
