using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.rennefen.mns.formatchecker.intf;
using com.rennefen.mns.xmlchecker;
using GostCryptography.Cryptography;
using MelveLin.util;
using Org.BouncyCastle.Asn1.CryptoPro;
using Org.BouncyCastle.Asn1.Rosstandart;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace CourierTests
{
	public class TransportTests
	{
		private const string GoodNds =
			"<?xml version=\"1.0\" encoding=\"windows-1251\"?>" +
			"<Файл ИдФайл=\"NO_NDS_7701_7701_7701234567770101001_20250120_A1\" ВерсПрог=\"Courier\" ВерсФорм=\"5.08\">" +
			"<Документ КНД=\"1151001\" ДатаДок=\"20.01.2025\" Период=\"24\" ОтчетГод=\"2024\" КодНО=\"7701\" НомКорр=\"0\" ПоМесту=\"214\">" +
			"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701234567\" КПП=\"770101001\"/></СвНП>" +
			"<Подписант ПрПодп=\"1\"><ФИО Фамилия=\"Иванов\" Имя=\"Иван\"/></Подписант>" +
			"<НДС><СумУплНП/></НДС></Документ></Файл>";

		private static byte[] cp1251(string s)
		{
			return Encoding.GetEncoding(1251).GetBytes(s);
		}

		private static string xdesc()
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XDesc");
		}

		[Fact]
		public void FormatCheckerPassesGoodDeclarationAndRefusesBrokenOne()
		{
			MNSFileParserInternal checker = new MNSFileParserInternal(xdesc());
			IMNSFormatError[] ok = checker.checkXMLFile(checker.createParser(), "NO_NDS.xml", cp1251(GoodNds));
			Assert.Empty(ok);
			Assert.EndsWith("NO_NDS_1_151_001_05_08.xsd", checker.getLastSchemaFileName());

			// an INN of 9 digits breaks the schema
			IMNSFormatError[] bad = checker.checkXMLFile(checker.createParser(), "NO_NDS.xml", cp1251(GoodNds.Replace("7701234567", "770123456")));
			Assert.NotEmpty(bad);
			Assert.Contains(bad, e => e.getErrorCode() == "XSD" && e.getErrorDesc().Contains("ИННЮЛ") && e.getErrorLine() > 0);
		}

		[Fact]
		public void FormatCheckerRefusesUnknownFormatVersion()
		{
			MNSFileParserInternal checker = new MNSFileParserInternal(xdesc());
			IMNSFormatError[] errors = checker.checkMNSFile(cp1251(GoodNds.Replace("ВерсФорм=\"5.08\"", "ВерсФорм=\"5.01\"")));
			Assert.Single(errors);
			Assert.Equal("FORMAT", errors[0].getErrorCode());
			Assert.Equal(1, checker.findSuitableFormatVersionsForPeriod("1151001", "20241231", 0).size());
			Assert.Equal(0, checker.findSuitableFormatVersionsForPeriod("1151001", "20231231", 0).size());
		}

		/// <summary>
		/// A self-signed GOST R 34.10-2012 (256) certificate whose key is put in the key container.
		/// </summary>
		internal static X509Certificate2 makeGostCert(string cn)
		{
			Environment.SetEnvironmentVariable("GOST_KEYS_DIR", Path.Combine(Path.GetTempPath(), "courier-test-gost-keys"));
			SecureRandom random = new SecureRandom();
			var oid = RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
			var domain = new ECGost3410Parameters(new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid, RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null);
			ECKeyPairGenerator gen = new ECKeyPairGenerator("ECGOST3410");
			gen.Init(new ECKeyGenerationParameters(domain, random));
			AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
			X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
			X509Name name = new X509Name("CN=" + cn);
			cg.SetSerialNumber(BigInteger.ProbablePrime(64, random));
			cg.SetIssuerDN(name);
			cg.SetSubjectDN(name);
			cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			cg.SetNotAfter(DateTime.UtcNow.AddYears(1));
			cg.SetPublicKey(pair.Public);
			// Mono's certificate store names a certificate's file by its key identifier (it cannot hash a GOST certificate)
			cg.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new Org.BouncyCastle.X509.Extension.SubjectKeyIdentifierStructure(pair.Public));
			var bcCert = cg.Generate(new Asn1SignatureFactory("GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private));
			X509Certificate2 cert = new X509Certificate2(bcCert.GetEncoded());
			GostKeyContainer.Save(cert, pair.Private);
			return cert;
		}

		[Fact]
		public void SignedFileVerifiesAndChangedFileDoesNot()
		{
			X509Certificate2 cert = makeGostCert("Подписант Тест");
			byte[] data = cp1251(GoodNds);
			SignedCms cms;
			byte[] sig = CryptUtils.sign(data, cert, out cms, true);

			SignedCms verified;
			CryptUtils.checkDetachedSignature(data, sig, out verified);
			Assert.Equal(cert.Thumbprint, CryptUtils.getSignerCerts(sig)[0].Thumbprint);

			byte[] changed = (byte[])data.Clone();
			changed[changed.Length - 10] ^= 1;
			Assert.Throws<CryptographicException>(() => CryptUtils.checkDetachedSignature(changed, sig, out verified));
		}

		[Fact]
		public void EncryptedForRecipientOpensOnlyWithItsKey()
		{
			X509Certificate2 rcpt = makeGostCert("Получатель");
			X509Certificate2 other = makeGostCert("Посторонний");
			byte[] data = cp1251(GoodNds);
			byte[] enc = CryptUtils.encrypt(data, new X509Certificate2Collection(rcpt));
			Assert.NotEqual(data, enc);

			EnvelopedCms ecms;
			Assert.Equal(data, CryptUtils.decrypt(enc, new X509Certificate2Collection(rcpt), out ecms));
			Assert.Equal(rcpt.Thumbprint, CryptUtils.LastChosenCertForDecrypt);
			Assert.Throws<CryptographicException>(() => GostCms.Decrypt(enc, new[] { other }, out rcpt));
		}

		[Fact]
		public void CertInnAbsentIsNullAndMalformedIsEmpty()
		{
			// EGRUL signing tells a missing INN (null) from a malformed one ("") and refuses both.
			Assert.Null(ASN1Parser.getINN(ASN1Parser.parse("CN=Иванов, O=\"ООО \"\"Ромашка\"\"\"")));
			Assert.Equal("", ASN1Parser.getINN(ASN1Parser.parse("CN=Иванов, OID.1.2.643.3.131.1.1=12AB")));
			var dn = ASN1Parser.parse("SN=Иванов, G=Иван Иванович, O=\"ООО \"\"Ромашка, М\"\"\", OID.1.2.643.3.131.1.1=007701234567");
			Assert.Equal("007701234567", ASN1Parser.getINN(dn));
			Assert.Equal("", ASN1Parser.getOwnerINNFL(dn));
			Assert.Equal("Иванов Иван Иванович", ASN1Parser.getName(dn));
			Assert.Equal("ООО \"Ромашка, М\"", ASN1Parser.getCompany(dn));
		}
	}
}
