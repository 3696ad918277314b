/*
 * Plain struct of public fields with no methods; assigning it copies every field, but copies share
 * one OperationCodes list because that field holds a reference.
 */
using MelveLin.engine;
using MelveLin.util;
using Courier.NET.DB;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;



namespace CourierPluginSverka.util {
    public struct KnigaDigestEntry {
        public string INN;
        public string KPP;
        public string SFNum;
        public DateTime SFDate;
        public int Count;
        public decimal Sum;
        public decimal Sum0;
        public decimal Sum10;
        public decimal Sum18;
        public decimal NDS;
        public DateTime MinDate;
        public DateTime MaxDate;
        /// <summary>
        /// Null in a default-initialized entry until a caller assigns a list.
        /// </summary>
        public List<string> OperationCodes;
    }
}
