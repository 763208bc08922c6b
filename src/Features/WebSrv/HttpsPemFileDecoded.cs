/*
 * Loads a PEM file into public fields holding its certificates and RSA private key, and offers
 * static helpers to merge a key file and a certificate file into one PEM file and to check that a
 * key belongs to a certificate. The constructor decodes at once and only logs failures, so on
 * error the list can stay empty and the key null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Crypto.Parameters;
using ZalmeMex.Features.Log;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Math;

namespace ZalmeMex.Features.WebSrv
{
	/// <summary>
	/// Https certificate file decoded
	/// </summary>
	public class HttpsPemFileDecoded
	{
		#region variables

		/// <summary>
		///     X509 certificate
		/// </summary>
		public X509Certificate x509Certificate;

		/// <summary>
		///     X509 certificates
		/// </summary>
		public List<X509Certificate> x509Certificates;

		/// <summary>
		///     private key
		/// </summary>
		public RsaPrivateCrtKeyParameters privKey;

        /// <summary>
        /// file path
        /// </summary>
        private string _pemFile;

        /// <summary>
        /// Logger
        /// </summary>
        private CircularLog _logger;

		#endregion

		#region Constructors

		/// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pemFile"></param>
        /// <param name="logger"></param>
        public HttpsPemFileDecoded(string pemFile, CircularLog logger)
		{
			x509Certificates = new List<X509Certificate>();

			_pemFile = pemFile;

			_logger = logger;

			try
			{
				Decode();
			}
			catch (Exception e)
			{
				logger.Exception(e);
			}
		}

		#endregion

		#region Decode

		/// <summary>
		///     Decode bouncy castle pem file
		/// </summary>
		private void Decode()
		{
			// An empty or missing path returns without error, leaving the certificate list empty
			// and both fields null.
			if(string.IsNullOrEmpty(_pemFile) || !File.Exists(_pemFile))
			{
				return;
			}
			
			using(var strReader = new StreamReader(_pemFile))
			{
				var pemReader = new PemReader(strReader);

				var obj = pemReader.ReadObject();
				while(obj != null)
				{
					// Every certificate is appended, while x509Certificate keeps only the last one
					// read; likewise privKey keeps the last RSA key, and other PEM object types
					// are skipped.
					if(obj is X509Certificate)
					{
						x509Certificate = obj as X509Certificate;
						x509Certificates.Add(x509Certificate);
					}
					else if(obj is RsaPrivateCrtKeyParameters)
					{
						privKey = obj as RsaPrivateCrtKeyParameters;
					}

					obj = pemReader.ReadObject();
				}
					
			}
		}

		#endregion

		#region Private key management

		/// <summary>
		///     Combine files
		/// </summary>
		/// <param name="privateKeyFile"></param>
		/// <param name="certificateFile"></param>
		/// <param name="targetFile"></param>
		public static void CombineFiles(string privateKeyFile, string certificateFile, string targetFile)
		{
			// The target is overwritten with the key text followed by the certificate text,
			// concatenated as-is with no separator added, so a key file lacking a trailing newline
			// runs straight into the next line.
			using(var stream = new StreamWriter(targetFile))
			{
				using(var privateKeyStream = new StreamReader(privateKeyFile))
				{
					stream.Write(privateKeyStream.ReadToEnd());
				}

				using(var inputStream = new StreamReader(certificateFile))
				{
					stream.Write(inputStream.ReadToEnd());
				}
			}
		}

		/// <summary>
		///     Certificate and private key are compatible ?
		/// </summary>
		/// <param name="key"></param>
		/// <param name="certificates"></param>
		/// <returns></returns>
		public static bool CertificateAndPrivateKeyAreCompatible(RsaPrivateCrtKeyParameters key, List<X509Certificate> certificates)
		{
			// A key and a certificate match when their RSA moduli are equal; the loop returns true
			// on the first certificate that matches, and any exception during the comparison, such
			// as from a non-RSA certificate key, yields false.
			if(key == null || certificates.Count == 0)
			{
				return false;
			}

			try
			{
				foreach(var x509Certificate in certificates)
				{
					var certKey = x509Certificate.GetPublicKey() as RsaKeyParameters;

					var certModulus = certKey.Modulus;

					var keyModulus = key.Modulus;

					if(keyModulus.Equals(certModulus))
					{
						return true;
					}
				}
				
				return false;
			}
			catch
			{
				return false;
			}
		}

		#endregion
	}
}
