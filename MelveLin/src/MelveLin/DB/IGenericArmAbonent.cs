/*
 * Describes an abonent: a read-only Id and Name, editable email, code and type, and flags for the
 * deleted and blocked states.
 */
using System;

namespace MelveLin.DB
{
    public interface IGenericArmAbonent
    {
        Int32 Id { get; }

        String Name { get; }

        String email { get; set; }
        
        /// <summary>
        /// UNIFORMAT ABNT_CODE\PORTAL_ABONENT_CODE
        /// </summary>
        String code { get; set; }

        //AUTO\HUMAN
        String type { get; set; }

        bool isDeleted { get; set; }
        bool isBlocked { get; set; }		
    }

}
