/*
 * Holds the raw SOAP bytes before and after signing, plus the applied signatures, for debugging.
 */
using System;
using System.Collections.Generic;
using MelveLin.util;

namespace CourierPluginNalogPFR.standard_plugins.fss.SEDO.util
{
	public class FSSEDOSoapDebugInfo
	{
		public Byte[] SoapContent;
		public Byte[] SoapSignedContent;
		public List<SignedXmlCryptUtil.XmlSignatureData> Signatures;
	}
}
