using System;
using System.IO;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;

namespace DravoTec.WinForms.Internal
{
	//
    // Defines a class that can be used by a license implementor for
    // generating and verifying digital signatures.
    //
	/// <exclude/>
    internal sealed class RsaSigner : IDisposable
    {
        //
        // System fields.
        //
        internal static string KeyContainerName = "SysaVo_DravoTec";
        private const string seedTag = "__##cfx__";
        private static bool useSelfKeyStore = false;

		private RSACryptoServiceProvider provider;

        //
        // Generic function to get an RSA crypto service provider.
        // There is an option to use the default machine key or not.
        //
        private static RSACryptoServiceProvider getCryptoProvider()
        {
			CspParameters param = new CspParameters();
			param.KeyContainerName = KeyContainerName;
			param.Flags = CspProviderFlags.UseMachineKeyStore;

			if (useSelfKeyStore)
            {
				RSACryptoServiceProvider provider;

				// Create a new CSP service provider that has a new key pair
				try
				{
					provider = new RSACryptoServiceProvider(param);
				}
				catch
				{
					// the container may already exists
					try
					{
						provider = new RSACryptoServiceProvider();
					}
					catch
					{
						return null;
					}
				}

                try
                {
                    //
                    // Do not persist the key in the container.
                    //
                    provider.PersistKeyInCsp = false;
                }
                catch
                {
                }

                return provider;
            }
            else
            {
				RSACryptoServiceProvider provider;
				// try it
				try
				{
					provider = new RSACryptoServiceProvider();
				}
				catch
				{
					// not defined yet
					try
					{
						provider = new RSACryptoServiceProvider(param);
					}
					catch
					{
						return null;
					}
				}

                try
                {
                    provider.PersistKeyInCsp = false;
                }
                catch
                {
                }

                return provider;
            }
        }

        private static string readFile(string keyFileName)
        {
            StreamReader rdr = System.IO.File.OpenText(keyFileName);
            string keyText = rdr.ReadToEnd();
            rdr.Close();

            return keyText;
        }

        //
        // Function to create the CryptoServiceProvider from the XML
        // string value.
        //
	    private static RSACryptoServiceProvider getCryptoProviderFromXml(string keyText)
        {
            RSACryptoServiceProvider provider = getCryptoProvider();

			try
			{
				provider.FromXmlString(keyText);

				return provider;
			}
			catch
			{
				return null;
			}
        }

        //
        // Function to create the CryptoServiceProvider from the key
        // file.
        //
	    private static RSACryptoServiceProvider getCryptoProviderFromFile(
            string keyFileName)
        {
            string keyText = readFile(keyFileName);

            return getCryptoProviderFromXml(keyText);
        }

        //
        // Function to write a key file.
        //
	    private static void writeKeyFile(RSACryptoServiceProvider provider,
            string keyPubFileName, string keyFileName)
        {
            StreamWriter writer = System.IO.File.CreateText(keyPubFileName);
            writer.Write(provider.ToXmlString(false));
            writer.Close();

            writer = System.IO.File.CreateText(keyFileName);
            writer.Write(provider.ToXmlString(true));
            writer.Close();
        }

        //
        // Function to gracefully get rid of the RSA crypto service provider.
        //
		public void Dispose()
        {
            if (provider != null)
            {
                provider.Clear();
                provider = null;
            }
        }

        //
        // Constructors.
        //
        public RsaSigner()
        {
            this.provider = getCryptoProvider();
        }

        public RsaSigner(string keyFileName)
        {
            this.provider = getCryptoProviderFromFile(keyFileName);
        }

        public RsaSigner(string keyText, int arg)
        {
            this.provider = getCryptoProviderFromXml(keyText);
        }

        //
        // Function to save the specifed key pairs.
        //
	    public void SaveKeys(string keyPubFileName, string keyFileName)
        {
            writeKeyFile(provider, keyPubFileName, keyFileName);
        }

        //
        // Function to sign byte array, return normalized result.
        //
	    public string SignData(byte[] message, bool normalize)
        {
            SHA1CryptoServiceProvider SHA1Hasher =
                new SHA1CryptoServiceProvider();
            byte[] hashvalue = provider.SignData(message, SHA1Hasher);

            StringWriter writer = new StringWriter(
                        System.Globalization.CultureInfo.CurrentCulture);
            string signature = System.Convert.ToBase64String(hashvalue);

            if (normalize == true)
            {
                writer.Write(System.Convert.ToBase64String(message));
                writer.Write("\r\n");
            }

            writer.Write(signature);
            writer.Close();
            SHA1Hasher.Clear();
            return writer.ToString();
        }

        //
        // Function to sign a stream, return normalized result.
        //
	    public string SignStream(Stream rawdata, bool normalize)
        {
            int desired = (int)rawdata.Length;
            byte[] message = new byte[desired];
            rawdata.Position = 0;
            rawdata.Read(message, 0, desired);
            return SignData(message, normalize);
        }

        //
        // Function to verify signature.
        //
	    public bool VerifySignature(String message, String signature, ref ResourceKind reason)
        {
            byte[] messageBytes;
            byte[] signatureBytes;

            //
            // Something is very wrong with the format of message or
            // signature.
            //
            try
            {
                messageBytes = System.Convert.FromBase64String(message);
                signatureBytes = System.Convert.FromBase64String(signature);
            }
            catch
            {
                reason = ResourceKind.Panel;
                return false;
            }

            SHA1CryptoServiceProvider SHA1Hasher;

            try
            {
                SHA1Hasher = new SHA1CryptoServiceProvider();
            }
            catch
            {
                reason = ResourceKind.Window;
                return false;
            }

            bool verified = false;

            if (provider != null)
            {
                try
                {
                    byte[] hashvalue = SHA1Hasher.ComputeHash(messageBytes);
                    bool signed = provider.VerifyHash(hashvalue, null,
                            signatureBytes);

                    if (signed == true)
                        verified = true;
                    else
                        reason = ResourceKind.Tab;
                }
                catch
                {
                    reason = ResourceKind.Menu;
                }
            }

            SHA1Hasher.Clear();
            return verified;
        }
    }
}
