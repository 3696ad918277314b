/*
 * Fills an HTML template from the html folder under the application startup path with signature
 * stamps for a document or an attachment. Each stamp is a set of div lines with the signer name
 * and certificate thumbprint. When the certificate is found on the document's sender or recipient,
 * the stamp also shows its validity period. The document overload can add a second stamp from a
 * receipt, or cut the template at the second-stamp marker when no receipt is given.
 */
using MelveLin.transport;
using MelveLin.util;
using Courier.NET.DB;
using Courier.NET.engine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CourierPluginNalogPFR.Utils {
    public static class SignatureDataHtmlGenerator {
        /// <summary>
        /// The sender's certificates are searched first. The recipient is checked only when the
        /// sender has no match, and null means neither one has the certificate.
        /// </summary>
        private static CourierCert getCertByThumb(CourierDocument doc, string thumb) {
            CourierCert cert = doc.sender.getCertificateByThumbprint(thumb);
            if(cert == null) cert = doc.recipient.getCertificateByThumbprint(thumb);
            return cert;
        }
        public static string generateHtmlForSignatureData(CourierDocument document, string templateName, CourierDocument kvit = null) {
            List<CourierSignature> ss = document.getSignatures(true, false);
            // Only signatures whose DocId is this document go into the first stamp.
            List<CourierSignature> fs = ss.Where(p => p.DocId == document.Id).ToList();
            List<CourierSignature> ss1 = ss.Where(p => p.DocId != document.Id).ToList();
            string contents = File.ReadAllText(Application.StartupPath + "/html/" + templateName);

            // A missing transfer date leaves an empty bold line. The file name goes through
            // TextUtils.truncateFileName with a limit of 32.
            string firstStamp = "<div style=\"font-weight: bold; padding-bottom: 3px\">" + (document.transferDate == null ? "" : "Отправлен: " + document.transferDate?.ToString("dd.MM.yyyy")) + "</div>\r\n" + "<div style=\"font-weight: bold; padding-bottom: 3px\">Имя файла: " + TextUtils.truncateFileName(document.filename, 32) + "</div>\r\n";
            foreach(CourierSignature att in fs) {
                firstStamp += "<div style=\"padding-bottom: 3px;\">Подписан ЭП: " + att.FIO + "</div>"+"<div style=\"padding-bottom: 3px;\">Отпечаток: " + att.CertThumbprint + "</div>";
                CourierCert cert = getCertByThumb(document, att.CertThumbprint);
                if(cert != null) {
                    firstStamp += "<div style=\"padding-bottom: 3px;\">Действителен: с " + cert.StartDate?.ToString("dd.MM.yyyy HH:mm:ss") + " до " + cert.EndDate?.ToString("dd.MM.yyyy HH:mm:ss") + "</div>";
                }
            }
            contents = contents.Replace("###FirstStampData###", firstStamp);

            if(kvit != null) {
                string secondStamp = "<div style=\"font-weight: bold; padding-bottom: 3px\">Принят: " + document.confirmDate?.ToString("dd.MM.yyyy") + "</div>\r\n";
                // Only receipt signatures with no RelatedDocId are listed. Their certificates are
                // still looked up on the original document's sender and recipient, not on the
                // receipt's.
                foreach(CourierSignature att in kvit.getSignatures(false,false).Where(p=>p.RelatedDocId==null)) {
                    secondStamp += "<div style=\"padding-bottom: 3px;\">Подписан ЭП: " + att.FIO + "</div>" + "<div style=\"padding-bottom: 3px;\">Отпечаток: " + att.CertThumbprint + "</div>";
                    CourierCert cert = getCertByThumb(document, att.CertThumbprint);
                    if(cert != null) {
                        secondStamp += "<div style=\"padding-bottom: 3px;\">Действителен: с " + cert.StartDate?.ToString("dd.MM.yyyy HH:mm:ss") + " до " + cert.EndDate?.ToString("dd.MM.yyyy HH:mm:ss") + "</div>";
                    }
                }
                contents = contents.Replace("###SecondStampData###", secondStamp);
            } else {
                int i = contents.IndexOf("<!-- SECOND STAMP -->");
                // Everything from the marker onward is dropped. A template without the marker, or
                // with the marker at position 0, is returned whole.
                if(i > 0) contents = contents.Substring(0, i);
            }
            return contents;
        }

        /// <summary>
        /// The attachment version writes only the file name and signer lines, with no dates or
        /// validity, and leaves any second-stamp placeholder in the template as it is.
        /// </summary>
        public static string generateHtmlForSignatureData(CourierAttachment att, string templateName) {
            List<CourierSignature> ss = att.getSignatures();
            string contents = File.ReadAllText(Application.StartupPath + "/html/" + templateName);

            string firstStamp = "<div style=\"font-weight: bold; padding-bottom: 3px\">Имя файла: " + TextUtils.truncateFileName(att.FileName, 32) + "</div>\r\n";
            foreach(CourierSignature s in ss) {
                firstStamp += "<div style=\"padding-bottom: 3px;\">Подписан ЭП: " + s.FIO + "</div>" + "<div style=\"padding-bottom: 3px;\">Отпечаток: " + s.CertThumbprint + "</div>";
            }
            contents = contents.Replace("###FirstStampData###", firstStamp);

            return contents;
        }
    }
}
