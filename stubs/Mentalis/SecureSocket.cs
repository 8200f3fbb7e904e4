// Stand-in for Org.Mentalis.Security.Ssl (the Mentalis security library, not served by any registry).
// Not the Mentalis library: the members NNTPWorker calls, handing the TLS work on to System.Net.Security.SslStream.
using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Org.Mentalis.Security.Certificates;

namespace Org.Mentalis.Security.Ssl
{
	public enum SecureProtocol
	{
		None = 0,
		Ssl3 = 1,
		Tls1 = 2
	}

	[Flags]
	public enum SslAlgorithms
	{
		NONE = 0,
		RSA_RC4_128_MD5 = 1,
		RSA_RC4_128_SHA = 2,
		RSA_3DES_168_SHA = 4,
		RSA_AES_128_SHA = 8,
		RSA_AES_256_SHA = 16,
		NULL_COMPRESSION = 32
	}

	public enum ConnectionEnd
	{
		Server,
		Client
	}

	public enum CredentialVerification
	{
		/// <summary>the Verifier decides</summary>
		Manual,
		/// <summary>the chain and the common name are verified against the trusted roots</summary>
		Auto,
		/// <summary>no verification</summary>
		None
	}

	[Flags]
	public enum SecurityFlags
	{
		Default = 0
	}

	public delegate void CertVerifyEventHandler(SecureSocket socket, Certificate remote, CertificateChain chain, VerifyEventArgs e);

	public class VerifyEventArgs : EventArgs
	{
		public bool Valid = true;
	}

	public class SecurityOptions
	{
		public SecureProtocol Protocol;
		public SslAlgorithms AllowedAlgorithms;
		public ConnectionEnd Entity;
		public CredentialVerification VerificationType;
		public CertVerifyEventHandler Verifier;
		public SecurityFlags Flags;
		public string CommonName;

		public SecurityOptions(SecureProtocol protocol)
		{
			Protocol = protocol;
		}
	}

	/// <summary>
	/// A client socket that speaks TLS after Connect when the options name a protocol
	/// </summary>
	public class SecureSocket
	{
		private Socket socket;
		private SslStream stream;
		private SecurityOptions options;
		private byte[] pending = new byte[0];
		private int pendingOffset;

		public SecureSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType, SecurityOptions options)
		{
			socket = new Socket(addressFamily, socketType, protocolType);
			this.options = options;
		}

		public string CommonName
		{
			get { return options.CommonName; }
		}

		public void Connect(EndPoint remoteEP)
		{
			socket.Connect(remoteEP);
			if (options.Protocol == SecureProtocol.None)
				return;
			// Any protocol other than None, Ssl3 included, is negotiated by SslStream as TLS 1.0
			// to 1.2, and AllowedAlgorithms and Flags are never read. The Mentalis socket, by
			// contrast, speaks the protocol the options name and offers only the allowed cipher
			// suites.
			stream = new SslStream(new NetworkStream(socket, false), false, Validate);
			// the Mentalis TLS 1 protocol is handed on as the TLS family SslStream speaks
			stream.AuthenticateAsClient(options.CommonName, null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
		}

		private bool Validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			switch (options.VerificationType)
			{
				case CredentialVerification.None:
					return true;
				case CredentialVerification.Manual:
					VerifyEventArgs e = new VerifyEventArgs();
					if (options.Verifier != null)
						options.Verifier(this, new Certificate(new X509Certificate2(certificate)), new CertificateChain(chain), e);
					return e.Valid;
				default:
					return errors == SslPolicyErrors.None;
			}
		}

		public int Send(byte[] buffer, int size, SocketFlags socketFlags)
		{
			return Send(buffer, 0, size, socketFlags);
		}

		public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			if (stream == null)
				return socket.Send(buffer, offset, size, socketFlags);
			stream.Write(buffer, offset, size);
			stream.Flush();
			return size;
		}

		public int Receive(byte[] buffer)
		{
			return Receive(buffer, buffer.Length, SocketFlags.None);
		}

		public int Receive(byte[] buffer, int size, SocketFlags socketFlags)
		{
			if (stream == null)
				return socket.Receive(buffer, size, socketFlags);
			if (pendingOffset >= pending.Length)
				Fill();
			int count = Math.Min(size, pending.Length - pendingOffset);
			Array.Copy(pending, pendingOffset, buffer, 0, count);
			pendingOffset += count;
			return count;
		}

		/// <summary>
		/// The decrypted bytes that can be read without blocking
		/// </summary>
		public int Available
		{
			get
			{
				if (stream == null)
					return socket.Available;
				if (pendingOffset >= pending.Length && socket.Available > 0)
					Fill();
				return pending.Length - pendingOffset;
			}
		}

		private void Fill()
		{
			byte[] buffer = new byte[16384];
			int read = stream.Read(buffer, 0, buffer.Length);
			pending = new byte[read];
			Array.Copy(buffer, pending, read);
			pendingOffset = 0;
		}

		public void Close()
		{
			if (stream != null)
				stream.Close();
			socket.Close();
		}
	}
}

namespace Org.Mentalis.Security.Certificates
{
	public enum AuthType
	{
		Client,
		Server
	}

	public enum CertificateStatus
	{
		ValidCertificate,
		InvalidCertificate
	}

	public class Certificate
	{
		private X509Certificate2 certificate;

		public Certificate(X509Certificate2 certificate)
		{
			this.certificate = certificate;
		}

		public string ToString(bool verbose)
		{
			return certificate.ToString(verbose);
		}
	}

	public class CertificateChain
	{
		private X509Chain chain;

		public CertificateChain(X509Chain chain)
		{
			this.chain = chain;
		}

		public Certificate[] GetCertificates()
		{
			Certificate[] list = new Certificate[chain.ChainElements.Count];
			for (int i = 0; i < list.Length; i++)
				list[i] = new Certificate(chain.ChainElements[i].Certificate);
			return list;
		}

		public CertificateStatus VerifyChain(string commonName, AuthType type)
		{
			X509Certificate2 leaf = chain.ChainElements.Count > 0 ? chain.ChainElements[0].Certificate : null;
			if (leaf == null || !new X509Chain().Build(leaf) || leaf.GetNameInfo(X509NameType.DnsName, false) != commonName)
				return CertificateStatus.InvalidCertificate;
			return CertificateStatus.ValidCertificate;
		}
	}
}
