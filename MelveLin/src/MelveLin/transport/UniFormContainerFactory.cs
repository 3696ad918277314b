/*
 * Chooses a reader class for raw container or signature bytes by inspecting their content.
 * getContainer rejects data that does not begin with the zip "PK" bytes. It then picks the newer
 * container format when any entry is a .bin file or packageDescription.xml, and the older format
 * otherwise. getSignature returns null for content under four bytes, and uses the older signature
 * reader when the first four bytes are 01 00 00 00.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using MelveLin.util;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;


namespace MelveLin.transport
{
    public class UniFormContainerFactory
    {
        public static IUniFormatContainer getContainer(string name, byte[] content)
        {
            // не zip архив
           if (content[0] != 0x50 || content[1] != 0x4B)
            {
                throw new Exception("Контейнер предположительно зашифрован или не является zip-архивом, просмотр содержимого невозможен!");                
            }
            //новый формат или старый?
            ZipInputStream zipIs = new ZipInputStream(new MemoryStream(content));
            // Stays false unless a matching entry turns up, so a zip with no entries is handled as
            // the old format.
            bool isNew = false;
            ZipEntry entry;
            while ((entry = zipIs.GetNextEntry()) != null)
            {
                // Directory entries are ignored, and the first match ends the scan.
                if (entry.IsFile && (entry.Name.EndsWith(".bin") || entry.Name.Equals("packageDescription.xml")))
                {
                    isNew = true;
                    break;
                }
            }      
            zipIs.Close();
            if (!isNew)
            {
                return new UniContanerOld(content); 
            }
            
            return new UniFormatContainer(name, content);
        }

        public static IDigitalSignInfo getSignature(MemoryFile file, string role)
        {
            byte[] content = file.Content;
            if (content.Length < 4) { return null; }

            if ( (content[0] == 0x01
                && content[1] == 0x00
                && content[2] == 0x00
                && content[3] == 0x00))
            {
                return new DigitalSignInfoOld(file);
            }
          

            // Any other leading bytes go to the newer reader, for example a first byte of 0x30 or
            // 01 followed by a nonzero byte.
            return new DigitalSignInfo(file.Content, role, file.FileName);    
        }



    }
}
