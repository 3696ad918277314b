/*
 * Property bag implementing IGenericDocBlocking: record, document and user ids, the user's login
 * and name, a time and an operation string.
 */
using System;

namespace MelveLin.DB
{
    public class GenericDocBlocking : IGenericDocBlocking
    {
        public int Id { get; set; }
        public int docId { get; set; }
        public int userId { get; set; }
        public string userLogin { get; set; }
        public string userName { get; set; }
        public DateTime time { get; set; }
        public string operation { get; set; }
    }
}
