/*
 * Tests the tax-report transport path: the format checker against the schemas in XDesc, GOST
 * signing and encryption, certificate name parsing, and one check-sign-encrypt run of a stored
 * report through the engine's plug-ins. makeGostCert builds self-signed GOST certificates with
 * BouncyCastle and saves their private keys to the key container; the signing and decryption tests
 * then use those certificates. Broken inputs are made by string replacement on the one good
 * declaration, GoodNds. The end-to-end test sets the static database adapter and
 * DBHelper.DBEngine, and its finally block clears them again.
 */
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
	/// <summary>
	/// Only the end-to-end test creates a database and temp folder, and it removes them itself; the
	/// other tests work on byte arrays in memory and on the key container.
	/// </summary>
	public class TransportTests
	{
		/// <summary>
		/// Its version 5.08 and KND 1151001 select the schema NO_NDS_1_151_001_05_08.xsd. Replacing
		/// "7701234567" changes both ИдФайл and ИННЮЛ, because the INN is also a prefix of the file
		/// id.
		/// </summary>
		private const string GoodNds =
			"<?xml version=\"1.0\" encoding=\"windows-1251\"?>" +
			"<Файл ИдФайл=\"NO_NDS_7701_7701_7701234567770101001_20250120_A1\" ВерсПрог=\"Courier\" ВерсФорм=\"5.08\">" +
			"<Документ КНД=\"1151001\" ДатаДок=\"20.01.2025\" Период=\"24\" ОтчетГод=\"2024\" КодНО=\"7701\" НомКорр=\"0\" ПоМесту=\"214\">" +
			"<СвНП><НПЮЛ НаимОрг=\"ООО Ромашка\" ИННЮЛ=\"7701234567\" КПП=\"770101001\"/></СвНП>" +
			"<Подписант ПрПодп=\"1\"><ФИО Фамилия=\"Иванов\" Имя=\"Иван\"/></Подписант>" +
			"<НДС><СумУплНП/></НДС></Документ></Файл>";

		/// <summary>
		/// Matches the windows-1251 encoding declared in the XML prolog, so the checker and signer
		/// see the same bytes a stored file would hold.
		/// </summary>
		private static byte[] cp1251(string s)
		{
			return Encoding.GetEncoding(1251).GetBytes(s);
		}

		/// <summary>
		/// The folder of format descriptions and XSD schemas beside the test binaries; the checker
		/// tests and the end-to-end run use it.
		/// </summary>
		private static string xdesc()
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XDesc");
		}

		[Fact]
		public void FormatCheckerPassesGoodDeclarationAndRefusesBrokenOne()
		{
			MNSFileParserInternal checker = new MNSFileParserInternal(xdesc());
			// Each check gets a fresh parser from createParser. An empty error array means the
			// file passed, and getLastSchemaFileName reports which schema was chosen.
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
			// checkMNSFile reads the format version from the content itself; 5.01 is unknown, so
			// exactly one FORMAT error comes back instead of schema errors.
			IMNSFormatError[] errors = checker.checkMNSFile(cp1251(GoodNds.Replace("ВерсФорм=\"5.08\"", "ВерсФорм=\"5.01\"")));
			Assert.Single(errors);
			Assert.Equal("FORMAT", errors[0].getErrorCode());
			// KND 1151001 has one matching format version for a period ending 2024-12-31 and none
			// for one ending 2023-12-31.
			Assert.Equal(1, checker.findSuitableFormatVersionsForPeriod("1151001", "20241231", 0).size());
			Assert.Equal(0, checker.findSuitableFormatVersionsForPeriod("1151001", "20231231", 0).size());
		}

		/// <summary>
		/// A self-signed GOST R 34.10-2012 certificate (256, or 512 with longKey) whose key is put in the key container.
		/// </summary>
		internal static X509Certificate2 makeGostCert(string cn, bool longKey = false)
		{
			// Sets GOST_KEYS_DIR to a fixed folder under the temp path before
			// GostKeyContainer.Save runs below.
			Environment.SetEnvironmentVariable("GOST_KEYS_DIR", Path.Combine(Path.GetTempPath(), "courier-test-gost-keys"));
			SecureRandom random = new SecureRandom();
			// Parameter set A of the 512-bit or 256-bit curve; the digest OID on the next line and
			// the signature algorithm name must match the same key size.
			var oid = longKey ? RosstandartObjectIdentifiers.id_tc26_gost_3410_12_512_paramSetA : RosstandartObjectIdentifiers.id_tc26_gost_3410_12_256_paramSetA;
			var domain = new ECGost3410Parameters(new ECNamedDomainParameters(oid, ECGost3410NamedCurves.GetByOid(oid)), oid, longKey ? RosstandartObjectIdentifiers.id_tc26_gost_3411_12_512 : RosstandartObjectIdentifiers.id_tc26_gost_3411_12_256, null);
			ECKeyPairGenerator gen = new ECKeyPairGenerator("ECGOST3410");
			gen.Init(new ECKeyGenerationParameters(domain, random));
			AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
			X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
			X509Name name = new X509Name("CN=" + cn);
			// A random 64-bit probable-prime serial, so two certificates with the same CN still
			// differ.
			cg.SetSerialNumber(BigInteger.ProbablePrime(64, random));
			// Issuer equals subject, and the certificate is signed with its own private key, so it
			// is self-signed.
			cg.SetIssuerDN(name);
			cg.SetSubjectDN(name);
			// Valid from one day before now to one year ahead.
			cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			cg.SetNotAfter(DateTime.UtcNow.AddYears(1));
			cg.SetPublicKey(pair.Public);
			// Mono's certificate store names a certificate's file by its key identifier (it cannot hash a GOST certificate)
			cg.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new Org.BouncyCastle.X509.Extension.SubjectKeyIdentifierStructure(pair.Public));
			var bcCert = cg.Generate(new Asn1SignatureFactory(longKey ? "GOST3411-2012-512WITHECGOST3410-2012-512" : "GOST3411-2012-256WITHECGOST3410-2012-256", pair.Private));
			X509Certificate2 cert = new X509Certificate2(bcCert.GetEncoded());
			// The later sign and decrypt calls find the private key through the certificate alone,
			// so the key has to be in the container first.
			GostKeyContainer.Save(cert, pair.Private);
			return cert;
		}

		[Fact]
		public void SignedFileVerifiesAndChangedFileDoesNot()
		{
			X509Certificate2 cert = makeGostCert("Подписант Тест");
			byte[] data = cp1251(GoodNds);
			SignedCms cms;
			// sig is then verified as a detached signature over data.
			byte[] sig = CryptUtils.sign(data, cert, out cms, true);

			SignedCms verified;
			// Passing means no exception; the signer certificate read back from the signature must
			// be the one that signed.
			CryptUtils.checkDetachedSignature(data, sig, out verified);
			Assert.Equal(cert.Thumbprint, CryptUtils.getSignerCerts(sig)[0].Thumbprint);

			byte[] changed = (byte[])data.Clone();
			// Flipping the lowest bit of one byte, ten bytes from the end, must be enough to make
			// verification throw.
			changed[changed.Length - 10] ^= 1;
			Assert.Throws<CryptographicException>(() => CryptUtils.checkDetachedSignature(changed, sig, out verified));
		}

		[Fact]
		public void EncryptedForRecipientOpensOnlyWithItsKey()
		{
			X509Certificate2 rcpt = makeGostCert("Получатель");
			X509Certificate2 other = makeGostCert("Посторонний");
			byte[] data = cp1251(GoodNds);
			// Encrypted for rcpt only; "other" is not among the recipients.
			byte[] enc = CryptUtils.encrypt(data, new X509Certificate2Collection(rcpt));
			Assert.NotEqual(data, enc);

			EnvelopedCms ecms;
			// decrypt picks the matching certificate from the collection and records its
			// thumbprint in LastChosenCertForDecrypt.
			Assert.Equal(data, CryptUtils.decrypt(enc, new X509Certificate2Collection(rcpt), out ecms));
			Assert.Equal(rcpt.Thumbprint, CryptUtils.LastChosenCertForDecrypt);
			// With only the unrelated certificate, GostCms.Decrypt throws; rcpt is reused just as
			// its out variable.
			Assert.Throws<CryptographicException>(() => GostCms.Decrypt(enc, new[] { other }, out rcpt));
		}

		[Fact]
		public void CertInnAbsentIsNullAndMalformedIsEmpty()
		{
			// EGRUL signing tells a missing INN (null) from a malformed one ("") and refuses both.
			Assert.Null(ASN1Parser.getINN(ASN1Parser.parse("CN=Иванов, O=\"ООО \"\"Ромашка\"\"\"")));
			// getINN reads the OID.1.2.643.3.131.1.1 attribute: absent gives null, a value with
			// letters gives "", and a 12-digit value with leading zeros comes back as is.
			Assert.Equal("", ASN1Parser.getINN(ASN1Parser.parse("CN=Иванов, OID.1.2.643.3.131.1.1=12AB")));
			var dn = ASN1Parser.parse("SN=Иванов, G=Иван Иванович, O=\"ООО \"\"Ромашка, М\"\"\", OID.1.2.643.3.131.1.1=007701234567");
			Assert.Equal("007701234567", ASN1Parser.getINN(dn));
			// getOwnerINNFL returns empty for this name; getName joins SN and G with a space, and
			// getCompany undoes the doubled quotes of the O value.
			Assert.Equal("", ASN1Parser.getOwnerINNFL(dn));
			Assert.Equal("Иванов Иван Иванович", ASN1Parser.getName(dn));
			Assert.Equal("ООО \"Ромашка, М\"", ASN1Parser.getCompany(dn));
		}

		/// <summary>
		/// From the program's start: an NDS report of the FNS plug-ins is checked by its check plug-in, signed by its sign
		/// plug-in with the user's certificate, packed and encrypted for the tax office's certificate by its exchange plug-in;
		/// the stored signature checks against the file and no longer after the file changes.
		/// </summary>
		[Fact]
		public void ReportIsCheckedSignedAndEncryptedAndItsSignatureFollowsTheFile()
		{
			string dir = Path.Combine(Path.GetTempPath(), "courier_transport_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				// A new SQLCE database file in the test's own folder, removed in finally.
				var adapter = MelveLin.DB.CourierDBConnFactory.getDBAdapter("SQLCE", "Data Source=" + Path.Combine(dir, "courier6.sdf"), "", "");
				var engine = Courier.NET.Program.createEngine(StartTests.programDir());
				Courier.NET.Program.startEngine(engine);
				Courier.NET.Program.openDatabase(engine, adapter);
				// The static adapter that the insert calls below rely on.
				Courier.NET.DB.AGenericDBRecord.Adapter = adapter;
				engine.Filestore = new Courier.NET.DB.CourierFilestore(Path.Combine(dir, "files"));
				var org = new Courier.NET.DB.CourierAbonent { Name = "ООО Ромашка", code = "7701234567", type = "НП", local = true, subjectIdentifier = "2AE7701234567" };
				org.insert();
				var ifns = new Courier.NET.DB.CourierAbonent { Name = "ИФНС 7701", code = "7701", type = "НО", subjectIdentifier = "2AA7701" };
				ifns.insert();
				var user = new Courier.NET.DB.CourierUser { login = "admin", name = "Иванов", abnId = org.Id };
				user.insert();
				// A second user tied to the tax office holds the encryption certificate, which
				// ifns.getX509CertificatesForCrypting later supplies for the container.
				var ifnsUser = new Courier.NET.DB.CourierUser { login = "ifns", name = "ИФНС", abnId = ifns.Id };
				ifnsUser.insert();
				engine.setUserWithoutRelogin(user);
				engine.setLocalOrganization(org);
				X509Certificate2 mine = makeGostCert("Иванов Иван");
				// SignRights = 1 and the raw certificate bytes let the sign plug-in use this
				// certificate for the user.
				var myCert = new Courier.NET.DB.CourierCert { UserId = user.Id, Thumbprint = mine.Thumbprint, OwnerFIO = "Иванов Иван", SignRights = 1, CertFile = mine.RawData, EndDate = DateTime.Now.AddYears(1) };
				myCert.insert();
				X509Certificate2 taxOffice = makeGostCert("ИФНС 7701");
				new Courier.NET.DB.CourierCert { UserId = ifnsUser.Id, Thumbprint = taxOffice.Thumbprint, OwnerFIO = "ИФНС", IsForEncryption = true, CertFile = taxOffice.RawData, EndDate = DateTime.Now.AddYears(1) }.insert();

				// the report as the import stores it: file, content XML with the form's headers, signer header
				string fname = "NO_NDS_7701_7701_7701234567770101001_20250120_A1.xml";
				// The document record, its file in the filestore, and content XML whose header
				// attributes are set on the document node.
				var doc = new Courier.NET.DB.CourierDocument(null, engine);
				doc.init("NALOGXML534", "1151001", "5.08", fname, "НДС", org.Id, ifns.Id, "DRAFT");
				doc.insert();
				engine.getFileStore().writeFile(doc.Id, fname, cp1251(GoodNds));
				System.Xml.XmlDocument xml = doc.generateXmlHeaders();
				System.Xml.XmlNode docNode = doc.getDocumentXmlNode(xml);
				foreach (string[] a in new[] { new[] { "КНД", "1151001" }, new[] { "ГодОтч", "2024" }, new[] { "ПериодОтч", "24" }, new[] { "КодНОРег", "7701" }, new[] { "ИдПол", "7701" } })
					XmlUtil.setAttrValue(docNode, a[0], a[1]);
				doc.addXmlDocHeader(docNode, "Подписант", "Иванов Иван");
				doc.insertDocContentXML(xml);
				doc.setHeader("УПФИО", "");

				// The check plug-in is chosen for this document; if it fails, the message lists
				// each error code and description.
				var check = engine.PluginsManager.getCheckDocPlugin(doc);
				Assert.True(check.check(cp1251(GoodNds)), String.Join("; ", System.Linq.Enumerable.Select(check.getErrorList(), e => e.getErrorCode() + " " + e.getErrorDesc())));
				// The nine-digit INN must fail through the plug-in too, and the error list must
				// name ИННЮЛ.
				Assert.False(check.check(cp1251(GoodNds.Replace("7701234567", "770123456"))));
				Assert.Contains(check.getErrorList(), e => e.getErrorDesc().Contains("ИННЮЛ"));
				doc.updateDocState("CHECKED");

				// The cast needs the default sign plug-in to be the one chosen; signing must store
				// exactly one signature on the document.
				var sign = (Courier.NET.engine.DefaultSignDocPlugin)engine.PluginsManager.getSignDocPlugin(doc);
				Assert.True(sign.sign(myCert));
				var signature = Assert.Single(doc.getSignatures(false, false));
				SignedCms cms;
				// The stored signature must verify against the file as read back from the
				// filestore.
				CryptUtils.checkDetachedSignature(engine.getFileStore().readFile(doc.Id, fname), signature.File, out cms);

				var exchange = (Courier.NET.engine.DefaultExchangeDocPlugin)engine.PluginsManager.getExchangeDocPlugin(doc);
				// The container built for the tax office's certificates must hold at least one
				// encrypted document.
				var container = exchange.prepareContainer(ifns.getX509CertificatesForCrypting());
				Assert.Contains(container.Docs, d => d.Crypted);

				// One letter of the organisation name is swapped for a look-alike Latin one; the
				// rewritten file keeps its length but not its bytes, so the stored signature must
				// fail.
				byte[] changed = cp1251(GoodNds.Replace("ООО Ромашка", "ООО Ромашкa"));
				engine.getFileStore().writeFile(doc.Id, fname, changed);
				Assert.Throws<CryptographicException>(() => CryptUtils.checkDetachedSignature(changed, signature.File, out cms));
			}
			finally
			{
				// Clears the static adapter and DBHelper.DBEngine so later tests don't reuse this
				// database; the folder is deleted with IOException ignored.
				Courier.NET.DB.AGenericDBRecord.Adapter = null;
				DBHelper.DBEngine = null;
				try { Directory.Delete(dir, true); } catch (IOException) { }
			}
		}
	}
}
