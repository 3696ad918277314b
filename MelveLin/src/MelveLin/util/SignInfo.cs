/*
 * Serializable data holder with public string fields and two flags that start false; the class
 * itself fills nothing else.
 */
using System;

namespace MelveLin.util
{
    [Serializable]
    public class SignInfo
    {
        public string filename;
        public string signatureFilename;
        public string role;
        public string certInfo;
        public string thumb;
        public bool isValid = false;
        public bool isCertValid = false;
        public string signCheckError;
        public string certCheckError;
        public string startDate;
        public string endDate;
    }
}
