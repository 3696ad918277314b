/*
 * Declares a document-type plugin that reports its type, code, version and alias types, and is
 * bound to an engine and a document through paired setters and getters. It also holds a context
 * dictionary and an abort flag for multi-document runs.
 */
using System;
using System.Collections.Generic;

namespace Courier.NET.engine
{
    public interface IGenericDocPlugin
    {
        String getPluginDocType();
        String getPluginCode();
        String getPluginVersion();
        List<string> getPluginAliasTypes();
        void setPluginDocTypeToAlias(String alias);
        void setEngine(MelveLin.engine.GenericArmEngine engine);
        MelveLin.engine.GenericArmEngine getEngine();
        void setDocument(MelveLin.engine.IGenericArmDocument document);
        MelveLin.engine.IGenericArmDocument getDocument();

        Dictionary<string, object> multiDocContext { set; get; }
        bool multiDocAbort { set; get; }


    }
}
