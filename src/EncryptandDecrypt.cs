/*
 * Wraps the crypto for a request/response exchange. A random AES-256 key is produced as 64
 * lowercase hex characters and carried under RSA-OAEP-SHA256 with a certificate's key pair. That
 * key then drives AES-GCM encryption of payload strings, with an IV built from a message reference
 * number. API keys take the same OAEP path as UTF-8 text, while SHA512withRSA signatures, a
 * SHA-256 hex checksum and a time-based reference string cover integrity and tracking. Most RSA
 * methods export the certificate's key and rebuild it as BouncyCastle parameters. No state is kept
 * between calls, so each decrypt or verify only needs the key, hex format and reference number its
 * partner used.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto.Modes;
using System.Data;



namespace JALVOTOR
{
    /// <summary>
    /// Holds no fields, so one instance can be shared or a new one made per call.
    /// </summary>
    public class EncryptandDecrypt
    {
        /// <summary>
        /// GenerateKey fills 32 random bytes for the 256-bit size, and BitConverter.ToString
        /// renders them as dash-joined uppercase pairs, so stripping dashes and lowering gives 64
        /// characters. The CBC mode and PKCS7 padding set here do not affect the key, which is the
        /// only thing returned.
        /// </summary>
        public string generateSessionKey()
        {
            var aesPCL = new RijndaelManaged();
            aesPCL.KeySize = 256;
            aesPCL.Mode = CipherMode.CBC;
            aesPCL.Padding = PaddingMode.PKCS7;
            aesPCL.GenerateKey();
            byte[] keyPCL = aesPCL.Key;
            string hexKey = BitConverter.ToString(keyPCL).Replace("-", "").ToLower();
            return hexKey;
        }

        /// <summary>
        /// Encrypts the raw bytes behind the hex text, not its characters, so a 64-character key
        /// from generateSessionKey becomes 32 bytes before RSA.
        /// </summary>
        public string EncryptSessionKeyWithDSC(string plainString, X509Certificate2 x509publicCertificate)
        {
            // Convert Hex string to byte array
            int hexLen = plainString.Length; 
            // An odd-length string makes Substring run past the end and throw
            // ArgumentOutOfRangeException; a pair that is not hex throws FormatException.
            byte[] plainTextByteArray = new byte[hexLen / 2];
            for (int i = 0; i < hexLen; i += 2)
                plainTextByteArray[i / 2] = Convert.ToByte(plainString.Substring(i, 2), 16);

            // Access the RSA public key Modulus and Exponent for Bouncycastle Cryptography.
            var provider = x509publicCertificate.PublicKey.Key as RSACryptoServiceProvider;
            // The as-cast above yields null for a key that is not an RSACryptoServiceProvider, and
            // this call then throws NullReferenceException. Only the public modulus and exponent
            // are exported.
            var rsaExParams = provider.ExportParameters(false);
            // Sign value 1 makes BouncyCastle read each big-endian byte array as a positive
            // magnitude, so a leading byte of 0x80 or more is not taken as negative.
            var publicKeyBC = new RsaKeyParameters(false, new Org.BouncyCastle.Math.BigInteger(1, rsaExParams.Modulus), new Org.BouncyCastle.Math.BigInteger(1, rsaExParams.Exponent));
            // OAEP with SHA-256 for both the label hash and MGF1, and no label. The decrypt
            // methods build the same encoding, and any difference makes decryption fail.
            var eng = new OaepEncoding(new RsaBlindedEngine(), new Sha256Digest(), new Sha256Digest(), null);
            var rsaBufferedCipher = new BufferedAsymmetricBlockCipher(eng);
            rsaBufferedCipher.Init(true, publicKeyBC);
            // One OAEP block holds at most modulus bytes minus 66: for a 2048-bit key that is 256
            // − 66 = 190 bytes, so the 32-byte session key fits.
            rsaBufferedCipher.ProcessBytes(plainTextByteArray, 0, plainTextByteArray.Length);
            // OAEP mixes in a random seed, so encrypting the same key twice gives different
            // output; the result is as long as the modulus, 256 bytes for a 2048-bit key.
            byte[] encryptedText= rsaBufferedCipher.DoFinal();
            return Convert.ToBase64String(encryptedText);
        }

        /// <summary>
        /// Reverses EncryptSessionKeyWithDSC and returns the key in the same lowercase, dash-free
        /// hex that generateSessionKey produces, so both ends hold identical key text.
        /// </summary>
        public string DecryptSessionKeyWithDSC(string encryptedString, X509Certificate2 x509privateCertificate)
        {
            byte[] encryptedText = Convert.FromBase64String(encryptedString);
            var privateKeyrsa = x509privateCertificate.PrivateKey as RSACryptoServiceProvider;
            // Exporting with true needs an exportable private key; otherwise ExportParameters
            // throws CryptographicException.
            RSAParameters rsaparameters = privateKeyrsa.ExportParameters(true);

            // Convert RSA to RSAPrivateKeyParameters for Bouncycastle
            RsaPrivateCrtKeyParameters privateKeyBC = new RsaPrivateCrtKeyParameters(
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Modulus),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Exponent),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.D),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.P),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Q),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.DP),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.DQ),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.InverseQ));

            // Initialise OAEP padding with SHA256 to decrypt data.
            var eng = new OaepEncoding(new RsaBlindedEngine(), new Sha256Digest(), new Sha256Digest(), null);
            var rsaBufferedCipher = new BufferedAsymmetricBlockCipher(eng);
            rsaBufferedCipher.Init(false, privateKeyBC);
            rsaBufferedCipher.ProcessBytes(encryptedText, 0, encryptedText.Length);
            // DoFinal throws InvalidCipherTextException when the OAEP check fails, as with the
            // wrong key or altered data.
            byte[] sessionKeyBytes = rsaBufferedCipher.DoFinal();
            // BitConverter gives uppercase pairs joined by dashes, so the next step is needed to
            // match generateSessionKey's format.
            string plainString = BitConverter.ToString(sessionKeyBytes);
            // To remove additional "-" from hex
            plainString = plainString.Replace("-", "").ToLower();
            return plainString;
        }
        //-------------------Symmetric Key Encryption/Decryption Methods for request/response-----------------------------
        public string DecryptReqToken(string encryptedReqToken, X509Certificate2 x509privateCertificate)
        {
            // Bad Base64, a key that is null after the cast, or a padding error are all caught
            // below.
            try
            {
                byte[] encryptedData = Convert.FromBase64String(encryptedReqToken);
                // Access the RSA private key for decryption; it belongs to the certificate, which
                // keeps using it, so it is not disposed here.
                var rsa = x509privateCertificate.PrivateKey as RSACryptoServiceProvider;
                // PKCS#1 v1.5 padding (false), unlike the OAEP-SHA256 used by every other RSA path
                // in this class.
                byte[] decryptedData = rsa.Decrypt(encryptedData, false);
                string decryptedText = Encoding.UTF8.GetString(decryptedData);
                return decryptedText;
            }
            catch (Exception ex)
            {
                // The exception is only written to the console and not rethrown, so callers must
                // test the result for null.
                Console.WriteLine("Error decrypting reqToken: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns Base64 of the ciphertext followed by the 16-byte GCM tag. The AES engine accepts
        /// 16, 24 or 32 byte keys, so the 64-hex-character key gives AES-256 and other lengths
        /// throw at Init. DecryptStringWithSessionKey needs the same key and msgRefNo to rebuild
        /// the IV.
        /// </summary>
        public string EncryptStringWithSessionKey(string sessionKey, string plainReq, string msgRefNo)
        {
            // Convert session key from Hex to Byte Array
            byte[] sessionKeyByteArray = HexStringToByteArray(sessionKey);
            
            // Prepare nonce (16 bytes)
            string nonce;
            // The IV text is always 16 characters: longer references are cut and shorter ones
            // padded with '0', so "REF42" becomes "REF4200000000000". A null msgRefNo throws here.
            if (msgRefNo.Length > 16)
            {
                nonce = msgRefNo.Substring(0, 16);
            }
            else
            {
                nonce = msgRefNo.PadRight(16, '0'); ;
            }
            // UTF-8 gives 16 bytes only when every character is ASCII. Other characters lengthen
            // the IV, which GCM still accepts, so both sides must build it from the same text.
            byte[] initialivByteArray = Encoding.UTF8.GetBytes(nonce);
            
            // Convert plain text to byte array
            byte[] initialText = Encoding.UTF8.GetBytes(plainReq);
            
            // Use BouncyCastle for AES-GCM encryption
            var encEngine = new GcmBlockCipher(new AesFastEngine());
            // create SKPS out of session key in key parameter
            KeyParameter sessionKeyPs = ParameterUtilities.CreateKeyParameter("AES", sessionKeyByteArray);
            // create Parameters with IV
            ICipherParameters initialParameters = new ParametersWithIV(sessionKeyPs, initialivByteArray);
            // intiliase Encryption
            encEngine.Init(true, initialParameters);

            // When encrypting, GetOutputSize adds the 128-bit tag to the input length: a 100-byte
            // request needs 116 bytes.
            byte[] encryptedText = new byte[encEngine.GetOutputSize(initialText.Length)];
            // ProcessBytes returns how many bytes it wrote, and DoFinal writes the remaining
            // ciphertext and the tag from that offset, filling the buffer exactly.
            encEngine.DoFinal(encryptedText, encEngine.ProcessBytes(initialText, 0, initialText.Length, encryptedText, 0));
            // Convert encrypted text to Base64 string
            return Convert.ToBase64String(encryptedText);
        }
        /// <summary>
        /// Reverses EncryptStringWithSessionKey. The IV is rebuilt from msgRefNo by the same
        /// cut-or-pad rule, so a different reference fails the tag check instead of yielding
        /// garbled text.
        /// </summary>
        public string DecryptStringWithSessionKey(string sessionKey, string cipherResp, string msgRefNo)
        {
            // Convert session key from Hex to Byte Array
            byte[] sessionKeyByteArray = HexStringToByteArray(sessionKey);

            // Prepare nonce (16 bytes)
            string nonce;
            // Must stay identical to the nonce rule in EncryptStringWithSessionKey.
            if (msgRefNo.Length > 16)
            {
                nonce = msgRefNo.Substring(0, 16);
            }
            else
            {
                nonce = msgRefNo.PadRight(16, '0');
            }
            byte[] initialivByteArray = Encoding.UTF8.GetBytes(nonce);
            
            // Convert cipher text to byte array
            byte[] initialText = Convert.FromBase64String(cipherResp);

            // Use BouncyCastle for AES-GCM decryption
            var decrEngine = new GcmBlockCipher(new AesFastEngine());
            // create SKPS out of session key in key parameter
            KeyParameter sessionKeyPs = ParameterUtilities.CreateKeyParameter("AES", sessionKeyByteArray);
            // create Parameters with IV
            ICipherParameters initialParameters = new ParametersWithIV(sessionKeyPs, initialivByteArray);
            // intiliase Decryption
            decrEngine.Init(false, initialParameters);

            // When decrypting, GetOutputSize subtracts the tag: 116 input bytes leave exactly 100
            // for plaintext, so the whole buffer is text. The Base64 input must decode to at least
            // the 16 tag bytes.
            byte[] decryptedText = new byte[decrEngine.GetOutputSize(initialText.Length)];
            // DoFinal checks the tag and throws InvalidCipherTextException if the key, IV or data
            // differ from what was encrypted, so nothing is returned then.
            decrEngine.DoFinal(decryptedText, decrEngine.ProcessBytes(initialText, 0, initialText.Length, decryptedText, 0));
            // Prepare Decrypted String to return
            return Encoding.UTF8.GetString(decryptedText, 0, decryptedText.Length);
        }
        /// <summary>
        /// Parses two characters per byte, in either case: "0a1b" becomes {0x0A, 0x1B}. It has the
        /// same limits as the inline loop in EncryptSessionKeyWithDSC: an odd length or a non-hex
        /// character throws.
        /// </summary>
        internal byte[] HexStringToByteArray(string hex)
        {
            int hexLen = hex.Length;
            byte[] ba = new byte[hexLen / 2];
            for (int i = 0; i < hexLen; i += 2)
                ba[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return ba;
        }
        //----------------------API key encryption and decryption using public and private certificate resp.------------------------
        public string EncryptAPIKey(string APIKey, X509Certificate2 x509publicCertificate)
        {
            // Convert API key to Byte Array
            byte[] initialText = System.Text.Encoding.UTF8.GetBytes(APIKey);
            // Access the RSA public key Modulus and Exponent for Bouncycastle Cryptography.
            var provider = (RSACryptoServiceProvider)x509publicCertificate.PublicKey.Key;
            // The cast above is direct, so a key of another type throws InvalidCastException there
            // rather than giving null.
            var rsaExParams = provider.ExportParameters(false);
            var publicKeyBC = new RsaKeyParameters(false, new Org.BouncyCastle.Math.BigInteger(1, rsaExParams.Modulus), new Org.BouncyCastle.Math.BigInteger(1, rsaExParams.Exponent));
            var eng = new OaepEncoding(new RsaBlindedEngine(), new Sha256Digest(), new Sha256Digest(), null);
            var rsaBufferedCipher = new BufferedAsymmetricBlockCipher(eng);
            rsaBufferedCipher.Init(true, publicKeyBC);
            // The API key's UTF-8 bytes go into one OAEP block and share the session key's size
            // cap, 190 bytes for a 2048-bit key. Longer input raises an exception.
            rsaBufferedCipher.ProcessBytes(initialText, 0, initialText.Length);
            byte[] cipherText = rsaBufferedCipher.DoFinal();
            return Convert.ToBase64String(cipherText);
        }

        /// <summary>
        /// Mirrors EncryptAPIKey with the private key. It needs the same OAEP-SHA256 setup and
        /// reads the result back as UTF-8 text.
        /// </summary>
        public string DecryptAPIKey(string encryptedAPIKey, X509Certificate2 x509privateCertificate)
        {
            // Convert Base64 string to byte array
            byte[] encryptedApiKeyByteArray = Convert.FromBase64String(encryptedAPIKey);
            var privateKeyrsa = x509privateCertificate.PrivateKey as RSACryptoServiceProvider;
            RSAParameters rsaparameters = privateKeyrsa.ExportParameters(true);

            // Convert RSA to RSAPrivateKeyParameters for Bouncycastle
            RsaPrivateCrtKeyParameters privateKeyBC = new RsaPrivateCrtKeyParameters(
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Modulus),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Exponent),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.D),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.P),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Q),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.DP),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.DQ),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.InverseQ));

            // Initialise OAEP padding with SHA256 to decrypt data.
            var eng = new OaepEncoding(new RsaBlindedEngine(), new Sha256Digest(), new Sha256Digest(), null);
            var rsaBufferedCipher = new BufferedAsymmetricBlockCipher(eng);
            rsaBufferedCipher.Init(false, privateKeyBC);
            rsaBufferedCipher.ProcessBytes(encryptedApiKeyByteArray, 0, encryptedApiKeyByteArray.Length);
            // Throws InvalidCipherTextException unless the data came from EncryptAPIKey with the
            // matching public key.
            byte[] decryptedApiKeyByteArray = rsaBufferedCipher.DoFinal();
            
            // Convert decrypted byte array to string
            return System.Text.Encoding.UTF8.GetString(decryptedApiKeyByteArray);
        }
        //----------------------------------Methods to be used for Checksum and Signature--------------------------
        public String GetChecksum(string PlainText)
        {
            // Returns 64 lowercase hex characters of SHA-256. Encoding.ASCII turns each non-ASCII
            // character into '?' before hashing, and a null text throws.
            using (SHA256 sha256Hash = SHA256.Create())
            {
                //From String to byte array
                byte[] sourceBytes = Encoding.ASCII.GetBytes(PlainText);
                byte[] hashBytes = sha256Hash.ComputeHash(sourceBytes);
                StringBuilder hash = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // Adding 0x100 forces three hex digits and Substring(1) drops the leading 1,
                    // so each byte gets two digits: 0x0A gives "10a", then "0a".
                    hash.Append(Convert.ToString((hashBytes[i] & 0xFF) + 0x100, 16).Substring(1));
                }
                return hash.ToString();
            }
        }

        /// <summary>
        /// Builds a 13-character reference from local time: the last two year digits, a three-digit
        /// day of year, then HHmmss and the first two millisecond digits.
        /// </summary>
        public string GetTXNRRN()
        {
            // Read once so that every part comes from the same instant.
            DateTime currentdate = DateTime.Now;
            string year = currentdate.Year.ToString();
            string julianday = currentdate.DayOfYear.ToString().PadLeft(3, '0');
            // Stripping ':' and '.' from HH:mm:ss.fff leaves nine digits, and Substring keeps
            // eight. At 09:05:07.123 this gives "09050712".
            string time = currentdate.ToString("HH:mm:ss.fff").Replace(":", "").Replace(".", "").Substring(0,8);

            // For day 5 at that time, the result is the two year digits followed by "00509050712".
            // Calls within the same hundredth of a second return the same value.
            string TXNRRN = year.Substring(year.Length - 2, 2) + julianday + time;
            return TXNRRN;

        }
       
        /// <summary>
        /// Checks a Base64 PKCS#1 v1.5 signature over the UTF-8 bytes of PlainText with SHA-512, as
        /// SignStringWithDSC makes it. A mismatch returns false, while malformed Base64 throws
        /// FormatException.
        /// </summary>
        public bool VerifySignedStringWithDSC(string PlainText, string Signature, X509Certificate2 x509publicCertificate)
        {
            // Access the RSA public key Modulus and Exponent for Bouncycastle Cryptography.
            var provider = (RSACryptoServiceProvider)x509publicCertificate.PublicKey.Key;
            var rsaExParams = provider.ExportParameters(false);
            var publicKeyBC = new RsaKeyParameters(false, new Org.BouncyCastle.Math.BigInteger(1, rsaExParams.Modulus), new Org.BouncyCastle.Math.BigInteger(1, rsaExParams.Exponent));

            //Assigning SHA512 to the Signer
            ISigner rsaSigner = SignerUtilities.GetSigner("SHA512withRSA");
            // false sets the signer to verify with the public key.
            rsaSigner.Init(false, publicKeyBC);
            byte[] plainTextByteArray = System.Text.Encoding.UTF8.GetBytes(PlainText);
            byte[] signedTextByteArray = Convert.FromBase64String(Signature);
            rsaSigner.BlockUpdate(plainTextByteArray, 0, plainTextByteArray.Length);
            return rsaSigner.VerifySignature(signedTextByteArray); //true or false
        }

        /// <summary>
        /// PKCS#1 v1.5 signing has no random part, so the same text and key always give the same
        /// Base64 signature.
        /// </summary>
        public string SignStringWithDSC(string PlainText, X509Certificate2 x509privateCertificate)
        {
            var privateKeyrsa = x509privateCertificate.PrivateKey as RSACryptoServiceProvider;
            // Needs an exportable private key, as in DecryptSessionKeyWithDSC.
            RSAParameters rsaparameters = privateKeyrsa.ExportParameters(true);

            // Convert RSA to RSAPrivateKeyParameters for Bouncycastle
            RsaPrivateCrtKeyParameters privateKeyBC = new RsaPrivateCrtKeyParameters(
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Modulus),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Exponent),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.D),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.P),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.Q),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.DP),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.DQ),
                new Org.BouncyCastle.Math.BigInteger(1, rsaparameters.InverseQ));

            //Signing using SHA512 with RSA
            ISigner rsaSigner = SignerUtilities.GetSigner("SHA512withRSA");

            rsaSigner.Init(true, privateKeyBC);

            // Updating the byte[] with byte[] value of the Text sent!!

            byte[] plainTextByteArray = System.Text.Encoding.UTF8.GetBytes(PlainText);
            rsaSigner.BlockUpdate(plainTextByteArray, 0, plainTextByteArray.Length);
            // The signature is as long as the modulus, 256 bytes for a 2048-bit key.
            byte[] signedTextByteArray = rsaSigner.GenerateSignature();
            string base64EncodedSignedData = Convert.ToBase64String(signedTextByteArray);
            return base64EncodedSignedData;

        }
    }
}
