/*
 * Registers two check plugins that run format-logical control through the engine's MNS file
 * parser. One handles the NALOG type and its NALOG534 alias through checkMNSFile; the other
 * handles NALOGXML and its NALOG534NDFL alias through checkXMLFile. Each starts the parser and
 * polls CheckCompleted on the calling thread, pumping window messages behind a progress form while
 * it waits. When the parser finishes, its Errors are copied into the inherited errors field, and
 * success means that list is empty. checkRoute always returns true.
 */
using System;
using System.Collections.Generic;
using Courier.NET.DB;
using Courier.NET.engine;
using MelveLin.GUI;
using MelveLin.mns;
using MelveLin.util;
using System.Windows.Forms;
using System.Threading;

namespace Courier.NET.standard_plugins.nalog 
{
    [CourierDocPlugin()]
    public class CheckNalog23DocPlugin : DefaultCheckDocPlugin
    {
        
        public override bool check()
        {
            byte[] content = document.getDocContent();
            return check(content);
        }

        /// <summary>
        /// Blocks until the parser reports completion. Every 50 ms, Application.DoEvents processes
        /// pending window messages so the progress form keeps redrawing. The result is true only
        /// when the parser's error list has zero entries.
        /// </summary>
        public override bool check(byte[] content)
        {        
            GenericArmGUI.showProgressForm("Проверка документа", -1);
            MNSFileParser parser = engine.getMNSFileParser();
            parser.checkMNSFile(content);
            while (!parser.CheckCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            errors = parser.Errors;
            GenericArmGUI.hideProgressForm();
            return errors.Count == 0;
        }

        public override bool checkRoute()
        {
            return true;
        }
        
        protected override void init()
        {
            docType = "NALOG";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>(){"NALOG534"};
        }
    }
    
    
    [CourierDocPlugin()]
    public class CheckNalogXmlDocPlugin : DefaultCheckDocPlugin
    {
        public override bool check()
        {
            byte[] content = document.getDocContent();
            return check(content);
        }

        public override bool check(byte[] content)
        {
            GenericArmGUI.showProgressForm("Проверка документа", -1);
            MNSFileParser parser = engine.getMNSFileParser();
            parser.checkXMLFile(document.filename, content, "");
            int iter = 0;
            while (!parser.CheckCompleted)
            {
                // Every tenth pass, roughly every half second plus message-pumping time, the
                // caption is refreshed with the parser's current byte position. If reading the
                // position throws, the plain caption is shown instead.
                if (iter % 10 == 0)
                {
                    try
                    {
                        GenericArmGUI.showProgressForm("Проверка документа (" + parser.getCurrentPosition() + " байт)", -1);
                    }
                    catch (Exception)
                    {
                        GenericArmGUI.showProgressForm("Проверка документа", -1);
                    }
                }
                Application.DoEvents();
                Thread.Sleep(50);
                iter ++;
            }
            errors = parser.Errors;
            GenericArmGUI.hideProgressForm();
            return errors.Count == 0;
        }

        public override bool checkRoute()
        {
            return true;
        }
        
        protected override void init()
        {
            docType = "NALOGXML";
        }

        public override List<string> getPluginAliasTypes()
        {
            return new List<string>(){"NALOG534NDFL"};
        }
    }
}
