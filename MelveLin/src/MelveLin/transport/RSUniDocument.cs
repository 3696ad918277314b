/*
 * A UniFormDocument variant whose three constructors each hand loading to the base constructor and
 * then call initRosstat. Because the base constructor runs first, any work it does still sees the
 * flag's earlier value.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MelveLin.transport
{
    public class RSUniDocument:UniFormDocument
    {
        #region public methods
        public RSUniDocument():base()
        {
            initRosstat();
        }

        /// <summary>
        /// Загружает документ из файла
        /// </summary>
        /// <param name="file">путь к файлу с документом</param>
        public RSUniDocument(String file):base(file)
        {
            initRosstat();
        }

        public RSUniDocument(XmlNode node, List<util.MemoryFile> files):base(node,files)
        {
            initRosstat();
        }
        #endregion
        /// <summary>
        /// Clears the inherited compressedNameIsFILE flag, and is called last in every constructor.
        /// </summary>
        protected void initRosstat()
        {
            compressedNameIsFILE = false;
        }

    }
}
