/*
 * Registers the format-logic check for respondent letters: init gives it the same document type
 * and code as the letter document plugin, and both check overloads return true without looking at
 * anything, so every letter passes.
 */
using System;
using System.Windows.Forms;
using System.Net.Mail;
using System.Net.Mime;


using MelveLin.util;
using MelveLin.transport;
using MelveLin.GUI;

using Courier.NET.DB;
using Courier.NET.GUI;
using Courier.NET.engine;

namespace CourierPluginNalogPFR.standard_plugins.rosstat.letter
{
    [CourierDocPluginAttribute]
    public class RSCheckLetterDocPlugin : DefaultCheckDocPlugin
    {
        #region Переопределение методов

        protected override void init()
        {
            docType = RSDocPlugin.RS_TYPE_PREFIX + "письмоРеспондент";
            code = "письмо";
        }

        // запрещаем ФЛК
        public virtual bool check()
        {
            return true;
        }

        public virtual bool check(Byte[] content)
        {
            return true;
        }

        #endregion
    }
}
