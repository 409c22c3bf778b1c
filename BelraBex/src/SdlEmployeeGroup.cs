/*
 * Holds an employee group with the IDs of its users. The parameterless constructor gives a new
 * group: ID -1, empty name, active, no users. The ID constructor copies the first group that
 * SdlEmployeeGroups.load returns for that ID.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// A group of employees (SdlEmployeeGroups) with its users (SxEmployeeGroupUsers).
    /// </summary>
    public partial class SdlEmployeeGroup
    {
        public int EmployeeGroupID { get; set; } = -1;
        public string Name { get; set; } = "";
        public bool IsActive { get; set; } = true;
        public List<int> UserIDs { get; set; } = new List<int>();

        public SdlEmployeeGroup()
        {
        }

        public SdlEmployeeGroup(int pEmployeeGroupID)
        {
            // An unknown ID finds no group, so the new-group defaults stay in place.
            SdlEmployeeGroup lGroup = SdlEmployeeGroups.load("WHERE EmployeeGroupID=@ID", "@ID", pEmployeeGroupID).FirstOrDefault();
            if (lGroup != null)
            {
                EmployeeGroupID = lGroup.EmployeeGroupID;
                Name = lGroup.Name;
                IsActive = lGroup.IsActive;
                UserIDs = lGroup.UserIDs;
            }
        }
    }
}
