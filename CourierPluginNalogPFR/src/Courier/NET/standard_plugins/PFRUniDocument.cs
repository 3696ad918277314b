/*
 * Document type for ПФР transport packages; it adds nothing to UniFormDocument and only forwards
 * its three constructors (empty, file path, XML node with in-memory files).
 */
using System.Collections.Generic;
using System.Xml;
using MelveLin.transport;
using MelveLin.util;

namespace Courier.NET.standard_plugins
{
	/// <summary>
	/// Документ транспортного пакета ПФР
	/// </summary>
	public class PFRUniDocument : UniFormDocument
	{
		public PFRUniDocument() : base()
		{
		}

		public PFRUniDocument(string file) : base(file)
		{
		}

		public PFRUniDocument(XmlNode node, List<MemoryFile> files) : base(node, files)
		{
		}
	}
}
