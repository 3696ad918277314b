using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace MelveLin.engine
{
    public static class XsltUtils
    {
        /// <summary>
        /// Applies the XSLT (scripts and document() allowed, as report templates use them) to the
        /// XML and returns the output bytes in the encoding the template's xsl:output names.
        /// </summary>
        public static byte[] transform(byte[] xmlData, byte[] xsltData)
        {
            XslCompiledTransform xslt = new XslCompiledTransform();
            XmlReaderSettings rs = new XmlReaderSettings();
            rs.DtdProcessing = DtdProcessing.Ignore;
            using (XmlReader xr = XmlReader.Create(new MemoryStream(xsltData), rs))
                xslt.Load(xr, new XsltSettings(true, true), new XmlUrlResolver());
            MemoryStream output = new MemoryStream();
            using (XmlReader input = XmlReader.Create(new MemoryStream(xmlData), rs))
            using (XmlWriter w = XmlWriter.Create(output, xslt.OutputSettings))
                xslt.Transform(input, w);
            return output.ToArray();
        }
    }
}
