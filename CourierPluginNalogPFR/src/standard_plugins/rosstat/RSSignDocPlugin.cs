/*
 * Signs Rosstat statistical reports and, through the alias type, respondent letters, requiring the
 * respondent sign flag and signing every document attachment with the same certificate.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.rosstat {
	[CourierDocPlugin]
	public class RSSignDocPlugin:DefaultSignDocPlugin {

		/// <summary>
		/// The flag values are distinct bits, so they can be combined into one rights mask.
		/// </summary>
		public const int DEFAULT_REQUIRED_RS_SIGN_FLAGS = 128; // подпись респондента (временная)
		public const int REQUIRED_OPERATOR_SIGN_FLAGS = 256;   // подпись оператора
		public const int REQUIRED_OSGS_SIGN_FLAGS = 512;   // подпись ОСГС


		protected override void init() {
			docType = RSDocPlugin.RS_TYPE_PREFIX + "отчетСтат";
			permittedSignFlags = DEFAULT_REQUIRED_RS_SIGN_FLAGS;
		}

		public override List<string> getPluginAliasTypes() {
			return new List<string>() {
				RSDocPlugin.RS_TYPE_PREFIX + "письмоРеспондент"
			};
		}

		protected override int getRequiredSignRights() {
			return DEFAULT_REQUIRED_RS_SIGN_FLAGS;
		}

		/// <summary>
		/// Each attachment is signed separately, keyed by its Id.
		/// </summary>
		protected override void signAdditionalFiles(CourierCert courierCert, X509Certificate2 cert) {
			List<CourierAttachment> attachments = document.getAttachments();
			foreach (CourierAttachment attch in attachments) {
				byte[] flContent = attch.getFile();
				signFile(courierCert, cert, flContent, attch.Id);
			}
		}

	}
}
