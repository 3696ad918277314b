/*
 * Checks how a parser splits an FNS transport file name into its parts, and that it refuses names
 * with a lowercase prefix or too few parts.
 */
using System;
using CourierPluginNalogPFR.standard_plugins.nalog534;
using Xunit;

namespace CourierTests
{
	public class Filename534ParserTests
	{
		[Fact]
		public void SplitsTransportFileNameIntoItsParts()
		{
			var parser = new Filename534Parser("FNS_7700_7701000000_0a1b2c3d_01_02_03.xml.zip");
			Assert.Equal("7700", parser.SenderId);
			Assert.Equal("7701000000", parser.RecipientId);
			Assert.Equal("0a1b2c3d", parser.Guid);
			Assert.Equal("01", parser.ExchangeTypeCode);
			Assert.Equal("02", parser.TransactionTypeCode);
			// Only the final ".zip" is cut off, so the last part keeps its ".xml" and reads
			// "03.xml".
			Assert.Equal("03.xml", parser.DocTypeCode);
		}

		[Fact]
		public void RefusesNameWithWrongPrefixOrPartCount()
		{
			Assert.Throws<Exception>(() => new Filename534Parser("fns_1_2_3_4_5_6.zip"));
			Assert.Throws<Exception>(() => new Filename534Parser("FNS_1_2_3.zip"));
		}
	}
}
