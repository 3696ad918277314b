/*
 * Gives callers a database connection together with the matching adapter.
 */
using System.Data.Common;
using Courier.NET.DB;

namespace MelveLin.DB
{
    public interface IGenericDBEngine
    {
        DbConnection getDBConnection();
        ICourierDBAdapter getDBAdapter();
    }
}
