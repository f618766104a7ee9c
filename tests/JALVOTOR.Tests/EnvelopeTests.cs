/*
 * Checks the encrypted envelope end to end with EncryptandDecrypt and a certificate pair read from
 * the folder named by JALVOTOR_KEYS. The constructor builds a request the way a sender would.
 * xUnit creates a new instance for every test, so each test gets its own session key and envelope.
 * The first test sends the envelope through JSON and base64 as a request body would arrive, opens
 * it with Service1.DecodeBase64 and the private-key calls, then builds a reply and reads it back.
 * The other tests check that a changed payload fails the token and that a changed ciphertext byte
 * fails decryption.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;
using JALVOTOR;
using JALVOTOR.SYNOROClass;
using Org.BouncyCastle.Crypto;
using Xunit;

namespace JALVOTOR.Tests
{
    /// <summary>
    /// The envelope as Service1 opens and answers it, with the key pair test.sh makes.
    /// </summary>
    public class EnvelopeTests
    {
        /// <summary>
        /// If JALVOTOR_KEYS is unset this is null, Path.Combine throws ArgumentNullException while
        /// the fields initialise, and every test fails at construction.
        /// </summary>
        private static readonly string Keys = Environment.GetEnvironmentVariable("JALVOTOR_KEYS");
        private readonly X509Certificate2 publicCertificate = new X509Certificate2(Path.Combine(Keys, "certificateSYNORO.cer"));
        private readonly X509Certificate2 privateCertificate = new X509Certificate2(Path.Combine(Keys, "synoro.pfx"), "<pfx-password>", X509KeyStorageFlags.Exportable);
        private readonly EncryptandDecrypt enc = new EncryptandDecrypt();
        private const string ApiKey = "PARTNER-API-KEY-2027";
        private readonly string sessionKey;
        private readonly SYNOROEncyptedREQ request;

        public EnvelopeTests()
        {
            // The partner's side: keys under the public certificate, payload under the session key,
            // and a token over apiKey.sessionKey.reqData.
            sessionKey = enc.generateSessionKey();
            request = new SYNOROEncyptedREQ
            {
                apiKey = enc.EncryptAPIKey(ApiKey, publicCertificate),
                sessionKey = enc.EncryptSessionKeyWithDSC(sessionKey, publicCertificate),
                reqData = enc.EncryptStringWithSessionKey(sessionKey, "{\"PolicyNo\":\"2001-0004567-00\"}", ApiKey)
            };
            // The token covers the three base64 fields joined with dots in exactly this order, so
            // the verifying side must rebuild the same string from the fields it receives.
            request.reqToken = enc.SignStringWithDSC(request.apiKey + "." + request.sessionKey + "." + request.reqData, privateCertificate);
        }

        [Fact]
        public void RequestOpensAndReplyIsReadWithTheSameCalls()
        {
            // The envelope goes to JSON and then to base64 over UTF-8, so DecodeBase64 has to give
            // back the JSON text for the Deserialize call to work.
            string body = Convert.ToBase64String(Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(request)));
            var received = new JavaScriptSerializer().Deserialize<SYNOROEncyptedREQ>(new Service1().DecodeBase64(body));

            string decapikey = enc.DecryptAPIKey(received.apiKey, privateCertificate);
            string decsessionkey = enc.DecryptSessionKeyWithDSC(received.sessionKey, privateCertificate);
            Assert.Equal(ApiKey, decapikey);
            Assert.True(enc.VerifySignedStringWithDSC(received.apiKey + "." + received.sessionKey + "." + received.reqData, received.reqToken, publicCertificate));
            string prequest = enc.DecryptStringWithSessionKey(decsessionkey, received.reqData, decapikey);
            Assert.Equal("2001-0004567-00", new JavaScriptSerializer().Deserialize<fetchpolreq>(prequest).PolicyNo);

            // The service's reply, read back by the partner.
            string encsessionkey = enc.EncryptSessionKeyWithDSC(decsessionkey, publicCertificate);
            string respData = enc.EncryptStringWithSessionKey(decsessionkey, "{\"ErrCode\":\"0\"}", decapikey);
            // The reply token's input differs from the request token's input by the "Resp." prefix
            // and by the re-encrypted session key.
            string respToken = enc.SignStringWithDSC("Resp." + received.apiKey + "." + encsessionkey + "." + respData, privateCertificate);

            // This uses the sender's own request.apiKey, which has to equal received.apiKey after
            // the JSON and base64 round trip for the token to verify.
            Assert.True(enc.VerifySignedStringWithDSC("Resp." + request.apiKey + "." + encsessionkey + "." + respData, respToken, publicCertificate));
            // The sender reads the reply with its original session key and clear API key, so the
            // reply has to reuse the session key decrypted from the request.
            Assert.Equal(sessionKey, enc.DecryptSessionKeyWithDSC(encsessionkey, privateCertificate));
            Assert.Equal("{\"ErrCode\":\"0\"}", enc.DecryptStringWithSessionKey(sessionKey, respData, ApiKey));
        }

        [Fact]
        public void ReqTokenOpensWithThePrivateKeyWhichStaysUsable()
        {
            // Encrypts straight with the certificate's RSA key using PKCS#1 v1.5 padding (fOAEP
            // false); the cast holds only when the platform supplies an RSACryptoServiceProvider.
            byte[] token = ((RSACryptoServiceProvider)publicCertificate.PublicKey.Key).Encrypt(Encoding.UTF8.GetBytes("TOKEN-0001"), false);

            Assert.Equal("TOKEN-0001", enc.DecryptReqToken(Convert.ToBase64String(token), privateCertificate));
            // Decrypting the API key after DecryptReqToken shows that the private key can still be
            // used after that call.
            Assert.Equal(ApiKey, enc.DecryptAPIKey(request.apiKey, privateCertificate));
        }

        [Fact]
        public void ChangedRequestDataFailsTheToken()
        {
            string changed = enc.EncryptStringWithSessionKey(sessionKey, "{\"PolicyNo\":\"2001-0009999-00\"}", ApiKey);

            Assert.False(enc.VerifySignedStringWithDSC(request.apiKey + "." + request.sessionKey + "." + changed, request.reqToken, publicCertificate));
        }

        [Fact]
        public void ChangedCiphertextFailsToDecrypt()
        {
            byte[] cipher = Convert.FromBase64String(request.reqData);
            // Flipping the low bit of the fourth byte should make DecryptStringWithSessionKey
            // throw BouncyCastle's InvalidCipherTextException rather than return altered text.
            cipher[3] ^= 1;

            Assert.Throws<InvalidCipherTextException>(() => enc.DecryptStringWithSessionKey(sessionKey, Convert.ToBase64String(cipher), ApiKey));
        }
    }
}
