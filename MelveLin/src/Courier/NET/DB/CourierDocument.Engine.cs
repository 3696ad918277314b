/*
 * Connects a document to the engine. It stores the engine, resolves and caches the document plugin
 * through the engine's plugin manager, and tells whether the document was sent or received by the
 * local organization. The cached plugin is cleared through the resetEnginePlugin partial hook,
 * which readFields triggers, so a reloaded document resolves its plugin again.
 */
using System;
using System.Data.Common;
using Courier.NET.engine;
using MelveLin.engine;

namespace Courier.NET.DB
{
	/// <summary>
	/// Документ в движке: контракт IGenericArmDocument, плагин документа, своя организация
	/// </summary>
	public partial class CourierDocument : IGenericArmDocument
	{
		protected GenericArmEngine engine;
		private IGenericDocPlugin docPlugin;

		public CourierDocument(DbConnection conn, GenericArmEngine engine)
		{
			this.engine = engine;
		}

		#region плагин
		public IDocumentPlugin getDocPlugin()
		{
			// The plugin is resolved on first use and cached until resetEnginePlugin clears it.
			if (docPlugin == null)
				docPlugin = CourierEngine.Instance.PluginsManager.getDocPlugin(this);
			// The cast gives null when the resolved plugin does not implement IDocumentPlugin.
			return docPlugin as IDocumentPlugin;
		}

		partial void resetEnginePlugin()
		{
			docPlugin = null;
		}

		public void setActionAvailability(GenericArmAction action)
		{
		}
		#endregion

		public bool isForLocalOrg()
		{
			CourierAbonent local = CourierEngine.Instance.LocalOrganization;
			// Returns false when no local organization is set; otherwise it returns true if either
			// side of the document is the local one.
			return local != null && (senderAbnId == local.Id || receiverAbnId == local.Id);
		}
	}
}
